// Plain stand-in for an outside highscore service: a mode's table is read from the local
// HighscoreStore and written to the log in place of the web page the service would open.
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class NorronorAPIManager : MonoBehaviour
{
	public class HighscoreData
	{
		public uint id;
		public string label;

		public HighscoreData(uint id, string label)
		{
			this.id = id;
			this.label = label;
		}
	}

	public void ShowHighscores(HighscoreData data)
	{
		List<int> scores = HighscoreStore.Get(data.id);
		if (scores.Count == 0)
		{
			Debug.Log("Highscores " + data.label + ": none yet");
			return;
		}
		StringBuilder sb = new StringBuilder("Highscores " + data.label + ":");
		for (int i = 0; i < scores.Count; i++) sb.Append((i == 0 ? " " : "  ") + (i + 1) + ". " + scores[i]);
		Debug.Log(sb.ToString());
	}
}
