using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One square of the match board and the piece on it. Row 0 is at the bottom; positions are in
/// the board's item space.
/// </summary>
public class Square
{
	public int row;
	public int col;
	public SquareType type = SquareType.Normal;
	public MatchItem item;

	public Square(int row, int col)
	{
		this.row = row;
		this.col = col;
	}

	public Vector3 Position
	{
		get { return new Vector3(PositionX, PositionY, 0f); }
	}

	public float PositionX
	{
		get { return (col - (Map.maxCol - 1) * 0.5f) * Map.SQUARE_WIDTH; }
	}

	public float PositionY
	{
		get { return (row - (Map.maxRow - 1) * 0.5f) * Map.SQUARE_WIDTH; }
	}

	/// <summary>
	/// Only a normal square holding a piece lets it be dragged away.
	/// </summary>
	public bool CanMoveItemOut()
	{
		return type == SquareType.Normal && item != null;
	}

	public List<Square> GetNeighbors()
	{
		List<Square> neighbors = new List<Square>();
		int[,] offsets = { { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 } };
		for (int i = 0; i < 4; i++)
		{
			Square neighbor = Map.Instance.GetSquare(row + offsets[i, 0], col + offsets[i, 1]);
			if (neighbor != null)
			{
				neighbors.Add(neighbor);
			}
		}
		return neighbors;
	}

	public void RemoveBlock()
	{
		type = SquareType.Normal;
	}

	public void RemoveItem()
	{
		item = null;
	}
}
