using System.Collections;
using UnityEngine;

/// <summary>
/// Wraps a routine so that callers can see whether it still runs, cancel it, and wait for it from
/// another coroutine. TTCommon.StartSGFCoroutine runs it and sets Coroutine.
/// </summary>
public class SGFCoroutine
{
	private IEnumerator routine;

	public Coroutine Coroutine;

	public bool IsRunning { get; private set; }

	public bool Cancelled { get; private set; }

	public SGFCoroutine(IEnumerator routine)
	{
		this.routine = routine;
	}

	public IEnumerator Run()
	{
		IsRunning = true;
		while (!Cancelled && routine.MoveNext())
		{
			Yielded(routine.Current);
			yield return routine.Current;
		}
		IsRunning = false;
	}

	/// <summary>
	/// The routine is not stepped again; it stops at its next resume.
	/// </summary>
	public void Cancel()
	{
		Cancelled = true;
		IsRunning = false;
	}

	public Coroutine WaitForCompletion()
	{
		return Coroutine;
	}

	protected virtual void Yielded(object value)
	{
	}
}

/// <summary>
/// Result is the last value of type T that the routine yielded.
/// </summary>
public class SGFCoroutine<T> : SGFCoroutine
{
	public T Result { get; private set; }

	public SGFCoroutine(IEnumerator routine) : base(routine)
	{
	}

	protected override void Yielded(object value)
	{
		if (value is T)
		{
			Result = (T)value;
		}
	}
}
