using System.Collections.Generic;

public class LevelData
{
	// Filled by the issue "Game state layer".
	public static List<Mission> requestMissions = new List<Mission>();
	public static int limitAmount;
}
