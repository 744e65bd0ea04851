using UnityEngine;

namespace DALTETEC.UI
{
	/// <summary>
	/// A page shown by UIManager2.GoToPage. Both signals are invoked with the page (null = not wired).
	/// </summary>
	public class UIPage : MonoBehaviour
	{
		public Signal onEnter;
		public Signal onExit;
	}
}
