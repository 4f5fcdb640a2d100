/*
 * Base for loading steps. Load starts the work, callers poll IsDone, GetProgress, HasMessage and
 * GetMessage, and subclasses write the shared progress and isDone fields.
 */
using UnityEngine;

public abstract class LoadProgress : MonoBehaviour
{
	protected float progress;
	protected bool isDone;
	
	public abstract void Load ();
	public abstract float GetProgress ();
	public abstract bool HasMessage ();
	public abstract string GetMessage ();
	public abstract bool IsDone ();
}
