using System.Collections.Generic;
using UnityEngine;

public class Square
{
	public int row;
	public int col;
	public SquareType type;
	public MatchItem item;

	// Filled by the issue "Match engine".
	public Vector3 Position
	{
		get { return Vector3.zero; }
	}

	public float PositionX
	{
		get { return Position.x; }
	}

	public float PositionY
	{
		get { return Position.y; }
	}

	public bool CanMoveItemOut()
	{
		return false;
	}

	public List<Square> GetNeighbors()
	{
		return new List<Square>();
	}

	public void RemoveBlock()
	{
	}

	public void RemoveItem()
	{
	}
}
