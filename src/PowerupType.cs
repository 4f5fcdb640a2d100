/// <summary>
/// Powerup kinds; StoreManager parses POWERUP_ purchase names into these.
/// </summary>
public enum PowerupType
{
	BOMB,
	RESCUE,
	SHUFFLE,
	TIME,
	Unknown
}
