using System.Collections.Generic;
using UnityEngine;

namespace DALTETEC.UI
{
	/// <summary>
	/// Pages and popups are direct children of this object, found by name. One page is shown at a
	/// time; popups stack over it and the master time source is paused while any is stacked.
	/// </summary>
	public class UIManager2 : Manager<UIManager2>
	{
		public int inputLayer = 0;
		public Signal onPopupChanged;

		private UIPage activePage = null;
		private List<UIPopup> popups = new List<UIPopup>();

		public UIPage ActivePage { get { return activePage; } }
		public string ActivePageName { get { return activePage == null ? null : activePage.name; } }
		public UIPopup FrontPopup { get { return popups.Count > 0 ? popups[popups.Count - 1] : null; } }

		// Not Awake: a derived Awake would hide Manager's, which registers the instance.
		private void OnEnable()
		{
			DontDestroyOnLoad(gameObject);
		}

		public void GoToPage(string pageName)
		{
			if (activePage != null)
			{
				// Exit is signalled while the page is still active, so its handlers receive it.
				if (activePage.onExit != null) activePage.onExit.Invoke(activePage);
				activePage.gameObject.SetActive(false);
			}
			activePage = transform.FindChild(pageName).GetComponent<UIPage>();
			activePage.gameObject.SetActive(true);
			if (activePage.onEnter != null) activePage.onEnter.Invoke(activePage);
		}

		public void PushPopup(string popupName)
		{
			UIPopup popup = transform.FindChild(popupName).GetComponent<UIPopup>();
			popup.gameObject.SetActive(true);
			popups.Add(popup);
			PopupChanged(popup);
		}

		/// <summary>
		/// Does nothing on an empty stack (PopupExit pops after clearing).
		/// </summary>
		public void PopPopup()
		{
			UIPopup popup = FrontPopup;
			if (popup == null) return;
			popups.RemoveAt(popups.Count - 1);
			popup.gameObject.SetActive(false);
			PopupChanged(popup);
		}

		public void ClearPopups()
		{
			while (popups.Count > 0) PopPopup();
		}

		public bool BringPopupToFront(string popupName)
		{
			UIPopup popup = popups.Find(p => p.name == popupName);
			if (popup == null) return false;
			popups.Remove(popup);
			popups.Add(popup);
			return true;
		}

		public bool IsPopupInStack(string popupName)
		{
			return popups.Exists(p => p.name == popupName);
		}

		private void PopupChanged(UIPopup popup)
		{
			TimeManager.Instance.MasterSource.IsPaused = popups.Count > 0;
			if (onPopupChanged != null) onPopupChanged.Invoke(popup);
		}
	}
}
