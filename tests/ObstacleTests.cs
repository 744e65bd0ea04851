using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ObstacleTests
{
	// Scores (k) or loses (h) the shot in play with a test key and waits for the next aim.
	static void Shot(Game game, string key)
	{
		game.Run("press " + key, "wait 75");
		game.Until(() => game.Aiming, 1000);
	}

	static void HitUntil(Game game, Func<StageInfo, bool> wanted)
	{
		for (int i = 0; i < 6 && !wanted(game.Stage); i++) Shot(game, "k");
		Assert.True(wanted(game.Stage), "stage not reached");
	}

	// Reaches the wanted stage with a combo of at most 3, so the ball carries no fire (a fiery ball
	// bursts balloons instead of bouncing off them): a lost ball (h) resets the combo.
	static void ReachWithoutFire(Game game, Func<StageInfo, bool> wanted)
	{
		for (int i = 0; i < 8 && !wanted(game.Stage); i++) Shot(game, game.Manager.ComboCounter >= 3 ? "h" : "k");
		Assert.True(wanted(game.Stage) && game.Manager.ComboCounter <= 3, "stage not reached");
	}

	static bool BalloonStage(StageInfo s) { return s.BalloonObstaclePositionType > 0; }
	static bool HordeStage(StageInfo s) { return s.HordeTimeToReach > 0; }
	static FKCameraManager.CamStates Cam { get { return Manager<FKCameraManager>.Get().CamState; } }

	static string Flyers(Game game)
	{
		return string.Join("\n", game.Run("screen").Split('\n').Where(l => l.Contains("Flyer")));
	}

	// Job 6: once the balloon has risen it stands in the path of a kick at the target; the ball
	// bounces back from it and is lost.
	[Fact]
	public void RisenBalloonBouncesAKickAtTheTargetAndTheBallIsLost()
	{
		using (Game game = new Game().Playing("ButtonCollege"))
		{
			ReachWithoutFire(game, BalloonStage);
			int balls = game.Manager.GetBalls();
			game.Run("wait 175");
			// The risen body turns about the vertical only, to face the kicker.
			BalloonAnim obstacle = UnityEngine.Object.FindObjectOfType<BalloonAnim>();
			Vector3 toKicker = GameObject.FindGameObjectWithTag("Players").transform.GetChild(1).GetChild(1).position - obstacle.transform.position;
			toKicker.y = 0;
			Assert.True(Vector3.Angle(obstacle.transform.forward, toKicker) < 1, "the balloon player faces " + obstacle.transform.forward);
			FKBall ball = game.Manager.Ball;
			float goalX = GameObject.FindGameObjectWithTag("Door").transform.position.x;
			game.Run("down space", "wait " + game.HoldForTarget(), "up space");
			game.Until(() => !ball.IsGrounded, 200);
			bool reversed = false;
			for (int i = 0; i < 300 && !ball.IsGrounded; i++)
			{
				game.Run("wait 1");
				reversed |= ball.transform.position.x - goalX > 5 && ball.rigidbody.velocity.x > 0;
			}
			Assert.True(ball.HitType == FKBall.HitTypes.nothing, "the kick hit the " + ball.HitType + "; balloon player in state "
				+ obstacle.FSMState + " at " + obstacle.transform.position + ", balloon at " + obstacle.balloon.transform.position);
			Assert.True(reversed, "the ball was not sent back; it ended at " + ball.transform.position);
			Assert.Equal(balls - 1, game.Manager.GetBalls());
		}
	}

	// A lower kick stops in the player hanging from the balloon and sinks through him: that costs
	// one ball, once, and the same stage is played again.
	[Fact]
	public void LowKickHitsTheBalloonPlayerAndCostsTheBall()
	{
		using (Game game = new Game().Playing("ButtonCollege"))
		{
			HitUntil(game, BalloonStage);
			Shot(game, "h");
			game.Run("wait 175");
			StageInfo stage = game.Stage;
			int score = game.Manager.Score;
			game.Kick(game.HoldForTarget() - 11);
			Assert.Equal(FKBall.HitTypes.balloonPlayer, game.Manager.Ball.HitType);
			game.Run("wait 75");
			game.Until(() => game.Aiming, 1000);
			Assert.Equal(1, game.Manager.GetBalls());
			Assert.Equal(score, game.Manager.Score);
			Assert.Single(Flyers(game).Split('\n'), l => l.Contains("textField: BALL LOST"));
			Assert.Same(stage, game.Stage);
		}
	}

	// Job 7: on a stage with a horde, a kicker who waits is tackled and loses a ball.
	[Fact]
	public void HordeTacklesAKickerWhoWaits()
	{
		using (Game game = new Game().Playing("ButtonCollege"))
		{
			HitUntil(game, HordeStage);
			game.TakeLog();
			for (int i = 0; i < 500 && Cam != FKCameraManager.CamStates.tackled; i++) game.Run("wait 1");
			Assert.True(Cam == FKCameraManager.CamStates.tackled, "not tackled after 10 s; runners: " + string.Join(", ",
				UnityEngine.Object.FindObjectsOfType<HordeAnim>().Select(h => h.FSMState + " at " + h.transform.position)));
			Assert.Contains("HORDE OnTackle", game.TakeLog());
			Assert.Equal(2, game.Manager.GetBalls());
			Assert.Contains("TACKLED! BALL LOST", Flyers(game));
		}
	}

	// A kick before the runners arrive stops them: no tackle.
	[Fact]
	public void KickBeforeTheHordeArrivesIsNotTackled()
	{
		using (Game game = new Game().Playing("ButtonCollege"))
		{
			HitUntil(game, HordeStage);
			Shot(game, "h");
			game.TakeLog();
			game.Kick(game.HoldForTarget());
			Assert.Equal(FKBall.HitTypes.target, game.Manager.Ball.HitType);
			game.Run("wait 300");
			Assert.DoesNotContain("OnTackle", game.TakeLog());
			Assert.Equal(2, game.Manager.GetBalls());
		}
	}

	// Tackled with the last ball: the game ends on the tackled view, then the reward page.
	[Fact]
	public void TackleOnTheLastBallEndsOnTheTackledView()
	{
		using (Game game = new Game().Playing("ButtonCollege"))
		{
			HitUntil(game, HordeStage);
			Shot(game, "h");
			Shot(game, "h");
			game.Until(() => game.Manager.GetBalls() == 0, 500);
			Assert.Equal(FKGameManager.GameOverTypes.NoBalls, game.Manager.GameOverType);
			game.Until(() => Cam == FKCameraManager.CamStates.finishTackled, 300);
			game.Until(() => game.UI.ActivePageName == "RewardPage", 300);
		}
	}
}
