/*
 * Drives one cell of a scrollable item grid. It builds the item's art from resource prefabs,
 * switches between locked and unlocked looks, shows a count badge or a star, and plays particle,
 * flash and star effects. LoadItem must run before Lock, Unlock and SetColor, because they use the
 * item it stores and the child it adds under itemParent. Lock and Unlock also decide whether a
 * click plays the item's sound. OnClick spaces out repeat plays by the clip's length.
 */
using System.Collections;
using UnityEngine;

public class ItemCell : MonoBehaviour
{
	public Transform itemParent;
	public GameObject unlockedItem;
	public GameObject lockedItem;
	public GameObject background;
	public tk2dSprite backgroundSprite;
	public GameObject lockedBackground;
	public tk2dSprite lockedBackgroundSprite;
	
	public GameObject badge;
	/// <summary>
	/// Only SetBadgeCount writes this value, and it also updates the badge and star visuals to
	/// match.
	/// </summary>
	private int badgeCount;
	public tk2dTextMesh badgeCountText;
	
	public tk2dSpriteAnimator star;
	public tk2dBaseSprite frame;
	
	public tk2dTextMesh itemName;
	public tk2dBaseSprite nameTagCommon;
	public tk2dBaseSprite nameTagUncommon;
	public tk2dBaseSprite nameTagRare;
	public tk2dBaseSprite nameTagUltraRare;
	
	public Item item;
	
	/// <summary>
	/// Stays false until Unlock runs, so a cell that is loaded or locked makes no sound when
	/// clicked.
	/// </summary>
	private bool canPlaySound = false;
	/// <summary>
	/// Starts at zero, so the first click plays as soon as Time.time passes the clip length plus
	/// 0.1 seconds.
	/// </summary>
	private float timeSoundWasPlayed;
	
	void Awake()
	{
        BoxCollider collider = this.gameObject.AddComponent<BoxCollider>();
        // Gives the cell a 240 by 240 local hit area, so it receives OnClick and can drag the
        // scroll view.
        collider.size = new Vector3(240, 240, 1);
        this.gameObject.AddComponent<UIDragScrollView>();
	}
	
	public void LoadItem(Item _item)
	{
		item = _item;

		SetName(item.name);
		
		// If the prefab does not load, no art child is added and unlockedItem keeps whatever it
		// already referenced.
		GameObject prefabObj = (GameObject)Resources.Load(item.prefab2, typeof(GameObject));
		if(prefabObj != null)
		{
			unlockedItem = NGUITools.AddChild(itemParent.gameObject, prefabObj);
			
			tk2dSprite sprite = unlockedItem.GetComponentInChildren<tk2dSprite>();
			sprite.scale = Vector3.one;
			// Moves the sprite down by half its bounds height. For example, a sprite 200 units
			// tall ends up at y = -100 under the parent.
			sprite.gameObject.transform.localPosition = new Vector3(0,-sprite.GetBounds().size.y/2,0);
        }

		if(!string.IsNullOrEmpty(item.lockedPrefab))
		{
	        GameObject lpo = (GameObject)Resources.Load(item.lockedPrefab, typeof(GameObject));
			if(lpo != null)
	        {
	            lockedItem = NGUITools.AddChild(itemParent.gameObject, lpo);
	        }
		}
		
		// All four tags are hidden first, then only the rare tag is turned back on.
		nameTagCommon.gameObject.SetActive(false);
        nameTagUncommon.gameObject.SetActive(false);
        nameTagRare.gameObject.SetActive(false);
        nameTagUltraRare.gameObject.SetActive(false);
		
		nameTagRare.gameObject.SetActive(true);
	}
	
	private void SetName(string n)
	{
		itemName.text = n;
		itemName.Commit();
	}
	
	public int GetBadgeCount()
	{
		return badgeCount;
	}
	
