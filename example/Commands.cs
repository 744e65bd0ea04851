using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using DALTETEC.UI;

/// <summary>
/// Typed input, one command a line, mapped to the host's input:
/// wait N | down KEY | up KEY | press KEY | click NAME | over NAME | out NAME | apppause | screen
/// </summary>
public static class Commands
{
	static readonly Dictionary<string, KeyCode> Keys = new Dictionary<string, KeyCode> {
		{ "space", KeyCode.Space }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
		{ "p", KeyCode.P }, { "k", KeyCode.K }, { "h", KeyCode.H } };

	/// <summary>Registers the scenes, loads the first one and runs until the start page is ready.</summary>
	public static void Start()
	{
		Scenes.Register();
		Host.LoadScene("startup");
		Host.Frames(150);
	}

	public static void Run(string line, TextWriter output)
	{
		string[] words = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		string arg = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "wait": Host.Frames(int.Parse(arg)); break;
			case "down": Host.KeyDown(Key(arg)); Host.Frame(); break;
			case "up": Host.KeyUp(Key(arg)); Host.Frame(); break;
			case "press": Host.KeyDown(Key(arg)); Host.Frame(); Host.KeyUp(Key(arg)); Host.Frame(); break;
			case "click": Mouse(arg, Host.Click, output); break;
			case "over": Mouse(arg, Host.MouseEnter, output); break;
			case "out": Mouse(arg, Host.MouseExit, output); break;
			case "apppause": Host.ApplicationPause(true); break;
			case "screen": Screen(output); break;
			default: output.WriteLine("unknown command: " + words[0]); break;
		}
	}

	static KeyCode Key(string name)
	{
		KeyCode key;
		if (!Keys.TryGetValue(name, out key)) throw new ArgumentException("unknown key: " + name);
		return key;
	}

	static void Mouse(string name, Func<GameObject, bool> send, TextWriter output)
	{
		GameObject button = Host.Objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy && go.GetComponent<Button>() != null);
		if (button == null || !send(button))
			output.WriteLine("no active button " + name);
	}

	static void Screen(TextWriter output)
	{
		UIManager2 ui = Manager<UIManager2>.Get();
		output.WriteLine("page: " + ui.ActivePageName);
		IEnumerable<string> popups = ui.GetComponentsInChildren<UIPopup>().Select(p => p.name).Where(ui.IsPopupInStack);
		output.WriteLine("popups: " + string.Join(", ", popups));
		foreach (GameObject go in Host.Objects.Where(go => go.activeInHierarchy && go.GetComponent<UITextField>() != null))
		{
			string text = go.GetComponent<UITextField>().text;
			if (string.IsNullOrEmpty(text)) continue;
			// A button's label is named after its button; a flyer's fields after the flyer.
			string name = go.name == "label" ? go.transform.parent.name : go.name;
			Transform t = go.transform;
			while (t != null && t != ui.transform) t = t.parent;
			if (t == null) name = go.transform.root.name + "/" + name;
			output.WriteLine("text " + name + ": " + text);
		}
	}
}
