/// <summary>
/// The goal kinds a level can ask for.
/// </summary>
public enum MissionType
{
	Score,
	Rescue
}
