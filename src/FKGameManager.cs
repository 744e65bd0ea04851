/*
 * Runs the whole game loop for a football kicking game. At start it loads the "ui" scene
 * additively and shows the start page. StartGame picks a random scene and loads it asynchronously,
 * and OnLevelStarted_Managers then finds the level, camera, ball, input and sound components by
 * tag and begins a session. Each shot follows the same path: NewShot chooses and broadcasts a
 * stage, OnKickRequest and OnShoot launch the ball, and outcome messages such as OnTargetHit,
 * OnMissed or OnPlayerTackled change score, combo, balls and time and schedule nextBallTime.
 * Update then calls HandleNextShot once that time passes, which ends the game or starts the next
 * shot. Most handlers are reached by name through Unity SendMessage or BroadcastMessage, and they
 * share gameState, gameOverType, ballCount, comboCounter and gameplayTime.
 */
using UnityEngine;
using System.Collections;

public class FKGameManager : Manager<FKGameManager> {
	
	public static bool DEBUG_VERSION = false;	
	/// <summary>
	/// INIT is an alias of WaitStart (value 0). While the state is WaitStart, Update returns early,
	/// so the countdown and next-shot handling pause. This class assigns only WaitStart,
	/// PrepareShot, Shot and HappySad.
	/// </summary>
	public enum GameStates { WaitStart = 0, Slideshow, PrepareShot, Shot, HappySad, None, PAUSED, INIT = WaitStart } 
	public enum GameTypes { EASY = 0, MEDIUM, TIME_ATTACK, SURVIVAL, TUTORIAL }
	/// <summary>
	/// None means play goes on. Timeout can be turned back to None by a target hit in time attack
	/// or by a time bonus.
	/// </summary>
	public enum GameOverTypes { None = 0, Timeout, NoBalls, Finished }
	public enum StadiumFlashesCategory { VIEWZONE_ONLY = 0, ALL_STADIUM }
	public enum StadiumFlashesSpeed { NONE = 0, LOW, NORMAL, HIGH, VERY_HIGH, SUPER }

	/// <summary>
	/// Indexed by the scene index stored in PlayerData. StartGame draws Random.Range(0, Length), so
	/// any entry can be chosen.
	/// </summary>
	public static string [] LevelNames = new string[] { "level_1", "level_2" } ;

	private UIManager2 uiManager2 = null;
	
	public Material[] crowdMaterials;

	bool firstFrame = true;	
	
	public TextAsset StageInfoXML = null;

	/// <summary>
	/// Counts non-repeat shots in the session. NewSession sets it to 0 and NewShot increments it
	/// before loading, so the first stage index is 1.
	/// </summary>
	private int currentSessionShot = 0;
	/// <summary>
	/// Starts at 3, or 1 in SURVIVAL. The extra-ball bonus clamps it back to at most 3.
	/// </summary>
	private int ballCount = 3;	
	/// <summary>
	/// Score multiplier from 1 to 9. It is reset to 1 by a back-plane hit or a lost ball.
	/// </summary>
	private int comboCounter = 1;

	private FKBonusManager.BonusTypes currentBonusType = FKBonusManager.BonusTypes.CURRENCY;
	
	private GameTypes gameType = GameTypes.EASY;
	
	private FKCameraManager cameraManager = null;
		
	private Vector3 shootDirection = Vector3.zero;	

	private CameraStates cameraStates;
	
	private GameStates gameState = GameStates.WaitStart;	
	
	private FKInputs inputs = null;
	private FKBall ball = null;

	/// <summary>
	/// Set by HandleNextShot when the ball hit neither the target nor the back plane. The next
	/// NewShot then keeps currentSessionShot and, past maxLevel, reuses prevLevelIndex.
	/// </summary>
	private bool repeatShot = false;
	private FKBall.KickData lastKickdata = null;

	/// <summary>
	/// Seconds left on the clock. Update counts it down only in TIME_ATTACK. InitializeSession sets
	/// it for EASY, MEDIUM and TIME_ATTACK and leaves any other mode's value unchanged.
	/// </summary>
	private float gameplayTime = 0f;

	public int ComboCounter
	{
		get { return comboCounter; }
	}
	public GameStates GameState
	{
		get { return gameState; }	
	}		
	public int CurrentSessionShot
	{
		get { return currentSessionShot; }	
	}
	public FKBall Ball
	{
		get { return ball; }
	}
	public bool IsRepeatShot
	{
		get { return repeatShot; }
	}
	public FKBall.KickData LastKickData
	{
		get { return lastKickdata; }
	}
	public float GameplayTime
	{
		get { return gameplayTime; }	
	}
	public GameTypes GameType
	{
		get { return gameType; } 
		set { gameType = value; }
	}

		
	private bool firstShot = true;
	public bool FirstShot
	{
		get { return firstShot; }	
	}
	
	/// <summary>
	/// Absolute time on the TimeManager master clock at which Update should call HandleNextShot. A
	/// value of -1 means nothing is pending, because Update checks for a value above zero.
	/// </summary>
	float nextBallTime = -1f;
	private GameOverTypes gameOverType = GameOverTypes.None;
	public GameOverTypes GameOverType
	{
		get { return gameOverType; }	
	}
	FKLevelsManager levelsManager = null;
	private int score = 0;

	public int GetSession()
	{
		return currentSessionShot;
	}

	public int GetBalls()
	{
		return ballCount;
	}

		
	/// <summary>
	/// The whole second at which the last tick played. It is 10 when the clock turns red and -1
	/// when the warning is off.
	/// </summary>
	int hurryupTimeCounter = -1;
	
	Animation fireworks;

	/// <summary>
	/// Stage index of the previous shot, so a repeated shot past maxLevel loads the same stage
	/// again.
	/// </summary>
	int prevLevelIndex = 0;
	
	bool lastChancePlayed = false;


    FKSoundsManager soundsManager = null;
	TexShiftManager texShiftManager = null;
	
	public LocalizationsManager LocalizationsManager;
	public LocalizationUtils Localization;
	
