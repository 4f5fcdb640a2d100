using UnityEngine;

/// <summary>
/// One step's panel of the first-run tutorial; a tap on it raises tutorialPanelClicked with the
/// step's id.
/// </summary>
public class TutorialPanel : MonoBehaviour
{
	public delegate void TutorialPanelClicked(string tutorial);

	public TutorialPanelClicked tutorialPanelClicked;

	public string tutorialId;

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public bool IsVisible()
	{
		return gameObject.activeInHierarchy;
	}

	void OnClick()
	{
		if (tutorialPanelClicked != null)
		{
			tutorialPanelClicked(tutorialId);
		}
	}
}
