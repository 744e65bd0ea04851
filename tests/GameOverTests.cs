using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Over = FKGameManager.GameOverTypes;

public class GameOverTests
{
	// Scores (k) or loses (h) the shot in play with a test key; runs until the next aim or the end.
	static void Shot(Game game, string key)
	{
		game.Run("press " + key, "wait 75");
		game.Until(() => game.Aiming || game.Manager.GameOverType != Over.None, 1000);
	}

	// A stage without horde or balloon, where the kicker can wait and kick at the target freely.
	static void ReachPlainStage(Game game)
	{
		for (int i = 0; i < 6 && (game.Stage.HordeTimeToReach > 0 || game.Stage.BalloonObstaclePositionType > 0); i++) Shot(game, "k");
	}

	static FKCameraManager.CamStates Cam { get { return Manager<FKCameraManager>.Get().CamState; } }

	static string Flyers(Game game)
	{
		return string.Join("\n", game.Run("screen").Split('\n').Where(l => l.Contains("Flyer")));
	}

	// Job 8: half time after shot 3 of 6, then play goes on with shot 4.
	[Theory]
	[InlineData("ButtonCollege")]
	[InlineData("ButtonPro")]
	public void HalfTimeFollowsTheThirdShotThenShotFour(string mode)
	{
		using (Game game = Game.Unlocked().Playing(mode))
		{
			Shot(game, "k");
			Shot(game, "k");
			game.Run("press k", "wait 75");
			Assert.Equal(FKCameraManager.CamStates.halfTime, Cam);
			Assert.Contains("textField: HALF TIME", Flyers(game));
			Assert.Equal(3, game.Manager.CurrentSessionShot);
			game.Until(() => game.Aiming, 400);
			Assert.Equal(4, game.Manager.CurrentSessionShot);
			Assert.Contains("text Session: 4/6", game.Run("screen"));
		}
	}

	// Job 8: each mode ends its own way, then shows the reward page.
	[Theory]
	[InlineData("ButtonCollege", "kkkkkk", Over.Finished, "COLLEGE")]
	[InlineData("ButtonPro", "kkkkkk", Over.Finished, "PRO")]
	[InlineData("ButtonCollege", "hhh", Over.NoBalls, "COLLEGE")]
	[InlineData("ButtonSurvival", "h", Over.NoBalls, "SURVIVAL")]
	[InlineData("ButtonSurvival", "kkkkkh", Over.Finished, "SURVIVAL")]
	[InlineData("ButtonTimeAttack", "hhh", Over.Finished, "TIME ATTACK")]
	public void GameEndsPerModeOnTheRewardPage(string mode, string keys, Over end, string label)
	{
		using (Game game = Game.Unlocked().Playing(mode))
		{
			foreach (char key in keys)
			{
				Assert.Equal(Over.None, game.Manager.GameOverType);
				Shot(game, key.ToString());
			}
			Assert.Equal(end, game.Manager.GameOverType);
			game.Until(() => game.UI.ActivePageName == "RewardPage", 500);
			Assert.Contains("text GameMode: " + label, game.Run("screen"));
		}
	}

	// Job 8: the Time Attack clock runs down from 0:30, a hit adds time, time up ends the game.
	[Fact]
	public void TimeAttackClockRunsDownHitsAddTimeAndTimeUpEndsTheGame()
	{
		using (Game game = Game.Unlocked().Playing("ButtonTimeAttack"))
		{
			Assert.Contains("text Time: 0:30", game.Run("screen"));
			game.Run("wait 100");
			Assert.Equal(28f, game.Manager.GameplayTime, 1);
			Assert.Contains("text Time: 0:2", game.Run("screen"));

			float before = game.Manager.GameplayTime;
			game.Run("press k");
			Assert.True(game.Manager.GameplayTime > before + 9.9f, "a hit added only " + (game.Manager.GameplayTime - before));
			Assert.Contains("+10 SECONDS", Flyers(game));

			game.Run("wait 75");
			game.Until(() => game.Aiming, 400);
			ReachPlainStage(game);
			game.Until(() => game.Manager.GameOverType != Over.None, 4000);
			string screen = game.Run("screen");
			Assert.Contains("text Time: 0:00", screen);
			Assert.Contains("TIME UP!", screen);
			game.Until(() => game.UI.ActivePageName == "RewardPage", 300);
			Assert.Contains("text GameMode: TIME ATTACK", game.Run("screen"));
		}
	}