	/// <summary>
	/// True while time-attack time is at or below 11 seconds. OnReset clears it.
	/// </summary>
	bool timeIsRed = false;
	int sadAnimType = 0;
	public int SadAnimType
	{
		get { return sadAnimType; }	
	}
	
	int happyAnimType = 0;
	public int HappyAnimType
	{
		get { return happyAnimType; }
	}
	
	/// <summary>
	/// TUTORIAL has no case, so it returns an empty string.
	/// </summary>
	public string GetGameTypeLabel()
	{
		string strGameTypeLabel = string.Empty;
		switch (gameType)
		{
			case GameTypes.EASY:
                strGameTypeLabel = "COLLEGE";
                break;
			case GameTypes.MEDIUM:
                strGameTypeLabel = "PRO";
                break;
			case GameTypes.TIME_ATTACK:
                strGameTypeLabel = "TIME ATTACK";
                break;
			case GameTypes.SURVIVAL:
                strGameTypeLabel = "SURVIVAL";
                break;
		}

		return strGameTypeLabel;
	}

	
	bool firstTimeInStartPage = true;
	public bool FirstTimeInStartPage
	{
		get { return firstTimeInStartPage; }	
	}
    
    public int Score
    {
        get { return score; }	
    }
    
    /// <summary>
    /// Only records NoBalls here. The sad ending is triggered later by HandleNextShot, once the
    /// scheduled delay runs out.
    /// </summary>
    private void OnBallLost()
	{		
		ballCount --;
		gameHUD.OnBallChanged(ballCount);
		
		comboCounter = 1; 		
		UpdateCombo(comboCounter);
		
		if (ballCount <= 0)
		{
			gameOverType = GameOverTypes.NoBalls;
		}
	}
	
	bool playerTackled = false;
	/// <summary>
	/// Besides costing a ball, this sets playerTackled, which makes RandomizeSadAnim pick animation
	/// 3.
	/// </summary>
	private void OnPlayerTackled()
	{			
		playerTackled = true;
		string flyer_lost = LocalizationsManager.replaceText("{flyer_tackled}") + " " + LocalizationsManager.replaceText("{flyer_lost}");
		
		CreateTextFlyer(flyer_lost);
		
		Debug.Log("ON MISSED");
		soundsManager.SendMessage("PlayCrowdBallOut");		
		OnBallLost();

		// Waits 3 seconds before HandleNextShot when this was the last ball, and 5.5 seconds
		// otherwise.
		float currentTime = TimeManager.Instance.MasterSource.TotalTime;
		if (ballCount <= 0)
			nextBallTime = currentTime + 3f;	
		else
			nextBallTime = currentTime +5.5f;		
	}
	
	/// <summary>
	/// Gives feedback only. Balls, combo and nextBallTime are left alone, and HandleNextShot later
	/// treats any hit other than target or back plane as a repeat shot.
	/// </summary>
	private void OnMissed()
	{			
		string flyer_lost = LocalizationsManager.replaceText("{flyer_out}") + " " + LocalizationsManager.replaceText("{flyer_lost}");
		
		CreateTextFlyer(flyer_lost);

		Debug.Log("ON MISSED");		
		soundsManager.SendMessage("PlayCrowdBallOut");
	}
	
	private void OnMissedShort()
	{			
		string flyer_lost = LocalizationsManager.replaceText("{flyer_too_short}") + " " + LocalizationsManager.replaceText("{flyer_lost}");
		
		CreateTextFlyer(flyer_lost);
		
		soundsManager.SendMessage("PlayCrowdBallOut");
	}

	private void OnBalloonHit()
	{			
	}
	/// <summary>
	/// Costs a ball with a fixed 4-second delay before the next shot is handled.
	/// </summary>
	private void OnBalloonPlayerHit()
	{
		CreateTextFlyer(LocalizationsManager.replaceText("{flyer_lost}"));
		
		OnBallLost();
		
		float currentTime = TimeManager.Instance.MasterSource.TotalTime;
		nextBallTime = currentTime + 4f;
	}
	
	/// <summary>
	/// Example: a perfect hit with combo 3 gives points 200 and adds 600 to the score. The flyer
	/// reads "200 X 3", the crowd plays combo level 1, and the combo becomes 4.
	/// </summary>
	private void OnTargetHit(bool perfect)
	{		
		int points = 100 * (perfect? 2 : 1);
		int newScore = score + (points * comboCounter);

		string scorStr = string.Empty;

		if (comboCounter > 1)
		{
			scorStr = " X " + comboCounter;					
			soundsManager.PlayComboSnd(comboCounter);
		}
		
		if (perfect)
		{
			CreateBigFlyer(points.ToString() + scorStr, FloatingObjectsManager.FloatingObjectType.PERFECT_SHOT);
		}
		else
		{
			CreateBigFlyer(points.ToString() + scorStr, FloatingObjectsManager.FloatingObjectType.GREAT_SHOT);
		}

		UpdateScore(newScore);
		

		// Uses the combo value from before this hit's increment. A combo of 9 is reachable because
		// the increment below is capped at 9.
		switch (comboCounter)
		{
			case 1:
			case 2:
					soundsManager.SendMessage("PlayCrowdExult");
				break;
			case 3:
			case 4:			
					soundsManager.SendMessage("PlayCrowdCombo", 1);
				break;
			case 5:
			case 6:			
					soundsManager.SendMessage("PlayCrowdCombo", 2);
				break;
			case 7:
			case 8:
			case 9:			
					soundsManager.SendMessage("PlayCrowdCombo", 3);
				break;
		}
		
		comboCounter ++;		
		comboCounter = Mathf.Min(comboCounter, 9);
		UpdateCombo(comboCounter);
		

		if (gameType == GameTypes.TIME_ATTACK)
		{
			float gainedTime = 10f;
			if (!perfect) gainedTime = 5f;			
			// Adds half a second more than the flyer shows, so a perfect hit gives 10.5 seconds.
			// Clearing Timeout lets a hit that lands after the clock reached zero resume play.
			gameplayTime += gainedTime + .5f;			
			
			if (gameOverType == GameOverTypes.Timeout) gameOverType = GameOverTypes.None; 

			string flyerlabel = "+" + gainedTime + " " + LocalizationsManager.replaceText("{flyer_time_bonus}");
			
			CreateSmallFlyer(flyerlabel);
		}
		PlayFireworks();
	}	
	
