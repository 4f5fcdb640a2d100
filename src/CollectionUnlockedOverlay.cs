/*
 * A Unity overlay that announces a newly unlocked collection. Show places each item's prefab in a
 * slot, plays the unlock sound, clears the collection's reveal flag and starts a staggered
 * scale-in with fireworks. While it exists it blocks the store and hides sale timers, and it
 * undoes both when destroyed; Close destroys it.
 */
using UnityEngine;
using System.Collections;

public class CollectionUnlockedOverlay : MonoBehaviour {
	public tk2dTextMesh collectionName;
	public Transform[] itemLocations;
	public ParticleSystem[] fireworks;

	AudioSource audioSource;

	Collection collection;

	void Awake() {
		// Paired with the removals in OnDestroy so the blocks last exactly as long as this object.
		CoinDisplay.AddStoreBlocker(this);
		SaleTimerDisplay.AddSaleHider(this);

		audioSource = gameObject.AddComponent<AudioSource>();
	}

	void OnDestroy() {
		CoinDisplay.RemoveStoreBlocker(this);
		SaleTimerDisplay.RemoveSaleHider(this);
	}

	public void Show(Collection _collection) {
		LoadCollection(_collection);
	}

	void LoadCollection(Collection _collection) {
		collection = _collection;

		// Fills slots up to the smaller of the slot count and the item count.
		for (int i = 0; i < itemLocations.Length; ++i) {
			if (i >= collection.items.Length) {
				break;
			}
			Item item = collection.items[i];
			GameObject prefab = Resources.Load(item.prefab, typeof(GameObject)) as GameObject;
			if (prefab != null) {
				GameObject itemObj = NGUITools.AddChild(itemLocations[i].gameObject, prefab);
				// Starting at zero scale lets Animate grow each slot to full size.
				itemLocations[i].localScale = Vector3.zero;
				NGUITools.SetLayer(itemObj, gameObject.layer);
			}
		}

		collectionName.text = collection.name;
		collectionName.Commit();

		// Clearing the flag keeps the same unlock from being revealed again.
		CollectionManager.SetNeedsReveal(collection, false);

		audioSource.clip = Resources.Load("Sounds/Effects/UI/SFX_CollectionUnlocked", typeof(AudioClip)) as AudioClip;
		audioSource.loop = false;
		audioSource.volume = NGUITools.soundVolume;
		audioSource.Play();

		StartCoroutine(Animate());
	}

	IEnumerator Animate() {
		// Slots pop in half a second apart, in the order 0, 3, 1, 2.
		TweenScale scale = TweenScale.Begin(itemLocations[0].gameObject, 0.5f, Vector3.one);
		scale.method = UITweener.Method.EaseInOut;

		TweenScale scale2 = TweenScale.Begin(itemLocations[3].gameObject, 0.5f, Vector3.one);
		scale2.method = UITweener.Method.EaseInOut;
		scale2.delay = 0.5f;

		TweenScale scale3 = TweenScale.Begin(itemLocations[1].gameObject, 0.5f, Vector3.one);
		scale3.method = UITweener.Method.EaseInOut;
		scale3.delay = 1.0f;

		TweenScale scale4 = TweenScale.Begin(itemLocations[2].gameObject, 0.5f, Vector3.one);
		scale4.method = UITweener.Method.EaseInOut;
		scale4.delay = 1.5f;

		for (int i = 0; i < fireworks.Length; ++i) {
			// Random start delays spread the fireworks out.
			fireworks[i].startDelay = Random.Range(0.3f, 1.4f);
			fireworks[i].gameObject.SetActive(true);

			fireworks[i].GetComponent<Renderer>().material.renderQueue = 3500;
		}

		yield return new WaitForSeconds(2.0f);
	}

	public void Close() {
		Destroy(gameObject);
	}
}
