// Plain stand-in for an outside highscore service: scores are recorded in the local HighscoreStore
// instead of being sent to a server.
using UnityEngine;

public class MiniclipAPIManager : MonoBehaviour
{
	public void SaveHighscore(int score, uint mode, string label)
	{
		HighscoreStore.Add(mode, score);
		Debug.Log("Highscore saved " + label + ": " + score);
	}
}
