/*
 * Plays its clip on the first press only; releases and later presses are ignored until Reset
 * clears the flag.
 */
using UnityEngine;

public class PlaySoundOnce : MonoBehaviour
{
	public AudioClip audioClip;

	private bool hasPlayedSound = false;

	public void OnPress(bool state)
	{
		if (audioClip != null && state == true && hasPlayedSound == false)
		{
			NGUITools.PlaySound(audioClip);
			hasPlayedSound = true;
		}
	}

	public void Reset()
	{
		hasPlayedSound = false;
	}
}
