using System.Collections.Generic;

public class GameBoard
{
	public List<float> scores = new List<float>();
	public float timeElapsed;
}

public class GameBoardManager
{
	// Filled by the issue "Game state layer".
	public static void SaveGameBoard(List<ItemFrame> frames, List<float> scores, float timeElapsed)
	{
	}

	public static GameBoard GetGameBoard()
	{
		return null;
	}

	public static List<ItemFrame> ItemFramesFromSavedGame(MatchController controller)
	{
		return null;
	}

	public static void DeleteSavedGameBoard()
	{
	}
}
