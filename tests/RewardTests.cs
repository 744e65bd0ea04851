using System;
using System.Linq;
using Xunit;

/// <summary>Plays games with the test keys: 'k' a target hit, 'h' a lost ball, one per shot.</summary>
static class KeyPlay
{
	/// <summary>Starts the mode, skips the slideshow and presses one key per shot as soon as it can be aimed.</summary>
	public static void Shots(Game game, string modeButton, string keys)
	{
		Start(game, modeButton);
		Keys(game, keys);
	}

	/// <summary>Starts the mode and skips the slideshow.</summary>
	public static void Start(Game game, string modeButton)
	{
		game.Choose(modeButton);
		game.Run("press space");
	}

	public static void Keys(Game game, string keys)
	{
		foreach (char key in keys)
		{
			game.Until(() => game.Aiming);
			// The next shot is set up 1.4 s after the ball stops; until then the old one still reads as aimed.
			game.Run("press " + key, "wait 80");
		}
	}

	/// <summary>Runs until the reward page shows its Continue button; returns the screen then.</summary>
	public static string UntilContinue(Game game)
	{
		bool unlockShown;
		return UntilContinue(game, out unlockShown);
	}

	/// <summary>Also tells whether the unlock popup showed on the way.</summary>
	public static string UntilContinue(Game game, out bool unlockShown)
	{
		string screen = "";
		bool shown = false;
		game.Until(() =>
		{
			shown |= game.UI.IsPopupInStack("PopupUnlocked");
			screen = game.Run("screen");
			return screen.Contains("text ButtonContinue:");
		}, 2000);
		unlockShown = shown;
		return screen;
	}

	/// <summary>A whole game, left on the reward page with Continue shown.</summary>
	public static string Whole(Game game, string modeButton, string keys)
	{
		Shots(game, modeButton, keys);
		return UntilContinue(game);
	}

	public static string Localized(this Game game, string key)
	{
		return game.Manager.LocalizationsManager.replaceText(key);
	}

	/// <summary>The value of a "text NAME: VALUE" line of a screen, or null when it is not shown.</summary>
	public static string Field(string screen, string name)
	{
		string prefix = "text " + name + ": ";
		string line = screen.Split('\n').Select(l => l.TrimEnd('\r')).FirstOrDefault(l => l.StartsWith(prefix));
		return line == null ? null : line.Substring(prefix.Length);
	}
}

public class RewardTests
{
	[Fact]
	public void FinishedCollegeTotalsUnlocksSubmitsAndContinuesToTheStartPage()
	{
		using (Game game = new Game())
		{
			KeyPlay.Shots(game, "ButtonCollege", "kkkkkk");
			game.Until(() => game.UI.ActivePageName == "RewardPage");
			int score = game.Manager.Score, balls = game.Manager.GetBalls(), total = score + balls * 200;
			Assert.Equal(3, balls);
			string screen = game.Run("screen");
			Assert.Equal(score.ToString(), KeyPlay.Field(screen, "CurrentScore"));
			Assert.Equal((balls * 200).ToString(), KeyPlay.Field(screen, "BallsSavedScore"));
			Assert.Equal(total.ToString(), KeyPlay.Field(screen, "TotalScore"));
			Assert.NotNull(KeyPlay.Field(screen, "NewRecord"));
			Assert.Equal(total, PlayerData.GetEasyTotalScore());
			Assert.True(PlayerData.MediumUnlocked() && PlayerData.TimeAttackUnlocked());
			Assert.False(PlayerData.SurvivalUnlocked());

			game.Until(() => game.UI.IsPopupInStack("PopupUnlocked"));
			Assert.Equal(game.Localized("{unlocked_pro_timeattack}"), KeyPlay.Field(game.Run("screen"), "TextUnlocked"));
			Assert.Contains("Highscore saved COLLEGE: " + total, game.TakeLog());
			Assert.Equal(total, HighscoreStore.Get((uint)FKGame.GameType.COLLEGE).First());

			KeyPlay.UntilContinue(game);
			game.Run("click ButtonContinue");
			game.Until(() => game.UI.ActivePageName == "StartPage", 100);
			Assert.Contains("popups: \n", game.Run("wait 10", "screen").Replace("\r", ""));
		}
	}