	/// <summary>
	/// Needs at least two crowdMaterials and scrolls them in opposite vertical directions. It
	/// returns silently when no object is tagged LevelsManager.
	/// </summary>
	private void AnimateCrowd()
	{		
		GameObject go = GameObject.FindGameObjectWithTag("LevelsManager");
		if (go == null) return;
		texShiftManager = go.GetComponent<TexShiftManager>();
		
		texShiftManager.AddMaterial(crowdMaterials[0], 0.3f, new Vector2(0f, 0.5f), false);
		texShiftManager.AddMaterial(crowdMaterials[1], 0.3f, new Vector2(0f, -0.5f), false);
	}
	
	/// <summary>
	/// Looks up the scroller again with the same tag, so it works even if AnimateCrowd never ran.
	/// NewShot and OnReset call it.
	/// </summary>
	private void StopCrowd()
	{
		GameObject go = GameObject.FindGameObjectWithTag("LevelsManager");
		if (go == null) return;
		
		texShiftManager = go.GetComponent<TexShiftManager>();		
		texShiftManager.RemoveMaterial(crowdMaterials[0]);
		texShiftManager.RemoveMaterial(crowdMaterials[1]);		
	}
	
	private void PlayFireworks()
	{
		soundsManager.SendMessage("PlayFireworksSounds");		
		fireworks.Play();
	}
		
	/// <summary>
	/// Pays a flat 50 points with no combo multiplier and resets the combo.
	/// </summary>
	private void OnBackPlaneHit()
	{
			int points = 50;
			int newScore = score + points;
			CreateBigFlyer(points.ToString(), FloatingObjectsManager.FloatingObjectType.GOOD_SHOT);
			UpdateScore(newScore);
			
			comboCounter = 1;		
			UpdateCombo(comboCounter);
			
			soundsManager.SendMessage("PlayCrowdNoPoints");

	}
		
	private void OnBonusHit(FKBonusManager.BonusTypes bonusType)
	{
		Debug.Log("on bonus hit"+bonusType);
		switch (bonusType)
		{
			// Clamping to 3 matches NewShot, which swaps this bonus for currency when all three
			// balls are held.
			case FKBonusManager.BonusTypes.EXTRA_BALL:			
					ballCount ++;
					ballCount = Mathf.Clamp(ballCount, 0, 3);
					gameHUD.OnBallChanged(ballCount);
					soundsManager.SendMessage("PlayBonusBall");
					CreateSmallFlyer("+1 " + LocalizationsManager.replaceText("{flyer_extra_ball}"));
				break;
			case FKBonusManager.BonusTypes.TIME:
					// Gives 15 seconds, or 20 in time attack. Like a target hit, it can cancel a
					// pending Timeout.
					float bonusTime = 15f;
					if (gameType == GameTypes.TIME_ATTACK) bonusTime = 20f;
					gameplayTime += bonusTime;
					
					string flyerlabel = "+" + bonusTime + " " + LocalizationsManager.replaceText("{flyer_time_bonus}");
					
								
					if (gameOverType == GameOverTypes.Timeout) gameOverType = GameOverTypes.None;
					
					CreateSmallFlyer(flyerlabel);					
					
					soundsManager.SendMessage("PlayBonusTime");
				break;
			case FKBonusManager.BonusTypes.CURRENCY:					
					int currencyBonus = 200;	
					UpdateScore(score + currencyBonus);
					
					string moneyStr  = "+" + currencyBonus + " " + LocalizationsManager.replaceText("{flyer_bonus}");
					CreateSmallFlyer(moneyStr);					
					soundsManager.SendMessage("PlayBonusMoney", FloatingObjectsManager.FloatingObjectType.TEXT);
				break;			
		}
	}
	
	private void UpdateScore(int newScore)
	{
		score = newScore;		
		gameHUD.UpdateScore(score);
	}
	
	/// <summary>
	/// Random.Range with ints excludes its maximum, so an ordinary loss picks 0 to 2 and value 3 is
	/// kept for a tackle.
	/// </summary>
	private void RandomizeSadAnim()
	{
		if (playerTackled)
		{
			sadAnimType = 3;
		}
		else
		{
			sadAnimType = Random.Range(0, 3);
		}
	}
	
	/// <summary>
	/// Picks one of 0 to 5.
	/// </summary>
	private void RandomizeHappyAnim()
	{		
		happyAnimType = Random.Range(0, 6);
	}
		
	/// <summary>
	/// Because firstShot is still true, NewShot leaves gameState unchanged here. The first shot
	/// becomes aimable only when FirstBallReady sets PrepareShot.
	/// </summary>
	private void StartGameplay()
	{
        Debug.Log("start gameplay di gamemanager");
		levelsManager.ShuffleLevels();		
		NewShot(false);
	}
	
	private void InitializeSession()
	{
		switch (gameType)
		{
			case GameTypes.EASY:			
					gameplayTime = 150;
				break;
			case GameTypes.MEDIUM:			
					gameplayTime = 180;
				break;
			case GameTypes.TIME_ATTACK:			
					gameplayTime = 30;
				break;
		}		
	}

	/// <summary>
	/// Sets WaitStart so Update does nothing during the camera slideshow. ballCount is set to 3
	/// first and then overridden to 1 in SURVIVAL.
	/// </summary>
	private void NewSession()
	{		
		Debug.Log("NEW SESSION"+cameraManager);
		InitializeSession();
		gameOverType = GameOverTypes.None;
		ballCount = 3;
		
		if (gameType == GameTypes.SURVIVAL)
		{
			ballCount = 1;
		}
		
		score = 0;
		currentSessionShot = 0;
		comboCounter = 1;
		
		gameState = GameStates.WaitStart;
		
		repeatShot = false;
		firstShot = true;
		
		cameraManager.SendMessage("OnStartSlideShow");
		lastChancePlayed = false;
	}
	
