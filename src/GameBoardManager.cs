using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A match round in progress, as saved: its items' keys, their scores and the time elapsed.
/// </summary>
public class GameBoard
{
	public List<string> items = new List<string>();
	public List<float> scores = new List<float>();
	public float timeElapsed;
}

/// <summary>
/// Saves the round in progress in ValPlayerPrefs so that MatchController.Restore can resume it.
/// </summary>
public class GameBoardManager
{
	private const string GameBoardKey = "GAME_BOARD";

	public static void SaveGameBoard(List<ItemFrame> frames, List<float> scores, float timeElapsed)
	{
		GameBoard board = new GameBoard();
		foreach (ItemFrame frame in frames)
		{
			board.items.Add(frame.item.key);
		}
		board.scores.AddRange(scores);
		board.timeElapsed = timeElapsed;

		ValPlayerPrefs.SetString(GameBoardKey, Json.Encode(board));
		ValPlayerPrefs.Save();
	}

	/// <summary>
	/// Null when no round is saved.
	/// </summary>
	public static GameBoard GetGameBoard()
	{
		Dictionary<string, object> data = Json.Decode(ValPlayerPrefs.GetString(GameBoardKey, string.Empty)) as Dictionary<string, object>;
		return data != null ? Json.Deserialize<GameBoard>(data) : null;
	}

	/// <summary>
	/// New frames, under the controller, for the saved round's items; null when no round is saved.
	/// </summary>
	public static List<ItemFrame> ItemFramesFromSavedGame(MatchController controller)
	{
		GameBoard board = GetGameBoard();
		if (board == null)
		{
			return null;
		}

		List<ItemFrame> frames = new List<ItemFrame>();
		GameObject prefab = (GameObject)Resources.Load("Prefabs/ItemFrame", typeof(GameObject));
		foreach (string key in board.items)
		{
			Item item = RarityDataManager.LookupItem(key);
			item.rarity = RarityDataManager.GetRarityOfItem(item);

			ItemFrame frame = NGUITools.AddChild(controller.gameObject, prefab).GetComponent<ItemFrame>();
			frame.SetItem(item);
			frames.Add(frame);
		}
		return frames;
	}

	public static void DeleteSavedGameBoard()
	{
		ValPlayerPrefs.DeleteKey(GameBoardKey);
		ValPlayerPrefs.Save();
	}
}
