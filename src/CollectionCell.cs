/*
 * Shows one collection in a cell: its name, item cells and puzzle photo. LoadCollection binds the
 * data and starts Refresh. Refresh shows either the locked face, with the rescues still needed, or
 * the unlocked face, with badge counts and puzzle pieces. When animated, it plays timed sounds and
 * particles for new rescues. It also waits on each overlay until that overlay is destroyed before
 * going on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CollectionCell : MonoBehaviour {

	public GameObject cell;
	public GameObject locked;
	public GameObject unlocked;
	public tk2dTextMesh collectionName;
	public ItemCell[] itemCells;
	public Puzzle puzzle;
	public tk2dTextMesh unlockText;
	[HideInInspector]
	public Collection collection;

	private UIWidget widget;

	private void Awake() {
		widget = gameObject.GetComponent<UIWidget>();
	}

	public void Show(){
		cell.SetActive(true);
	}

	public void Hide(){
		cell.SetActive(false);
	}

	public void LowerLockedSpritesAlpha() {
		SetLockedSpritesAlpha( 0.4f );
	}

	public void ResetLockedSpritesAlpha() {
		SetLockedSpritesAlpha( 1f );
	}

	private void SetLockedSpritesAlpha( float alpha ) {
		// The true argument includes sprites on inactive children.
		foreach( tk2dBaseSprite sprite in locked.GetComponentsInChildren<tk2dBaseSprite>( true ) ){
			Color color = sprite.color;
			color.a = alpha;
			sprite.color = color;
		}
	}

	public void LoadCollection( Collection _collection ){
		collection = _collection;
		collectionName.text = collection.name;
		collectionName.Commit();
		if( collection.items != null ){
			for( int i = 0; i < collection.items.Length; i++ ){
				// Items beyond the number of item cells are not shown.
				if( i < itemCells.Length ){
					itemCells[i].LoadItem( collection.items[i] );
				}
			}
		}
		puzzle.SetPhoto( collection.photoThumbnail );
		StartCoroutine( Refresh( false ) );
	}

	public IEnumerator Refresh( bool animated ){
		// There is nothing to show until a collection with items is loaded.
		if( collection == null || collection.items == null ) {
			yield break;
		}
		ResetLockedSpritesAlpha();
		// The unlocked overlay appears only in animated mode. ShouldReveal is checked again
		// afterwards.
		if( CollectionManager.ShouldReveal(collection) && animated ){
			CollectionUnlockedOverlay overlay = ShowCollectionUnlockedOverlay(collection);
			// A destroyed Unity object compares equal to null, so this waits until the overlay
			// removes itself.
			while( overlay != null ){
				yield return null;
			}
		}
		// While a reveal is still pending, the locked face stays up.
		if( CollectionManager.IsUnlocked(collection) && !CollectionManager.ShouldReveal(collection) ){
			locked.SetActive(false);
			unlocked.SetActive(true);
			bool hasAllItems = true;
			for( int i = 0; i < collection.items.Length; i++ ){
				int count = CollectionManager.GetItemCount( collection.items[i] );
				// The old badge count is read before it is overwritten, so the animations play
				// only on an increase.
				int previousBadgeCount = itemCells[i].GetBadgeCount();
				itemCells[i].SetBadgeCount( count );
				if( count > 0 ){
					itemCells[i].Unlock();
					puzzle.ShowPiece( i, animated );
					if( animated ){
						if( count > previousBadgeCount ){
							// A count of 1 plays the first-rescue sequence and 100 plays the star.
							// Any other increase plays the badge increment.
							if( count == 1 ) {
								// First Rescue Animation
								yield return new WaitForSeconds(1f);
								// Play Sound: Photo Fall
								NGUITools.PlaySound((AudioClip)Resources.Load("Sounds/Effects/UI/SFX_PhotoReward"));
								yield return new WaitForSeconds(1f);
								// Play Sound: Collection unlock noise
								NGUITools.PlaySound((AudioClip)Resources.Load("Sounds/Effects/UI/SFX_UnlockElation"));
								itemCells[i].PlayFirstRescueParticle();
								yield return new WaitForSeconds(1.5f);
							} else if (count == 100) {
								// 100 Rescue Animation
								yield return new WaitForSeconds(1f);
								// Play Sound: 100th rescue at a glance
								NGUITools.PlaySound((AudioClip)Resources.Load("Sounds/Effects/UI/SFX_UnlockElation"));
								itemCells[i].PlayStarAnimation();
								yield return new WaitForSeconds(1.9f);
							} else {
								// Rescue Increment Animation
								yield return new WaitForSeconds(1f);
								// Play Sound: Collection unlock noise
								NGUITools.PlaySound((AudioClip)Resources.Load("Sounds/Effects/UI/SFX_UnlockElation"));
								itemCells[i].PlayBadgeIncrementParticle();
								yield return new WaitForSeconds(1.2f);
							}
						}
						// In animated mode, every owned item is checked for a repeated-rescue
						// reward, not only items whose count just rose.
						Dictionary<string, int> repeatedRescue = CollectionManager.GetRepeatedRescueReward( collection.items[i] );
						if( repeatedRescue != null  && animated ) {
							RepeatedRescueOverlay overlay = ShowRepeatedRescueOverlay( collection.items[i], repeatedRescue["Count"], repeatedRescue["Reward"] );
							while( overlay != null ) {
								yield return null;
							}
						}
					}
				} else {
					itemCells[i].Lock();
					hasAllItems = false;
				}
			}
			// The puzzle is enabled only when every item has at least one rescue.
			if( hasAllItems ){
				puzzle.Enable();
			} else {
				puzzle.Disable();
			}
			// In animated mode, a completion reward opens the photo frame, and the coroutine waits
			// until the frame is destroyed.
			if( CollectionManager.HasCompletionReward( collection ) && animated ) {
				PhotoFrame frame = ShowPhotoFrame(true);
				while( frame != null ) {
					yield return null;
				}
			}
		} else {
			locked.SetActive(true);
			unlocked.SetActive(false);
			// With requiredRescues 10 and 7 total rescues, the text reads "RESCUE 3 MORE PETS TO
			// UNLOCK". At 10 or more, the text is cleared.
			int itemsNeeded = Mathf.Clamp(collection.requiredRescues-CollectionManager.GetTotalItemCount(), 0, int.MaxValue);
			if( itemsNeeded > 0 ){
				unlockText.text = "RESCUE "+itemsNeeded+" MORE "+(itemsNeeded==1 ? "PET" : "PETS")+" TO UNLOCK";
			} else {
				unlockText.text = string.Empty;
			}
			unlockText.Commit();
		}
	}

	private RepeatedRescueOverlay ShowRepeatedRescueOverlay( Item item, int rescues, int reward ) {
		string path = "Prefabs/RepeatedRescueOverlay";
		// Exactly 100 rescues uses its own overlay prefab.
		if( rescues == 100 ) {
			path = "Prefabs/100RepeatedRescueOverlay";
		}
		GameObject prefab = (GameObject)Resources.Load( path, typeof(GameObject) );
		GameObject obj = NGUITools.AddChild( Camera.main.gameObject, prefab );
		obj.layer = prefab.layer;
		// Moves the overlay 1000 along z relative to the main camera.
		obj.transform.localPosition += new Vector3( 0, 0, 1000f );
		RepeatedRescueOverlay overlay = obj.GetComponent<RepeatedRescueOverlay>();
		overlay.SetItem( item, rescues, reward );
		return overlay;
	}

	private CollectionUnlockedOverlay ShowCollectionUnlockedOverlay( Collection collection ){
		GameObject prefab = (GameObject)Resources.Load( "Prefabs/CollectionUnlockedOverlay", typeof(GameObject) );
		GameObject obj = NGUITools.AddChild( Camera.main.gameObject, prefab );
		obj.layer = prefab.layer;
		obj.transform.localPosition += new Vector3( 0, 0, 1000f );
		CollectionUnlockedOverlay overlay = obj.GetComponent<CollectionUnlockedOverlay>();
		overlay.Show( collection );
		return overlay;
	}

	private PhotoFrame ShowPhotoFrame(bool showCompletedSetRewardMessage){
		GameObject prefab = (GameObject)Resources.Load( "Prefabs/PhotoFrame", typeof(GameObject) );
		GameObject obj = NGUITools.AddChild( Camera.main.gameObject, prefab );
		obj.layer = prefab.layer;
		obj.transform.localPosition += new Vector3( 0, 30f, 150f );
		PhotoFrame frame = obj.GetComponent<PhotoFrame>();
		frame.SetCollection(collection);
		if( showCompletedSetRewardMessage ) {
			frame.ShowCompletedSetRewardMessage(collection);
		}
		return frame;
	}

	public UIWidget GetUIWidget() {
		return widget;
	}

	public void PhotoClicked(){
		// Clicks do nothing before a collection is loaded. Afterwards they open the photo frame
		// without the reward message.
		if( collection != null ) {
			NGUITools.PlaySound((AudioClip)Resources.Load("Sounds/Effects/UI/SFX_ButtonPress2"));
			ShowPhotoFrame(false);
		}
	}
}
