using UnityEngine;

public class TutorialPanel : MonoBehaviour
{
	public delegate void TutorialPanelClicked(string tutorial);

	public TutorialPanelClicked tutorialPanelClicked;

	// Filled by the issue "Game state layer".
	public void Show()
	{
	}

	public void Hide()
	{
	}

	public bool IsVisible()
	{
		return false;
	}
}
