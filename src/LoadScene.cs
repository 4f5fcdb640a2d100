/*
 * Loads a named scene asynchronously as a loading step. Activation is held back until loading is
 * nearly complete, then the scene is allowed to activate and the step reports done.
 */
using UnityEngine;

public class LoadScene : LoadProgress
{
	public string scene;
	
	private AsyncOperation asyncOperation;

	public override void Load ()
	{
		bool async = true;
		if (async)
		{
			asyncOperation = Application.LoadLevelAsync (scene);
			asyncOperation.allowSceneActivation = false;
		}
		else
		{
			Application.LoadLevel (scene);
			ActivateScene ();
		}
	}
	
	void Update ()
	{
		if (asyncOperation != null)
		{
			progress = asyncOperation.progress;
			// While activation is held back, Unity stops the async progress at 0.9, so 0.89
			// detects a scene ready to activate.
			if (progress >= 0.89f)
			{
				ActivateScene ();
			}
		}
	}
	
	void ActivateScene ()
	{
		progress = 1;
		isDone = true;
		
		if (asyncOperation != null)
		{
			asyncOperation.allowSceneActivation = true;
			// Clearing the operation stops Update from calling ActivateScene again.
			asyncOperation = null;
		}
	}
	
	public override float GetProgress ()
	{
		return progress;
	}
	
	public override bool HasMessage ()
	{
		return false;
	}

	public override string GetMessage ()
	{
		return string.Empty;
	}

	public override bool IsDone ()
	{
		return isDone;
	}
}
