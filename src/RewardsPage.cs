/*
 * Runs the end-of-game results screen. On entry it rewinds and plays the reward animation, fills
 * the score texts for the current game type, and adds 200 points for each saved ball. It then
 * records a new per-mode best, unlocks further modes and saves player data. Update waits for the
 * animation to reach its end, submits the total once, and four seconds later arms the continue
 * step. If something was unlocked, an unlock popup is pushed one second after that, and the
 * continue button appears only once that popup is gone; the fields carry this state across frames
 * and the enter handler resets them each visit.
 */
using UnityEngine;

public class RewardsPage : MonoBehaviour
{	
	public GameObject targetScoreBg;
	public GameObject tfTargetScoreLabel;
	public GameObject tfTargetScore;
	public GameObject tfGameModeLabel;
	public GameObject tfCurrentScoreLabel;
	public GameObject tfCurrentScore;
	public GameObject tfBallsSavedLabel;
	public GameObject ball1;
	public GameObject ball2;
	public GameObject ball3;
	public GameObject tfBallsSavedScore;
	public GameObject tfTotalScoreLabel;
	public GameObject tfTotalScore;
	public UITextField tfModeFail;
	public GameObject newRecord;
	public GameObject btContinue;
	/// <summary>
	/// Game time at which the high score was submitted. Any value not above zero means the
	/// four-second countdown is off.
	/// </summary>
	protected float cheatTimer = -1.0f;
	/// <summary>
	/// Makes the submission in Update happen once per visit; OnEnterRewardPage sets it back to
	/// false.
	/// </summary>
	protected bool highScoreSent = false;
	protected int highScoreValue = 0;
	/// <summary>
	/// Set by ShowContinueButtons and consumed by Update, which shows the button once and then
	/// clears it.
	/// </summary>
	protected bool canShowContinueBtns = false;
	/// <summary>
	/// Decides which popup variant is shown. The Easy unlocks and the Survival unlock need
	/// different game types, so at most one branch assigns it per visit.
	/// </summary>
	private PopupUnlock.UnlockType m_eUnlockType;
	private bool m_bUnlockedSomething = false;
	/// <summary>
	/// Game time at which the unlock popup is due; -1 means no popup is pending.
	/// </summary>
	protected float m_fUnlockTimer = -1.0f;
	
