/*
 * Runs the loading screen. On wake it registers six text fields with localization keys: the five
 * help lines plus a loading label. Otherwise it only logs when the page is entered or exited.
 */
using UnityEngine;

public class LoadingPage : MonoBehaviour {

    public UITextField LoadingTextNum;

	public GameObject TextField_AimWith;
	
	public GameObject TextField_KickWith;
	
	public GameObject TextField_TryToHit;
	
	public GameObject TextField_PressAndHold;
	
	public GameObject TextField_MindTheWind;

	public GameObject TextField_Loading;

	//--------------------------------------------------
	private void Awake ()
	{
		FKGameManager gameManager = Manager<FKGameManager>.Get();
		
		// localize texts
		gameManager.Localization.AddTranslationText(TextField_AimWith.GetComponent<UITextField>()
			, "{help_aim}");
		
		gameManager.Localization.AddTranslationText(TextField_KickWith.GetComponent<UITextField>()
			, "{help_kick}");
		
		gameManager.Localization.AddTranslationText(TextField_TryToHit.GetComponent<UITextField>()
			, "{help_red_area}");
		
		gameManager.Localization.AddTranslationText(TextField_PressAndHold.GetComponent<UITextField>()
			, "{help_power}");
		
		gameManager.Localization.AddTranslationText(TextField_MindTheWind.GetComponent<UITextField>()
            , "{help_wind}");

        gameManager.Localization.AddTranslationText(TextField_Loading.GetComponent<UITextField>()
            , "{loading}");
	}

	//--------------------------------------------------
	private void OnEnterLoadingPage( UIPage kPage ) {
        
        Debug.Log("[ UI ] : ---------------------------- > LoadingPage::OnEnterLoadingPage");
        
	}

	//--------------------------------------------------
	private void OnExitLoadingPage( UIPage kPage ) {
        
        Debug.Log("[ UI ] : ---------------------------- > LoadingPage::OnExitLoadingPage");
        
	}
}
