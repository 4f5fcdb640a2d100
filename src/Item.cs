/// <summary>
/// Plain data record for one collectible item: its key, display and prefab names, rewards and popup
/// settings, with a link back to its collection. GetLowestRarityType asks RarityDataManager for the
/// item's lowest rarity.
/// </summary>
public class Item {
	public string key;
	public string name;
	public string prefab;
	public string lockedPrefab;
	public string prefab2;
	public string soundEffect;
	public int rewardCoins;
	public int rewardXP;
	public int matches;
	public int[] repeatedRescueReward;
	public bool shouldNotPopup;
	public float popupYOffset;
	public bool dontFlipOnPopup;
	public bool cantBeMysteryItem;

	public Collection collection;
	public Rarity rarity;
	public int coinAmountPaid = 0;

	public RarityType GetLowestRarityType() {
		return RarityDataManager.GetLowestRarityOfItem(this);
	}
}