	void OnEnterRewardPage(UIPage page)
	{
		Debug.Log("[ UI ] : ---------------------------- > RewardsPage::OnEnterRewardPage");
	
		FKGameManager gameManager = Manager<FKGameManager>.Get();
		FKSoundsManager soundsManager = Manager<FKSoundsManager>.Get();
		
		// Start animation
		Animation rewardAnimation = gameObject.animation;
		// Resetting normalizedTime and sampling right after Play applies the first frame at once.
		// Without it, Update could see an end value (>= 1) left over from the last visit and
		// submit too early.
		rewardAnimation.Play("RewardAnimation");
		rewardAnimation["RewardAnimation"].normalizedTime = 0;
		rewardAnimation.Sample();
		
		// Update all texts
		UITextField[] texts = transform.GetComponentsInChildren<UITextField>();
		foreach(UITextField text in texts) {
			text.UpdateText();
		}
		
		// Dingdong reward sound		
		soundsManager.SendMessage("EnableIngameSounds", false);
		soundsManager.SendMessage("StopAllSources");
		soundsManager.SendMessage("PlayOffgameMusic");

		int currentScore = gameManager.Score;
		int ballsScore = 0;
		int totalScore = 0;
		
		// Target score active in easy and medium game (not time attack and survival)
		bool targetActive = (((gameManager.GameType == FKGameManager.GameTypes.EASY) || (gameManager.GameType == FKGameManager.GameTypes.MEDIUM)));
		targetScoreBg.SetActive(targetActive);
		tfTargetScoreLabel.SetActive(targetActive);
		tfTargetScore.SetActive(targetActive);
		
		if(targetActive) {
			gameManager.Localization.AddTranslationText(tfTargetScoreLabel.GetComponent<UITextField>(), "{reward_hud_target_score}");
			if((gameManager.GameType == FKGameManager.GameTypes.EASY)) {
				tfTargetScore.GetComponent<UITextField>().text = PlayerData.EASY_TARGETSCORE.ToString();
			} else {
				tfTargetScore.GetComponent<UITextField>().text = PlayerData.MEDIUM_TARGETSCORE.ToString();
			}
		}
		
		// Game mode (easy, medium, time attack, survival)
		tfGameModeLabel.GetComponent<UITextField>().text = gameManager.GetGameTypeLabel();
		
		// Current score
		gameManager.Localization.AddTranslationText(tfCurrentScoreLabel.GetComponent<UITextField>(), "{reward_current_score}");
		tfCurrentScore.GetComponent<UITextField>().text = currentScore.ToString();
		
		// Balls saved in every mode except survival
		bool ballsVisible = (gameManager.GameType != FKGameManager.GameTypes.SURVIVAL);
		// Saved balls decide how many ball icons show: with 2, ball1 and ball2 are on and ball3 is
		// off.
		int ballsUsed = gameManager.GetBalls();				// Numero de pelotas guardadas
		tfBallsSavedLabel.SetActive(ballsVisible);			// Pelotas guardadas
		ball1.SetActive((ballsVisible) && (ballsUsed >= 1));
		ball2.SetActive((ballsVisible) && (ballsUsed >= 2));
		ball3.SetActive((ballsVisible) && (ballsUsed >= 3));
		
		// All balls lost message (only in easy mode)
		if(gameManager.GameType == FKGameManager.GameTypes.EASY) {
			// The fail message shows only in Easy and only when no balls are left.
			gameManager.Localization.AddTranslationText(tfModeFail, "{all_balls_lost}");		
			tfModeFail.gameObject.SetActive( (ballsVisible) && (ballsUsed <= 0));
		} else {
			tfModeFail.gameObject.SetActive(false);
		}
		
		// Balls saved score
		tfBallsSavedScore.SetActive(ballsVisible);
		if(ballsVisible) {
			// Example: a score of 5000 with 2 saved balls gives 2 * 200 = 400 bonus and a total of
			// 5400. In Survival the bonus stays 0, so the total equals the score.
			ballsScore = ballsUsed * 200;			// Puntuacion de las bolas guardadas
			gameManager.Localization.AddTranslationText(tfBallsSavedLabel.GetComponent<UITextField>(), "{reward_balls_saved}");
			tfBallsSavedScore.GetComponent<UITextField>().text = ballsScore.ToString();
		}
		
		// Total score
		totalScore = currentScore + ballsScore;
		gameManager.Localization.AddTranslationText(tfTotalScoreLabel.GetComponent<UITextField>(), "{reward_total_score}");
		tfTotalScore.GetComponent<UITextField>().text = totalScore.ToString();
		
		bool newRecordReached = false;
		// Each mode keeps its own best total. The comparison is strict, so a total that only
		// equals the stored best is not a new record and is not written.
		switch(gameManager.GameType) {
		case FKGameManager.GameTypes.EASY:
			if(PlayerData.GetEasyTotalScore() < totalScore) {
				newRecordReached = true;
				PlayerData.SetEasyTotalScore(totalScore);
			}
			break;
		case FKGameManager.GameTypes.MEDIUM:
			if(PlayerData.GetMediumTotalScore() < totalScore) {
				newRecordReached = true;
				PlayerData.SetMediumTotalScore(totalScore);
			}
			break;
		case FKGameManager.GameTypes.TIME_ATTACK:
			if(PlayerData.GetTimeAttackTotalScore() < totalScore) {
				newRecordReached = true;
				PlayerData.SetTimeAttackTotalScore(totalScore);
			}
			break;
		case FKGameManager.GameTypes.SURVIVAL:
			if(PlayerData.GetSurvivalTotalScore() < totalScore) {
				newRecordReached = true;
				PlayerData.SetSurvivalTotalScore(totalScore);
			}
			break;
		}
		
		// New record feedback
		newRecord.SetActive(newRecordReached);
		
		// Unlock game modes
		bool doProUnlock 		= ( (gameManager.GameType == FKGameManager.GameTypes.EASY)   && (gameManager.GameOverType == FKGameManager.GameOverTypes.Finished) && !PlayerData.MediumUnlocked()      && !(currentScore < PlayerData.EASY_TARGETSCORE) );
		bool doTimeAttackUnlock = ( (gameManager.GameType == FKGameManager.GameTypes.EASY)   && (gameManager.GameOverType == FKGameManager.GameOverTypes.Finished) && !PlayerData.TimeAttackUnlocked() );
		bool doSurvivalUnlock 	= ( (gameManager.GameType == FKGameManager.GameTypes.MEDIUM) && (gameManager.GameOverType == FKGameManager.GameOverTypes.Finished) && !PlayerData.SurvivalUnlocked()   && !(currentScore < PlayerData.MEDIUM_TARGETSCORE) );

		// When both Easy unlocks apply at once, the combined popup type is used. Otherwise the
		// single branch that ran sets the type.
		if((doProUnlock == true) && (doTimeAttackUnlock == true)) {
			m_eUnlockType = PopupUnlock.UnlockType.PRO_AND_TIMEATTACK_UNLOCKED;	
			PlayerData.UnlockMedium();
			PlayerData.UnlockTimeAttack();
			m_bUnlockedSomething = true;
		} else {
			if(doProUnlock == true) {
				m_eUnlockType = PopupUnlock.UnlockType.PRO_UNLOCKED;
				PlayerData.UnlockMedium();
				m_bUnlockedSomething = true;
			} 
			if(doTimeAttackUnlock == true) {
				m_eUnlockType = PopupUnlock.UnlockType.TIMEATTACK_UNLOCKED;
				PlayerData.UnlockTimeAttack();
				m_bUnlockedSomething = true;
			}
		}
		
		if(doSurvivalUnlock == true) {
			m_eUnlockType = PopupUnlock.UnlockType.SURVIVAL_UNLOCKED;
			PlayerData.UnlockSurvival();
			m_bUnlockedSomething = true;
		}
		
		// Save game data
		PlayerData.Save();
		
		// Clears any countdown or pending popup from a previous visit so neither fires on this
		// one.
		cheatTimer = -1.0f;
		m_fUnlockTimer = -1.0f;
		
		// Texts and buttons
		gameManager.Localization.AddTranslationText(btContinue.GetComponentsInChildren<UITextField>(true)[0], "{continue}");

		// Por defecto ocultos
		btContinue.SetActive(false);
		canShowContinueBtns = false;
	
		// Important
		highScoreSent = false;
		// The value submitted later includes the ball bonus.
		highScoreValue = totalScore;
		
	}
	
