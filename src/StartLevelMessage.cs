/// <summary>
/// Carries a level index and whether to open the start page.
/// </summary>
public class StartLevelMessage
{
	public int levelIndex;
	public bool goToStartPage = true;
	
	public StartLevelMessage( int _levelIndex, bool _goToStartPage )
	{
		levelIndex = _levelIndex;
		goToStartPage = _goToStartPage;
	}
}
