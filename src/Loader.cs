using System.Collections;
using UnityEngine;

/// <summary>
/// The loading scene's start: runs its loading steps one after another, showing their overall
/// progress on the bar and a step's message while it has one.
/// </summary>
public class Loader : MonoBehaviour
{
	public LoadProgress[] steps;
	public tk2dUIProgressBar progressBar;
	public tk2dTextMesh message;

	IEnumerator Start()
	{
		for (int i = 0; i < steps.Length; i++)
		{
			LoadProgress step = steps[i];

			// Only a low-end tablet swaps in the low-quality atlases.
			if (step is LoadLowQualityAtlases && !Performance.IsLowEndTablet())
			{
				continue;
			}

			step.Load();
			while (!step.IsDone())
			{
				ShowProgress(i, step);
				yield return null;
			}
		}
		ShowProgress(steps.Length, null);
	}

	void ShowProgress(int stepIndex, LoadProgress step)
	{
		progressBar.Value = (stepIndex + (step != null ? step.GetProgress() : 0f)) / steps.Length;
		message.text = step != null && step.HasMessage() ? step.GetMessage() : string.Empty;
		message.Commit();
	}
}
