/*
 * Tests for the menus, pages and popups, each run on its own Game disposed at the end of its using
 * block. Each test drives the Game with scripted commands such as press, click, wait, apppause and
 * screen, whose text output is read back. Popups checks the popup stack as printed by the screen
 * dump. AssertStopped checks that the master clock and Unity's time scale stop together while a
 * pausing popup is up and resume together once it closes.
 */
using System;
using DALTETEC.Core;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Read from the TimeManager singleton on every access, so it reflects the current master
	/// source.
	/// </summary>
	static TimeSource Clock { get { return TimeManager.Instance.MasterSource; } }

	static bool Popups(Game game, params string[] names)
	{
		// Carriage returns are stripped so the split also works on CRLF output; if no line starts
		// with "popups:", line is null.
		string line = Array.Find(game.Run("screen").Replace("\r", "").Split('\n'), l => l.StartsWith("popups:"));
		// Both sides are end-trimmed so an empty stack matches: no names gives "popups: ", trimmed
		// to "popups:". The names must be given in the order the screen prints them.
		return line.TrimEnd() == ("popups: " + string.Join(", ", names)).TrimEnd();
	}

	/// <summary>Asserts whether the master clock and the engine's scaled time stand still over some frames.</summary>
	static void AssertStopped(Game game, bool stopped)
	{
		// Stopped means the master clock's total does not move over 10 frames.
		float before = Clock.TotalTime;
		game.Run("wait 10");
		Assert.Equal(stopped, Clock.TotalTime == before);
		// Only a time scale of exactly 0 (stopped) or 1 (running) passes.
		Assert.Equal(stopped ? 0f : 1f, Time.timeScale);
	}

	[Fact]
	public void PauseByPByTheNavBarAndByTheAppPausing()
	{
		using (Game game = new Game())
		{
			// On the start page the app pausing stacks no popup.
			game.Run("apppause");
			Assert.True(Popups(game));
			game.Playing("ButtonCollege");

			game.Run("press p");
			Assert.True(Popups(game, "PopupPause"));
			AssertStopped(game, true);
			game.Run("press p");
			Assert.True(Popups(game));
			AssertStopped(game, false);

			game.Run("click ButtonPause");
			Assert.True(Popups(game, "PopupPause"));
			AssertStopped(game, true);
			// While paused the pause button is inactive, so clicking it again only reports that.
			Assert.Contains("no active button ButtonPause", game.Run("click ButtonPause"));
			game.Run("click ButtonResume");
			AssertStopped(game, false);
			// ButtonPlay on the pause popup resumes just as ButtonResume does.
			game.Run("click ButtonPause", "click ButtonPlay");
			Assert.True(Popups(game));
			AssertStopped(game, false);

			// Pausing the app twice stacks one popup: one P resumes.
			game.Run("apppause", "apppause");
			Assert.True(Popups(game, "PopupPause"));
			AssertStopped(game, true);
			game.Run("press p");
			AssertStopped(game, false);
		}
	}

	[Fact]
	public void ExitPopupConfirmReturnsToTheStartPageAndCancelStaysInTheGame()
	{
		using (Game game = new Game().Playing("ButtonCollege"))
		{
			// Exit opens a confirm popup; Cancel must leave the player aiming on the HUD with the
			// clock running.
			game.Run("click ButtonExit");
			Assert.True(Popups(game, "PopupExit"));
			game.Run("click ButtonCancel", "wait 10");
			Assert.Equal("GameHUD", game.UI.ActivePageName);
			Assert.True(Popups(game));
			Assert.True(game.Aiming);
			AssertStopped(game, false);

			game.Run("click ButtonExit", "click ButtonConfirm");
			// Confirm reloads the "startup" level, which takes frames; 200 is the bound passed to
			// Until.
			game.Until(() => game.UI.ActivePageName == "StartPage", 200);
			Assert.True(Popups(game));
			Assert.Equal("startup", Application.loadedLevelName);
			AssertStopped(game, false);
		}
	}

	[Fact]
	public void HelpIsAPageOnTheStartPageAndATutorialPopupInGame()
	{
		using (Game game = new Game())
		{
			game.Run("click ButtonHelp");
			Assert.Equal("HelpPage", game.UI.ActivePageName);
			// The help page shows the in-game nav bar instead of the start page's one.
			NavBar bar = game.Manager.NavBarInGame;
			Assert.True(bar.gameObject.activeSelf);
			Assert.False(game.Manager.NavBarStartPage.gameObject.activeSelf);
			Assert.Equal(DALTETEC.UI.Button.StateType.Disabled, bar.HelpButton.State);
			// Help is disabled here, and the app pausing stacks nothing on this page.
			game.Run("click ButtonHelp", "apppause", "wait 5");
			Assert.Equal("HelpPage", game.UI.ActivePageName);
			Assert.True(Popups(game));

			// The 60 frames let the page change finish before the nav bars are checked.
			game.Run("click ButtonBack", "wait 60");
			Assert.Equal("StartPage", game.UI.ActivePageName);
			Assert.True(game.Manager.NavBarStartPage.gameObject.activeSelf);
			Assert.False(bar.gameObject.activeSelf);

			game.Playing("ButtonCollege");
			// In play, Help opens the tutorial as a popup that stops the clock instead of leaving
			// for the help page.
			game.Run("click ButtonHelp");
			Assert.True(Popups(game, "PopupTutorial"));
			AssertStopped(game, true);
			game.Run("click ButtonTutorialPlay");
			Assert.True(Popups(game));
			Assert.Equal("GameHUD", game.UI.ActivePageName);
		}
	}

	[Fact]
	public void HighscoresPopupListsASavedScoreUnderItsOwnModeOnly()
	{
		using (Game game = new Game())
		{
			// A whole College game of six hits; its reward total is the score expected in the
			// College list.
			string total = KeyPlay.Field(KeyPlay.Whole(game, "ButtonCollege", "kkkkkk"), "TotalScore");
			game.Run("click ButtonContinue", "wait 60");
			// Emptying the log here leaves only the highscore lines that the tab clicks write.
			game.TakeLog();

			game.Run("click ButtonHighscores");
			Assert.True(Popups(game, "PopupHighscores"));
			game.Run("click HighscoresCollege", "click HighscoresPro", "click HighscoresTimeAttack", "click HighscoresSurvival");
			string log = game.TakeLog();
			Assert.Contains("Highscores COLLEGE: 1. " + total, log);
			Assert.Contains("Highscores PRO: none yet", log);
			Assert.Contains("Highscores TIME ATTACK: none yet", log);
			Assert.Contains("Highscores SURVIVAL: none yet", log);

			game.Run("click HighscoresBack");
			Assert.True(Popups(game));
			Assert.True(game.Manager.NavBarStartPage.gameObject.activeSelf);
		}
	}

	[Fact]
	public void SoundToggleMutesAndRestoresSoundsAndMusic()
	{
		using (Game game = new Game())
		{
			// The start page music hands over to the menu music on the music source.
			AudioSource music = game.Manager.GetComponents<AudioSource>()[0];
			game.Until(() => music.isPlaying, 500);

			game.Run("click ButtonSoundOn");
			Assert.False(SoundsManager.Instance.SoundsActive);
			Assert.False(SoundsManager.Instance.MusicActive);
			Assert.False(music.isPlaying);
			// Once muted, the sound-on button is inactive, and 100 frames later the music has
			// still not restarted.
			Assert.Contains("no active button ButtonSoundOn", game.Run("wait 100", "click ButtonSoundOn"));
			Assert.False(music.isPlaying);

			game.Run("click ButtonSoundOff");
			Assert.True(SoundsManager.Instance.SoundsActive);
			Assert.True(SoundsManager.Instance.MusicActive);
			Assert.True(music.isPlaying);
		}
	}
}
