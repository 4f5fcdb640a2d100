using UnityEngine;

public class UIImageButtonTk2d : MonoBehaviour
{
	// Filled by the issue "Game state layer".
	public bool isEnabled;
}
