/*
 * Handles the highscores popup, which has one button per game mode. Each mode click plays a click
 * sound and asks the API manager component on the object tagged GameManagers to show that mode's
 * scores. Back, by button or by Space, restores the start-page nav bar, pops the popup and resets
 * inputLayer to 0. This undoes what NavBar.OnHighScoreClick set up.
 */
using UnityEngine;

public class PopupHighscores : MonoBehaviour {
	public Button ButtonCollege;
	public Button ButtonPro;
	public Button ButtonSurvival;
	public Button ButtonTimeAttack;
	public Button ButtonBack;
	public UITextField TextFieldHighscores;
	
	//--------------------------------------------------
	private void Awake ()
	{
		FKGameManager gameManager = Manager<FKGameManager>.Get();
		
		// localization
		gameManager.Localization.AddTranslationText(ButtonCollege.GetTextField()
			, "{play_college}");
		gameManager.Localization.AddTranslationText(ButtonPro.GetTextField()
			, "{play_pro}");
		gameManager.Localization.AddTranslationText(ButtonTimeAttack.GetTextField()
			, "{play_timeattack}");
		gameManager.Localization.AddTranslationText(ButtonSurvival.GetTextField()
			, "{play_survival}");
		gameManager.Localization.AddTranslationText(ButtonBack.GetTextField()
			, "{back}");
		// The title is already a UITextField, so it is passed directly, while each button hands
		// over its own text field.
		gameManager.Localization.AddTranslationText(TextFieldHighscores
			, "{highscore_title}");
	}
	
	//--------------------------------------------------
	private void OnBackClick( Button kButton ) {
		
		FKSoundsManager kSoundsManager = Manager<FKSoundsManager>.Get();
		kSoundsManager.SendMessage("PlayClick");

		Manager<FKGameManager>.Get().NavBarStartPage.gameObject.SetActive(true);

		UIManager2 uiManager = Manager<UIManager2>.Get();
		uiManager.PopPopup();
		
		// Input goes back to layer 0 after the pop; NavBar raised it to 1 when it opened this
		// popup.
		uiManager.inputLayer = 0;
		
	}

	//--------------------------------------------------
	private void OnCollegeClick( Button kButton ) {
		
		FKSoundsManager kSoundsManager = Manager<FKSoundsManager>.Get();
		kSoundsManager.SendMessage("PlayClick");

        // The request carries the mode's GameType value cast to uint, plus a display label.
        // FindGameObjectWithTag runs on every click, and the tagged object must carry the API
        // manager component.
        GameObject.FindGameObjectWithTag("GameManagers").GetComponent<NorronorAPIManager>().ShowHighscores(new NorronorAPIManager.HighscoreData((uint)FKGame.GameType.COLLEGE, "COLLEGE"));

	}
	
	//--------------------------------------------------
	private void OnProClick( Button kButton ) {
		
		FKSoundsManager kSoundsManager = Manager<FKSoundsManager>.Get();
		kSoundsManager.SendMessage("PlayClick");

        GameObject.FindGameObjectWithTag("GameManagers").GetComponent<NorronorAPIManager>().ShowHighscores(new NorronorAPIManager.HighscoreData((uint)FKGame.GameType.PRO, "PRO"));

	}
	
	//--------------------------------------------------
	private void OnSurvivalClick( Button kButton ) {
		
		FKSoundsManager kSoundsManager = Manager<FKSoundsManager>.Get();
		kSoundsManager.SendMessage("PlayClick");

        GameObject.FindGameObjectWithTag("GameManagers").GetComponent<NorronorAPIManager>().ShowHighscores(new NorronorAPIManager.HighscoreData((uint)FKGame.GameType.SURVIVAL, "SURVIVAL"));

	}
	
	//--------------------------------------------------
	private void OnTimeAttackClick( Button kButton ) {
		
		FKSoundsManager kSoundsManager = Manager<FKSoundsManager>.Get();
		kSoundsManager.SendMessage("PlayClick");

        // The label here has a space, "TIME ATTACK", while the enum member uses an underscore.
        GameObject.FindGameObjectWithTag("GameManagers").GetComponent<NorronorAPIManager>().ShowHighscores(new NorronorAPIManager.HighscoreData((uint)FKGame.GameType.TIME_ATTACK, "TIME ATTACK"));

	}

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // ButtonBack is passed so that Space takes the same path as clicking back.
            OnBackClick(ButtonBack);
        }
    }
}