	public void SetBadgeCount(int count)
	{
		badgeCount = count;
		
		// Counts of 1 or less hide both the badge and the star. Counts of 100 or more show only
		// the star. Counts from 2 to 99 show the number, so 5 displays "5".
		if(badgeCount <= 1)
		{
			badge.SetActive(false);
            star.gameObject.SetActive(false);
			return;
		}

		if(badgeCount >= 100)
		{
			badge.SetActive(false);
            star.gameObject.SetActive(true);
			return;
		}
		
		badge.SetActive(true);
        star.gameObject.SetActive(false);
		badgeCountText.text = badgeCount.ToString();
		badgeCountText.Commit();
	}
	
	public void Lock()
	{
		// The unlocked art is turned on first so that something stays visible when there is no
		// locked prefab. When a locked prefab exists, it replaces the unlocked art.
		unlockedItem.SetActive(true);
		if(lockedItem != null)
		{
			lockedItem.SetActive(true);
			unlockedItem.SetActive(false);
		}
		
		// 0.4 * 255 casts to 102, so the art gets a cyan tint at alpha 102, with 180 passed as the
		// bottom alpha.
		SetColor(new Color32(0, 255, 255, (byte)(0.4f * 255)), 180);
		
		nameTagRare.gameObject.SetActive(true);
		nameTagCommon.gameObject.SetActive(false);
		background.SetActive(false);
		lockedBackground.SetActive(true);
		
		// Unknown, or any rarity not listed below, leaves the current background sprite unchanged.
		RarityType rarity = RarityDataManager.GetLowestRarityOfItem(item);
		if(rarity != RarityType.Unknown)
		{
			if(rarity == RarityType.Common)
				lockedBackgroundSprite.SetSprite("pet_bg_1_locked");
			else if(rarity == RarityType.Uncommon)
				lockedBackgroundSprite.SetSprite("pet_bg_2_locked");
			else if(rarity == RarityType.Rare)
				lockedBackgroundSprite.SetSprite("pet_bg_3_locked");
			else if(rarity == RarityType.Artifact)
				lockedBackgroundSprite.SetSprite("pet_bg_4_locked");
		}
		
		canPlaySound = false;
	}
	
	public void Unlock()
	{
		unlockedItem.SetActive(true);
		if(lockedItem != null)
		{
			lockedItem.SetActive(false);
		}
		
		SetColor(new Color32(255, 255, 255, 255), 255);
		
		nameTagRare.gameObject.SetActive(false);
		nameTagCommon.gameObject.SetActive(true);
		background.SetActive(true);
		lockedBackground.SetActive(false);
		
		RarityType rarity = RarityDataManager.GetLowestRarityOfItem(item);
		if(rarity != RarityType.Unknown)
		{
			if(rarity == RarityType.Common)
				backgroundSprite.SetSprite("pet_bg_1");
			else if(rarity == RarityType.Uncommon)
				backgroundSprite.SetSprite("pet_bg_2");
			else if(rarity == RarityType.Rare)
				backgroundSprite.SetSprite("pet_bg_3");
			else if(rarity == RarityType.Artifact)
				backgroundSprite.SetSprite("pet_bg_4");
		}
		
		canPlaySound = true;
	}
	
	private void SetColor(Color32 color, byte bottomAlpha)
	{
		// Only the direct children of itemParent's first child are recolored, and only those that
		// have a tk2dSprite. UpdateAlphas receives the color's alpha twice and bottomAlpha twice.
		Transform pivot = itemParent.GetChild(0);
		for(int i = 0; i < pivot.childCount; i++)
		{
			tk2dSprite sprite = pivot.GetChild(i).gameObject.GetComponent<tk2dSprite>();

			if(sprite != null)
			{
				sprite.color = color;
				sprite.UpdateAlphas(color.a, color.a, bottomAlpha, bottomAlpha);
			}
		}
	}
		