	private void OnReset()
	{
		gameState = GameStates.WaitStart;
		repeatShot = false;
		firstShot = true;
		timeIsRed = false;		
		
		StopCrowd();
	}

	/// <summary>
	/// EASY and MEDIUM show progress such as "3/10". Time attack and survival show only the shot
	/// count.
	/// </summary>
	private void UpdateSession()
	{
		string updatedSessionStr = "";
		if (gameType != GameTypes.TIME_ATTACK && gameType != GameTypes.SURVIVAL)
		{
			updatedSessionStr = currentSessionShot + "/" + levelsManager.GetMaxLevel(gameType).ToString();
		}
		else
		{
			updatedSessionStr = currentSessionShot.ToString();
		}
		
		gameHUD.UpdateSession(updatedSessionStr);
	}
	
	/// <summary>
	/// A multiplier of 1 or less shows "-", and anything higher shows text such as "X4".
	/// </summary>
	private void UpdateCombo(int _comboCounter)
	{
		string comboStr = "X" + _comboCounter;
		if (_comboCounter <= 1)
		{
			comboStr = "-";
		}
		gameHUD.UpdateCombo(comboStr);
	}

	public GameHUD gameHUD;
	
	public LoadingPage LoadingPageUI;
	
	private void UpdateInterfacesFirstTime()
	{
		UpdateScore(score);
		UpdateSession();
		UpdateCombo(comboCounter);		
	}
	
	private void Freeze()
	{
		gameState = GameStates.WaitStart;
	}
	
	private void FirstBallReady()
	{	
		gameState = GameStates.PrepareShot;
	}
	
	/// <summary>
	/// Example with maxLevel 10: shot 13 gives ((13-1) % 10) + 1 = 3. Up to maxLevel the index
	/// equals currentSessionShot, which a repeat does not increment, so the same stage comes back.
	/// </summary>
	private void NewShot(bool repeat)
	{	
		Debug.Log("NEW SHOT"+repeat+" currentSessionShot "+currentSessionShot);
		if (!repeat) 
		{
			currentSessionShot ++;				
			UpdateSession();
			UpdateCombo(comboCounter);				
		}
				
		int levelIndex;				
		int maxLevel = levelsManager.GetMaxLevel(gameType);	

		if (currentSessionShot > maxLevel)
		{
			if (!repeat)
			{	
				levelIndex = ((currentSessionShot - 1) % maxLevel) + 1;
			}
			else
			{
				levelIndex = prevLevelIndex;
			}
		}
		else
		{
			levelIndex = currentSessionShot;
		}
		prevLevelIndex	= levelIndex;

		levelsManager.LoadStage(gameType, levelIndex);
		playerTackled = false;
			
		
		StageInfo stageInfo = levelsManager.GetStageInfo();
				
		LevelRoot.Instance.BroadcastMessage("OnSetup", stageInfo);
		// Later shots go straight to PrepareShot with an idle camera. The first shot stays in
		// WaitStart until FirstBallReady.
		if (!firstShot)
			gameState = GameStates.PrepareShot;
		
		
		
		if (stageInfo.BonusType == FKBonusManager.BonusTypes.EXTRA_BALL && ballCount == 3)
		{
			//se si è attivato un bonus extra ball, ma le palline sono già 3, ripieghiamo su currency bonus
			stageInfo.BonusType = FKBonusManager.BonusTypes.CURRENCY;
		}
					
		// Broadcast after the extra-ball substitution, so bonus receivers get the adjusted type.
		LevelRoot.Instance.gameObject.BroadcastMessage("OnSetupBonus", stageInfo);
							
		if (!firstShot)
		{
			cameraManager.SendMessage("OnIdleCamera");
		}
				
		if (ballCount == 1 && lastChancePlayed == false)
		{	
			lastChancePlayed = true;
		}

		StopCrowd();

		soundsManager.SendMessage("PlayCrowdClap", comboCounter);					
		
		if (!repeat) gameHUD.HideGhostArrow();			
		// Cleared last so every check above still sees the first-shot value.
		firstShot = false;			

		// The reminder popup shows once, and the flag is saved at once so it survives a restart.
		if (!PlayerData.FirstTutorialShown())
		{			
			uiManager2.PushPopup("PopupReminder");
			PlayerData.SetFirstTutorialShown();
			PlayerData.Save();
		}		
	}

	public NavBar NavBarInGame;
	public NavBar NavBarStartPage;
	
	
	/// <summary>
	/// Reached by SendMessage from LoadLevel after a game scene loads. The scene must contain
	/// objects tagged LevelsManager, MainCamera, Ball and GameManagers and one named Fireworks.
	/// FreezeAll is broadcast before NewSession resets the state.
	/// </summary>
	private void OnLevelStarted_Managers(StartLevelMessage message)
	{	
		LevelRoot.Instance.Initialize();
		
		LevelRoot.Instance.gameObject.BroadcastMessage("OnLevelStarted");	
		
		levelsManager = GameObject.FindGameObjectWithTag("LevelsManager").
											GetComponent<FKLevelsManager>();	
		
		cameraManager = GameObject.FindGameObjectWithTag("MainCamera").
											GetComponent<FKCameraManager>();	
		
		inputs = LevelRoot.Instance.GetComponent<FKInputs>();
		cameraStates = GameObject.FindGameObjectWithTag("MainCamera").
											GetComponent<CameraStates>();	
		ball = GameObject.FindGameObjectWithTag("Ball").GetComponent<FKBall>();
		fireworks = GameObject.Find("Fireworks").GetComponent<AnimEvents>().animation;
		soundsManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKSoundsManager>();		
		
		Debug.Log("--------------------------------------------------");
		Debug.Log("*-*-*-*-*-*-*-*- STARTING GAME *-*-*-*-*--*-*-*-*-");
		Debug.Log("--------------------------------------------------");
		
		LevelRoot.Instance.BroadcastMessage("FreezeAll");		
					
		NewSession();
		
		soundsManager.SendMessage("EnableIngameSounds", true);
		
	
		soundsManager.SendMessage("StopMusicSource");
		soundsManager.SendMessage("PlayBgSound");
		
		uiManager2.GoToPage("BlankPage");
        uiManager2.PushPopup("PopupTutorialSmall");
		
		NavBarInGame.gameObject.SetActive(true);
		NavBarInGame.HideMenuButton();
		NavBarInGame.HelpButton.State = Button.StateType.Normal;
	}

