/*
 * Runs the pause popup: it localizes its title on wake and, on resume, pops itself off the popup
 * stack, changing no other state.
 */
using UnityEngine;

public class PopupPause : MonoBehaviour {
    public GameObject TextField_Pause;

	//--------------------------------------------------
	private void Awake ()
	{
		FKGameManager gameManager = Manager<FKGameManager>.Get();

        // localize text
        gameManager.Localization.AddTranslationText(TextField_Pause.GetComponent<UITextField>()
			, "{ingame_paused}");
	}
	
	//--------------------------------------------------
	private void OnResumeClick( Button kButton ) {
		
		Manager<UIManager2>.Get().PopPopup();
		
	}
}
