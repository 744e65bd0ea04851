namespace FKGame
{
	/// <summary>
	/// Mode ids sent with highscores; they match the ids RewardsPage saves.
	/// </summary>
	public enum GameType : uint { COLLEGE = 1, PRO = 2, SURVIVAL = 3, TIME_ATTACK = 4 }
}
