using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GamePlay : MonoBehaviour
{
	public delegate void TileMatched(MatchItemType type, Vector3 tilePosition, int score);

	public static GamePlay Instance;

	public MatchController matchController;
	public List<Item> itemList;
	public TileMatched tileMatched;
	public bool isBlockedInput;
	public MatchItem selectedItem;
	public GameState currentState;

	// Filled by the issue "Match engine".
	public void BlockInput(bool block)
	{
		isBlockedInput = block;
	}

	public void UnHint(float delay)
	{
	}

	public void ItemMatched(MatchItem item)
	{
	}

	public IEnumerator ForceEnd()
	{
		yield break;
	}

	public IEnumerator TileCleanup()
	{
		yield break;
	}
}
