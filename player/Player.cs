using System;
using UnityEngine;

/// <summary>
/// Starts the engine as a device would: the saved data's folder, the random seed, the scenes and
/// prefabs, then the boot scene, run until the game scene is in.
/// </summary>
public static class Player
{
	static bool started;

	public static void Start(string dataPath, int seed, bool showLoading)
	{
		Host.SetDataPath(dataPath);
		UnityEngine.Random.InitState(seed);
		if (!started)
		{
			started = true;
			Scenes.Register();
		}
		Host.LoadScene(0);
		float shown = -1f;
		for (int i = 0; i < 900 && Application.loadedLevelName != "Game"; i++)
		{
			Host.Step();
			tk2dUIProgressBar bar = UnityEngine.Object.FindObjectOfType<tk2dUIProgressBar>();
			if (showLoading && bar != null && bar.Value != shown && Application.loadedLevelName == "Loading")
			{
				shown = bar.Value;
				Host.log("loading: " + Mathf.RoundToInt(shown * 100) + "%");
			}
		}
	}
}
