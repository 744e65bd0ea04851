/*
 * Owns the gameplay sound channels: Awake adds one AudioSource per category to this object, and
 * each play method loads a clip into its channel and plays it through SoundsManager. In-game
 * effects such as bonuses, crowd and kicks play only while EnableIngameSounds has turned them on,
 * while menu, music and jingle sounds ignore that switch. Music clips share musicSource, while the
 * start-page tune runs on postSource and Update swaps to the off-game loop when it ends. Update
 * also fades the intro loop out after FadeIntro.
 */
using UnityEngine;
using DALTETEC.Core;

public class FKSoundsManager : Manager<FKSoundsManager>
{
	public AudioClip popup, click, perfectClip, greatClip, goodClip, balloonPlayerClip, bonusBall, bonusTime, bonusMoney, crowdClap, crowdGeneric,fireworks, kickBallFired, startPageMusic, offgameMusic, ingameMusic, jinglePos, jingleNeg, post, intro, ticSnd, balloonExplosionSnd, balloonBouncingSnd, timesUpSnd, clickKickSnd, tackledSnd;
	
	public AudioClip[] happyAnimClip, sadAnimClip, comboClip, crowdBallOut, crowdCombo, crowdExult, crowdNoPoints, kickBall;

	protected AudioSource musicSource, logSource, introSource, bonusSource, comboCrowdSource, comboSource, crowdSource, playersAnimSource, fireworksSource, postSource, ticSource, crowdGenericSource;

	protected float fadeSource, fadeTarget, bgStartPitch, loudTimer = 0, loudInterval;

	protected bool ingameSoundsEnabled = false;
	
	protected float fadeStartTime = -1;

	protected FKGameManager gameManager;
	protected bool firstTime = true;
	
	protected bool fadeIntro = false;
	
	protected bool startPageMusicOn = false;
	
	void PlayPopup ()
	{
		logSource.clip = popup;
		SoundsManager.Instance.PlaySource(logSource);
	}

	public void PlayClickKickSnd()
	{
		logSource.clip = clickKickSnd;
		SoundsManager.Instance.PlaySource(logSource);
	}
	
	public void PlayBalloonExplosionSnd()
	{
		logSource.clip = balloonExplosionSnd;
		SoundsManager.Instance.PlaySource(logSource);
	}
	
	/// <summary>
	/// Seconds of master time when the bouncing sound last played; the -1 start lets the first
	/// bounce play once total time passes 1.
	/// </summary>
	private float balloonBouncingSndTime = -1;
	public void PlayBalloonBouncingSnd()
	{
		// Throttles bouncing to one sound per 2 seconds: a bounce at 5.0 after one at 3.5 is
		// silent, one at 5.6 plays.
		if (TimeManager.Instance.MasterSource.TotalTime - balloonBouncingSndTime > 2)
		{
			logSource.clip = balloonBouncingSnd;
			SoundsManager.Instance.PlaySource(logSource);
			balloonBouncingSndTime = TimeManager.Instance.MasterSource.TotalTime;
		}
	}
	
	public void PlayTimesUpSnd()
	{
		logSource.clip = timesUpSnd;
		SoundsManager.Instance.PlaySource(logSource);
	}
	
	public void PlayTackledSnd()
	{
		logSource.clip = tackledSnd;
		SoundsManager.Instance.PlaySource(logSource);
	}
	
	public void PlayTicSound ()
	{
		ticSource.clip = ticSnd;
		SoundsManager.Instance.PlaySource(ticSource);
	}

	void PlayClick ()
	{
		logSource.clip = click;
		SoundsManager.Instance.PlaySource(logSource);
	}

	/// <summary>
	/// A perfect hit plays perfectClip, any other hit greatClip, both on logSource, which is shared
	/// with clicks and popups.
	/// </summary>
	void OnTargetHit (bool perfect)
	{
		if (perfect) 
		{
			logSource.clip = perfectClip;
		
		}
		else
		{
			logSource.clip = greatClip;  
		}
		SoundsManager.Instance.PlaySource(logSource);
	}