	// HandleNextShot: a lost ball repeats the stage, the session finishes only after every stage
	// is hit, the last ball lost ends it (NoBalls; in Time Attack a finish), and Survival counts
	// losing its ball from the fifth shot on as a finish, stages wrapping past the last.
	[Theory]
	[InlineData("ButtonCollege", "hkkkkkk", Over.Finished, 6, 2)]
	[InlineData("ButtonCollege", "kkkkkhhh", Over.NoBalls, 6, 0)]
	[InlineData("ButtonSurvival", "kkkh", Over.NoBalls, 4, 0)]
	[InlineData("ButtonSurvival", "kkkkh", Over.Finished, 5, 0)]
	[InlineData("ButtonSurvival", "kkkkkkkh", Over.Finished, 8, 0)]
	[InlineData("ButtonTimeAttack", "kkhhh", Over.Finished, 3, 0)]
	public void NextShotDecidesHowTheGameEnds(string mode, string keys, Over end, int shot, int balls)
	{
		using (Game game = Game.Unlocked().Playing(mode))
		{
			foreach (char key in keys)
			{
				Assert.Equal(Over.None, game.Manager.GameOverType);
				int before = game.Manager.CurrentSessionShot;
				StageInfo stage = game.Stage;
				Shot(game, key.ToString());
				if (key == 'h' && game.Manager.GameOverType == Over.None)
				{
					Assert.Equal(before, game.Manager.CurrentSessionShot);
					Assert.Same(stage, game.Stage);
				}
			}
			Assert.Equal(end, game.Manager.GameOverType);
			Assert.Equal(shot, game.Manager.CurrentSessionShot);
			Assert.Equal(balls, game.Manager.GetBalls());
		}
	}

	// HandleNextShot in Time Attack: time up during a kick waits for the ball; a miss then ends
	// the game as finished, a target hit takes the timeout back and play goes on.
	[Theory]
	[InlineData(false, Over.Finished)]
	[InlineData(true, Over.None)]
	public void TimeUpDuringAKickIsDecidedByTheKick(bool hit, Over end)
	{
		using (Game game = Game.Unlocked().Playing("ButtonTimeAttack"))
		{
			ReachPlainStage(game);
			if (!hit) game.Run("down left", "wait 40", "up left");
			int hold = game.HoldForTarget();
			game.Until(() => game.Manager.GameplayTime < .3f + hold * .02f, 4000);
			FKBall ball = game.Manager.Ball;
			game.Run("down space", "wait " + hold, "up space");
			game.Until(() => game.Manager.GameOverType == Over.Timeout, 100);
			Assert.Contains("TIME UP!", Flyers(game));
			game.Until(() => !ball.IsGrounded, 200);
			game.Until(() => ball.IsGrounded || ball.HitType != FKBall.HitTypes.nothing, 600);
			Assert.Equal(hit ? FKBall.HitTypes.target : FKBall.HitTypes.nothing, ball.HitType);
			if (hit)
			{
				Assert.Equal(Over.None, game.Manager.GameOverType);
				Assert.True(game.Manager.GameplayTime >= 5f, "no time was added: " + game.Manager.GameplayTime);
				game.Until(() => game.Aiming, 400);
			}
			else
				game.Until(() => game.UI.ActivePageName == "RewardPage", 500);
			Assert.Equal(end, game.Manager.GameOverType);
		}
	}
}
