/*
 * Shows one drawn item: two prefab views of the item, its collection icon, and a progress bar
 * tinted in the collection colour that animates toward a target value. SetValue starts at most one
 * animation coroutine, which reads the current target every frame, and the rescue indicator takes
 * the bar's place once shown.
 */
using System.Collections;
using UnityEngine;

public class ItemFrame : MonoBehaviour {
	public GameObject frame;
	public tk2dUIProgressBar progressBar;
	public Transform iconParent;
	public Transform item1Parent;
	public Transform item2Parent;
	public GameObject rescueIndicator;

	public Item item;

	private float progressTarget;
	private float progressSpeed;
	private SGFCoroutine UpdateProgress;

	void Awake () {
		SetValue (0);

		HideFrame();
		HideRescueIndicator();

		// At the default 0.33 the bar rises 0.33 per second of real time, so going from 0 to 1
		// takes about 3 seconds.
		progressSpeed = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Match_TileCountUpSpeed,0.33f);
	}

	#region Item Frame
	public void SetItem (Item _item) {
		item = _item;

		GameObject prefab1 = (GameObject)Resources.Load (item.prefab, typeof(GameObject));
		NGUITools.AddChild (item1Parent.gameObject, prefab1);

		GameObject prefab2 = (GameObject)Resources.Load (item.prefab2, typeof(GameObject));
		NGUITools.AddChild (item2Parent.gameObject, prefab2);

		GameObject prefab3 = (GameObject)Resources.Load (item.collection.icon, typeof(GameObject));
		NGUITools.AddChild (iconParent.gameObject, prefab3);

		progressBar.clippedSpriteBar.color = item.collection.color;
	}

	public void SetValue (float v) {
		progressTarget = v;
		// A new target reuses a running loop, which picks it up on its next frame; a loop starts
		// only when none is running.
		if(UpdateProgress == null || !UpdateProgress.IsRunning) {
			UpdateProgress = TTCommon.StartSGFCoroutine(UpdateProgressLoop());
		}
	}

	public float GetValue() {
		return progressTarget;
	}

	public IEnumerator UpdateProgressLoop() {
		float tick = Time.realtimeSinceStartup;
		// Speed = How much matches it animates per second.
		while(progressBar.Value <= progressTarget) {
			progressBar.Value += progressSpeed * (Time.realtimeSinceStartup - tick);
			tick = Time.realtimeSinceStartup;

			yield return null;
		}

		// The last step can overshoot, so the bar is set to the exact target.
		progressBar.Value = progressTarget;
	}

	public void ShowFrame () {
		item1Parent.gameObject.SetActive (false);
		frame.SetActive (true);
	}

	public void HideFrame () {
		item1Parent.gameObject.SetActive (true);
		frame.SetActive (false);
	}

	public void HideItem () {
		item2Parent.gameObject.SetActive (false);
	}

	/// <summary>
	/// The frame shows no text of its own: its bar carries the progress.
	/// </summary>
	public void UpdateText () {
	}

	public void ShowRescueIndicator() {
		if(rescueIndicator == null) {
			return;
		}

		// An indicator already showing returns here, so the scale-in and the filled sound play
		// once per show.
		if(rescueIndicator.activeSelf) {
			return;
		}

		if(progressBar != null) {
			progressBar.gameObject.SetActive(false);	
		}
		rescueIndicator.SetActive(true);

		rescueIndicator.transform.localScale = Vector3.zero;
		TweenScale tween = TweenScale.Begin(rescueIndicator, 0.2f, Vector3.one);
		tween.method = UITweener.Method.EaseInOut;

		AudioClip audioClip = (AudioClip) Resources.Load ("Sounds/Effects/Match/SFX_ItemCollectBarFilled", typeof(AudioClip));
		SoundManager.Play(audioClip);
	}

	public IEnumerator PlayItemSoundAfterDelay(float delay) {
		yield return new WaitForSeconds(delay);

		// Play item sound
		SoundManager.Play((AudioClip)Resources.Load (item.soundEffect, typeof(AudioClip)));
	}

	public void HideRescueIndicator() {
		if(rescueIndicator == null) {
			return;
		}

		rescueIndicator.SetActive(false);
		if(progressBar != null) {
			progressBar.gameObject.SetActive(true);
		}
	}
	#endregion
}