	void OnBackPlaneHit ()
	{
		logSource.clip = goodClip;	
		SoundsManager.Instance.PlaySource(logSource);
	}
	
	void OnBalloonPlayerHit ()
	{
		logSource.clip = balloonPlayerClip;	
		SoundsManager.Instance.PlaySource(logSource);
	}

	void PlayBonusBall ()
	{
		if (ingameSoundsEnabled)
		{
			bonusSource.clip = bonusBall;	
			SoundsManager.Instance.PlaySource(bonusSource);
		}
	}

	void PlayBonusTime ()
	{
		if (ingameSoundsEnabled)
		{
			bonusSource.clip = bonusTime;	
			SoundsManager.Instance.PlaySource(bonusSource);
		}
	}
	
	void PlayBonusMoney ()
	{
		if (ingameSoundsEnabled)
		{
			bonusSource.clip = bonusMoney;	
			SoundsManager.Instance.PlaySource(bonusSource);
		}
	}
	
	void PlayKickBall ()
	{
		if (ingameSoundsEnabled)
		{
			// Above three consecutive combos the kick uses the fired clip; otherwise it uses one
			// of kickBall's first four clips at random, so the array needs at least four entries.
			if (gameManager.ComboCounter>3)
			{
				logSource.clip = kickBallFired;	
			}
			else
			{
				logSource.clip = kickBall[Random.Range(0,4)]; 	
			}
			
			SoundsManager.Instance.PlaySource(logSource);
		}
	}

	void PlayCrowdBallOut ()
	{
		if (ingameSoundsEnabled)
		{
			// Random.Range(0,2) picks index 0 or 1 only, here and in the other crowd reactions.
			crowdSource.clip = crowdBallOut[Random.Range(0,2)];	
			SoundsManager.Instance.PlaySource(crowdSource);
		}
	}

	void PlayCrowdExult ()
	{
		if (ingameSoundsEnabled)
		{
			crowdSource.clip = crowdExult[Random.Range(0,2)];	
			SoundsManager.Instance.PlaySource(crowdSource);
		}
	}
	
	void PlayCrowdNoPoints ()
	{
		if (ingameSoundsEnabled)
		{
			crowdSource.clip = crowdNoPoints[Random.Range(0,2)];	
			SoundsManager.Instance.PlaySource(crowdSource);
		}
	}

	void PlayFireworksSounds ()
	{
		if (ingameSoundsEnabled)
		{
			fireworksSource.clip = fireworks;
			SoundsManager.Instance.PlaySource(fireworksSource);
		}
	}

	void PlayCrowdCombo (int n)
	{
		if (ingameSoundsEnabled)
		{
			// n is one-based: a combo of 1 plays crowdCombo[0].
			comboCrowdSource.clip = crowdCombo[n-1];	
			SoundsManager.Instance.PlaySource(comboCrowdSource);
		}
	}

	void PlayCrowdClap (int n)
	{
		if (ingameSoundsEnabled)
		{
			// Clapping starts at a value of 6 and then plays on about half the calls.
			if (n < 6)
				return;
			
			if (Random.Range(0,2) == 1)
			{
				crowdSource.clip = crowdClap;	
				SoundsManager.Instance.PlaySource(crowdSource);
			}
		}
	}

	void PlayPost ()
	{
		postSource.clip = post;
		SoundsManager.Instance.PlaySource(postSource);
	}
	
	void PlayIntro()
	{
		Debug.Log("**************** PlayIntro");
		introSource.loop = true;
		introSource.volume = .5f;
		SoundsManager.Instance.PlaySource(introSource);
	}

