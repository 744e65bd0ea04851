using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace DALTETEC.UI
{
	/// <summary>
	/// English string table (Data/Localization/en.txt, "key=text" lines). replaceText swaps every
	/// {key} for its text; unknown keys are left as they are.
	/// </summary>
	public class LocalizationsManager : MonoBehaviour
	{
		public List<GameObject> listeners = new List<GameObject>();

		private Dictionary<string, string> texts = new Dictionary<string, string>();

		public void initialize()
		{
			texts = new Dictionary<string, string>();
			string path = DALTETEC.Core.CoreUtils.GetFullPath("Localization/en.txt", false);
			foreach (string line in File.ReadAllLines(path))
			{
				int eq = line.IndexOf('=');
				if (eq > 0)
				{
					texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
				}
			}
		}

		public string replaceText(string text)
		{
			return Regex.Replace(text, @"\{(\w+)\}", m => texts.TryGetValue(m.Groups[1].Value, out string value) ? value : m.Value);
		}
	}
}
