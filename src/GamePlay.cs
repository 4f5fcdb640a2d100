using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A match round's board, on the Match3 prefab: it waits for the start popup, drops the board in,
/// plays, and reports each tile a match removes. In the tutorial's match steps it moves the
/// tutorial panels on.
/// </summary>
public class GamePlay : MonoBehaviour
{
	public delegate void TileMatched(MatchItemType type, Vector3 tilePosition, int score);

	public static GamePlay Instance;

	public MatchController matchController;
	public List<Item> itemList;
	public TileMatched tileMatched;
	public bool isBlockedInput;
	public MatchItem selectedItem;
	public GameState currentState = GameState.Waiting;

	// Seconds without a touch before a piece that can make a match is hinted.
	private const float HintDelay = 30f;
	private const float DropOutTime = 0.5f;

	private MatchItem hinted;
	private float hintTime;
	private bool boardLoading;

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		if (currentState == GameState.Loading && !boardLoading)
		{
			boardLoading = true;
			StartCoroutine(LoadBoard());
		}

		if (currentState == GameState.Playing && hinted == null && !isBlockedInput && selectedItem == null && Time.time >= hintTime)
		{
			hinted = Map.Instance.FindHint();
			if (hinted != null)
			{
				hinted.Hint();
			}
		}
	}

	IEnumerator LoadBoard()
	{
		BlockInput(true);
		Map.Instance.Deal(itemList);
		yield return StartCoroutine(Map.Instance.DropInBoard());

		currentState = GameState.Playing;
		BlockInput(false);
		UnHint(HintDelay);

		string tutorial = TutorialManager.GetCurrentTutorial();
		if (IsTutorialStep(tutorial))
		{
			matchController.TutorialPanelUpdate(tutorial);
		}
	}

	static bool IsTutorialStep(string tutorial)
	{
		return !TutorialManager.HasFinishedTutorial() && (tutorial == "Match_Move_Tile" || tutorial == "Match_Move_Tile_Anywhere");
	}

	public void BlockInput(bool block)
	{
		isBlockedInput = block;
	}

	/// <summary>
	/// Takes back the hint shown, and hints again after delay seconds without a touch.
	/// </summary>
	public void UnHint(float delay)
	{
		if (hinted != null)
		{
			hinted.UnHint();
			hinted = null;
		}
		hintTime = Time.time + delay;
	}

	public void ItemMatched(MatchItem item)
	{
		if (tileMatched != null)
		{
			tileMatched(item.type, item.itemObject.transform.position, item.score);
		}
	}

	/// <summary>
	/// Called by the board once a release's matches are resolved: the tutorial's first match moves
	/// it to dragging anywhere.
	/// </summary>
	public void TilesMatched()
	{
		if (!TutorialManager.HasFinishedTutorial() && TutorialManager.GetCurrentTutorial() == "Match_Move_Tile")
		{
			TutorialManager.SetCurrentTutorial("Match_Move_Tile_Anywhere", true);
			matchController.TutorialPanelUpdate("Match_Move_Tile_Anywhere");
		}
	}

	/// <summary>
	/// The round ends: the tiles drop out, and a tutorial round leaves tutorial mode.
	/// </summary>
	public IEnumerator ForceEnd()
	{
		currentState = GameState.Ending;
		BlockInput(true);
		UnHint(0f);

		if (IsTutorialStep(TutorialManager.GetCurrentTutorial()))
		{
			matchController.TutorialPanelUpdate("Item_Rescued");
		}

		yield return StartCoroutine(Map.Instance.DropOut(DropOutTime));
	}

	public IEnumerator TileCleanup()
	{
		Map.Instance.ClearPool();
		currentState = GameState.GameOver;
		yield return null;
	}
}
