/*
 * Drives an in-game HUD from game events: ball icons, the distance to the object tagged "Door",
 * and score, time, session, combo and wind text, plus a rotated wind arrow and a power bar with a
 * marker for the previous shot. Awake registers the component with FKGameManager and caches the
 * marker's starting x. OnEnter picks which panels show for the game type, and OnSetup refreshes
 * wind, distance and the marker for each stage. OnPowerCharging stores the last charge for the
 * next OnSetup. OnBallChanged and Update share ballFailedCrossTime to show a cross over a lost
 * ball for about one second.
 */
using UnityEngine;
using SBS.Core;
public class GameHUD : MonoBehaviour
{
	public GameObject ball1 = null;
	public GameObject ball2 = null;
	public GameObject ball3 = null;
	public GameObject ballFailedCross = null;
	public GameObject distanceBg = null;
	public GameObject tfDistance = null;
	public GameObject targetScoreBg = null;
	public GameObject tfTargetScoreLabel = null;
	public GameObject tfTargetScore = null;
	public GameObject tfScoreLabel = null;
	public GameObject tfScore = null;
	public GameObject timeBg = null;
	public GameObject tfTimeLabel = null;
	public GameObject tfTime = null;
	public GameObject tfSessionLabel = null;
	public GameObject tfSession = null;
	public GameObject tfComboLabel = null;
	public GameObject tfCombo = null;
	public GameObject tfWindLabel = null;
	public GameObject tfWindValue = null;
	public GameObject windArrow = null;
	public GameObject tfFailsLabel = null;
	public GameObject failsBg = null;
	public GameObject tfPowerLabel = null;
	public GameObject power = null;
	public GameObject powerArrow = null;
	public GameObject powerArrowPrev = null;
	/// <summary>
	/// Starting x of the ghost marker, cached in Awake; OnSetup always offsets from it, so repeated
	/// setups do not drift.
	/// </summary>
	float prevPowerArrowInitialPosX ;
	float maxPowerScale = 34.23911f;
	
	float prevShotPower = 0.0f;
	
	/// <summary>
	/// Ball count the icons currently reflect; OnBallChanged compares the new count against it to
	/// decide whether to show the loss cross.
	/// </summary>
	int balls = 3;
	
	bool timeIsRed = false;
	
	/// <summary>
	/// Time the lost-ball cross appeared; -1 means no cross is pending, and Update only acts on
	/// positive values.
	/// </summary>
	float ballFailedCrossTime = -1.0f;

	void Awake()
	{
		FKGameManager fkGameMan = Manager<FKGameManager>.Get();
		fkGameMan.gameHUD = this;
		// Read here, before any OnSetup has moved the marker, so the base position holds no
		// earlier shot's offset.
		prevPowerArrowInitialPosX = powerArrowPrev.transform.localPosition.x;
		ResetPowerBar();
	}
	
	void ResetPowerBar()
	{
		// Collapses the bar to zero height and puts the arrow at the bar's base y.
		power.transform.localScale = new Vector3(power.transform.localScale.x, 0.0f, 1.0f);
		powerArrow.transform.localPosition = new Vector3( powerArrow.transform.localPosition.x, power.transform.localPosition.y, 0.0f);
	}
	
	void OnSetup(StageInfo kStageInfo)
	{
		Debug.Log("ONSETUP GameHUD ");
		FKGameManager fkGameMan = Manager<FKGameManager>.Get();

		Quaternion arrowRot =  new Quaternion();
		// Codes 1 to 3 rotate clockwise by 45, 90 and 135 degrees, and codes 4 to 6 rotate
		// counterclockwise by the same steps; any other code keeps the default-constructed
		// quaternion.
		switch((int)kStageInfo.WindDirection)
		{
			case 1:
				arrowRot =  Quaternion.AngleAxis( -45f, Vector3.forward );
				break;
			case 2:
				arrowRot =  Quaternion.AngleAxis( -90f, Vector3.forward );
				break;
			case 3:
				arrowRot =  Quaternion.AngleAxis( -135f, Vector3.forward );
				break;
			case 4:
				arrowRot =  Quaternion.AngleAxis( 45f, Vector3.forward );
				break;
			case 5:
				arrowRot =  Quaternion.AngleAxis( 90f, Vector3.forward );
				break;
			case 6:
				arrowRot =  Quaternion.AngleAxis( 135f, Vector3.forward );
				break;
		}
		
		windArrow.transform.rotation = arrowRot;
		powerArrowPrev.SetActive(!fkGameMan.FirstShot);
		
		if(!fkGameMan.FirstShot)
		{
			// Shifts the marker left by a quarter of the last stored charge, e.g. a charge of 0.8
			// places it 0.2 units left of its cached start.
			powerArrowPrev.transform.localPosition = new Vector3(prevPowerArrowInitialPosX - prevShotPower * 0.25f, powerArrow.transform.localPosition.y, 0.0f);
		}	
		
		ResetPowerBar();
		
		tfWindValue.GetComponent<UITextField>().text = kStageInfo.WindSpeed.ToString();
		
		// Calculate the distance
		Vector3 tfdPosition = new Vector3( kStageInfo.PlayerPosition.x, 0.0f, kStageInfo.PlayerPosition.z);
		GameObject doorObj = GameObject.FindGameObjectWithTag("Door");
		Vector3 doorPosition = new Vector3( doorObj.transform.position.x, 0.0f, doorObj.transform.position.z);
		
		// Height is zeroed on both points, so only ground distance counts; e.g. 20 units becomes
		// 21.87 after scaling, truncated to "21 yds".
		float distance = (doorPosition - tfdPosition).magnitude;
	
		// Hidden on the first shot; FirstBallReady shows it later.
		distanceBg.SetActive(!fkGameMan.FirstShot);
		tfDistance.SetActive(!fkGameMan.FirstShot);
		tfDistance.GetComponent<UITextField>().text = ((int)(distance * 1.0936133f)).ToString() + " yds";
	}
	
