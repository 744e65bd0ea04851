/*
 * Handles the quit-confirmation popup. Confirm stops all sounds, clears the popup stack, returns
 * to the start page and then pops once more; cancel only pops this popup. Its one text field is
 * localized on wake.
 */
using UnityEngine;

public class PopupExit : MonoBehaviour {
    public GameObject TextField_Quit;

	//--------------------------------------------------
	private void Awake ()
	{
		FKGameManager gameManager = Manager<FKGameManager>.Get();

        // localize text
        gameManager.Localization.AddTranslationText(TextField_Quit.GetComponent<UITextField>()
			, "{ingame_quit}");
	}
	
	private void OnConfirmButtonClick( Button kButton ) {

		Debug.Log("*** OnConfirmButtonClick ***");

		FKSoundsManager kSoundsManager = Manager<FKSoundsManager>.Get();
		// Sound sources are stopped before the page change, so nothing keeps playing into the
		// start page.
		kSoundsManager.SendMessage("StopAllSources");

        // clear all popups & exit please
        Manager<UIManager2>.Get().ClearPopups();

		FKGameManager gameManager = Manager<FKGameManager>.Get();

        gameManager.ReturnToStartPage();

        Manager<UIManager2>.Get().PopPopup();
	}

	private void OnCancelButtonClick( Button kButton ) {
		
		// just pop popup please
		Manager<UIManager2>.Get().PopPopup();

	}
}