    private void OnStartPageStarted_Managers(StartLevelMessage message)
    {
		LevelRoot.Instance.Initialize();
        LevelRoot.Instance.BroadcastMessage("OnStartPageStarted", firstTimeInStartPage);
    }

    /// <summary>
    /// Does nothing on the reward, start or help pages or before the UI exists. On pause it brings
    /// an existing pause popup to the front instead of stacking a second one, and resuming is left
    /// to the player.
    /// </summary>
    private void OnApplicationPause( bool bPause )
    {
        if (uiManager2 == null || uiManager2.ActivePageName == null)
	        return;
        
        if (uiManager2.ActivePageName == "RewardPage" || uiManager2.ActivePageName == "StartPage" || uiManager2.ActivePageName == "HelpPage")
	        return;
        
        if( bPause )
        {
			if (!uiManager2.BringPopupToFront("PopupPause"))
	        	uiManager2.PushPopup("PopupPause");
        }
    }

    /// <summary>
    /// Switching to Shot first means a second request during the same shot is ignored.
    /// </summary>
    private void OnKickRequest()
    {
			if (gameState == GameStates.PrepareShot)
			{
				gameState = GameStates.Shot;
				LevelRoot.Instance.BroadcastMessage("OnKickRequest");
			}
    }

	/// <summary>
	/// Power scales ShootCharge linearly from 0.521 to 0.8382. A charge of 0.5 gives 0.521 + 0.5 ×
	/// 0.3172 = 0.6796.
	/// </summary>
	private void OnShoot()
	{
		FKBall.KickData kickData = new FKBall.KickData();		
		float minPower = 0.521f;
		float maxPower = 0.8382f;
		kickData.power = minPower + (inputs.ShootCharge * (maxPower - minPower)); 
		kickData.angle = 0f;		
		kickData.shootDir = cameraStates.ShootDir;

		//wind
		int windSpeed = (int)levelsManager.GetStageInfo().WindSpeed;
		int windDirection = (int)levelsManager.GetStageInfo().WindDirection;		
		
		int sign = 1;         
		float rotXAngle = 0f; //rotazione su x         
		
		// Directions 1 to 3 tilt by -28, 0 and 28 degrees with sign 1, and 4 to 6 repeat those
		// tilts with sign -1. Any other value keeps sign 1 with no tilt.
		switch (windDirection)
		{
			case 1:
				rotXAngle = -28f;					
				break;
			case 2:
				rotXAngle = 0f;
				break;
			case 3:
				rotXAngle = 28f;
				break;
			case 4:
				sign = -1;
				rotXAngle = -28f;
				break;
			case 5:
				sign = -1;
				rotXAngle = 0f;
				break;
			case 6:
				sign = -1;
				rotXAngle = 28f;
				break;
		}
			
			
		// Crossing up with the shot direction gives a horizontal vector at right angles to the
		// shot. It is rotated about world X and scaled by the whole-number wind speed, so a speed
		// of 0 gives no wind.
		Vector3 finalWind = Vector3.Cross(Vector3.up, kickData.shootDir);		
		finalWind = (Quaternion.Euler(rotXAngle, 0f, 0f) * finalWind) * windSpeed * sign;
		
		kickData.windForce = finalWind;		
		// Kept for LastKickData so other code can read the last kick.
		lastKickdata = kickData;
		
		LevelRoot.Instance.BroadcastMessage("OnKick", kickData);
	}	
	
	/// <summary>
	/// A ball that comes to rest leads to HandleNextShot 1.4 seconds later.
	/// </summary>
	private void OnBallStopped()
	{		
		float currentTime = TimeManager.Instance.MasterSource.TotalTime;
		nextBallTime = currentTime + 1.4f;
	}
	
	/// <summary>
	/// Runs once per shot from Update. It decides repeat versus advance, checks game-over rules by
	/// mode, then either broadcasts an ending or calls NewShot.
	/// </summary>
	private void HandleNextShot()
	{		
		int maxLevel = levelsManager.GetMaxLevel(gameType);
		
		if (ball.HitType == FKBall.HitTypes.target || ball.HitType == FKBall.HitTypes.backPlane)
		{
			repeatShot = false;		
			//check gameover puo' scattare solo se si e' colpito il bersaglio o backplane
			if (gameType != GameTypes.TIME_ATTACK && gameType != GameTypes.SURVIVAL)
			{
				// Half way is maxLevel × 0.5 truncated, so 10 gives shot 5 and 7 gives shot 3.
				// This path returns without calling NewShot or checking game over.
				if (currentSessionShot == (int)((float)maxLevel * .5f))
				{						
					UITextField uif = CreateTextFlyer(LocalizationsManager.replaceText("{flyer_half_way}"));
					uif.color = Color.yellow;
					uif.ApplyParameters();
					LevelRoot.Instance.gameObject.BroadcastMessage("OnHalfTimeCutScene");
					return;
				}
				else if (currentSessionShot >= maxLevel)
				{						
					gameOverType = GameOverTypes.Finished;
				}
			}
		}
		else
		{
			repeatShot = true;
		}		
		Debug.Log("************************************* maxLevel " + maxLevel + " currentSessionShot " + currentSessionShot);
		// In time attack, running out of time or balls counts as Finished, so the happy ending
		// plays.
		if (gameType == GameTypes.TIME_ATTACK && (gameOverType == GameOverTypes.NoBalls || gameOverType == GameOverTypes.Timeout))
		{
			gameOverType = GameOverTypes.Finished;			
		}
		else if (gameType == GameTypes.SURVIVAL && ballCount < 1)
		{
			if (currentSessionShot >= 5)
			{
				gameOverType = GameOverTypes.Finished;
			}
			else
			{
				gameOverType = GameOverTypes.NoBalls;
			}			
		}
		 
		switch (gameOverType)
		{
			case GameOverTypes.Finished:
					RandomizeHappyAnim();
					LevelRoot.Instance.gameObject.BroadcastMessage("OnFinished");			
				break;
			case GameOverTypes.NoBalls:
					RandomizeSadAnim();				
					LevelRoot.Instance.gameObject.BroadcastMessage("OnNoBalls");
				break;
			case GameOverTypes.Timeout:
					RandomizeSadAnim();
					LevelRoot.Instance.gameObject.BroadcastMessage("OnTimeout");
				break;
			case GameOverTypes.None:				
					NewShot(repeatShot);
				break;			
		}
	}
	
