// Stand-ins for the device's services: Android permissions (the user's answer is set by the
// host), display metrics, the store's rating prompt, ParticleScaler's fields, and local
// notifications, each scheduled one and each cancelling printed as one line.
using System.Collections.Generic;
using UnityEngine;

public class AndroidPermissionsWrapper
{
	public delegate void PermissionsResult(string[] permissions, bool[] isGranted);

	public static bool userGrants = true;
	static AndroidPermissionsWrapper instance;
	HashSet<string> granted = new HashSet<string>();

	public event PermissionsResult OnRequestPermissionsResultEvent;

	public static AndroidPermissionsWrapper Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new AndroidPermissionsWrapper();
			}
			return instance;
		}
	}

	/// <summary>
	/// The user takes back every grant given before.
	/// </summary>
	public void Forget()
	{
		granted.Clear();
	}

	public bool CheckSelfPermission(string permission)
	{
		return granted.Contains(permission);
	}

	public void RequestPermissions(string[] permissions)
	{
		bool[] answers = new bool[permissions.Length];
		for (int i = 0; i < permissions.Length; i++)
		{
			answers[i] = userGrants;
			if (userGrants)
			{
				granted.Add(permissions[i]);
			}
		}
		Host.After(0.2f, delegate()
		{
			if (OnRequestPermissionsResultEvent != null)
			{
				OnRequestPermissionsResultEvent(permissions, answers);
			}
		});
	}
}

public static class DisplayMetricsAndroid
{
	public static float Density
	{
		get { return 2f; }
	}
}

public static class RateUsManager
{
	public static int shown;

	public static void ShowPopup()
	{
		shown++;
		Host.log("rate us: prompt shown");
	}
}

public class ParticleScaler : MonoBehaviour
{
	public float particleScale = 1f;
	public bool alsoScaleGameobject;
}

namespace Raldebex.Common.Utility
{
	internal static class Unused
	{
	}
}

/// <summary>
/// The device's local notifications: what is scheduled stays in Pending until cancelled, and is
/// printed.
/// </summary>
public static class LocalNotifications
{
	public static List<string> Pending = new List<string>();

	public static void Schedule(int id, string title, string message, int delaySeconds)
	{
		string notification = title + ": " + message + " (in " + delaySeconds + " s)";
		Pending.Add(id + ": " + notification);
		Host.log("notification: " + notification);
	}

	public static void CancelAll()
	{
		Pending.Clear();
		Host.log("notification: all cancelled");
	}
}
