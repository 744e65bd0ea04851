using UnityEngine;

namespace DALTETEC.UI
{
	/// <summary>
	/// Turns the engine's mouse messages into Signals invoked with the button. It answers only while
	/// its inputLayer equals UIManager2's, and a Disabled button does not click. Needs a collider.
	/// </summary>
	public class Button : MonoBehaviour
	{
		public enum StateType { Normal, Disabled }

		public int inputLayer = 0;
		public Signal onClick;
		public Signal onOver;
		public Signal onOut;

		public StateType State { get; set; }

		private bool Listening()
		{
			return inputLayer == Manager<UIManager2>.Get().inputLayer;
		}

		private void OnMouseEnter()
		{
			if (Listening() && onOver != null) onOver.Invoke(this);
		}

		private void OnMouseExit()
		{
			if (Listening() && onOut != null) onOut.Invoke(this);
		}

		private void OnMouseUpAsButton()
		{
			if (State != StateType.Disabled && Listening() && onClick != null) onClick.Invoke(this);
		}

		public UITextField GetTextField()
		{
			return GetComponentInChildren<UITextField>();
		}
	}
}