	public void PlayFirstRescueParticle()
	{
		// Load resource object
		GameObject resourceObject = (GameObject)Resources.Load("Particles/First_Rescue_Sparkle", typeof(GameObject));
		
		// Instantiate object
		GameObject particleSystemObject = (GameObject)Object.Instantiate(resourceObject);
		// Assigning parent keeps the world transform and so changes the local scale. Saving the
		// scale here and restoring it afterward keeps the prefab's own scale.
		Vector3 oldScale = particleSystemObject.transform.localScale;
		
		// Set parent object to this cell
		particleSystemObject.transform.parent = gameObject.transform;
		
		// Set position of particle system
		particleSystemObject.transform.localPosition = new Vector3(0, 20, -300);
		particleSystemObject.transform.localScale = oldScale;

		ParticleSystem[] sys = particleSystemObject.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem ps in sys)
		{
			// Render queue 3500 places these particles later in the draw order than the default
			// transparent queue of 3000.
			ps.GetComponent<Renderer>().material.renderQueue = 3500;
		}
	}

	public void PlayBadgeIncrementParticle()
	{
		Transform target = null;
		
		// The badge is preferred over the star. If neither is active, no particle is spawned.
		if (badge.activeSelf) {
			target = badge.transform;
		}
		else if (star.gameObject.activeSelf) {
			target = star.gameObject.transform;
		}
		else {
			return;
		}
		
		// Load resource object
		GameObject resourceObject = (GameObject)Resources.Load("Particles/In_Game_Rescue", typeof(GameObject));
		
		// Instantiate object
		GameObject particleSystemObject = (GameObject)Object.Instantiate(resourceObject);
		Vector3 oldScale = particleSystemObject.transform.localScale;
		
		// Set parent object to target
		particleSystemObject.transform.parent = target;
		
		// Set position of particle system
		particleSystemObject.transform.localPosition = new Vector3(0, 0, 0);
		particleSystemObject.transform.localScale = oldScale;
		
		ParticleSystem[] sys = particleSystemObject.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem ps in sys)
		{
			ps.GetComponent<Renderer>().material.renderQueue = 3500;
			// Unlike the first-rescue effect, each system here is started explicitly.
			ps.Play();
		}
	}
	
	private IEnumerator FlashFrame()
	{
		frame.gameObject.SetActive(true);
		// Alpha is zeroed so the first tween fades in from fully clear. The whole flash lasts 0.6
		// seconds before the frame is hidden again.
		frame.color = new Color(frame.color.r, frame.color.g, frame.color.b, 0);
		TweenAlphaTk2d.Begin(frame.gameObject, 0.3f, 1.0f);
		
		yield return new WaitForSeconds(0.3f);
    	
		TweenAlphaTk2d.Begin(frame.gameObject, 0.3f, 0.0f);
		
		yield return new WaitForSeconds(0.3f);
		
		frame.gameObject.SetActive(false);
	}
	
	public void PlayStarAnimation()
	{
		star.gameObject.SetActive(true);
		// Starting at zero alpha makes the tween fade the star in.
		star.Sprite.color = new Color(1, 1, 1, 0);
		StartCoroutine(_PlayStarAnimation());
	}	
    private IEnumerator _PlayStarAnimation()
    {
		TweenAlphaTk2d.Begin(star.Sprite.gameObject, 0.5f, 1.0f);
		
		// The 0.6 second wait outlasts the 0.5 second fade, so the animation starts only once the
		// star is fully visible.
		yield return new WaitForSeconds(0.6f);
		
        star.Play();
    }
	
	void OnClick()
	{
		if(item != null && canPlaySound)
		{
			AudioClip clip = (AudioClip)Resources.Load(item.soundEffect, typeof(AudioClip));

			// For example, a 2 second clip played at t = 10 can play again only after t = 12.1.
			// The clip is loaded again on every click.
			if( clip != null && Time.time > timeSoundWasPlayed + clip.length + 0.1f)
			{
				NGUITools.PlaySound(clip);
				timeSoundWasPlayed = Time.time;
			}
		}
	}
}
