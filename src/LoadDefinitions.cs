/*
 * Loads four definition sets in parallel as one loading step. Load starts a coroutine per set,
 * each raising its own flag when its loader finishes. Update marks the step done once all four
 * flags are set. Progress grows by 0.25 per finished set, and a patience message appears after ten
 * seconds.
 */
using System.Collections;
using UnityEngine;

public class LoadDefinitions : LoadProgress
{
	public string scene;
	private bool raritiesDone = false;
	private bool gameVariablesDone = false;
	private bool collectionsDone = false;
	private bool tutorialsDone = false;

	private float startTime;

	public override void Load ()
	{
		// Real time since startup, so the ten-second message is unaffected by timeScale.
		startTime = Time.realtimeSinceStartup;

		NotificationManager.Init();

		StartCoroutine (LoadRarities ());
		StartCoroutine (LoadGameVariables ());
		StartCoroutine (LoadCollections ());
		StartCoroutine (LoadTutorials ());
	}
	
	IEnumerator LoadRarities ()
	{
		yield return StartCoroutine (RarityDataManager.LoadDefinitions ());
		raritiesDone = true;
	}

	IEnumerator LoadGameVariables ()
	{
		yield return StartCoroutine (GameVariablesManager.LoadDefinitions ());
		gameVariablesDone = true;
	}

	IEnumerator LoadCollections ()
	{
		yield return StartCoroutine (CollectionDataManager.LoadDefinitions ());
		collectionsDone = true;
	}

	IEnumerator LoadTutorials ()
	{
		yield return StartCoroutine (TutorialDataManager.LoadDefinitions ());
		tutorialsDone = true;
	}

	void Update ()
	{
		// Completion is promoted here, so IsDone can turn true one frame after the last loader
		// finishes.
		if (raritiesDone && gameVariablesDone && collectionsDone && tutorialsDone && !isDone)
		{
			isDone = true;
		}
	}

	public override float GetProgress ()
	{
		if (isDone)
		{
			return 1;
		}
		
		float progress = 0;
		
		if (raritiesDone)
		{
			// Two sets finished give 0.5.
			progress += 0.25f;
		}
		
		if (gameVariablesDone)
		{
			progress += 0.25f;
		}
		
		if (collectionsDone)
		{
			progress += 0.25f;
		}

		if (tutorialsDone)
		{
			progress += 0.25f;
		}
		
		return progress;
	}

	public override bool HasMessage ()
	{
		return Time.realtimeSinceStartup - startTime > 10f;
	}

	public override string GetMessage ()
	{
		return "This is taking longer than usual\nPlease be patient";
	}
	
	public override bool IsDone ()
	{
		return isDone;
	}
}
