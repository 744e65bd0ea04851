// Plain stand-in for an outside highscore service: the scores stay on this machine.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Local score tables per mode id, kept in PlayerPrefs ints ("hs_<mode>_count" and
/// "hs_<mode>_<i>"), so they persist with the saved progress. Only the best ten are kept.
/// </summary>
public static class HighscoreStore
{
	const int MaxScores = 10;

	public static void Add(uint mode, int score)
	{
		List<int> scores = Get(mode);
		scores.Add(score);
		scores.Sort((a, b) => b.CompareTo(a));
		if (scores.Count > MaxScores) scores.RemoveRange(MaxScores, scores.Count - MaxScores);
		for (int i = 0; i < scores.Count; i++) PlayerPrefs.SetInt("hs_" + mode + "_" + i, scores[i]);
		PlayerPrefs.SetInt("hs_" + mode + "_count", scores.Count);
		PlayerPrefs.Save();
	}

	/// <summary>Best first.</summary>
	public static List<int> Get(uint mode)
	{
		List<int> scores = new List<int>();
		int count = PlayerPrefs.GetInt("hs_" + mode + "_count", 0);
		for (int i = 0; i < count; i++) scores.Add(PlayerPrefs.GetInt("hs_" + mode + "_" + i, 0));
		scores.Sort((a, b) => b.CompareTo(a));
		return scores;
	}
}