	void FirstBallReady()
	{
		distanceBg.SetActive(true);
		tfDistance.SetActive(true);
	}
	
	void OnKick(FKBall.KickData kickData)
	{
		distanceBg.SetActive(false);
		tfDistance.SetActive(false);
	}

	void OnFinished()
	{
		distanceBg.SetActive(false);
		tfDistance.SetActive(false);
	}
	
	void OnPlayerTackled()
	{
		distanceBg.SetActive(false);
		tfDistance.SetActive(false);
	}
	
	void OnPowerCharging(float powerCharge)
	{
		// Keeps the bar and arrow within their range even if the incoming charge overshoots 0 to
		// 1.
		powerCharge = Mathf.Clamp01(powerCharge);
		
		// Height scales linearly: a charge of 0.5 gives a y scale of about 17.12 and lifts the
		// arrow 0.83 above the bar's base.
		power.transform.localScale = new Vector3(power.transform.localScale.x, powerCharge * maxPowerScale, 1.0f);
		powerArrow.transform.localPosition = new Vector3( powerArrow.transform.localPosition.x, power.transform.localPosition.y + powerCharge * 1.66f, 0.0f);
		
		// Kept for the next OnSetup, which places the ghost marker from it.
		prevShotPower = powerCharge;
	}
	
	public void HideGhostArrow()
	{
		powerArrowPrev.SetActive(false);
	}
	
	public void UpdateSession(string text)
	{
		tfSession.GetComponent<UITextField>().text = text;
	}
	
	public void UpdateCombo(string text)
	{
		tfCombo.GetComponent<UITextField>().text = text;
	}
	
	public void UpdateTime(float gameplayTime, bool isRed)
	{
		UITextField timeLabel = tfTime.GetComponent<UITextField>();
		
		timeLabel.text = gameplayTime.MillisecondsToTime(false);
		// Colour and ApplyParameters run only when the red state flips; other calls change just
		// the text.
		if (timeIsRed != isRed)
		{
			timeIsRed = isRed;
			timeLabel.color = isRed ? Color.red : Color.white;
			timeLabel.ApplyParameters();
		}
	}
	
	public void UpdateScore(int score)
	{
		tfScore.GetComponent<UITextField>().text = score.ToString();
	}

