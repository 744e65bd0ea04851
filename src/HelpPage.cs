/*
 * Runs the help page. On wake it ties each description field and the continue button's label to a
 * localization key. On page entry it swaps to the in-game nav bar, with that bar's help button
 * disabled and only its menu button shown. Going back, by button click or by Space, restores the
 * start-page nav bar and returns to the start page. Both back triggers share
 * OnBackHelpClickAction, so a change there affects the click and the key alike.
 */
using UnityEngine;

public class HelpPage : MonoBehaviour {
	public GameObject tfAimWithDescr;
    public GameObject tfSpaceBarDescr;
	public GameObject tfHitTheTargetDescr;
	public GameObject tfMindTheWindDescr;
	public GameObject tfPowerDescr;
	public GameObject btContinue;

	//--------------------------------------------------
	private void Awake ()
	{
		FKGameManager gameManager = Manager<FKGameManager>.Get();
		
		// localize text
		gameManager.Localization.AddTranslationText(tfAimWithDescr.GetComponent<UITextField>()
			, "{help_aim}");
		// The key pairing does not follow the field names: the space-bar field gets the power text
		// and the power field gets the kick text.
		gameManager.Localization.AddTranslationText(tfSpaceBarDescr.GetComponent<UITextField>()
            , "{help_power}");
		gameManager.Localization.AddTranslationText(tfHitTheTargetDescr.GetComponent<UITextField>()
			, "{help_red_area}");
		gameManager.Localization.AddTranslationText(tfPowerDescr.GetComponent<UITextField>()
			, "{help_kick}");
		gameManager.Localization.AddTranslationText(tfMindTheWindDescr.GetComponent<UITextField>()
			, "{help_wind}");
		gameManager.Localization.AddTranslationText(btContinue.GetComponent<Button>().GetTextField()
			, "{back}");
	}

	//--------------------------------------------------
	private void OnEnterHelpPage( UIPage kPage ) {
        
        Debug.Log("[ UI ] : ---------------------------- > HelpPage::OnEnterHelpPage");

		FKGameManager gameManager = Manager<FKGameManager>.Get();

		gameManager.NavBarInGame.gameObject.SetActive( true );
		gameManager.NavBarStartPage.gameObject.SetActive( false );

		gameManager.NavBarInGame.HelpButton.State = Button.StateType.Disabled;

		gameManager.NavBarInGame.ShowMenuButton();
		
	}

	protected float cheatTimer=-1.0f;

	private void OnBackHelpClickAction()
	{
		FKSoundsManager kSoundsManager = Manager<FKSoundsManager>.Get();
		kSoundsManager.SendMessage("PlayClick");

		FKGameManager gameManager = Manager<FKGameManager>.Get();
		
		// This reverses the bar swap made in OnEnterHelpPage, and it is done before
		// ReturnToStartPage runs.
		gameManager.NavBarStartPage.gameObject.SetActive( true );
		gameManager.NavBarInGame.gameObject.SetActive( false );
		
		gameManager.ReturnToStartPage();
	}

	//--------------------------------------------------
	private void OnBackHelpClick( Button kButton ) 
	{
		OnBackHelpClickAction();
	}

	//--------------------------------------------------
	private void Update() {

        // GetKeyDown is true only on the frame the key goes down, so holding Space triggers one
        // back action, not one per frame.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            OnBackHelpClickAction();
        }
	}
}
