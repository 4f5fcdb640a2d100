/// <summary>
/// A match round waits for its start popup, drops the board in, plays, then ends.
/// </summary>
public enum GameState
{
	Waiting,
	Loading,
	Playing,
	Ending,
	GameOver
}
