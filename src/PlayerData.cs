/*
 * Holds player progress in static fields: which modes are unlocked, whether each unlock has been
 * announced, per-mode total scores, the current scene and the first-tutorial flag. Load copies
 * these values from PlayerPrefs, and Save writes them all back and flushes. Anything changed
 * through the setters or unlock calls lives only in memory until Save runs.
 */
using UnityEngine;

public class PlayerData
{
	/// <summary>
	/// Set true once the matching unlock has been announced; the matching Unlock call resets it to
	/// false.
	/// </summary>
	public static bool mediumUnlockedShown 		= false;
	public static bool timeAttackUnlockedShown 	= false;
	public static bool survivalUnlockedShown 	= false;
	
	public static int currentScene 	= 0;
	public static int easyTotalScore 		= 0;
	public static int mediumTotalScore 		= 0;
	public static int timeAttackTotalScore 	= 0;
	public static int survivalTotalScore 	= 0;
	public static int firstTutorialShown    = 0;
	/// <summary>
	/// Stored as ints to match PlayerPrefs; any value above 0 counts as unlocked.
	/// </summary>
	public static int mediumUnlocked = 0;
	public static int timeAttackUnlocked = 0;
	public static int survivalUnlocked = 0; 
	
	public static int EASY_TARGETSCORE = 1500;
	public static int MEDIUM_TARGETSCORE = 2000;
	
	public static int GetEasyTotalScore ()
	{
		 return easyTotalScore;
	}
	
	public static int GetMediumTotalScore ()
	{
		 return mediumTotalScore;
	}
	
	public static int GetTimeAttackTotalScore ()
	{
		 return timeAttackTotalScore;
	}
	
	public static int GetSurvivalTotalScore ()
	{
		return survivalTotalScore;
	}
	
	public static void SetEasyTotalScore (int newTotalScore)
	{
		 easyTotalScore = newTotalScore;
	}
	
	public static void SetMediumTotalScore (int newTotalScore)
	{
		 mediumTotalScore = newTotalScore;
	}
	
	public static void SetTimeAttackTotalScore (int newTotalScore)
	{
		 timeAttackTotalScore = newTotalScore;
	}
	
	public static void SetSurvivalTotalScore (int newTotalScore)
	{
		survivalTotalScore = newTotalScore;
	}
	
	public static int GetCurrentScene ()
	{
		return  currentScene;
	}
	
	public static void SetCurrentScene (int _level)
	{
		currentScene = _level;
	}
	
	public static bool TimeAttackUnlocked ()
	{
		return timeAttackUnlocked > 0;
	}
	
	public static bool MediumUnlocked ()
	{
		return  mediumUnlocked > 0;
	}
	
	public static bool SurvivalUnlocked ()
	{
		return survivalUnlocked > 0;
	}
	
	/// <summary>
	/// Sets the flag to 1 and marks the unlock as not yet announced, so calling it again re-arms
	/// the announcement.
	/// </summary>
	public static void UnlockMedium ()
	{
		mediumUnlocked = 1;
		mediumUnlockedShown = false;
	}
	
	public static void UnlockTimeAttack ()
	{
		timeAttackUnlocked = 1;
		timeAttackUnlockedShown = false;
	}
	
	public static void UnlockSurvival ()
	{
		survivalUnlocked = 1;
		survivalUnlockedShown = false;
	}
	
	public static bool FirstTutorialShown()
	{
		return firstTutorialShown > 0;
	}
	
	public static void SetFirstTutorialShown()
	{
		firstTutorialShown = 1;
	}
	
	/// <summary>
	/// Clears the unlocks, the announcement flags and the tutorial flag, but keeps scores and the
	/// current scene; nothing is written until Save.
	/// </summary>
	public static void Reset()
	{
		timeAttackUnlocked = 0;
		mediumUnlocked = 0;
		survivalUnlocked = 0; 
		timeAttackUnlockedShown = false;
		mediumUnlockedShown = false;
		survivalUnlockedShown = false;
		firstTutorialShown    = 0;
	}
	
	/// <summary>
	/// A missing key keeps the current in-memory value, except the three announced flags, which
	/// fall back to false.
	/// </summary>
	public static void Load()
	{
		mediumUnlocked = PlayerPrefs.GetInt("medium", mediumUnlocked);
		timeAttackUnlocked = PlayerPrefs.GetInt("timeAttack", timeAttackUnlocked);
		survivalUnlocked = PlayerPrefs.GetInt("survival", survivalUnlocked);
		mediumUnlockedShown = PlayerPrefs.GetInt("medium_unlockshown", 0) > 0;
		timeAttackUnlockedShown = PlayerPrefs.GetInt("timeAttack_unlockshown", 0) > 0;
		survivalUnlockedShown = PlayerPrefs.GetInt("survival_unlockshown", 0) > 0;
		// Key cl holds the current scene.
		currentScene = PlayerPrefs.GetInt("cl", currentScene);
		easyTotalScore = PlayerPrefs.GetInt("easy_ts", easyTotalScore); 
		mediumTotalScore = PlayerPrefs.GetInt("medium_ts", mediumTotalScore);
		timeAttackTotalScore = PlayerPrefs.GetInt("timeAttack_ts", timeAttackTotalScore);
		survivalTotalScore = PlayerPrefs.GetInt("survival_ts", survivalTotalScore);
		firstTutorialShown    = PlayerPrefs.GetInt("firstTutorialShown", firstTutorialShown);
	}
	
	/// <summary>
	/// Writes every field, with bools stored as 1 or 0, then flushes PlayerPrefs to storage.
	/// </summary>
	public static void Save()
	{
		PlayerPrefs.SetInt("medium", mediumUnlocked);
		PlayerPrefs.SetInt("timeAttack", timeAttackUnlocked);
		PlayerPrefs.SetInt("survival", survivalUnlocked);
		PlayerPrefs.SetInt("medium_unlockshown", mediumUnlockedShown ? 1:0);
		PlayerPrefs.SetInt("timeAttack_unlockshown", timeAttackUnlockedShown ? 1:0);
		PlayerPrefs.SetInt("survival_unlockshown", survivalUnlockedShown ? 1:0);
		PlayerPrefs.SetInt("cl", currentScene);
		PlayerPrefs.SetInt("easy_ts", easyTotalScore);
		PlayerPrefs.SetInt("medium_ts", mediumTotalScore);
		PlayerPrefs.SetInt("timeAttack_ts", timeAttackTotalScore);
		PlayerPrefs.SetInt("survival_ts", survivalTotalScore);
		PlayerPrefs.SetInt("firstTutorialShown", firstTutorialShown);
		PlayerPrefs.Save();
	}
}
