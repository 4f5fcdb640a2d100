/*
 * Button for one powerup type: it shows the add icon when the stored count is zero, or the count
 * label otherwise, and refreshes whenever PowerupManager reports a change while enabled. A click
 * plays the sound and forwards itself to the powerupClicked subscriber.
 */
using UnityEngine;

public class Powerup : MonoBehaviour
{
	public delegate void PowerupClicked (Powerup powerup);
	public PowerupClicked powerupClicked;

	public GameObject button;
	public tk2dBaseSprite powerupSprite;
	public GameObject count;
	public tk2dTextMesh countLabel;
	public GameObject add;
	public PowerupType powerupType;
	public AudioClip audioClip;
	public ParticleSystem clickEmitter;

	private bool buttonDepressed = false;

	/// <summary>
	/// It subscribes only while enabled and refreshes at once, so changes made while disabled still
	/// show.
	/// </summary>
	void OnEnable ()
	{
		PowerupManager.valueUpdated += valueUpdated;
		valueUpdated(powerupType);
	}

	void OnDisable ()
	{
		PowerupManager.valueUpdated -= valueUpdated;
	}

	public void PowerupButtonClick ()
	{
		// With no subscriber, a click does nothing, not even the sound.
		if (powerupClicked != null)
		{
			SoundManager.Play(audioClip, 1f);
			powerupClicked(this);
		}
	}

	public void valueUpdated (PowerupType _powerupType)
	{
		// Updates for other powerup types are ignored.
		if (_powerupType == powerupType)
		{
			int value = PowerupManager.Get(powerupType);
			if (value == 0)
			{
				add.SetActive(true);
				count.SetActive(false);
			}
			else
			{
				add.SetActive(false);
				count.SetActive(true);
				countLabel.text = value.ToString();
				countLabel.Commit();
			}
		}
	}

	public void EnableEmitter()
	{
		if (clickEmitter != null)
		{
			clickEmitter.enableEmission = true;
		}
	}

	public void DisableEmitter()
	{
		if (clickEmitter != null)
		{
			clickEmitter.enableEmission = false;
		}
	}

}
