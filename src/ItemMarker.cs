/*
 * Holds one slot on the finder screen: SetItem creates an ItemFrame from the ItemFrame prefab
 * under itemParent and shows a name tag coloured by the item's lowest rarity, while
 * DetachItemFrame hands that frame back by unparenting it so the caller can keep or destroy it.
 */
using UnityEngine;

public class ItemMarker : MonoBehaviour {
	public Transform itemParent;
	public GameObject nameTag;
	public tk2dSlicedSprite nameTagCommon;
	public tk2dSlicedSprite nameTagUncommon;
	public tk2dSlicedSprite nameTagRare;
	public tk2dSlicedSprite nameTagUltraRare;
	public tk2dTextMesh nameText;

	private ItemFrame itemFrame;

	private GameObject commonParticle;
	private GameObject uncommonParticle;
	private GameObject rareParticle;
	private GameObject ultraRareParticle;

	void Awake () {
		nameTag.SetActive(false);

		// Rarity particles are created hidden at start; all but the ultra-rare one sit 100 units
		// higher, and each is moved -400 on z.
		commonParticle = CreateParticle ("Particles/Common_MagicPoof", 100);
		uncommonParticle = CreateParticle ("Particles/Uncommon_MagicPoof", 100);
		rareParticle = CreateParticle ("Particles/Rare_MagicPoof", 100);
		ultraRareParticle = CreateParticle ("Particles/UltraRare_MagicPoof", 0);
	}

	public ItemFrame SetItem (Item item) {
		GameObject prefab = (GameObject)Resources.Load ("Prefabs/ItemFrame", typeof(GameObject));
		GameObject go = NGUITools.AddChild (itemParent.gameObject, prefab);
		itemFrame = go.GetComponent<ItemFrame>();

		itemFrame.SetItem (item);

		nameTag.SetActive(true);
		nameText.text = item.name;
		nameText.Commit();

		nameTagCommon.gameObject.SetActive(false);
		nameTagUncommon.gameObject.SetActive(false);
		nameTagRare.gameObject.SetActive(false);
		nameTagUltraRare.gameObject.SetActive(false);

		// Artifact takes the ultra-rare tag, and any rarity other than Common, Uncommon or
		// Artifact takes the rare tag.
		RarityType rarity = item.GetLowestRarityType();
		if (rarity == RarityType.Common) {
			nameTagCommon.gameObject.SetActive(true);
		} else if (rarity == RarityType.Uncommon) {
			nameTagUncommon.gameObject.SetActive(true);
		} else if (rarity == RarityType.Artifact) {
			nameTagUltraRare.gameObject.SetActive(true);
		} else {
			nameTagRare.gameObject.SetActive(true);
		}

		return itemFrame;
	}

	public ItemFrame DetachItemFrame() {
		ItemFrame frame = itemFrame;
		// With no frame attached, this returns null and only hides the tag.
		if(frame != null) {
			frame.gameObject.transform.parent = null;
			itemFrame = null;
		}

		nameTag.SetActive(false);

		return frame;
	}

	private GameObject CreateParticle(string path, float offset) {
		GameObject pref = (GameObject)Resources.Load (path);
		GameObject obj = NGUITools.AddChild (itemParent.gameObject, pref);
		ParticleScaler ps = obj.GetComponent<ParticleScaler>();

		obj.transform.localPosition += new Vector3 (0, offset, -400.0f);

		if(ps.alsoScaleGameobject == true) {
			obj.transform.localScale = new Vector3 (ps.particleScale, ps.particleScale, ps.particleScale);
		}
			
		ParticleSystem[] particleSystems = obj.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < particleSystems.Length; i++) {
			// Render queue 3500 draws the particles after the default transparent queue of 3000.
			particleSystems[i].GetComponent<Renderer>().material.renderQueue = 3500;
		}

		obj.SetActive(false);

		return obj;
	}
}
