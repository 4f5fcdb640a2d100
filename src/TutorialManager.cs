using System.Collections.Generic;

/// <summary>
/// The first-run tutorial's progress, saved in ValPlayerPrefs: a new player is at the first step
/// of TutorialDefinitions.
/// </summary>
public class TutorialManager
{
	private const string CurrentTutorialKey = "TUTORIAL_CURRENT";
	private const string FinishedTutorialKey = "TUTORIAL_FINISHED";

	public static string GetCurrentTutorial()
	{
		List<TutorialDefinition> steps = TutorialDataManager.GetAllTutorials();
		return ValPlayerPrefs.GetString(CurrentTutorialKey, steps.Count > 0 ? steps[0].id : string.Empty);
	}

	/// <summary>
	/// Moves to a step, logging it as an analytics event when asked. Once the tutorial is finished
	/// the step no longer changes.
	/// </summary>
	public static void SetCurrentTutorial(string tutorialId, bool log)
	{
		if (HasFinishedTutorial())
		{
			return;
		}

		ValPlayerPrefs.SetString(CurrentTutorialKey, tutorialId);
		ValPlayerPrefs.Save();

		if (log)
		{
			TTCommon.LogEvent("Tutorial_Step", false, "Step", tutorialId);
		}
	}

	public static bool HasFinishedTutorial()
	{
		return ValPlayerPrefs.GetInt(FinishedTutorialKey, 0) != 0;
	}

	public static void SetFinishedTutorial()
	{
		ValPlayerPrefs.SetInt(FinishedTutorialKey, 1);
		ValPlayerPrefs.Save();
	}
}
