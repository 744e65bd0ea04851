/*
 * Plays announcer voice lines on one AudioSource, picking a clip at random from the category array
 * for each event. Most calls are dropped while a line is already playing, but the three game-over
 * lines are queued in haveToPlayClip, and Update plays them once the source falls silent. The
 * source and the game manager are set up only in OnLevelStarted, so it must run before any play
 * method or CanPlaySounds. secondBadKick alternates short or side-specific bad-kick lines with the
 * generic bad-kick set.
 */
using UnityEngine;

public class FKSpeakerSoundsManager : MonoBehaviour
{
	public AudioClip[] left30Secs, badKicks, badKicksLeft, badKicksRight, extraBonusBall, extraBonusTime, celeb, combos, combosEnf, streakCombos, streakCombosEnf, endBallsGameOver, hurryUp, intro, lastChance, noten, okKicks, okKicksEnf, post, shortKicks, timeGameOver, winGameOver, wind;
	
	protected AudioSource speakerSource;
	
	/// <summary>
	/// Set after a short or side-specific bad-kick line; the next such event plays a generic
	/// bad-kick line instead and clears it.
	/// </summary>
	protected bool secondBadKick = false;
	
	/// <summary>
	/// One pending line at most: a second queued game-over call overwrites haveToPlayClip.
	/// </summary>
	protected bool haveToPlay = false;
	protected AudioClip haveToPlayClip;
	
	protected FKGameManager gameManager;
	protected bool firstTime = true;
	
	public bool CanPlaySounds ()
	{
		// True only when the speaker is idle and the game state is not WaitStart.
		return !speakerSource.isPlaying && !(gameManager.GameState == FKGameManager.GameStates.WaitStart);
	}

