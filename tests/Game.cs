using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh run of the game in this process: the host example's scenes on the engine stand-in,
/// driven by the same typed commands as the start command. Progress goes to a file of its own.
/// </summary>
public sealed class Game : IDisposable
{
	public readonly string PrefsFile;
	readonly StringWriter log = new StringWriter();
	readonly TextWriter console = Console.Out;

	public Game(string prefsFile = null, int seed = 1)
	{
		PrefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "fieldgoal-test-" + Guid.NewGuid().ToString("N") + ".txt");
		Console.SetOut(log);
		Host.Reset();
		PlayerPrefs.FilePath = PrefsFile;
		// A new process starts with the game's statics at their defaults.
		PlayerData.Reset();
		PlayerData.SetEasyTotalScore(0); PlayerData.SetMediumTotalScore(0);
		PlayerData.SetTimeAttackTotalScore(0); PlayerData.SetSurvivalTotalScore(0);
		DALTETEC.Core.SoundsManager.Instance.SoundsActive = true;
		DALTETEC.Core.SoundsManager.Instance.MusicActive = true;
		UnityEngine.Random.seed = seed;
		Commands.Start();
	}

	/// <summary>Runs command lines; returns what they printed.</summary>
	public string Run(params string[] lines)
	{
		StringWriter output = new StringWriter();
		foreach (string line in lines) Commands.Run(line, output);
		return output.ToString();
	}

	/// <summary>Everything logged since the last call.</summary>
	public string TakeLog()
	{
		string text = log.ToString();
		log.GetStringBuilder().Clear();
		return text;
	}

	public FKGameManager Manager { get { return Manager<FKGameManager>.Get(); } }
	public DALTETEC.UI.UIManager2 UI { get { return Manager<DALTETEC.UI.UIManager2>.Get(); } }
	public StageInfo Stage { get { return GameObject.FindGameObjectWithTag("LevelsManager").GetComponent<FKLevelsManager>().GetStageInfo(); } }

	/// <summary>A fresh run whose saved progress has every mode unlocked.</summary>
	public static Game Unlocked()
	{
		string file = Path.Combine(Path.GetTempPath(), "fieldgoal-test-" + Guid.NewGuid().ToString("N") + ".txt");
		File.WriteAllLines(file, new[] { "medium=1", "timeAttack=1", "survival=1" });
		return new Game(file);
	}

	/// <summary>Chooses a mode, skips the slideshow with space and waits for the first aim.</summary>
	public Game Playing(string modeButton)
	{
		Choose(modeButton);
		Run("press space");
		Until(() => Aiming);
		return this;
	}

	/// <summary>Clicks a mode on the start page and waits through the loading page.</summary>
	public void Choose(string modeButton)
	{
		Run("click " + modeButton, "wait 260");
	}

	/// <summary>Runs frames until the condition holds; fails after the given number of frames.</summary>
	public void Until(Func<bool> condition, int frames = 3000)
	{
		for (int i = 0; i < frames && !condition(); i++) Host.Frame();
		Assert.True(condition(), "condition not reached after " + frames + " frames");
	}

	public bool Aiming
	{
		get { return Manager.GameState == FKGameManager.GameStates.PrepareShot && Manager<FKCameraManager>.Get().CamState == FKCameraManager.CamStates.idle; }
	}

	/// <summary>Frames of holding space that send the ball to the stage's target at the stage's aim.</summary>
	public int HoldForTarget()
	{
		StageInfo stage = Stage;
		float[] frames = { 8, 14, 20, 25 }, perMetre = { .21f, .45f, .75f, 1.05f };
		int group = (int)stage.PlayerStartPositionType;
		float height = 3 + (1 - stage.TargetPosition.y) * 6;
		return (int)Math.Round(frames[group] + (height - 6) / perMetre[group]);
	}

	/// <summary>Holds space for the given frames, releases it and waits until the ball has come to rest.</summary>
	public void Kick(int holdFrames)
	{
		Run("down space", "wait " + holdFrames, "up space");
		Until(() => !Manager.Ball.IsGrounded, 200);
		Until(() => Manager.Ball.IsGrounded, 600);
	}

	public void Dispose()
	{
		Console.SetOut(console);
		Host.Reset();
		File.Delete(PrefsFile);
	}
}
