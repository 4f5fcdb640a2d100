using UnityEngine;

public class Visibility : MonoBehaviour
{
	// Filled by the issue "Game state layer".
	public bool IsVisible()
	{
		return false;
	}
}
