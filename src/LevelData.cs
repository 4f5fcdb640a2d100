using System.Collections.Generic;

/// <summary>
/// The current level's goals and the moves it has left.
/// </summary>
public class LevelData
{
	public static List<Mission> requestMissions = new List<Mission>();
	public static int limitAmount;
}
