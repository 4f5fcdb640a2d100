/*
 * PoolRange copies max into pool and returns it scaled, e.g. max 10 with modifier 0.5 gives 5.
 */
using UnityEngine;

public class Rarity
{
	public int id;
	public float max;
	public string itemID;
	public RarityType rarity;
	private float pool;
	
	public Rarity()
	{}
	
	public float PoolRange(float modifier = 1f)
	{
		pool = max;
		return pool*modifier;
	}
}
