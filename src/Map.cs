using System.Collections;
using UnityEngine;

public class Map : MonoBehaviour
{
	public static Map Instance;
	public static int maxRow = 7;
	public static int maxCol = 7;
	public static float SQUARE_WIDTH = 100f;
	public static float MAX_DRAG_TIME = 3f;

	public Transform itemParent;

	// Filled by the issue "Match engine".
	public Square GetSquare(int row, int col)
	{
		return null;
	}

	public GameObject GetObjectFromPool(MatchItemType type)
	{
		return null;
	}

	public void ReturnObjectToPool(MatchItemType type, Transform tile)
	{
	}

	public void CheckCombine()
	{
	}

	public void CombineBomb(MatchItem item)
	{
	}

	public IEnumerator ShuffleBoard()
	{
		yield break;
	}

	public IEnumerator WaitForAllTilesInPlace()
	{
		yield break;
	}

	public Color ColorForItemType(MatchItemType type)
	{
		return Color.white;
	}
}
