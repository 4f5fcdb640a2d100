using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The match board: its squares, a pool of tile objects per tile type, and the rules that remove
/// every row or column of three or more alike, drop the pieces above and refill from the top.
/// </summary>
public class Map : MonoBehaviour
{
	public static Map Instance;
	public static int maxRow = 7;
	public static int maxCol = 7;
	public static float SQUARE_WIDTH = 96f;
	// A dragged piece drops by itself after this many seconds.
	public static float MAX_DRAG_TIME = 3f;

	// How many tile types a round deals: the targets' tiles, filled up with others.
	private const int TileKinds = 5;

	public Transform itemParent;
	public GameObject[] tilePrefabs;

	private Square[,] squares;
	private Dictionary<MatchItemType, List<GameObject>> pool = new Dictionary<MatchItemType, List<GameObject>>();
	private List<MatchItemType> dealtTypes = new List<MatchItemType>();
	private bool settling;

	void Awake()
	{
		Instance = this;
		squares = new Square[maxRow, maxCol];
		for (int row = 0; row < maxRow; row++)
		{
			for (int col = 0; col < maxCol; col++)
			{
				squares[row, col] = new Square(row, col);
			}
		}
	}

	public Square GetSquare(int row, int col)
	{
		if (row < 0 || row >= maxRow || col < 0 || col >= maxCol)
		{
			return null;
		}
		return squares[row, col];
	}

	public GameObject GetObjectFromPool(MatchItemType type)
	{
		List<GameObject> free;
		if (pool.TryGetValue(type, out free) && free.Count > 0)
		{
			GameObject tile = free[free.Count - 1];
			free.RemoveAt(free.Count - 1);
			tile.SetActive(true);
			return tile;
		}
		return NGUITools.AddChild(itemParent.gameObject, tilePrefabs[(int)type]);
	}

	public void ReturnObjectToPool(MatchItemType type, Transform tile)
	{
		foreach (UITweener tween in tile.GetComponents<UITweener>())
		{
			tween.enabled = false;
		}
		tile.gameObject.SetActive(false);
		tile.localScale = Vector3.one;
		if (!pool.ContainsKey(type))
		{
			pool[type] = new List<GameObject>();
		}
		pool[type].Add(tile.gameObject);
	}

	public void ClearPool()
	{
		foreach (List<GameObject> tiles in pool.Values)
		{
			foreach (GameObject tile in tiles)
			{
				Destroy(tile);
			}
			tiles.Clear();
		}
	}

	/// <summary>
	/// Deals the target items' tiles, so every target can score, and fills up with other tiles.
	/// </summary>
	public void Deal(List<Item> targets)
	{
		dealtTypes.Clear();
		foreach (Item item in targets)
		{
			if (!dealtTypes.Contains(item.collection.tile))
			{
				dealtTypes.Add(item.collection.tile);
			}
		}
		List<MatchItemType> others = new List<MatchItemType>();
		foreach (MatchItemType type in System.Enum.GetValues(typeof(MatchItemType)))
		{
			if (!dealtTypes.Contains(type))
			{
				others.Add(type);
			}
		}
		while (dealtTypes.Count < TileKinds && others.Count > 0)
		{
			int index = Random.Range(0, others.Count);
			dealtTypes.Add(others[index]);
			others.RemoveAt(index);
		}
	}

	MatchItemType RandomType()
	{
		return dealtTypes[Random.Range(0, dealtTypes.Count)];
	}

	/// <summary>
	/// Fills the board from above with no row or column of three alike, and waits until every
	/// piece has dropped in.
	/// </summary>
	public IEnumerator DropInBoard()
	{
		for (int row = 0; row < maxRow; row++)
		{
			for (int col = 0; col < maxCol; col++)
			{
				MatchItemType type = RandomType();
				while ((col >= 2 && Is(row, col - 1, type) && Is(row, col - 2, type)) || (row >= 2 && Is(row - 1, col, type) && Is(row - 2, col, type)))
				{
					type = RandomType();
				}
				MatchItem item = new MatchItem(type);
				item.SetPosition(squares[row, col].Position + new Vector3(0f, maxRow * SQUARE_WIDTH, 0f));
				item.DropIn(squares[row, col]);
			}
		}
		yield return StartCoroutine(WaitForAllTilesInPlace());
	}

	bool Is(int row, int col, MatchItemType type)
	{
		MatchItem item = squares[row, col].item;
		return item != null && item.type == type;
	}

	/// <summary>
	/// After a release: resolves the matches, then unblocks input.
	/// </summary>
	public void CheckCombine()
	{
		GamePlay.Instance.BlockInput(true);
		settling = true;
		StartCoroutine(Resolve());
	}

	IEnumerator Resolve()
	{
		yield return new WaitForSeconds(DropInDelay());
		yield return StartCoroutine(Settle(1));
	}

