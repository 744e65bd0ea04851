using UnityEngine;

namespace DALTETEC.UI
{
	public class UITextField : MonoBehaviour
	{
		public string text = "";
		public Color color = Color.white;

		// The text-screen host prints text and color straight from these fields; nothing is cached
		// or rendered here, so there is nothing to rebuild.
		public void ApplyParameters()
		{
		}

		public void UpdateText()
		{
		}
	}
}
