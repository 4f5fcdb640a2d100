/// <summary>
/// The match board's tiles, one per collection theme.
/// </summary>
public enum MatchItemType
{
	Spring,
	Summer,
	Autumn,
	Winter,
	Ocean,
	Jungle
}
