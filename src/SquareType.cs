/// <summary>
/// Mu and every later value are blocks, which a match next to them removes.
/// </summary>
public enum SquareType
{
	None,
	Normal,
	Mu
}
