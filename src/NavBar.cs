/*
 * Drives a navigation bar used by two scene objects that are told apart by GameObject name. In
 * Start, the start-page bar and the in-game bar each register themselves on the game manager, so
 * other scripts can switch them on and off. Each click handler plays a click sound and then
 * changes the page or popup through UIManager2, bringing an existing popup to the front or else
 * pushing a new one. The sound buttons mirror SoundsManager state, and OnShowOrRemovePopup keeps
 * pause and play in line with the master time source.
 */
using System;
using UnityEngine;

public class NavBar : MonoBehaviour {
	public Button PlayButton;
	public Button PauseButton;
	public Button MenuButton;
	public Button ExitButton;
	public Button HighscoresButton;
	public Button HelpButton;
	public Button SoundOffButton;
	public Button SoundOnButton;

	private void Start () {
        FKGameManager gameManager = Manager<FKGameManager>.Get();

        SoundOffButton.gameObject.SetActive(false);

		if (name == "NavBarStartPage") {
			gameManager.NavBarStartPage = this;
		}else if (name == "NavBarInGame"){
			gameManager.NavBarInGame = this;
			PlayButton.gameObject.SetActive(false);
			gameObject.SetActive(false);
		}

        // Exactly one sound button is shown: the off button while sounds are inactive, the on
        // button while they are active.
        SoundOffButton.gameObject.SetActive(!SoundsManager.Instance.SoundsActive);
        SoundOnButton.gameObject.SetActive(SoundsManager.Instance.SoundsActive);
	}

    /// <summary>
    /// Re-syncs the sound buttons each time the bar is activated, since other scripts switch the
    /// two bars on and off and the sound state may have changed meanwhile.
    /// </summary>
    private void OnEnable()
    {
        SoundOffButton.gameObject.SetActive(!SoundsManager.Instance.SoundsActive);
        SoundOnButton.gameObject.SetActive(SoundsManager.Instance.SoundsActive);
    }

	private void OnHelpClick( Button kButton ) 
	{
		FKSoundsManager kSoundsManager = Manager<FKSoundsManager>.Get();

		kSoundsManager.SendMessage("PlayClick");

		UIManager2 uiManager = Manager<UIManager2>.Get();
		// On the start page, help opens as a full page; on any other page it opens as the tutorial
		// popup on top of play.
		if( uiManager.ActivePageName.Equals("StartPage"))
		{
			uiManager.GoToPage("HelpPage");
		}else{
		// ingame
			if( uiManager.BringPopupToFront("PopupTutorial"))
			{
				// already in stack, release already managed
			}else{
				// grab keyboard focus
				uiManager.PushPopup("PopupTutorial");
			}
		}

	}

	/// <summary>
	/// The off button is the one visible while sound is off, so clicking it turns sounds and music
	/// back on and swaps to the on button. OnSoundOnClick is the mirror of this.
	/// </summary>
	private void OnSoundOffClick( Button kButton ) 
	{
		FKSoundsManager kSoundsManager = Manager<FKSoundsManager>.Get();
		kSoundsManager.SendMessage("PlayClick");
		
		SoundOffButton.gameObject.SetActive(false);
		SoundOnButton.gameObject.SetActive(true);
		
		SoundsManager.Instance.SoundsActive = true;
		SoundsManager.Instance.MusicActive = true;
	}
	
	private void OnSoundOnClick( Button kButton ) 
	{
		FKSoundsManager kSoundsManager = Manager<FKSoundsManager>.Get();
		kSoundsManager.SendMessage("PlayClick");
		
		SoundOnButton.gameObject.SetActive(false);
		SoundOffButton.gameObject.SetActive(true);
		
		SoundsManager.Instance.SoundsActive = false;
        SoundsManager.Instance.MusicActive = false;
	}

	private void OnPauseClick( Button kButton ) 
	{
		FKSoundsManager kSoundsManager = Manager<FKSoundsManager>.Get();
		kSoundsManager.SendMessage("PlayClick");

        if (Manager<UIManager2>.Get().BringPopupToFront("PopupPause"))
        {
            // already in stack, release already managed
        }else {
            // grab keyboard focus
            Manager<UIManager2>.Get().PushPopup("PopupPause");
        }
	}
	
