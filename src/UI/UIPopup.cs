using UnityEngine;

namespace DALTETEC.UI
{
	/// <summary>
	/// Marks a child of UIManager2 as a popup that PushPopup can stack.
	/// </summary>
	public class UIPopup : MonoBehaviour
	{
	}
}
