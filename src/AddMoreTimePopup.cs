/*
 * Shows a prompt offering extra match time, either alone or beside a teased item, and holds the
 * player's answer for a caller to poll. Awake fills in the configured bonus seconds and the
 * time-powerup count. Show picks which group to display and clears the answer. UsePowerup or
 * DontUsePowerup set the answer, GetStatus reports it once set, and Hide destroys the popup.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Add more time pop up.
/// </summary>
public class AddMoreTimePopup : MonoBehaviour
{
	public List<tk2dTextMesh> timerPowerupCount;
	public tk2dTextMesh time;
	public tk2dTextMesh addTimeMessage;

	public GameObject powerupItemOnlyGroup;
	public GameObject itemAndPowerupGroup;

	private bool shouldHide = false; // set to true to ask wether or not to reset it.
	private bool usePowerup = false; // in the case of shouldHide being true, then we will be using a powerup or not.

	void Awake()
	{
		// Bonus seconds come from game configuration and fall back to 20, so by default the label
		// reads "+20".
		time.text = "+" + GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Match_TimePowerupAdditionalTime, 20);
		time.Commit();

		if (timerPowerupCount != null)
		{
			// Every count label shows the same stored number of time powerups, read once when the
			// popup wakes.
			foreach (var timerText in timerPowerupCount)
			{
				timerText.text = PowerupManager.Get(PowerupType.TIME).ToString();
				timerText.Commit();
			}
		}

		if (addTimeMessage != null)
		{
			addTimeMessage.text = "Add " + GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Match_TimePowerupAdditionalTime, 20) + " Seconds?";
			addTimeMessage.Commit();
		}
	}

	public void PresentItem(Item featuredItem)
	{
		featuredItem.rarity = RarityDataManager.GetRarityOfItem(featuredItem);
		var prefab = (GameObject)Resources.Load("Prefabs/ItemFrame", typeof(GameObject));
		var item = NGUITools.AddChild(itemAndPowerupGroup, prefab);
		// The frame sits at a fixed local offset inside the item group, at value 0.85, and is
		// moved to layer 20.
		item.transform.localPosition = new Vector3(-100, -100);				
		var itemFrame = item.GetComponent<ItemFrame>();
		itemFrame.SetItem(featuredItem);
		itemFrame.ShowFrame();
		itemFrame.SetValue(0.85f);
		NGUITools.SetLayer(item, 20);
	}

	private ItemFrame GetItemFrame(Item item)
	{
		item.rarity = RarityDataManager.GetRarityOfItem(item);
		var prefab = (GameObject)Resources.Load("Prefabs/ItemFrame", typeof(GameObject));
		var itemFrameGameObject = NGUITools.AddChild(itemAndPowerupGroup, prefab);
		itemFrameGameObject.transform.position = new Vector3(0, 2000, 0);				
		var itemFrame = itemFrameGameObject.GetComponent<ItemFrame>();
		itemFrame.SetItem(item);
		return itemFrame;

	}

	public void Show(Item shouldTeaseItem)
	{
		if (shouldTeaseItem != null){
			PresentItem(shouldTeaseItem);
			itemAndPowerupGroup.SetActive(true);
			powerupItemOnlyGroup.SetActive(false);
		} else
		{
			itemAndPowerupGroup.SetActive(false);
			powerupItemOnlyGroup.SetActive(true);
		}

		gameObject.SetActive(true);

		// Clearing both flags makes GetStatus return false until the player answers, even when the
		// popup is shown again.
		shouldHide = false;
		usePowerup = false;
	}

	public void UsePowerup()
	{
		// With no time powerups left, this starts a store purchase and leaves the answer unset, so
		// the popup stays open.
		if (PowerupManager.Get(PowerupType.TIME) <= 0)
		{
			Unibiller.initiatePurchase("com.selterex.petpark.powerup3");
		} else
		{
			shouldHide = true;
			usePowerup = true;
		}
	}

	public void DontUsePowerup()
	{
		shouldHide = true;
		usePowerup = false;
	}

	public void Hide()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// Returns true once an answer exists and only then writes the choice into shouldUsePowerup; on
	/// false the argument keeps its value.
	/// </summary>
	public bool GetStatus(ref bool shouldUsePowerup)
	{
		if (shouldHide)
		{
			shouldUsePowerup = usePowerup;
			return true;
		}
		return false;
	}
}