	void PlayOffgameMusic ()
	{
		Debug.Log("SON QUI" + (musicSource.isPlaying && musicSource.clip != offgameMusic || !musicSource.isPlaying));
		// && binds before ||, so this restarts music whenever nothing plays or another clip plays,
		// and leaves an already-running off-game loop untouched.
		if (musicSource.isPlaying && musicSource.clip != offgameMusic || !musicSource.isPlaying)
		{
			musicSource.clip = offgameMusic;
			musicSource.loop = true;
			SoundsManager.Instance.musicClip = offgameMusic;
			SoundsManager.Instance.PlayMusicSource(musicSource);	
			Debug.Log("music source" + musicSource.clip);
		}
		// Clearing the flag stops Update from calling this again every frame.
		startPageMusicOn = false;
	}

	void PlayStartPageMusic ()
	{
		// The start-page tune uses postSource, not musicSource, and does not loop; Update notices
		// when it stops and starts the off-game music.
		postSource.clip = startPageMusic;
		SoundsManager.Instance.PlaySource(postSource);
		startPageMusicOn = true;
	}

	void PlayIngameMusic ()
	{
		if (musicSource.isPlaying && musicSource.clip != ingameMusic || !musicSource.isPlaying)
		{
			musicSource.clip = ingameMusic;
			musicSource.loop = true;
			SoundsManager.Instance.musicClip = ingameMusic;
			SoundsManager.Instance.PlayMusicSource(musicSource);	
			Debug.Log("music source" + musicSource.clip);
		}
		startPageMusicOn = false;
	}

	void OnStartPageEnded()
	{
		// Clearing the flag afterwards keeps Update from treating the stopped tune as finished and
		// starting off-game music.
		if (postSource.isPlaying)
			postSource.Stop();
		
		startPageMusicOn = false;
	}
	
	void OnFinished ()
	{
		// The end jingles play on postSource after the music channel is stopped through
		// SoundsManager.
		SoundsManager.Instance.StopMusicSource();
		
		postSource.clip = jinglePos;
		SoundsManager.Instance.PlaySource(postSource);
	}
	
	void OnTimeout ()
	{
		SoundsManager.Instance.StopMusicSource();
		
		postSource.clip = jingleNeg;
		SoundsManager.Instance.PlaySource(postSource);
	}
	
	void OnNoBalls ()
	{
		SoundsManager.Instance.StopMusicSource();
		
		postSource.clip = jingleNeg;
		SoundsManager.Instance.PlaySource(postSource);
	}
	
	void StopMusicSource ()
	{
		musicSource.Stop();
	}

	void PlayBgSound ()
	{
		Debug.Log("-------------------------------------------------- PlayBgSound");
		SoundsManager.Instance.PlaySource(crowdGenericSource);
	}
	
	void StopAllSources()
	{
		Debug.Log("*** StopAllSources ***");
		musicSource.Stop();
		logSource.Stop();
		bonusSource.Stop();
		comboCrowdSource.Stop();
		comboSource.Stop();
		crowdSource.Stop();
		playersAnimSource.Stop();
		fireworksSource.Stop();
		postSource.Stop();
		ticSource.Stop();
		crowdGenericSource.Stop();
		// The intro channel is stopped through SoundsManager rather than directly, unlike the
		// others.
		SoundsManager.Instance.StopSource(introSource);
	}

	public void PlayHappyAnimSnd (int animId)
	{
		// animId is one-based; a missing clip at that slot is skipped silently.
		if (happyAnimClip[animId-1] == null)  return;
		playersAnimSource.clip = happyAnimClip[animId-1];
		SoundsManager.Instance.PlaySource(playersAnimSource);		
	}

	public void PlaySadAnimSnd (int animId)
	{
		if (sadAnimClip[animId-1] == null)  return;
		playersAnimSource.clip = sadAnimClip[animId-1];
		SoundsManager.Instance.PlaySource(playersAnimSource);		
	}