	void OnEnter(UIPage kPage)
	{
		Debug.Log("[ UI ] : ---------------------------- > GameHUD::OnEnter");	
		
		FKGameManager fkGameMan = Manager<FKGameManager>.Get();
		
		FKSoundsManager fkSoundManager = Manager<FKSoundsManager>.Get();
		// Music starts on entering, and OnExit stops all sources.
		fkSoundManager.SendMessage("PlayIngameMusic");
		
		distanceBg.SetActive(false);
		tfDistance.SetActive(false);
		
		// Survival starts with one ball icon and every other type with three; balls is set to
		// match, so OnBallChanged compares against what is shown.
		if(fkGameMan.GameType == FKGameManager.GameTypes.SURVIVAL)
		{
			ball1.SetActive(true);
			ball2.SetActive(false);
			ball3.SetActive(false);
			balls = 1;
		}
		else
		{
			ball1.SetActive(true);
			ball2.SetActive(true);
			ball3.SetActive(true);
			balls = 3;
		}
		ballFailedCross.SetActive(false);
		
		// The target panel shows only for EASY and MEDIUM, with the value taken from PlayerData
		// for that type.
		bool targetScoreIsActive = fkGameMan.GameType == FKGameManager.GameTypes.EASY || fkGameMan.GameType == FKGameManager.GameTypes.MEDIUM;
		
		targetScoreBg.SetActive(targetScoreIsActive);
		tfTargetScoreLabel.SetActive(targetScoreIsActive);
		tfTargetScore.SetActive(targetScoreIsActive);
		if(targetScoreIsActive)
		{
			fkGameMan.Localization.AddTranslationText(tfTargetScoreLabel.GetComponent<UITextField>(), "{reward_hud_target_score}");
			
			if(fkGameMan.GameType == FKGameManager.GameTypes.EASY)
				tfTargetScore.GetComponent<UITextField>().text = PlayerData.EASY_TARGETSCORE.ToString();
			else
				tfTargetScore.GetComponent<UITextField>().text = PlayerData.MEDIUM_TARGETSCORE.ToString();
		}
		
		fkGameMan.Localization.AddTranslationText(tfScoreLabel.GetComponent<UITextField>(), "{hud_score}");
		tfScore.GetComponent<UITextField>().text = "0";
		
		bool timeIsActive = fkGameMan.GameType == FKGameManager.GameTypes.TIME_ATTACK;
		
		timeBg.SetActive(timeIsActive);
		tfTimeLabel.SetActive(timeIsActive);
		tfTime.SetActive(timeIsActive);
		
		if(timeIsActive)
		{
			fkGameMan.Localization.AddTranslationText(tfTimeLabel.GetComponent<UITextField>(), "{hud_time}");
			tfTime.GetComponent<UITextField>().text = fkGameMan.GameplayTime.MillisecondsToTime(false);
		}
		
		fkGameMan.Localization.AddTranslationText(tfSessionLabel.GetComponent<UITextField>(), "{hud_session}");
		tfSession.GetComponent<UITextField>().text = "-";
		
		fkGameMan.Localization.AddTranslationText(tfComboLabel.GetComponent<UITextField>(), "{hud_combo}");
		tfCombo.GetComponent<UITextField>().text = "0";
		
		fkGameMan.Localization.AddTranslationText(tfWindLabel.GetComponent<UITextField>(), "{hud_win}");
		tfWindValue.GetComponent<UITextField>().text = "-";
		
		fkGameMan.Localization.AddTranslationText(tfFailsLabel.GetComponent<UITextField>(), "{hud_fails}");
		
		fkGameMan.Localization.AddTranslationText(tfPowerLabel.GetComponent<UITextField>(), "{hud_power}");

		// Drops any cross left pending from an earlier session, so Update will not fire it.
		ballFailedCrossTime = -1.0f;
		
		UpdateTime(fkGameMan.GameplayTime, false);
	}
	
	void OnExit(UIPage kPage)
	{
		Debug.Log("[ UI ] : ---------------------------- > GameHUD::OnExit");	
		
		FKSoundsManager fkSoundManager = Manager<FKSoundsManager>.Get();
		fkSoundManager.SendMessage("StopAllSources");
	}
	
	/// <summary>
	/// Visibility comes from the balls field, so that field must hold the wanted count before this
	/// runs.
	/// </summary>
	void UpdateBalls(int _balls)
	{
		ball1.SetActive(balls >= 1);
		ball2.SetActive(balls >= 2);
		ball3.SetActive(balls >=3);
	}
	
	public void OnBallChanged(int _balls)
	{
		ballFailedCrossTime = -1.0f;
		
		// On a loss, the cross moves to the y of the icon being removed (a drop to 2 marks ball3)
		// and is timestamped, while the icons stay until Update; a gain or an equal count updates
		// the icons at once.
		if(balls > _balls)
		{
			if(_balls == 2)
			{
				ballFailedCross.transform.position = new Vector3(ballFailedCross.transform.position.x, ball3.transform.position.y, ballFailedCross.transform.position.z);
			}
			else if(_balls == 1)
			{
				ballFailedCross.transform.position = new Vector3(ballFailedCross.transform.position.x, ball2.transform.position.y, ballFailedCross.transform.position.z);
			}
			else if(_balls == 0)
			{
				ballFailedCross.transform.position = new Vector3(ballFailedCross.transform.position.x, ball1.transform.position.y, ballFailedCross.transform.position.z);
			}
			
			ballFailedCrossTime = TimeManager.Instance.MasterSource.TotalTime;
		}
		else
		{
			balls = _balls;
			UpdateBalls(_balls);	
		}
			
		// True only in the loss branch, because the other branch has already set balls to the new
		// count.
		ballFailedCross.SetActive(balls > _balls);
		
		// Stored after the comparison, so Update later trims the icons to this count.
		balls = _balls;
		

	}
	
	void Update()
	{
		
		// Example: the cross appears at total time 10.0; once time passes 11.0, the icons drop to
		// the stored count and the cross hides.
		if(ballFailedCrossTime > 0.0f && ((TimeManager.Instance.MasterSource.TotalTime - ballFailedCrossTime) > 1.0f))
		{
			ballFailedCrossTime = -1.0f;
			UpdateBalls(balls);
			ballFailedCross.SetActive(false);
		}
	}
}