	/// <summary>
	/// Needs an object tagged GameManagers holding both localization components. Both this object
	/// and the LocalizationUtils object are registered as localization listeners.
	/// </summary>
	void Awake()
	{
		PlayerData.Load();
		Localization = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<LocalizationUtils>();
		LocalizationsManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<LocalizationsManager>();
		LocalizationsManager.initialize();
		LocalizationsManager.listeners.Add(gameObject);
		LocalizationsManager.listeners.Add(Localization.gameObject);
	}
	
	public void UiLoaded()
	{
		uiLoaded = true;
	}

	private bool uiLoaded = false;
	/// <summary>
	/// Waits until the "ui" scene can be streamed and loads it additively. It waits one more frame
	/// when UiLoaded has not yet been called, and another frame before fetching UIManager2 and
	/// showing the start page.
	/// </summary>
	IEnumerator Start()
	{
		uiLoaded = false;
		while (!Application.CanStreamedLevelBeLoaded ("ui"))
			yield return new WaitForEndOfFrame();	
		
		Application.LoadLevelAdditive("ui");
		if (!uiLoaded)
			yield return new WaitForEndOfFrame();
		
		yield return new WaitForEndOfFrame();

		uiManager2 = Manager<UIManager2>.Get();
		uiManager2.GoToPage("StartPage");
        
        OnStartPageStarted_Managers(new StartLevelMessage(0, false));
	}
	
	/// <summary>
	/// The chosen scene index is saved to PlayerData and then read back to build the load message.
	/// </summary>
	public void StartGame( GameTypes eType )
	{
        GameType = eType;
        FKSoundsManager soundsManager = Manager<FKSoundsManager>.Get();
        soundsManager.SendMessage( "PlayClick" );

        PlayerData.SetCurrentScene( Random.Range( 0, LevelNames.Length ) );
        PlayerData.Save();
        
        NavBarStartPage.gameObject.SetActive(false);
        
        uiManager2.GoToPage("LoadingPage");		
        
        var kMessage = new StartLevelMessage(PlayerData.GetCurrentScene(), false);
        LoadLevelAsync(kMessage);		
        
	}

    /// <summary>
    /// Outside the "startup" scene, it loads that scene and lets LoadLevel show the start page.
    /// Inside it, the page is shown and the start-page broadcast sent at once.
    /// </summary>
    public void ReturnToStartPage()
    {
		LevelRoot.Instance.BroadcastMessage("OnReset");
		
        firstTimeInStartPage = false;
        
		if (!Application.loadedLevelName.Equals("startup"))
		{
        	uiManager2.GoToPage("BlankPage");    
			
			LoadLevelAsync("startup");
		}
		else
		{
			uiManager2.GoToPage("StartPage");
        	LevelRoot.Instance.BroadcastMessage("OnStartPageStarted", firstTimeInStartPage);			
		}		
    }

	public void ShowReward()
	{
        uiManager2.GoToPage("RewardPage");
        NavBarInGame.HelpButton.State = Button.StateType.Disabled;
        NavBarInGame.ShowMenuButton();
    }

    /// <summary>
    /// Called when the slideshow is skipped with space, and it is public for other callers. It pops
    /// the front popup before switching to the HUD.
    /// </summary>
    public void StartGameplaySession()
    {
        uiManager2.PopPopup();
        uiManager2.GoToPage("GameHUD");
        StartGameplay();		
        LevelRoot.Instance.BroadcastMessage("OnPrepareFirstShot");        
    }
		
	/// <summary>
	/// Broadcasts the ending directly and leaves gameOverType and score untouched.
	/// </summary>
	public void CheatEndGood(int happyAnim)
	{
		happyAnimType = happyAnim;
		LevelRoot.Instance.gameObject.BroadcastMessage("OnFinished");			
	}
	
	public void CheatEndBad(int sadAnim)
	{
		sadAnimType = sadAnim;
		LevelRoot.Instance.gameObject.BroadcastMessage("OnTimeout");
	}

    /// <summary>
    /// Space skips the slideshow. P opens the pause popup, brings it forward if it is buried in the
    /// stack, or closes it if it is already in front.
    /// </summary>
    void UpdateInput()
    {
        if (cameraManager == null)
            return;
            
		if (cameraManager.CamState == FKCameraManager.CamStates.slideshow && Input.GetKeyUp("space"))
        {
			// skip slideshow
			StartGameplaySession();			
        }
		
		if ((uiManager2.ActivePageName.Equals("GameHUD") || cameraManager.CamState == FKCameraManager.CamStates.slideshow) 
				&& Input.GetKeyDown(KeyCode.P))          
        {
			if (uiManager2.IsPopupInStack("PopupPause"))
			{
				if ("PopupPause" == uiManager2.FrontPopup.name)
				{
	                uiManager2.PopPopup();				                                    				
				}
				else
				{
					uiManager2.BringPopupToFront("PopupPause");
				}
			}
			else
			{
				uiManager2.PushPopup("PopupPause");				
			}				                                    
        }
    }

	/// <summary>
	/// The string overload passes a null message, so LoadLevel will not send
	/// OnLevelStarted_Managers after loading.
	/// </summary>
	public void LoadLevelAsync(StartLevelMessage kMessage)
	{
		StartCoroutine(LoadLevel(LevelNames[kMessage.levelIndex], kMessage));
	}
	
	public void LoadLevelAsync( string strLevelName ) 
	{
        StartCoroutine(LoadLevel(strLevelName, null));
	}	
	
	public Fader fader = null;
	
