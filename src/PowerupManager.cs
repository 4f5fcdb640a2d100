/*
 * Static store of powerup counts in ValPlayerPrefs under "POWERUP-" plus the type, with running
 * earned and spent totals under suffixed keys. Set clamps the count to zero or more, notifies
 * valueUpdated, then saves.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PowerupManager
{
	public delegate void ValueUpdated (PowerupType powerupType);
	public static ValueUpdated valueUpdated;
	public static ValueUpdated powerupSpent;

	/// <summary>
	/// A stored value always wins; with no key, the default comes from the type's starting game
	/// variable, falling back to 5, and Unknown logs a warning and uses 5.
	/// </summary>
	public static int Get (PowerupType powerupType)
	{
		int defaultValue = 5;
		if(!ValPlayerPrefs.HasKey("POWERUP-" + powerupType))
		{
			switch(powerupType)
			{
			case PowerupType.BOMB:
				defaultValue = GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Starting_Powerups_BOMBS, defaultValue);
				break;				
			case PowerupType.RESCUE:
				defaultValue = GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Starting_Powerups_RESCUE, defaultValue);
				break;				
			case PowerupType.SHUFFLE:
				defaultValue = GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Starting_Powerups_SHUFFLE, defaultValue);
				break;				
			case PowerupType.TIME:				
				defaultValue = GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Starting_Powerups_TIME, defaultValue);
				break;				
			case PowerupType.Unknown:
			default: Debug.LogWarning("Unknown Pouwerup Type"); break;
			}
		}
		return ValPlayerPrefs.GetInt("POWERUP-" + powerupType, defaultValue);
	}

	public static void Add (PowerupType powerupType, int value)
	{
		// The earned total grows by the full value; e.g. 3 stored, Add 2 gives 5.
		ValPlayerPrefs.SetInt("POWERUP-" + powerupType + "-EARNED", ValPlayerPrefs.GetInt("POWERUP-" + powerupType + "-EARNED", 0) + value);
		Set(powerupType, Get(powerupType) + value);
	}
	
	public static void Spend (PowerupType powerupType, int value)
	{
		// With 2 stored, Spend 4 leaves 0 after the clamp but still adds 4 to the spent total;
		// powerupSpent fires only for positive values.
		ValPlayerPrefs.SetInt("POWERUP-" + powerupType + "-SPENT", ValPlayerPrefs.GetInt("POWERUP-" + powerupType + "-SPENT", 0) + value);
		Set(powerupType, Get(powerupType) - value);
		if (value > 0 && powerupSpent != null)
		{
			powerupSpent(powerupType);
		}
	}

	public static void Set (PowerupType powerupType, int value)
	{
		int newValue = Mathf.Clamp(value, 0, int.MaxValue);	
		ValPlayerPrefs.SetInt("POWERUP-" + powerupType, newValue);

		if (valueUpdated != null)
		{
			valueUpdated(powerupType);
		}

		ValPlayerPrefs.Save();
	}

	public static void Save ()
	{
		ValPlayerPrefs.Save();
	}
}
