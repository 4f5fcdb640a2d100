using UnityEngine;

public class Performance
{
	/// <summary>
	/// A tablet-sized screen on a device with no more than 1 GB of memory.
	/// </summary>
	public static bool IsLowEndTablet()
	{
		return SystemInfo.systemMemorySize <= 1024 && Mathf.Min(Screen.width, Screen.height) >= 768;
	}
}
