using System.Collections;
using UnityEngine;

public class WhiteTileRow : MonoBehaviour
{
	// Filled by the issue "Game state layer".
	public void Reset()
	{
	}

	public IEnumerator Animate()
	{
		yield break;
	}
}
