/// <summary>
/// Registered with OrientationManager; while any blocker blocks, the screen does not rotate.
/// </summary>
public interface AutoRotateBlocker
{
	bool BlocksRotation();
}
