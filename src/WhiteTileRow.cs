using System.Collections;
using UnityEngine;

/// <summary>
/// A row of white tiles in the start popup's animation: they pop away one after another.
/// </summary>
public class WhiteTileRow : MonoBehaviour
{
	public GameObject[] tiles = new GameObject[0];

	public void Reset()
	{
		foreach (GameObject tile in tiles)
		{
			tile.transform.localScale = Vector3.one;
		}
	}

	public IEnumerator Animate()
	{
		foreach (GameObject tile in tiles)
		{
			TweenScale.Begin(tile, 0.1f, Vector3.zero);
			yield return new WaitForSeconds(0.05f);
		}
		yield return new WaitForSeconds(0.1f);
	}
}