	void Play30SecsLeft ()
	{
		if (!speakerSource.isPlaying)
		{
			speakerSource.clip = left30Secs[Random.Range(0,3)];	
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	void PlayBadKicks ()
	{
		secondBadKick = false;
		if (!speakerSource.isPlaying)
		{
			speakerSource.clip = badKicks[Random.Range(0,3)];	
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	void PlayShortKicks ()
	{
		if (!secondBadKick)
		{
			// The flag is set even if the speaker was busy and nothing played, unlike the
			// left/right variants, which set it only on playback.
			secondBadKick = true;
			
			if (!speakerSource.isPlaying)
			{
				speakerSource.clip = shortKicks[Random.Range(0,3)];
				SoundsManager.Instance.PlaySource(speakerSource);
			}
		}
		else
		{
			PlayBadKicks();
		}
	}

	void PlayBadKicksLeft (int num)
	{
		if (!secondBadKick)
		{
			if (!speakerSource.isPlaying)
			{
				// num is one-based: 1 selects badKicksLeft[0].
				speakerSource.clip = badKicksLeft[num-1];	
				SoundsManager.Instance.PlaySource(speakerSource);
				secondBadKick = true;
			}
		}
		else
		{
			PlayBadKicks();
		}
	}

	void PlayBadKicksRight (int num)
	{
		if (!secondBadKick)
		{
			if (!speakerSource.isPlaying)
			{
				speakerSource.clip = badKicksRight[num-1];	
				SoundsManager.Instance.PlaySource(speakerSource);
				secondBadKick = true;
			}
		}
		else
		{
			PlayBadKicks();
		}
	}

	void PlayExtraBonusBall ()
	{
		if (!speakerSource.isPlaying)
		{
			speakerSource.clip = extraBonusBall[Random.Range(0,2)];	
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}
	
	void PlayExtraBonusTime ()
	{
		if (!speakerSource.isPlaying)
		{
			speakerSource.clip = extraBonusTime[Random.Range(0,2)];	
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}
	
	void PlayCeleb ()
	{
		if (!speakerSource.isPlaying)
		{
			speakerSource.clip = celeb[Random.Range(0,5)];	
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	void PlayCombos ()
	{
		if (!speakerSource.isPlaying)
		{
			speakerSource.clip = combos[Random.Range(0,7)];	
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	void PlayEnfCombos ()
	{
		if (!speakerSource.isPlaying)
		{
			speakerSource.clip = combosEnf[Random.Range(0,6)];	
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	void PlayStreakCombos (int num)
	{
		if (!speakerSource.isPlaying)
		{
			// num is a zero-based index here, unlike the bad-kick methods.
			speakerSource.clip = streakCombos[num];	
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	void PlayEnfStreakCombos (int num)
	{
		if (!speakerSource.isPlaying)
		{
			speakerSource.clip = streakCombosEnf[num];	
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	void PlayEndBallsGameOver ()
	{
		if (!speakerSource.isPlaying)
		{
			// In the level_2 scene the pick skips index 0 (indices 1–3); other scenes can pick any
			// of 0–3.
			if (Application.loadedLevelName == "level_2")
			{
				speakerSource.clip = endBallsGameOver[Random.Range(1,4)];	
			}
			else
			{
				speakerSource.clip = endBallsGameOver[Random.Range(0,4)];	
			}
			SoundsManager.Instance.PlaySource(speakerSource);
		}
		else
		{
			// Busy speaker: the chosen clip is stored, and Update plays it as soon as the source
			// is idle.
			haveToPlay = true;
			if (Application.loadedLevelName == "level_2")
			{
				haveToPlayClip = endBallsGameOver[Random.Range(1,4)];
			}
			else
			{
				haveToPlayClip = endBallsGameOver[Random.Range(0,4)];	
			}
		}
	}

	void PlayHurryUp ()
	{
		if (!speakerSource.isPlaying)
		{
			speakerSource.clip = hurryUp[Random.Range(0,7)];	
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	void PlayIntro ()
	{
		if (!speakerSource.isPlaying)
		{
			// Here the rule is reversed: level_2 may pick index 0, while other scenes pick from
			// 1–6.
			if (Application.loadedLevelName == "level_2")
			{
				speakerSource.clip = intro[Random.Range(0,7)];	
			}
			else
			{
				speakerSource.clip = intro[Random.Range(1,7)];	
			}
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	void PlayLastChance ()
	{
		if (!speakerSource.isPlaying)
		{
			speakerSource.clip = lastChance[Random.Range(0,4)];	
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	void PlayNoten ()
	{
		if (!speakerSource.isPlaying)
		{
			speakerSource.clip = noten[Random.Range(0,9)];	
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	void PlayOkKicks ()
	{
		if (!speakerSource.isPlaying)
		{
			speakerSource.clip = okKicks[Random.Range(0,11)];	
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	void PlayOkKicksEnf ()
	{
		if (!speakerSource.isPlaying)
		{
			speakerSource.clip = okKicksEnf[Random.Range(0,11)];	
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	void PlayPost ()
	{
		if (!speakerSource.isPlaying)
		{
			speakerSource.clip = post[Random.Range(0,3)];	
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	void PlayTimeGameOver ()
	{
		if (!speakerSource.isPlaying)
		{
			// level_2 may pick 0–3; other scenes skip index 0.
			if (Application.loadedLevelName == "level_2")
			{
				speakerSource.clip = timeGameOver[Random.Range(0,4)];	
			}
			else
			{
				speakerSource.clip = timeGameOver[Random.Range(1,4)];	
			}
			SoundsManager.Instance.PlaySource(speakerSource);
		}
		else
		{
			haveToPlay = true;
			if (Application.loadedLevelName == "level_2")
			{
				haveToPlayClip = timeGameOver[Random.Range(0,4)];
			}
			else
			{
				haveToPlayClip = timeGameOver[Random.Range(1,4)];	
			}
		}
	}

	void PlayWinGameOver ()
	{
		if (!speakerSource.isPlaying)
		{
			// Same scene split as PlayTimeGameOver.
			if (Application.loadedLevelName == "level_2")
			{
				speakerSource.clip = winGameOver[Random.Range(0,4)];	
			}
			else
			{
				speakerSource.clip = winGameOver[Random.Range(1,4)];	
			}
			SoundsManager.Instance.PlaySource(speakerSource);
		}
		else
		{
			haveToPlay = true;
			if (Application.loadedLevelName == "level_2")
			{
				haveToPlayClip = winGameOver[Random.Range(0,4)];
			}
			else
			{
				haveToPlayClip = winGameOver[Random.Range(1,4)];	
			}
		}
	}

	void PlayWind ()
	{
		if (!speakerSource.isPlaying)
		{
			speakerSource.clip = wind[Random.Range(0,3)];	
			SoundsManager.Instance.PlaySource(speakerSource);
		}
	}

	void PlayComboSounds(int num)
	{
		// Maps a combo count to a line: 1 plays an ok-kick line; 2 and 3 play a streak line
		// (zero-based index 0 or 1) with a 1-in-4 or 1-in-3 chance of the emphatic set; 4 plays a
		// combo line; 5–7 pick either combo set evenly; 8–9 always use the emphatic set. Other
		// counts play nothing.
		switch (num)
		{
		case 1:
		{
			PlayOkKicks();
		}
		break;
		
		case 2:
		{
			if (Random.Range(0,4) == 0)
			{
				PlayEnfStreakCombos(0);
			}
			else
			{
				PlayStreakCombos(0);
			}	
		}
		break;
		
		case 3:
		{
			if (Random.Range(0,3) == 0)
			{
				PlayEnfStreakCombos(1);
			}
			else
			{
				PlayStreakCombos(1);
			}
		}
		break;
		
		case 4:
		{
			PlayCombos();
		}
		break;
		
		case 5:
		case 6:
		case 7:
		{
			if (Random.Range(0,2) == 0)
			{
				PlayEnfCombos();
			}
			else
			{
				PlayCombos();
			}
		}
		break;
		
		case 8:
		case 9:
		{
			PlayEnfCombos();
		}
		break;
		}
	}

	void StopSpeakerSource ()
	{
		speakerSource.Stop();
	}

	
	void Awake ()
	{ 
		// Cleared here so Update, which checks this flag first, never reads speakerSource before
		// OnLevelStarted creates it.
		haveToPlay = false;
	}

	void OnLevelStarted ()
	{
		// Each call adds a new AudioSource and points speakerSource at it.
		speakerSource = gameObject.AddComponent
	
<AudioSource>();
		speakerSource.playOnAwake = false;
		speakerSource.volume = 1;
		
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent
	
<FKGameManager>();
	}

	void Update()
	{
		// Plays the queued game-over line once the current line ends, then clears the queue.
		if (haveToPlay && !speakerSource.isPlaying)
		{
			speakerSource.clip = haveToPlayClip;
			SoundsManager.Instance.PlaySource(speakerSource);
			haveToPlay = false;
		}
	}
}
