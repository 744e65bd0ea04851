/*
 * Drives the start page and mode launch through a Game object. Game.Run executes text commands and
 * returns a screen dump, which the tests search for page, popup and text lines; they also read
 * button, camera and game-manager state directly. Locked-mode tests start from a fresh Game, while
 * the others use Game.Unlocked. Each Game is disposed by its using block.
 */
using System;
using System.IO;
using DALTETEC.UI;
using UnityEngine;
using Xunit;

public class StartTests
{
	/// <summary>
	/// GameObject.Find returns null when no active object has the name, so a missing button throws
	/// here.
	/// </summary>
	static Button ButtonNamed(string name) { return GameObject.Find(name).GetComponent<Button>(); }

	/// <summary>
	/// Reads the camera state from the manager instance each time the property is used.
	/// </summary>
	static FKCameraManager.CamStates Cam { get { return Manager<FKCameraManager>.Get().CamState; } }

	// Job 1: a fresh start shows the start page with the locked modes disabled; hovering a lock
	// shows its hint, moving away hides it.
	[Theory]
	[InlineData("ButtonPro", "Finish College with 1500 points to unlock Pro")]
	[InlineData("ButtonTimeAttack", "Finish College to unlock Time Attack")]
	[InlineData("ButtonSurvival", "Finish Pro with 2000 points to unlock Survival")]
	public void LockedModeIsDisabledAndHoveringItShowsTheUnlockHint(string mode, string hint)
	{
		using (Game game = new Game())
		{
			string screen = game.Run("screen");
			Assert.Contains("page: StartPage", screen);
			Assert.DoesNotContain("LockText", screen);
			Assert.Equal(Button.StateType.Disabled, ButtonNamed(mode).State);

			// Hover and move-out target the mode name plus "Invisible", and that is where the
			// LockText hint is shown and hidden.
			Assert.Contains("text LockText: " + hint, game.Run("over " + mode + "Invisible", "screen"));

			// A disabled mode reports no active button, and after 20 waits the page is still
			// StartPage.
			Assert.Contains("no active button " + mode, game.Run("click " + mode, "wait 20"));
			Assert.Equal("StartPage", game.UI.ActivePageName);

			Assert.DoesNotContain("LockText", game.Run("out " + mode + "Invisible", "screen"));
		}
	}

	[Fact]
	public void UnlockedModeHasNoLockAndStartsWhenClicked()
	{
		using (Game game = Game.Unlocked())
		{
			Assert.Equal(Button.StateType.Normal, ButtonNamed("ButtonPro").State);
			// Once the mode is unlocked, the same hover target reports no active button and no
			// hint.
			Assert.Contains("no active button ButtonProInvisible", game.Run("over ButtonProInvisible"));
			Assert.DoesNotContain("LockText", game.Run("screen"));

			game.Run("click ButtonPro", "wait 1");
			Assert.Equal("LoadingPage", game.UI.ActivePageName);
			Assert.Equal(FKGameManager.GameTypes.MEDIUM, game.Manager.GameType);
		}
	}

	// Job 2: a chosen mode opens on the slideshow with the small tutorial; space or the tutorial's
	// Play button starts play.
	[Theory]
	[InlineData("press space")]
	[InlineData("click ButtonTutorialSmallPlay")]
	public void ModeOpensOnTheSlideshowAndPlayStartsOnCommand(string command)
	{
		using (Game game = new Game())
		{
			game.Choose("ButtonCollege");
			string screen = game.Run("screen");
			Assert.Contains("page: BlankPage", screen);
			Assert.Contains("popups: PopupTutorialSmall", screen);
			Assert.Equal(FKCameraManager.CamStates.slideshow, Cam);
			Assert.Equal(FKGameManager.GameStates.INIT, game.Manager.GameState);

			screen = game.Run(command, "screen");
			Assert.Contains("page: GameHUD", screen);
			Assert.DoesNotContain("PopupTutorialSmall", screen);
			Assert.NotEqual(FKCameraManager.CamStates.slideshow, Cam);

			// The test waits until the game is aiming before it checks the session counter.
			game.Until(() => game.Aiming);
			Assert.Contains("text Session: 1/6", game.Run("screen"));
		}
	}

	// Each mode starts its session with its own balls, clock and target score on the HUD.
	[Theory]
	[InlineData("ButtonCollege", 3, "text TargetScore: 1500", "text Session: 1/6")]
	[InlineData("ButtonPro", 3, "text TargetScore: 2000", "text Session: 1/6")]
	[InlineData("ButtonTimeAttack", 3, "text Time: 0:30", "text Session: 1\n")]
	[InlineData("ButtonSurvival", 1, "text Score: 0", "text Session: 1\n")]
	public void EachModeStartsWithItsBallsClockAndTarget(string mode, int balls, string modeText, string session)
	{
		using (Game game = Game.Unlocked())
		{
			game.Playing(mode);
			// Removing carriage returns lets "text Session: 1\n" match regardless of line endings;
			// the newline also tells "1" apart from "1/6".
			string screen = game.Run("screen").Replace("\r", "");
			Assert.Equal(balls, game.Manager.GetBalls());
			Assert.Contains(modeText, screen);
			Assert.Contains(session, screen);
			Assert.Equal(mode == "ButtonTimeAttack", screen.Contains("text Time:"));
			Assert.Equal(mode == "ButtonCollege" || mode == "ButtonPro", screen.Contains("TargetScore:"));
		}
	}
}