	/// <summary>
	/// Shows stream progress on the loading page while waiting. Only the "startup" scene fades out
	/// first, and both paths fade in at the end.
	/// </summary>
	IEnumerator LoadLevel(string name, StartLevelMessage kMessage )
	{
		float startLoadingTime = Time.realtimeSinceStartup;

		if (name == "startup")
		{
			fader.StartFadeOut(1f, -1f);
		}
				
		while (!Application.CanStreamedLevelBeLoaded (name))
		{
			float streamPerc = Application.GetStreamProgressForLevel(name);
			
			
			if (LoadingPageUI == null)
			{
				LoadingPageUI = GameObject.FindWithTag("Modal_UI").GetComponent<LoadingPage>();
			}				
			LoadingPageUI.LoadingTextNum.text = streamPerc.ToString();
			yield return new WaitForEndOfFrame();
		}
		
		//folder root removed from the loaded level
		uiManager2.transform.parent = null;	
		//managers folder
		GameObject.FindGameObjectWithTag("Managers").transform.parent = null;		
	
		AsyncOperation ao = Application.LoadLevelAsync(name);
		while (!ao.isDone)
			yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		if (!name.Equals("startup"))
		{				
			gameState = FKGameManager.GameStates.WaitStart;		
			// Game scenes take at least 4 seconds of real time from the start of loading. If
			// loading took 1.5 seconds, it waits 2.5 more.
			while ((Time.realtimeSinceStartup - startLoadingTime) < 4f)
				yield return new WaitForEndOfFrame();
		}
					
		if (name.Equals("startup"))
		{			
			uiManager2.GoToPage("StartPage");
			NavBarInGame.HideMenuButton();
			NavBarInGame.gameObject.SetActive(false);
			NavBarStartPage.gameObject.SetActive(true);
			LevelRoot.Instance.BroadcastMessage("OnStartPageStarted", firstTimeInStartPage);
		}
		else if(kMessage != null)
		{
			GameObject.FindGameObjectWithTag("GameManagers").SendMessage("OnLevelStarted_Managers",kMessage);
		}		
		fader.StartFadeIn(1f, 1f);
	}
	
	/// <summary>
	/// Needs an "animation" child holding textField, textFieldNumber and textFieldStroke. Types
	/// other than the three handled keep their default colours and an empty title.
	/// </summary>
	public void CreateBigFlyer(string strScoreText, FloatingObjectsManager.FloatingObjectType eType)
	{
		FloatingObjectsManager	floatingObjectsManager = Manager<FloatingObjectsManager>.Get();		
		GameObject flyer = null;
		flyer = floatingObjectsManager.AddFloatingObject(eType);		
		Transform myChild = flyer.transform.FindChild("animation").transform;
		UITextField textFieldText = myChild.FindChild("textField").GetComponent<UITextField>();
		UITextField textFieldNumber = myChild.FindChild("textFieldNumber").GetComponent<UITextField>();
		UITextField textFieldStroke = myChild.FindChild("textFieldStroke").GetComponent<UITextField>();
		
		textFieldNumber.text = strScoreText;
		string strTitle = string.Empty;
		
		if (eType == FloatingObjectsManager.FloatingObjectType.GOOD_SHOT)
		{			
			textFieldText.color = FloatingObjectsManager.GoodShotColor;
			textFieldNumber.color = FloatingObjectsManager.GoodShotColor;
			textFieldStroke.color = FloatingObjectsManager.GoodShotColorStroke;
			strTitle = LocalizationsManager.replaceText("{flyer_good}");
		}
		else if (eType == FloatingObjectsManager.FloatingObjectType.GREAT_SHOT)
		{			
			textFieldText.color = FloatingObjectsManager.GreatShotColor;		
			textFieldNumber.color = FloatingObjectsManager.GreatShotColor;	
			textFieldStroke.color = FloatingObjectsManager.GoodShotColorStroke;
			strTitle = LocalizationsManager.replaceText("{flyer_great}");
		}	
		else if (eType == FloatingObjectsManager.FloatingObjectType.PERFECT_SHOT)
		{			
			textFieldText.color = FloatingObjectsManager.PerfectShotColor;			
			textFieldNumber.color = FloatingObjectsManager.PerfectShotColor;	
			textFieldStroke.color = FloatingObjectsManager.PerfectShotColorStroke;
			strTitle = LocalizationsManager.replaceText("{flyer_perfect}");
		}
				
		textFieldText.text = strTitle;
		textFieldStroke.text = strTitle;
		
		textFieldText.ApplyParameters();
		textFieldNumber.ApplyParameters();
		textFieldStroke.ApplyParameters();
	}
	
	/// <summary>
	/// Stacks small flyers downward by half the flyer's height for each one found beyond the first.
	/// With 3 found it moves down two offsets, and with 1 it stays put.
	/// </summary>
	public void CreateSmallFlyer(string strText)
	{
		FloatingObjectsManager	floatingObjectsManager = Manager<FloatingObjectsManager>.Get();		
		GameObject flyer = null;
		flyer = floatingObjectsManager.AddFloatingObject(FloatingObjectsManager.FloatingObjectType.SMALL);		
		UITextField uitf = flyer.GetComponentInChildren<UITextField>();		
		uitf.color = FloatingObjectsManager.GreatShotColor;		
		uitf.text = strText;				
					
		int smallFlyersCount = GameObject.FindGameObjectsWithTag("Flyer_SMALL").Length;
		float smallFlyerOffset = flyer.transform.localScale.y / 2;
			
		if (smallFlyersCount > 0)			
			flyer.transform.position = new Vector3(flyer.transform.position.x, flyer.transform.position.y - smallFlyerOffset * smallFlyersCount + smallFlyerOffset, flyer.transform.position.z);
	}
	
