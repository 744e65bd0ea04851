/*
 * Checks aiming, charging, scoring, combo, misses and bonuses by playing through the Game harness
 * and reading the game's state, its log and the screen dump. Most tests start an unlocked run, use
 * HitUntil to score with k until a stage of the wanted kind is in play, then either kick for real
 * with Game.HoldForTarget's hold or send a message straight to a bonus. Results are checked
 * against score, balls and combo read before the kick and against the flyer lines that Flyers
 * filters out of the screen dump.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class KickTests
{
	// Scores shots with the test key k until the stage in play is the one wanted.
	static void HitUntil(Game game, Func<StageInfo, bool> wanted)
	{
		// At most eight scored shots, each followed by 75 frames and a wait for the next aim so
		// the stage read next is the new one; the assert fails the test if eight were not enough.
		for (int i = 0; i < 8 && !wanted(game.Stage); i++)
		{
			game.Run("press k", "wait 75");
			game.Until(() => game.Aiming, 1000);
		}
		Assert.True(wanted(game.Stage), "stage not reached");
	}

	static string Flyers(Game game)
	{
		return string.Join("\n", game.Run("screen").Split('\n').Where(l => l.Contains("Flyer")));
	}

	static FKInputs Inputs { get { return LevelRoot.Instance.GetComponent<FKInputs>(); } }

	// Job 3: the aim turns and stays within +-16; held space charges up, turns at the top and
	// falls; releasing kicks (the kicker's kick, then the ball flies).
	[Fact]
	public void AimTurnsWithinSixteenPowerChargesAndReleaseKicks()
	{
		using (Game game = Game.Unlocked().Playing("ButtonCollege"))
		{
			HitUntil(game, s => s.HordeTimeToReach <= 0);
			float start = game.Stage.StartShootAngle;
			Assert.Equal(start, Inputs.CurrentShootAngle);
			// Four frames of left must move the aim by more than 2; 60 frames of left, then 80 of
			// right, are expected to reach the clamp, so the exact values -16 and 16 show the
			// limit.
			game.Run("down left", "wait 4", "up left");
			Assert.True(Inputs.CurrentShootAngle < start - 2, "left did not turn the aim: " + Inputs.CurrentShootAngle);
			game.Run("down left", "wait 60", "up left");
			Assert.Equal(-16f, Inputs.CurrentShootAngle);
			game.Run("down right", "wait 80", "up right");
			Assert.Equal(16f, Inputs.CurrentShootAngle);

			game.Run("down space");
			List<float> charge = new List<float>();
			// One sample per frame while space stays held; top is the first sample exactly equal
			// to 1, which must come after frame 5, be reached without any drop, and be followed by
			// a value below 0.5.
			for (int i = 0; i < 60; i++) { game.Run("wait 1"); charge.Add(Inputs.ShootCharge); }
			int top = charge.IndexOf(1f);
			Assert.True(top > 5, "charge never reached the top");
			for (int i = 1; i <= top; i++) Assert.True(charge[i] >= charge[i - 1], "charge fell before the top at frame " + i);
			Assert.True(charge.Skip(top).Min() < .5f, "charge did not fall after the top");

			// Clears the log so the kick-enter line checked below comes from this release only.
			game.TakeLog();
			game.Run("up space");
			Assert.Equal(FKGameManager.GameStates.Shot, game.Manager.GameState);
			game.Until(() => !game.Manager.Ball.IsGrounded, 100);
			Assert.Contains("ON KICK ENTER", game.TakeLog());
			float x = game.Manager.Ball.transform.position.x;
			game.Run("wait 20");
			Assert.True(game.Manager.Ball.transform.position.x < x - 2, "the ball did not fly towards the goal");
		}
	}

	// Job 4: a target hit scores 100 (200 perfect) times the combo and raises the combo.
	[Theory]
	[InlineData(StageInfo.DistanceType.VERY_CLOSE, "PERFECT", 200)]
	[InlineData(StageInfo.DistanceType.FAR, "GREAT", 100)]
	public void TargetHitScoresPointsTimesComboAndRaisesCombo(StageInfo.DistanceType distance, string title, int points)
	{
		using (Game game = Game.Unlocked().Playing("ButtonCollege"))
		{
			HitUntil(game, s => s.PlayerStartPositionType == distance);
			// Combo and score are read before the kick: a very close hit at combo 3 must add 200*3
			// = 600, and the screen then shows X4.
			int combo = game.Manager.ComboCounter, score = game.Manager.Score;
			game.Kick(game.HoldForTarget());
			Assert.Equal(FKBall.HitTypes.target, game.Manager.Ball.HitType);
			Assert.Equal(score + points * combo, game.Manager.Score);
			string flyers = Flyers(game);
			Assert.Contains("textField: " + title, flyers);
			// The number flyer shows only the points at combo 1, otherwise, for example, "200 X
			// 3".
			Assert.Contains("textFieldNumber: " + points + (combo > 1 ? " X " + combo : ""), flyers);
			Assert.Contains("text Combo: X" + (combo + 1), game.Run("screen"));
		}
	}

	[Fact]
	public void BackPlaneHitScoresFiftyAndResetsCombo()
	{
		using (Game game = Game.Unlocked().Playing("ButtonSurvival"))
		{
			HitUntil(game, s => s.PlayerStartPositionType == StageInfo.DistanceType.VERY_CLOSE && game.Manager.ComboCounter > 1);
			int score = game.Manager.Score;
			// Ten frames more than the target's hold; the back-plane hit must add a flat 50 with
			// no combo factor and leave the ball count at 1.
			game.Kick(game.HoldForTarget() + 10);
			Assert.Equal(FKBall.HitTypes.backPlane, game.Manager.Ball.HitType);
			Assert.Equal(score + 50, game.Manager.Score);
			Assert.Equal(1, game.Manager.GetBalls());
			Assert.Contains("textField: GOOD", Flyers(game));
			Assert.Contains("text Combo: -", game.Run("screen"));
		}
	}

	// A miss loses a ball: a one-frame kick falls short of a mid or far goal, a full kick with the
	// aim held far left goes wide.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void MissLosesABallWithABallLostFlyer(bool aimFarLeft)
	{
		using (Game game = Game.Unlocked().Playing("ButtonCollege"))
		{
			HitUntil(game, s => s.PlayerStartPositionType >= StageInfo.DistanceType.MID);
			int score = game.Manager.Score;
			if (aimFarLeft) game.Run("down left", "wait 40");
			game.Kick(aimFarLeft ? game.HoldForTarget() : 1);
			game.Run("up left");
			Assert.Equal(FKBall.HitTypes.nothing, game.Manager.Ball.HitType);
			// Only scored shots came before, so three balls were still held and the miss leaves
			// two.
			Assert.Equal(2, game.Manager.GetBalls());
			Assert.Equal(score, game.Manager.Score);
			Assert.Contains(aimFarLeft ? "OUT! BALL LOST" : "TOO SHORT! BALL LOST", Flyers(game));
			Assert.Contains("text Combo: -", game.Run("screen"));
		}
	}

	[Fact]
	public void ComboMultiplierStopsAtNine()
	{
		using (Game game = Game.Unlocked().Playing("ButtonSurvival"))
		{
			int expected = 0;
			for (int hit = 1; hit <= 10; hit++)
			{
				// Combo starts at 1 and rises one per hit up to 9: hits 1 to 9 give 200*(1+...+9)
				// = 9000, and hit 10 adds 1800 more, 10800 in all.
				expected += 200 * Math.Min(hit, 9);
				game.Run("press k", "wait 75");
				game.Until(() => game.Aiming, 1000);
			}
			Assert.Equal(expected, game.Manager.Score);
			Assert.Contains("text Combo: X9", game.Run("screen"));
		}
	}

	// Job 5: a kick at the target of a stage with a bonus collects it on the way.
	[Fact]
	public void KickThroughExtraBallBonusAddsABall()
	{
		using (Game game = Game.Unlocked().Playing("ButtonSurvival"))
		{
			HitUntil(game, s => s.BonusType == FKBonusManager.BonusTypes.EXTRA_BALL && s.PlayerStartPositionType == StageInfo.DistanceType.VERY_CLOSE);
			game.TakeLog();
			game.Kick(game.HoldForTarget());
			Assert.Contains("on bonus hitEXTRA_BALL", game.TakeLog());
			Assert.Equal(2, game.Manager.GetBalls());
			Assert.Contains("+1 BALL", Flyers(game));
		}
	}

	// The bonuses a stage does not use are parked out of play: a ball lost short of the goal,
	// which goes on falling, collects none of them.
	[Fact]
	public void BallLostShortOfTheGoalCollectsNoHiddenBonus()
	{
		using (Game game = Game.Unlocked().Playing("ButtonCollege"))
		{
			HitUntil(game, s => s.PlayerStartPositionType == StageInfo.DistanceType.FAR);
			int balls = game.Manager.GetBalls();
			game.TakeLog();
			// A hold of 18 frames drops the ball short of a far goal; the log is read only after
			// the next aim, so the whole fall is covered.
			game.Kick(18);
			game.Run("wait 75");
			game.Until(() => game.Aiming, 1000);
			Assert.DoesNotContain("on bonus hit", game.TakeLog());
			Assert.Equal(balls - 1, game.Manager.GetBalls());
			Assert.Contains("textField: TOO SHORT! BALL LOST", Flyers(game));
		}
	}

	// With three balls an extra-ball stage offers currency instead.
	[Fact]
	public void ExtraBallStageWithThreeBallsPaysCurrency()
	{
		using (Game game = Game.Unlocked().Playing("ButtonCollege"))
		{
			HitUntil(game, s => s.PlayerStartPositionType == StageInfo.DistanceType.CLOSE && s.TargetType == StageInfo.TargetShapeType.HALF);
			Assert.Equal(FKBonusManager.BonusTypes.CURRENCY, game.Stage.BonusType);
			int combo = game.Manager.ComboCounter, score = game.Manager.Score;
			game.Kick(game.HoldForTarget());
			Assert.Equal(FKBall.HitTypes.target, game.Manager.Ball.HitType);
			// The target pays 200 times the combo and the currency bonus a flat 200 on top, while
			// the count stays at three balls.
			Assert.Equal(score + 200 * combo + 200, game.Manager.Score);
			Assert.Equal(3, game.Manager.GetBalls());
			Assert.Contains("+200 BONUS", Flyers(game));
		}
	}

	// The bonus's collision (what the ball's sweep sends it) hands its prize to the game.
	[Theory]
	[InlineData("ButtonCollege", FKBonusManager.BonusTypes.CURRENCY, 0, 0, 0f, 200, "+200 BONUS")]
	[InlineData("ButtonCollege", FKBonusManager.BonusTypes.TIME, 0, 0, 15f, 0, "+15 SECONDS")]
	[InlineData("ButtonTimeAttack", FKBonusManager.BonusTypes.TIME, 0, 0, 20f, 0, "+20 SECONDS")]
	[InlineData("ButtonCollege", FKBonusManager.BonusTypes.EXTRA_BALL, 1, 1, 0f, 0, "+1 BALL")]
	[InlineData("ButtonCollege", FKBonusManager.BonusTypes.EXTRA_BALL, 0, 0, 0f, 0, "+1 BALL")]
	public void BonusCollisionAwardsItsPrize(string mode, FKBonusManager.BonusTypes type, int lostFirst, int ballGain, float timeGain, int scoreGain, string flyer)
	{
		using (Game game = Game.Unlocked().Playing(mode))
		{
			// A ball lost with h first leaves room under the cap of 3, so the extra ball raises
			// the count; with none lost it stays at 3, yet the +1 BALL flyer still shows.
			for (int i = 0; i < lostFirst; i++) { game.Run("press h", "wait 75"); game.Until(() => game.Aiming, 1000); }
			int balls = game.Manager.GetBalls(), score = game.Manager.Score;
			float time = game.Manager.GameplayTime;
			// Single throws unless exactly one bonus of the given type exists.
			FKBonus bonus = UnityEngine.Object.FindObjectsOfType<FKBonus>().Single(b => b.bonusType == type);
			bonus.SendMessage("OnCollision", new FKBall.BallCollisionData());
			Assert.Equal(balls + ballGain, game.Manager.GetBalls());
			// The time prize depends on the mode: 15 in College, 20 in Time Attack.
			Assert.Equal(time + timeGain, game.Manager.GameplayTime, 3);
			Assert.Equal(score + scoreGain, game.Manager.Score);
			Assert.True(game.Manager.GetBalls() <= 3);
			Assert.Contains(flyer, Flyers(game));
		}
	}
}
