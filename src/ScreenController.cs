using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game scene's screens, side by side: going to one runs its entry and moves the camera over
/// it. The device's back key goes to an open store first, else to the screen in view.
/// </summary>
public class ScreenController : MonoBehaviour
{
	public GameObject mainMenu;
	public ItemFinderController itemFinder;
	public MatchController matchController;
	public StickerbookController stickerbook;
	public float cameraMoveDuration = 0.5f;

	public string lastSceneName;

	private static ScreenController instance;
	private GameObject currentScreen;

	public static ScreenController GetScreenController()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Resumes a saved round, or the tutorial's round while the tutorial stands at a match step;
	/// otherwise the game opens on the main menu.
	/// </summary>
	void Start()
	{
		string tutorial = TutorialManager.GetCurrentTutorial();
		if (matchController.Restore())
		{
			MoveTo(matchController.gameObject, "MatchGame");
		}
		else if (!TutorialManager.HasFinishedTutorial() && (tutorial == "Match_Move_Tile" || tutorial == "Match_Move_Tile_Anywhere"))
		{
			matchController.SetupTutorial();
			MoveTo(matchController.gameObject, "MatchGame");
		}
		else
		{
			GoToMainMenu();
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			MerchandisingController store = FindObjectOfType<MerchandisingController>();
			if (store != null)
			{
				store.EscapeKeyPressed();
			}
			else if (currentScreen != null && IsCameraCentered(currentScreen))
			{
				currentScreen.SendMessage("BackButtonInputClicked", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void GoToMainMenu()
	{
		MoveTo(mainMenu, "MainMenu");
		MusicManager.PlayIntroMusic();
	}

	public void GoToItemFinder()
	{
		itemFinder.Setup();
		itemFinder.SetTutorialGameObjects();
		itemFinder.NextTutorial();
		MoveTo(itemFinder.gameObject, "ItemFinder");
		MusicManager.PlayIntroMusic();
	}

	public void GoToMatchGame(List<ItemFrame> frames)
	{
		matchController.Setup(frames);
		MoveTo(matchController.gameObject, "MatchGame");
	}

	public void GoToStickerbook(List<Item> items)
	{
		stickerbook.NextTutorial();
		stickerbook.Process(items);
		MoveTo(stickerbook.gameObject, "Stickerbook");
		MusicManager.PlayIntroMusic();
	}

	public bool IsCameraCentered(GameObject screen)
	{
		Vector3 offset = Camera.main.transform.position - screen.transform.position;
		return Mathf.Abs(offset.x) < 1f && Mathf.Abs(offset.y) < 1f;
	}

	void MoveTo(GameObject screen, string sceneName)
	{
		currentScreen = screen;
		lastSceneName = sceneName;

		Vector3 position = screen.transform.position;
		position.z = Camera.main.transform.position.z;
		TweenPosition.Begin(Camera.main.gameObject, cameraMoveDuration, position, true);

		TTCommon.Instance.ShowBannerAds();
	}
}