	/// <summary>
	/// Returns the main text field so callers can recolour it and call ApplyParameters themselves,
	/// as HandleNextShot does. This method does not call it.
	/// </summary>
	public UITextField CreateTextFlyer(string strText)
	{
		FloatingObjectsManager	floatingObjectsManager = Manager<FloatingObjectsManager>.Get();		
		GameObject flyer = null;
		flyer = floatingObjectsManager.AddFloatingObject(FloatingObjectsManager.FloatingObjectType.TEXT);		
		
		Transform myChild = flyer.transform.FindChild("animation").transform;
		UITextField textFieldText = myChild.FindChild("textField").GetComponent<UITextField>();		
		UITextField textFieldStroke = myChild.FindChild("textFieldStroke").GetComponent<UITextField>();
		
		textFieldText.text = strText;
		textFieldStroke.text = strText;
		return textFieldText;
				
	}
	
	//stadium flashes
	public StadiumFlashesCategory FlashesCategory = StadiumFlashesCategory.VIEWZONE_ONLY;
	public StadiumFlashesSpeed FlashesSpeed = StadiumFlashesSpeed.NONE;
                     
	/// <summary>
	/// Both values count Update frames, not seconds.
	/// </summary>
	private int m_iFlashTimer = 0;
	private int m_iFlashDelay = 100;                     
                     
	/// <summary>
	/// Flashes and input run every frame. Everything after the WaitStart check stops while waiting
	/// to start.
	/// </summary>
	void Update()
	{	
		UpdateStadiumFlashes();
		UpdateInput();
		
		float currentTime = TimeManager.Instance.MasterSource.TotalTime;
		if (firstFrame)
		{
			firstFrame = false;
		}
		
		if (gameState == GameStates.WaitStart) return;
		
		// Cleared before the call, so HandleNextShot runs only once for each scheduled time.
		if (nextBallTime > 0 && currentTime > nextBallTime)
		{
			nextBallTime = -1f;
			HandleNextShot();
		}
		
		// The clock runs only in time attack while no game over is set and the camera is not in
		// the half-time or happy state.
		if (gameOverType == GameOverTypes.None && gameType == GameTypes.TIME_ATTACK 
				&& cameraManager.CamState != FKCameraManager.CamStates.halfTime
				&& cameraManager.CamState != FKCameraManager.CamStates.happy )
		{
			gameplayTime -= TimeManager.Instance.MasterSource.DeltaTime;
			if (gameplayTime <= 0)
			{
				gameplayTime = 0f;
				Debug.Log("TIME OUT!!");
				soundsManager.PlayTimesUpSnd();
				string flyer_time_end = LocalizationsManager.replaceText("{flyer_time_up}");
				
				CreateTextFlyer(flyer_time_end);
				gameOverType = GameOverTypes.Timeout;
			}
			
			if (gameplayTime <= 11 && !timeIsRed)
			{
				timeIsRed = true;
				hurryupTimeCounter = 10;
			}
			if (gameplayTime > 11 && timeIsRed)
			{
				timeIsRed = false;
				hurryupTimeCounter = -1;
			}
			
			gameHUD.UpdateTime(gameplayTime, timeIsRed);

			// Ticks once per whole second below 10. At 9.9 seconds (int)9 is below 10, so it ticks
			// and the counter becomes 9. The last tick sets the counter to 0, which stops further
			// ticks.
			if (hurryupTimeCounter > 0 && (int)gameplayTime < hurryupTimeCounter)
			{
				hurryupTimeCounter = (int)gameplayTime;
				soundsManager.PlayTicSound();
			}
		}
		
		// A timeout while aiming ends at once. During a shot it waits for HandleNextShot, and
		// setting HappySad keeps this from firing again.
		if (gameOverType == GameOverTypes.Timeout && gameState == GameStates.PrepareShot)
		{				
			Debug.Log("TIME OUT AIMING");			
			RandomizeSadAnim();
			LevelRoot.Instance.gameObject.BroadcastMessage("OnTimeout");
			gameState = GameStates.HappySad;
		}
	}
	
	void UpdateStadiumFlashes()
	{
		if (FlashesSpeed == StadiumFlashesSpeed.NONE)
			return;
		
		if (++m_iFlashTimer <= m_iFlashDelay)
			return;
		
		m_iFlashTimer = 0;		
		m_iFlashDelay = CalculateNextFlashDelay();
		
		if (FlashesCategory == StadiumFlashesCategory.ALL_STADIUM)
		{
			GameObject[] arrFx = GameObject.FindGameObjectsWithTag("FxStadiumFlash");
			if (arrFx.Length > 0)
			{
				int iRandomIndex = Random.Range(0, arrFx.Length);
				ParticleSystem particle = arrFx[iRandomIndex].GetComponent<ParticleSystem>();
				particle.Play();
			}
		} 
		else {
			GameObject[] arrFx = GameObject.FindGameObjectsWithTag("FxStadiumFlashInView");
			if (arrFx.Length > 0)
			{
				// In view-zone mode, fewer visible emitters mean a longer gap, because integer 60
				// divided by the count is added. With 4 emitters the delay grows by 15 frames, and
				// above 60 emitters it grows by nothing.
				m_iFlashDelay = m_iFlashDelay + 60 / arrFx.Length;
				int iRandomIndex = Random.Range(0, arrFx.Length);
				ParticleSystem particle = arrFx[iRandomIndex].GetComponent<ParticleSystem>();
				particle.Play();
			}
		}
					
	}
	
	/// <summary>
	/// Returns the speed's base delay plus a random extra below that base, so NORMAL gives 25 to 49
	/// frames. NONE would give 0, but UpdateStadiumFlashes returns before calling this.
	/// </summary>
	int CalculateNextFlashDelay()
	{
		int iTimeOut = 0;
		if (FlashesSpeed == StadiumFlashesSpeed.LOW)
		{			
			iTimeOut = 50; 
		}
		else if (FlashesSpeed == StadiumFlashesSpeed.NORMAL)
		{			
			iTimeOut = 25; 
		}
		else if (FlashesSpeed == StadiumFlashesSpeed.HIGH)
		{			
			iTimeOut = 12;
		}
		else if (FlashesSpeed == StadiumFlashesSpeed.VERY_HIGH)
		{			
			iTimeOut = 8;
		}
		else if (FlashesSpeed == StadiumFlashesSpeed.SUPER)
		{			
			iTimeOut = 3;
		}	
		
		iTimeOut = iTimeOut + Random.Range(0, iTimeOut);
		return iTimeOut;
	}
}