	public void PlayComboSnd (int combo)
	{
		// Combo values map from 2 upward: combo 2 plays comboClip[0], and anything past the array
		// end uses the last clip, so with 5 clips combo 9 plays index 4. Callers must pass at
		// least 2.
		combo -= 2;
		if (combo > comboClip.Length-1)
			combo = comboClip.Length-1;
		
		comboSource.clip = comboClip[combo];
		SoundsManager.Instance.PlaySource(comboSource);
	}

	/// <summary>
	/// Cancels any intro fade and puts full volume back on the music channel.
	/// </summary>
	void OnReset()
	{
		fadeIntro = false;
		musicSource.volume = 1;
	}

	void Awake ()
	{
		// Every channel is created here, so the play methods depend on Awake having run; only
		// music, intro and crowd ambience loop.
		musicSource = gameObject.AddComponent
	
<AudioSource>();
		musicSource.volume = 1;
		musicSource.playOnAwake = false;
		musicSource.loop = true;
		
		introSource = gameObject.AddComponent
	
<AudioSource>();
		introSource.volume = .5f;
		introSource.playOnAwake = false;
		introSource.loop = true;
		introSource.clip = intro;
		
		logSource = gameObject.AddComponent
	
<AudioSource>();
		logSource.playOnAwake = false;
		logSource.volume = 1;
		
		bonusSource = gameObject.AddComponent
	
<AudioSource>();
		bonusSource.playOnAwake = false;
		bonusSource.volume = 1;
		
		comboCrowdSource = gameObject.AddComponent
	
<AudioSource>();
		comboCrowdSource.playOnAwake = false;
		comboCrowdSource.volume = 1;
		
		comboSource = gameObject.AddComponent
	
<AudioSource>();
		comboSource.playOnAwake = false;
		comboSource.volume = 1;
		
		crowdSource = gameObject.AddComponent
	
<AudioSource>();
		crowdSource.playOnAwake = false;
		crowdSource.volume = 1;
		
		playersAnimSource = gameObject.AddComponent
	
<AudioSource>();
		playersAnimSource.playOnAwake = false;
		playersAnimSource.volume = 1;
		
		fireworksSource = gameObject.AddComponent
	
<AudioSource>();
		fireworksSource.playOnAwake = false;
		fireworksSource.volume = 1;
		
		postSource = gameObject.AddComponent
	
<AudioSource>();
		postSource.playOnAwake = false;
		postSource.volume = 1;
		
		ticSource = gameObject.AddComponent
	
<AudioSource>();
		ticSource.playOnAwake = false;
		ticSource.volume = 1;
		
		crowdGenericSource = gameObject.AddComponent
	
<AudioSource>();
		crowdGenericSource.playOnAwake = false;
		crowdGenericSource.volume = 1;
		crowdGenericSource.loop = true;
		crowdGenericSource.clip = crowdGeneric;
		
		// gameManager is read by PlayKickBall for the combo count.
		GameObject _gameManagers = GameObject.FindGameObjectWithTag("GameManagers");
		gameManager = _gameManagers.GetComponent
	
<FKGameManager>();
	}
	
	
	void EnableIngameSounds(bool state)
	{
		ingameSoundsEnabled = state;
	}
	
	
	void FadeIntro()
	{
		fadeIntro = true;
	}
	
	void Update()
	{
		float dt = TimeManager.Instance.MasterSource.DeltaTime;
		if (fadeIntro && introSource.isPlaying)
		{
			// Fade rate is 0.29 volume per second of master time: from the intro's 0.5 it reaches
			// 0 in about 1.7 seconds, then the source stops and the fade flag clears.
			float _volume = introSource.volume - dt*.29f;
			if (_volume <= 0)
			{
				_volume = 0;
				fadeIntro = false;
				introSource.Stop();
			}

			introSource.volume = _volume;
		}
		
		// Once the start-page tune finishes playing, off-game music takes over.
		if (startPageMusicOn && !postSource.isPlaying)
			PlayOffgameMusic();
	}
}
