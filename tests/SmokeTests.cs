using Xunit;

public class SmokeTests
{
	[Fact]
	public void CollegeKickAtTheStageAimHitsItsTarget()
	{
		using (Game game = new Game())
		{
			game.Choose("ButtonCollege");
			game.Run("press space");
			game.Until(() => game.Aiming);
			game.Kick(game.HoldForTarget());
			Assert.Equal(FKBall.HitTypes.target, game.Manager.Ball.HitType);
		}
	}
}
