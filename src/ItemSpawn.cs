/*
 * Shows one item popping up from a spawn point. Spawn starts a coroutine that builds and caches
 * one instance per Item on first use, raises it with a position tween while the bone animation
 * plays Shake, holds it, lowers it and deactivates it. Pressing a popped money item pays a
 * configured coin reward once per appearance. Pressing any other item turns off its UIPlaySound.
 */
using System.Collections;
using System.Collections.Generic;
using SmoothMoves;
using UnityEngine;

public class ItemSpawn : MonoBehaviour
{
	public BoneAnimation boneAnimation;
	public Transform itemParent;
	public bool flipItem;

	private Item currentItem;

	/// <summary>
	/// One instance per Item, reused on every later spawn of that item.
	/// </summary>
	private Dictionary<Item, GameObject> items = new Dictionary<Item, GameObject> ();

	/// <summary>
	/// Root objects whose money reward has already been paid. Each new spawn removes its own object
	/// again.
	/// </summary>
	private List<GameObject> moneyRewardClaimed = new List<GameObject> ();

	private void Awake ()
	{
	}
	
	public void Spawn (Item item, float popInDuration, float duration, float popOutDuration)
	{
		StartCoroutine (_Spawn (item, popInDuration, duration, popOutDuration));
	}
	
	private IEnumerator _Spawn (Item item, float popInDuration, float duration, float popOutDuration)
	{
		if (!items.ContainsKey (item))
		{
			// Items without a tk2d sprite are skipped and never cached, so the instance is destroyed.
			GameObject obj = (GameObject)Instantiate (Resources.Load(item.prefab));
			tk2dBaseSprite sprite = obj.GetComponentInChildren<tk2dBaseSprite> ();
			if (sprite == null) {
				Destroy (obj);
				yield break;
			}
			PlaySoundOnce playSoundOnce = sprite.gameObject.AddComponent<PlaySoundOnce> ();
			playSoundOnce.audioClip = (AudioClip)Resources.Load (item.soundEffect, typeof(AudioClip));
			// Only the item keyed MONEY pays coins on press.
			if (item.key == "MONEY")
				sprite.gameObject.AddComponent<UIEventListener> ().onPress = MoneyPressed;
			else
				sprite.gameObject.AddComponent<UIEventListener> ().onPress = ItemPressed;
			if (flipItem && !item.dontFlipOnPopup)
			{
				Vector3 scale = sprite.scale;
				scale.Scale (new Vector3 (-1, 1, 1));
				sprite.scale = scale;
			}
			// Lowered by its own height before the box collider is built, so the collider matches
			// the shifted sprite.
			sprite.gameObject.transform.localPosition += new Vector3 (0, -sprite.GetBounds ().size.y, 0);
			sprite.CreateSimpleBoxCollider ();
			items [item] = obj;
		}
		
		GameObject itemObject = items [item];
		// Re-arms the money reward for this appearance.
		moneyRewardClaimed.Remove (itemObject);
		currentItem = item;
		itemObject.SetActive (true);
		
		itemObject.GetComponentInChildren<PlaySoundOnce> ().Reset ();
		
		itemObject.transform.parent = itemParent;
		itemObject.transform.localPosition = Vector3.zero;
		itemObject.transform.localScale = Vector3.one;
		
		// The rise target adds the item's offset: an offset of 20 lifts it to y 320.
		float y = 300 + item.popupYOffset;
		TweenPosition.Begin (itemObject, popInDuration, new Vector3 (0, y, 0)).method = UITweener.Method.EaseOut;
		boneAnimation.CrossFade ("Shake");
		
		// With the controller's values the whole pop-up lasts 0.6 + 2 + 0.6 = 3.2 s.
		yield return new WaitForSeconds (popInDuration);
		yield return new WaitForSeconds (duration);
		
		TweenPosition.Begin (itemObject, popOutDuration, Vector3.zero).method = UITweener.Method.EaseIn;
		yield return new WaitForSeconds (popOutDuration);
		
		itemObject.SetActive (false);
	}
	
	void ItemPressed (GameObject sender, bool state)
	{
		if (state) {
			UIPlaySound playSound = sender.GetComponent<UIPlaySound> ();
			if (playSound != null) {
				playSound.enabled = false;
			}
		}
	}
	
	void MoneyPressed (GameObject sender, bool state)
	{
		GameObject parent = sender.gameObject.transform.parent.gameObject;
		// Runs on both press and release, but the list check pays only once until the next spawn.
		if (!moneyRewardClaimed.Contains (parent))
		{
			int rewardAmount = GameVariablesManager.GetManager ().GetValueOrDefault<int> (GameVariableID.MainMenu_MoneyBagPopupReward);
			CoinManager.AddReal (rewardAmount);
			CoinFadeOut.Begin (base.gameObject.transform, rewardAmount, new Vector3 (0, 300, -75));
			moneyRewardClaimed.Add (parent);
		}
	}
}
