/*
 * Runs the tutorial popup, shared by two variants told apart by GameObject name. The variant named
 * PopupTutorialSmall shows a different kick line, skips the power and wind lines, and can start
 * play from its button.
 */
using UnityEngine;

public class PopupTutorial : MonoBehaviour {

	public GameObject TextField_AimWith;

	public GameObject TextField_KickWith;

	public GameObject TextField_TryToHit;

	public GameObject TextField_PressAndHold;

	public GameObject TextField_MindTheWind;

	//--------------------------------------------------
	private void Awake ()
	{
		FKGameManager gameManager = Manager<FKGameManager>.Get();
		
		// localize texts
		gameManager.Localization.AddTranslationText(TextField_AimWith.GetComponent<UITextField>()
			, "{help_aim}");

        // The small variant gets the in-game release text, and every other name gets the general
        // kick text.
        gameManager.Localization.AddTranslationText(TextField_KickWith.GetComponent<UITextField>()
            , (name == "PopupTutorialSmall") ?  "{help_ingame_kick_release}" : "{help_kick}");

		gameManager.Localization.AddTranslationText(TextField_TryToHit.GetComponent<UITextField>()
			, "{help_red_area}");

        if (name != "PopupTutorialSmall") // not used in the small version.
        {
            gameManager.Localization.AddTranslationText(TextField_PressAndHold.GetComponent<UITextField>()
                , "{help_power}");

            gameManager.Localization.AddTranslationText(TextField_MindTheWind.GetComponent<UITextField>()
                , "{help_wind}");
        }
	}
	//--------------------------------------------------
	private void OnPlayButtonClick( Button kButton ) {

        FKGameManager gameManager = Manager<FKGameManager>.Get();

        // For example, when the game manager is in INIT and the camera is in slideshow, the small
        // tutorial's play button starts the gameplay session. In any other state, or from the full
        // tutorial, the button just pops the popup.
        if (name == "PopupTutorialSmall" && gameManager.GameState==FKGameManager.GameStates.INIT && Manager<FKCameraManager>.Get().CamState == FKCameraManager.CamStates.slideshow)
        {
            gameManager.StartGameplaySession();
        }else{
            Manager<UIManager2>.Get().PopPopup();
        }

	}
}
