/// <summary>
/// A flag set: a rarity entry may name several tiers. The three zero names all mean no tier.
/// </summary>
[System.Flags]
public enum RarityType
{
	Null = 0,
	None = 0,
	Unknown = 0,
	Common = 1,
	Uncommon = 2,
	Rare = 4,
	Artifact = 8
}