	void OnExitRewardPage(UIPage page)
	{
		// Rewinding on exit leaves the page in its start pose for the next entry.
		gameObject.animation["RewardAnimation"].normalizedTime = 0;
		gameObject.animation.Sample();
		
		Debug.Log("[ UI ] : ---------------------------- > RewardsPage::OnExitRewardPage");
	}
	
	/// <summary>
	/// Unlike the Space key path in Update, this handler does not check whether the unlock popup is
	/// open.
	/// </summary>
	void OnContinueButtonClick(Button button)
	{
		FKSoundsManager soundsManager = Manager<FKSoundsManager>.Get();
		soundsManager.SendMessage("PlayClick");
		
		// Vuelta al menu principal
		FKGameManager gameManager = Manager<FKGameManager>.Get();
		gameManager.ReturnToStartPage();	
	}
	
	void Update()
	{				
		// Reward animation finished - Check if new high score must be sent to server
		if ((highScoreSent == false) && (gameObject.animation["RewardAnimation"].normalizedTime >= 1)) {
			// High score stored on server 
			uint gameMode = 0;									// Valor que espera el servidor para indicar el modo de juego
			string gameModeLabel = string.Empty;				// Label que viajara junto con el high score. Para mostrar resultados rapidos sin tener que hacer cruces contra la web a traves del gameMode.
			
			// Maps the game type to the mode number and label that travel with the score: Easy 1,
			// Medium 2, Survival 3, Time Attack 4. Any other type would send 0 with an empty
			// label.
			FKGameManager fk = Manager<FKGameManager>.Get();
			switch(fk.GameType) {
				case FKGameManager.GameTypes.EASY: 				
					gameMode = 1;	
					gameModeLabel = "COLLEGE";
					break;				
				case FKGameManager.GameTypes.MEDIUM: 
					gameMode = 2;
					gameModeLabel = "PRO";
					break;				
				case FKGameManager.GameTypes.SURVIVAL: 
					gameMode = 3;
					gameModeLabel = "SURVIVAL";
					break;
				case FKGameManager.GameTypes.TIME_ATTACK:
					gameMode = 4;
					gameModeLabel = "TIME ATTACK";
					break;
			}
			
			// The high-score component is looked up on the object tagged GameManagers. This runs
			// only once per visit because of highScoreSent.
			GameObject go = GameObject.FindGameObjectWithTag("GameManagers");
			MiniclipAPIManager miniclipApiSDK = go.GetComponent<MiniclipAPIManager>();
			miniclipApiSDK.SaveHighscore(highScoreValue, gameMode, gameModeLabel);
			
			// Cheat start
			cheatTimer = TimeManager.Instance.MasterSource.TotalTime;
			highScoreSent = true;
		}

		UIManager2 uiManager = Manager<UIManager2>.Get();
		
		// Time to show the unlock popup
		if( (m_fUnlockTimer > 0.0f) && (TimeManager.Instance.MasterSource.TotalTime > m_fUnlockTimer) ) {
			uiManager.inputLayer = 1;                              
			uiManager.PushPopup( "PopupUnlocked" );                
			// Update unlock type
			GameObject unlockPopup = GameObject.Find("PopupUnlocked");                  
			PopupUnlock popupUnlock = unlockPopup.GetComponent< PopupUnlock >();        
			popupUnlock.SetUnlockType(m_eUnlockType);                       
			
			m_bUnlockedSomething = false;
			m_fUnlockTimer = -1.0f;                                                 
			return;
		}
		
		// Cheat to speed up persist                                                     
		if((cheatTimer > 0.0f) && ((TimeManager.Instance.MasterSource.TotalTime - cheatTimer) >= 4.0f)) {               
			cheatTimer = -1.0f;                                                                      
			ShowContinueButtons();																
		}                                                                                            
		                                                                                             
		// The button waits for the continue step, the submission, no pending popup timer, and no
		// open unlock popup. Clearing canShowContinueBtns afterwards keeps it from being
		// re-activated every frame.
		if((canShowContinueBtns == true) && (highScoreSent == true) && (m_fUnlockTimer < 0.0f) && (uiManager.IsPopupInStack("PopupUnlocked") == false)) {
			btContinue.SetActive(true);                                                              
			canShowContinueBtns = false;                                                             
		}                                                                                            
		                                                                                             
		if(Input.GetKeyDown(KeyCode.Space)) {                                                        
			// Space acts like the continue button, but only while the button is visible and no
			// unlock popup is pending or open.
			if((btContinue.activeSelf == true) && (m_fUnlockTimer < 0.0f) && (uiManager.IsPopupInStack("PopupUnlocked") == false)) {
				// Vuelta al menu principal                                                              
				FKGameManager gameManager = Manager<FKGameManager>.Get();                                
				gameManager.ReturnToStartPage();                                                         
			}                                                                                           
		}                                                                                            
	}

	void ShowContinueButtons()
	{
		// Popup de desbloqueo a los 1 segundos de los botones
		m_fUnlockTimer = ( m_bUnlockedSomething == true) ? (TimeManager.Instance.MasterSource.TotalTime + 1.0f) : -1.0f;				// Only if something was unlocked                                        
		canShowContinueBtns = true;
	}

	void UnlockInput()
	{
	}

	void LockInput()
	{
	}

}
