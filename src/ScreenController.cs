using System.Collections.Generic;
using UnityEngine;

public class ScreenController : MonoBehaviour
{
	public string lastSceneName;

	// Filled by the issue "Start".
	public static ScreenController GetScreenController()
	{
		return FindObjectOfType<ScreenController>();
	}

	public void GoToMainMenu()
	{
	}

	public void GoToItemFinder()
	{
	}

	public void GoToMatchGame(List<ItemFrame> frames)
	{
	}

	public void GoToStickerbook(List<Item> items)
	{
	}

	public bool IsCameraCentered(GameObject screen)
	{
		return false;
	}
}