	/// <summary>
	/// Removes every run of three or more alike, scoring each tile, drops and refills, and again
	/// until nothing matches; each cascade doubles the tiles' score.
	/// </summary>
	IEnumerator Settle(int score)
	{
		settling = true;
		bool matched = false;
		List<Square> run;
		while ((run = FindMatches()).Count > 0)
		{
			matched = true;
			foreach (Square square in run)
			{
				if (square.item != null)
				{
					square.item.score = score;
					square.item.Destroy();
				}
			}
			yield return new WaitForSeconds(GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Match_GravityDelay, 0.33f));
			Refill();
			yield return new WaitForSeconds(DropInDelay() * 1.5f);
			score *= 2;
		}
		settling = false;
		GamePlay.Instance.BlockInput(false);
		if (matched)
		{
			GamePlay.Instance.TilesMatched();
		}
	}

	List<Square> FindMatches()
	{
		List<Square> matched = new List<Square>();
		for (int row = 0; row < maxRow; row++)
		{
			for (int col = 0; col < maxCol; col++)
			{
				AddRun(matched, row, col, 0, 1);
				AddRun(matched, row, col, 1, 0);
			}
		}
		return matched;
	}

	void AddRun(List<Square> matched, int row, int col, int rowStep, int colStep)
	{
		Square first = GetSquare(row, col);
		Square second = GetSquare(row + rowStep, col + colStep);
		Square third = GetSquare(row + 2 * rowStep, col + 2 * colStep);
		if (third == null || first.item == null || second.item == null || third.item == null || first.item.type != second.item.type || first.item.type != third.item.type)
		{
			return;
		}
		foreach (Square square in new Square[] { first, second, third })
		{
			if (!matched.Contains(square))
			{
				matched.Add(square);
			}
		}
	}

	/// <summary>
	/// The pieces above an empty square drop into it, and new pieces fall in from the top.
	/// </summary>
	void Refill()
	{
		for (int col = 0; col < maxCol; col++)
		{
			int filled = 0;
			for (int row = 0; row < maxRow; row++)
			{
				MatchItem item = squares[row, col].item;
				if (item == null)
				{
					continue;
				}
				if (row != filled)
				{
					squares[row, col].RemoveItem();
					item.DropIn(squares[filled, col]);
				}
				filled++;
			}
			for (int row = filled; row < maxRow; row++)
			{
				MatchItem item = new MatchItem(RandomType());
				item.SetPosition(squares[row, col].Position + new Vector3(0f, (maxRow - filled) * SQUARE_WIDTH, 0f));
				item.DropIn(squares[row, col]);
			}
		}
	}

	/// <summary>
	/// The bomb: the piece and the eight around it go, the board refills, input unblocks.
	/// </summary>
	public void CombineBomb(MatchItem item)
	{
		settling = true;
		StartCoroutine(Bomb(item.staySquare));
	}

	IEnumerator Bomb(Square center)
	{
		for (int row = center.row - 1; row <= center.row + 1; row++)
		{
			for (int col = center.col - 1; col <= center.col + 1; col++)
			{
				Square square = GetSquare(row, col);
				if (square != null && square.item != null)
				{
					square.item.Destroy();
				}
			}
		}
		yield return new WaitForSeconds(GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Match_GravityDelay, 0.33f));
		Refill();
		yield return new WaitForSeconds(DropInDelay() * 1.5f);
		yield return StartCoroutine(Settle(2));
	}

	/// <summary>
	/// The pieces change places, leaving no row or column of three alike, then input unblocks.
	/// </summary>
	public IEnumerator ShuffleBoard()
	{
		settling = true;
		List<Square> filled = new List<Square>();
		List<MatchItem> items = new List<MatchItem>();
		foreach (Square square in squares)
		{
			if (square.item != null)
			{
				filled.Add(square);
				items.Add(square.item);
			}
		}
		for (int attempt = 0; attempt == 0 || (attempt < 100 && FindMatches().Count > 0); attempt++)
		{
			for (int i = items.Count - 1; i > 0; i--)
			{
				int j = Random.Range(0, i + 1);
				MatchItem swap = items[i];
				items[i] = items[j];
				items[j] = swap;
			}
			for (int i = 0; i < filled.Count; i++)
			{
				filled[i].item = items[i];
			}
		}
		for (int i = 0; i < filled.Count; i++)
		{
			items[i].MoveIn(filled[i]);
		}
		yield return new WaitForSeconds(DropInDelay());
		while (AnyTileMoving())
		{
			yield return null;
		}
		settling = false;
		GamePlay.Instance.BlockInput(false);
	}

	public IEnumerator WaitForAllTilesInPlace()
	{
		while (settling || AnyTileMoving())
		{
			yield return null;
		}
	}

	bool AnyTileMoving()
	{
		foreach (Square square in squares)
		{
			if (square.item != null)
			{
				TweenPosition tween = square.item.itemObject.GetComponent<TweenPosition>();
				if (tween != null && tween.enabled)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A piece that makes a match when swapped with a neighbour, or null when none does.
	/// </summary>
	public MatchItem FindHint()
	{
		foreach (Square square in squares)
		{
			foreach (Square neighbor in square.GetNeighbors())
			{
				if (square.item == null || neighbor.item == null || square.item.type == neighbor.item.type)
				{
					continue;
				}
				MatchItem item = square.item;
				square.item = neighbor.item;
				neighbor.item = item;
				bool matches = FindMatches().Count > 0;
				neighbor.item = square.item;
				square.item = item;
				if (matches)
				{
					return item;
				}
			}
		}
		return null;
	}

	public IEnumerator DropOut(float time)
	{
		foreach (Square square in squares)
		{
			if (square.item != null)
			{
				StartCoroutine(square.item.DropOut(time));
				square.RemoveItem();
			}
		}
		yield return new WaitForSeconds(time * 1.5f);
	}

	float DropInDelay()
	{
		return GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Match_DropInDelay, 0.25f);
	}

	public Color ColorForItemType(MatchItemType type)
	{
		switch (type)
		{
			case MatchItemType.Spring:
				return new Color(0.55f, 0.85f, 0.42f);
			case MatchItemType.Summer:
				return new Color(1f, 0.82f, 0.25f);
			case MatchItemType.Autumn:
				return new Color(0.91f, 0.47f, 0.18f);
			case MatchItemType.Winter:
				return new Color(0.5f, 0.78f, 0.97f);
			case MatchItemType.Ocean:
				return new Color(0.18f, 0.53f, 0.87f);
			default:
				return new Color(0.23f, 0.7f, 0.45f);
		}
	}
}