	private void OnPlayClick( Button kButton ) 
	{
		FKSoundsManager kSoundsManager = Manager<FKSoundsManager>.Get();
		kSoundsManager.SendMessage("PlayClick");

        // we test this first because ClearPopups pops all and we want to keep one of them

        bool bWasInTutorialSmall = Manager<UIManager2>.Get().IsPopupInStack("PopupTutorialSmall");

		Manager<UIManager2>.Get().ClearPopups();

        if (bWasInTutorialSmall)
        {
            Manager<UIManager2>.Get().PushPopup("PopupTutorialSmall");
        }
	}
	
	public void ShowMenuButton()
	{
		PauseButton.gameObject.SetActive(false);
		PlayButton.gameObject.SetActive(false);
		ExitButton.gameObject.SetActive(false);
		MenuButton.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Unlike ShowMenuButton, this leaves the play button as it is; OnShowOrRemovePopup decides
	/// between pause and play.
	/// </summary>
	public void HideMenuButton()
	{
		PauseButton.gameObject.SetActive(true);
		ExitButton.gameObject.SetActive(true);
		MenuButton.gameObject.SetActive(false);
	}
	
	private void OnMenuClick ( Button kButton ) 
	{
		FKSoundsManager kSoundsManager = Manager<FKSoundsManager>.Get();
		kSoundsManager.SendMessage("PlayClick");
		
		FKGameManager gameManager = Manager<FKGameManager>.Get();
		
		gameManager.NavBarStartPage.gameObject.SetActive(true);
		gameManager.NavBarInGame.gameObject.SetActive(false);
		
		gameManager.ReturnToStartPage();
	}

	private void OnExitClick ( Button kButton ) 
	{
		FKSoundsManager kSoundsManager = Manager<FKSoundsManager>.Get();
		kSoundsManager.SendMessage("PlayClick");

        if (Manager<UIManager2>.Get().BringPopupToFront("PopupExit"))
        {
            // already in stack, release already managed
        }else {
            // grab keyboard focus
            Manager<UIManager2>.Get().PushPopup("PopupExit");
        }
	}
	
	private void OnHighScoreClick ( Button kButton ) 
	{
		FKSoundsManager kSoundsManager = Manager<FKSoundsManager>.Get();
		kSoundsManager.SendMessage("PlayClick");
		
		UIManager2 uiManager = Manager<UIManager2>.Get();

        // While highscores are open, the start bar is hidden and inputLayer is 1;
        // PopupHighscores.OnBackClick undoes both.
        Manager<FKGameManager>.Get().NavBarStartPage.gameObject.SetActive(false);

		if( uiManager.BringPopupToFront("PopupHighscores"))
		{
			// already in stack, release already managed
		}else{
			// grab keyboard focus
			uiManager.PushPopup("PopupHighscores");
		}

		uiManager.inputLayer = 1;
	}

	private void OnShowOrRemovePopup( UIPopup popup )
	{
		// For example, if the master source is paused when a popup is shown or removed, pause is
		// hidden and play is shown; if it is unpaused, the reverse. The null checks let a bar
		// without these buttons pass.
		if( TimeManager.Instance.MasterSource.IsPaused)
		{
			if( PauseButton != null )
			{
				PauseButton.gameObject.SetActive(false);
			}
			if( PlayButton != null )
			{
				PlayButton.gameObject.SetActive(true);
			}
		}else{
			if(PauseButton != null )
			{
				PauseButton.gameObject.SetActive(true);
			}
			if( PlayButton != null )
			{
				PlayButton.gameObject.SetActive(false);
			}
		}

        // This runs after the pause/play step, so on the reward page ShowMenuButton overrides that
        // step and hides both buttons.
        if (Manager<UIManager2>.Get().ActivePageName == "RewardPage")
        {
            ShowMenuButton();
        }
	}
}
