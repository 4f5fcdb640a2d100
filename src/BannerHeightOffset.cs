/*
 * Raises an object above the banner ad while one is shown. Every live instance sits in the static
 * list from Awake to OnDestroy. UpdatePosition always starts from the local position saved in
 * Awake, so repeated calls don't stack offsets.
 */
using UnityEngine;
using System.Collections.Generic;

public class BannerHeightOffset : MonoBehaviour 
{
	public static List<BannerHeightOffset> multitonList = new List<BannerHeightOffset>();
	private Vector3 originalPosition;

	void Awake ()
	{
		originalPosition = gameObject.transform.localPosition;
		multitonList.Add(this);
	}

	void OnDestroy ()
	{
		multitonList.Remove(this);
	}

	public void UpdatePosition()
	{
		Vector3 position = originalPosition;
		if (TTCommon.Instance.IsBannerShown)
		{
			Vector3 bannerWorldPosition = Camera.main.ScreenToWorldPoint(new Vector3(0, BannerHeight.GetHeight(), 0));
			// Converts the banner height to world units above the camera's bottom edge, then to
			// parent-local units. For example, size 5 with the banner top at -4 and parent scale
			// 0.5 gives 2.
			float offset = Mathf.Abs(-Camera.main.orthographicSize - bannerWorldPosition.y) * (1f / gameObject.transform.parent.lossyScale.y);
			position.y += offset;
		}

		gameObject.transform.localPosition = position;
	}
}
