public class TutorialManager
{
	// Filled by the issue "Game state layer".
	public static string GetCurrentTutorial()
	{
		return string.Empty;
	}

	public static void SetCurrentTutorial(string tutorialId, bool log)
	{
	}

	public static bool HasFinishedTutorial()
	{
		return false;
	}

	public static void SetFinishedTutorial()
	{
	}
}