	[Fact]
	public void CollegeWithEveryBallLostShowsAllBallsLostAndUnlocksNothing()
	{
		using (Game game = new Game())
		{
			bool unlockShown;
			KeyPlay.Shots(game, "ButtonCollege", "hhh");
			string screen = KeyPlay.UntilContinue(game, out unlockShown);
			Assert.False(unlockShown);
			Assert.Equal(FKGameManager.GameOverTypes.NoBalls, game.Manager.GameOverType);
			Assert.Equal(game.Localized("{all_balls_lost}"), KeyPlay.Field(screen, "ModeFail"));
			Assert.Equal("0", KeyPlay.Field(screen, "BallsSavedScore"));
			// 0 does not beat the stored best of 0.
			Assert.Null(KeyPlay.Field(screen, "NewRecord"));
			Assert.False(PlayerData.MediumUnlocked() || PlayerData.TimeAttackUnlocked() || PlayerData.SurvivalUnlocked());

			game.Run("click ButtonContinue", "wait 60");
			Assert.Equal(game.Localized("{unlock_pro}"), KeyPlay.Field(game.Run("over ButtonProInvisible", "screen"), "LockText"));
		}
	}

	// Menu before CONTINUE shows leaves that button hidden; the next reward page must still find
	// its label, show it and submit.
	[Fact]
	public void RewardPageAfterLeavingTheLastOneWithMenuShowsContinueAndSubmits()
	{
		using (Game game = new Game())
		{
			KeyPlay.Shots(game, "ButtonCollege", "hhh");
			game.Until(() => game.UI.ActivePageName == "RewardPage");
			// The score is submitted once the page's animation has run; CONTINUE shows 4 s later.
			Assert.Null(KeyPlay.Field(game.Run("wait 100", "screen"), "ButtonContinue"));
			Assert.Contains("Highscore saved COLLEGE: 0", game.TakeLog());
			game.Run("click ButtonMenu", "wait 60");

			string screen = KeyPlay.Whole(game, "ButtonCollege", "hhh");
			Assert.Equal(game.Localized("{continue}"), KeyPlay.Field(screen, "ButtonContinue"));
			Assert.Contains("Highscore saved COLLEGE: 0", game.TakeLog());
		}
	}

	[Fact]
	public void FinishedProAboveItsTargetUnlocksSurvivalAndSubmitsUnderPro()
	{
		using (Game game = new Game())
		{
			KeyPlay.Whole(game, "ButtonCollege", "kkkkkk");
			game.Run("click ButtonContinue", "wait 60");
			game.TakeLog();

			KeyPlay.Shots(game, "ButtonPro", "kkkkkk");
			game.Until(() => game.UI.IsPopupInStack("PopupUnlocked"));
			string screen = game.Run("screen");
			int total = game.Manager.Score + game.Manager.GetBalls() * 200;
			Assert.Equal("PRO", KeyPlay.Field(screen, "GameMode"));
			Assert.Equal(PlayerData.MEDIUM_TARGETSCORE.ToString(), KeyPlay.Field(screen, "TargetScore"));
			Assert.Equal(game.Localized("{unlocked_survival}"), KeyPlay.Field(screen, "TextUnlocked"));
			Assert.True(PlayerData.SurvivalUnlocked());
			Assert.Equal(total, PlayerData.GetMediumTotalScore());
			Assert.Contains("Highscore saved PRO: " + total, game.TakeLog());
		}
	}

	[Fact]
	public void SurvivalRewardHasNoTargetAndNoSavedBallPoints()
	{
		using (Game game = new Game())
		{
			KeyPlay.Whole(game, "ButtonCollege", "kkkkkk");
			game.Run("click ButtonContinue", "wait 60");
			KeyPlay.Whole(game, "ButtonPro", "kkkkkk");
			game.Run("click ButtonContinue", "wait 60");

			// Survival has one ball: losing it after five shots finishes the game.
			string screen = KeyPlay.Whole(game, "ButtonSurvival", "kkkkkh");
			Assert.Equal(FKGameManager.GameOverTypes.Finished, game.Manager.GameOverType);
			Assert.Equal("SURVIVAL", KeyPlay.Field(screen, "GameMode"));
			Assert.Null(KeyPlay.Field(screen, "TargetScore"));
			Assert.Null(KeyPlay.Field(screen, "BallsSavedScore"));
			Assert.Equal(game.Manager.Score.ToString(), KeyPlay.Field(screen, "TotalScore"));
			Assert.Equal(game.Manager.Score, PlayerData.GetSurvivalTotalScore());
		}
	}
}
