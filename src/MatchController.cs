/*
 * Runs one round of the match-three game: it places the target item frames, builds the board
 * prefab, ticks the round timer and turns matched tiles into progress toward rescuing each item.
 * Setup (or Restore, which calls Setup and then reloads saved scores and time) must run before
 * StartClicked sets playing. From then on LateUpdate advances time and starts the End coroutine
 * once time runs out or every item is won. The board reports matches through its tileMatched event
 * into TileMatched and AddScore, which share the parallel scores, requiredScores and itemsWon
 * lists indexed like itemFrames. Powerup clicks, store events and app suspension freeze play
 * through Time.timeScale and show the pause popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MatchController : MonoBehaviour 
{
	public Transform matchParent;
	public Stopwatch stopwatch;
	
	// Timer
	public tk2dUIProgressBar	timerProgressBar;

	// Scoring
	public Transform[] 			itemLocations;
	
	// Popups
	public GameObject 			pausePopup;
	public StartPopup			startPopup;
	public GameObject			infoPopup;

	// Rescue
	public ItemRescuedOverlay	itemRescuedOverlay;
	public AllItemsRescuedOverlay allItemsRescuedOverlay;
	// Match
	GamePlay 			matchGameplay;
	/// <summary>
	/// Target item frames; index i here is the same item as index i in scores and requiredScores,
	/// and itemsWon stores these indices.
	/// </summary>
	List<ItemFrame>		itemFrames;
	/// <summary>
	/// Points per target item, kept as float so progress is a direct division; cleared by Reset and
	/// replaced by saved values in Restore.
	/// </summary>
	List<float>			scores = new List<float>();
	List<int>			requiredScores = new List<int>();
	/// <summary>
	/// Indices of items whose score reached the requirement, in the order they were won; End
	/// reorders it before awarding.
	/// </summary>
	List<int>			itemsWon = new List<int>();
	/// <summary>
	/// Round length in seconds, read in Setup and lengthened by ExtendTime.
	/// </summary>
	float				duration = 0;
	float				timeElapsed = 0;
	bool				timerStarted	= false;
	bool				timerWarning	= false;
	
	// Analytics
	public int			tilesRemoved;
	public int			totalScore;
	public int			powerupShuffleUsed;
	public int			powerupTimeUsed;
	public int			powerupBombUsed;
	public float		firstMoveTime;
	
	// Game Misc
	bool				playing = false;
	/// <summary>
	/// Both curves are sampled over 1.5 seconds in Update to set the music fade volume.
	/// </summary>
	public AnimationCurve musicFadeInCurve;
	public AnimationCurve musicFadeOutCurve;
	bool				shouldFadeMusicIn;
	bool				shouldFadeMusicOut;
	float				musicFadeInTimeElapsed;
	float				musicFadeOutTimeElapsed;

	// Powerups
	public List<Powerup>	Powerups;
	public GameObject		powerupPanel;

	// Tutorial
	public TutorialPanel 	matchMoveTileTutorial;
	public TutorialPanel 	matchMoveTileAnywhereTutorial;
	public GameObject		matchMoveTileTutorialHand;
	public GameObject		matchMoveTileAnywhereTutorialHand;
	public GameObject		powerupAvailablePopup;

	// Particle Effects
	public Transform		particleParent;
	List<GameObject> 		sparkles 			= new List<GameObject>();
	List<ParticleSystem[]> 	sparkleParticles 	= new List<ParticleSystem[]>();
	List<GameObject> 		trails 				= new List<GameObject>();
	List<ParticleSystem[]> 	trailParticles 		= new List<ParticleSystem[]>();
	GameObject 				unmodifiedTrail;
	ParticleSystem[]		unmodifiedTrailParticles;
	
	// Power ups
	public tk2dTextMesh powerupTutorialTimerText;
	bool			addMoreTimePopupShown									= false;
	bool			isTutorialGame											= false;
	/// <summary>
	/// Set while End runs so LateUpdate does not start a second copy; End clears it at each of its
	/// return points.
	/// </summary>
	bool			endCoroutineIsRunning									= false;
	/// <summary>
	/// Rounds played before this one, and the round count when the add-time popup last showed; End
	/// compares the two to decide whether the popup is due.
	/// </summary>
	int				playCount;
	int				previousAddTimePopupPlayCount;

	// SGF COroutine Protection
	SGFCoroutine 	unBlockInputForPowerup;
	public GameObject pauseButton;
	public GameObject pauseExitButton;
	bool isRestoredGame;

	/// <summary>
	/// Subscriptions made here are removed in OnDestroy, and the particle pools built here survive
	/// every later Reset.
	/// </summary>
	void Awake()
	{
		// Subscribe to PowerupManager events
		PowerupManager.powerupSpent += PowerupSpent;
		StoreManager.storeVisited += StoreVisited;
		StoreManager.storeVisitFailed += StoreVisitFailed;
	
		// Subscribe to powerup clicked event
		foreach (Powerup powerup in Powerups)
		{
			powerup.powerupClicked += PowerupClicked;
		}
		 
		// turn off powerup bar
		powerupPanel.SetActive(false);
		
		// Setup particle effects
		CreateParticles();
	}
	
	void OnDestroy()
	{
		// Unsubscribe to PowerupManager events
		PowerupManager.powerupSpent -= PowerupSpent;
		StoreManager.storeVisited -= StoreVisited;
		StoreManager.storeVisitFailed -= StoreVisitFailed;

		// Unsubscribe to powerup clicked event
		foreach (Powerup powerup in Powerups)
		{
			powerup.powerupClicked -= PowerupClicked;
		}
	}

	/// <summary>
	/// Only the suspending transition is handled; on return the game stays frozen behind the pause
	/// popup until the player resumes.
	/// </summary>
	void OnApplicationPause (bool paused)
	{
		if (paused)
		{
			ApplicationBackgrounded();
			ApplicationWillBackground();
		}
	}
	
	/// <summary>
	/// Rebuilds the tutorial round from the item keys Setup saved as a JSON list, creating a fresh
	/// frame for each key so a restarted tutorial shows the same targets.
	/// </summary>
	public void SetupTutorial()
	{
		// load up the item prefab
		string itemString = ValPlayerPrefs.GetString("TutorialItemKeys", string.Empty);
		System.Collections.IList itemStrings = Json.Decode(itemString) as System.Collections.IList;
		List<ItemFrame> itemFrames = new List<ItemFrame>();
		foreach (var item in itemStrings)
		{
			ItemFrame frame = GetItemFrame(RarityDataManager.LookupItem((string)item));
			itemFrames.Add(frame);
		}
		Setup (itemFrames);
	}

	/// <summary>
	/// Resume is true only when called from Restore; the frames then keep their saved look, and
	/// Restore fills in scores and time afterwards.
	/// </summary>
	public void Setup(List<ItemFrame> frames, bool Resume = false)
	{
		isRestoredGame = Resume;
		// reset
		Reset();
		
		// target items
		itemFrames = frames;
		
		// Tutorial
		string currentTutorial = TutorialManager.GetCurrentTutorial();
		// Any of the three match tutorial steps makes this a tutorial round: the pause button is
		// hidden, LateUpdate stops ticking the timer and the store stays blocked until
		// TutorialPanelUpdate reaches its final step.
		if (currentTutorial == "Match_Intro" || currentTutorial == "Match_Move_Tile" || currentTutorial == "Match_Move_Tile_Anywhere")
		{
			if (pauseButton != null)
			{
				pauseButton.SetActive(false);
			}
			isTutorialGame = true;
			
			// lock the collection button
			CoinDisplay.AddStoreBlocker(matchMoveTileTutorial);
			
			// Save item keys for reset
			List<string> itemKeys = new List<string>();
			foreach (var item in itemFrames)
			{
				itemKeys.Add(item.item.key);
			}
			ValPlayerPrefs.SetString("TutorialItemKeys", Json.Encode(itemKeys));
		}
		else
		{
			// Outside the tutorial the saved keys are removed, so SetupTutorial only finds keys
			// from a tutorial round.
			if (ValPlayerPrefs.HasKey("TutorialItemKeys"))
			{
				ValPlayerPrefs.DeleteKey("TutorialItemKeys");
			}
		}
		
		// Set the frames onto positions
		for (int i = 0; i < itemLocations.Length; ++i)
		{
			// Only as many frames as there are locations are placed; any extra frames still get
			// score entries below.
			if (i < itemFrames.Count)
			{
				ItemFrame itemFrame			= itemFrames[i];
				Transform itemFrameTransform	= itemFrame.gameObject.transform;

				// Move item to match item frame
				itemFrameTransform.parent	= itemLocations[i];
				itemFrameTransform.localPosition = Vector3.zero;
				itemFrameTransform.localScale = Vector3.one;

				if(isRestoredGame){
					itemFrame.ShowRescueIndicator();
				}else{
					itemFrame.ShowFrame();
					itemFrame.HideRescueIndicator();
					itemFrame.HideItem();
					
					itemFrame.UpdateText();
				}
			}
		}
		
		// Setup Target List of items
		List<Item> itemList = new List<Item>();
		for (int i = 0; i < itemFrames.Count; ++i)
		{
			itemList.Add(itemFrames[i].item);
		}
		
		// Setup Item scores
		for (int i = 0; i < itemFrames.Count; ++i)
		{
			// Scores start at zero and requiredScores copies each item's matches, keeping index i
			// of both lists paired with itemFrames[i].
			scores.Add(0);
			requiredScores.Add(itemFrames[i].item.matches);
		}
		
		// Add the match game prefab
		GameObject prefab = null;
		
		if (Performance.IsLowEndTablet())
		{
			prefab = Resources.Load("Prefabs/Match3_ipad2") as GameObject;
		}
		else
		{
			prefab = Resources.Load("Prefabs/Match3") as GameObject;
		}
		
		// The board is created under matchParent and hooked to TileMatched; Reset destroys it at
		// the start of the next Setup.
		GameObject creator = NGUITools.AddChild(matchParent.gameObject, prefab);
		matchGameplay = creator.GetComponent<GamePlay>();
		matchGameplay.matchController = this;
		matchGameplay.itemList = itemList;
		matchGameplay.tileMatched += TileMatched;
		
		// Reset Stats
		duration = (int)GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Match_BaseGameDuration, 90.0f);
		timeElapsed = 0.0f;
		timerStarted = false;
		timerWarning = false;

		// Reset Music values
		musicFadeInTimeElapsed = 0;
		musicFadeOutTimeElapsed = 0;
		
		addMoreTimePopupShown = false;
		
		UpdateTime();

		bool powerupAvailablePopupShown = false;

		// Powerups
		int itemCount = CollectionManager.GetTotalItemCount();
		// The powerup bar appears only once the collection holds the configured count of items (8
		// by default). The first time, the powerup popup replaces the start popup, and
		// HidePowerupAvailablePopup opens the start popup afterwards.
		if (itemCount >= GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Match_MinItemsBeforePowerups, 8))
		{
			powerupPanel.SetActive(true);

			if (ValPlayerPrefs.GetInt("POWERUP_AVAILABLE_POPUP_SHOWN", 0) == 0)
			{
				ValPlayerPrefs.SetInt("POWERUP_AVAILABLE_POPUP_SHOWN", 1);
				ShowPowerupAvailablePopup();
				powerupAvailablePopupShown = true;
			}

		}
		else
		{
			powerupPanel.SetActive(false);
		}
		
		if (!powerupAvailablePopupShown)
		{
			ShowStartPopup();
		}

		SaleTimerDisplay.AddSaleHider(this);

		// Read once per round; End writes playCount+1 back to prefs, but this field is refreshed
		// only by the next Setup.
		playCount = ValPlayerPrefs.GetInt("MatchGamePlayCount", 0);
		previousAddTimePopupPlayCount = ValPlayerPrefs.GetInt("PreviousAddTimePopupPlayCount", 0);
	}
	
	/// <summary>
	/// Returns false when GameBoardManager has no saved round. Otherwise Setup runs in resume mode
	/// and the saved scores replace the zeros it created; the saved list must have one entry per
	/// frame.
	/// </summary>
	public bool Restore()
	{
		List<ItemFrame> itemFrames = GameBoardManager.ItemFramesFromSavedGame(this);
		if(itemFrames != null){
			Setup(itemFrames, true);
			scores = new List<float>(GameBoardManager.GetGameBoard().scores);
			
			for(int j=0;j<itemFrames.Count;j++){
				// Float score over int requirement, e.g. 12 of 15 gives 0.8; items at 1 or more go
				// back into itemsWon so LateUpdate and End count them.
				float progress = scores[j]/requiredScores[j];
				itemFrames[j].SetValue(progress);
				
				if(itemFrames[j].GetValue() >= 1){
					itemFrames[j].ShowRescueIndicator();
					itemsWon.Add(j);
				}else{
					itemFrames[j].HideRescueIndicator();
				}
			}
			
			timeElapsed = GameBoardManager.GetGameBoard().timeElapsed;
			// Capping at half a second before the end leaves a restored round some play, e.g. a
			// duration of 90 caps the saved time at 89.5.
			timeElapsed = Mathf.Clamp(timeElapsed, 0.0f, duration-0.5f);
			UpdateTime();
			
			return true;
		}
		
		return false;
	}
	
	void Reset()
	{
		// Destroy the GameMatch
		if (matchGameplay != null)
		{
			Destroy(matchGameplay.gameObject);
		}
	
		// Destroy all Item Objects
		for (int i = 0; i < itemLocations.Length; ++i)
		{
			Transform itemLocation = itemLocations[i];
			for (int j = 0; j < itemLocation.childCount; ++j)
			{
				GameObject go = itemLocation.GetChild(j).gameObject;
				
				// ScoreTrailFX reparents pooled trails under item locations, so pooled effects are
				// skipped here to keep the pools from Awake intact. Destroy takes effect at frame
				// end, so childCount holds steady during the loop.
				if(!sparkles.Contains(go) && !trails.Contains(go)){
					Destroy(go);
				}
			}
		}

		matchGameplay = null;
		itemFrames = null;

		totalScore = 0;
		tilesRemoved = 0;
		firstMoveTime = 0;
		
		powerupBombUsed = 0;
		powerupShuffleUsed = 0;
		powerupTimeUsed = 0;

		// Clearing these keeps index i aligned with the frames the next Setup adds.
		scores.Clear();
		requiredScores.Clear();
		itemsWon.Clear();

		if (pauseButton != null)
		{
			pauseButton.SetActive(true);
		}
	}
	
	/// <summary>
	/// Waits for the board to settle, may offer extra time and return to play, otherwise ends the
	/// board, awards rescued items and coins, updates saved averages and shows the result overlays.
	/// </summary>
	IEnumerator End()
	{
		endCoroutineIsRunning = true;

		// True when End begins no more than five seconds past the deadline or any item is won,
		// e.g. duration 90 and elapsed 93 gives true.
		bool shouldShowAddMoreTime = timeElapsed <= duration + 5 || itemsWon.Count > 0;

		// Input must be released and falling tiles landed before frame values are read below.
		while (GamePlay.Instance.isBlockedInput)
		{
			yield return null;
		}

		yield return StartCoroutine(Map.Instance.WaitForAllTilesInPlace());
		
		// * check for bonus items
		Item nearRareItem = null;
		// A rare item between its tease threshold (0.9 by default) and full becomes the teased
		// item. The artifact loop runs second, so a qualifying artifact (above 0.8 by default)
		// replaces any rare one, and within a loop the last match wins.
		for( int i = 0; i < itemFrames.Count; ++i )
		{	
			Item item		= itemFrames[i].item;
			RarityType rarity = item.GetLowestRarityType();
			if( rarity == RarityType.Rare && itemFrames[i].GetValue() < 1.0f && itemFrames[i].GetValue() > GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Match_TeaseRareThreshold,0.9f)) {
				nearRareItem = item;
			}
		}
		
		for( int i = 0; i < itemFrames.Count; ++i )
		{	
			Item item		= itemFrames[i].item;
			RarityType rarity = item.GetLowestRarityType();
			if(rarity == RarityType.Artifact && itemFrames[i].GetValue() < 1.0f && itemFrames[i].GetValue() > GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Match_TeaseArtifactThreshold,0.8f)) {
				nearRareItem = item;
			}
		}

		// Due once the configured number of rounds (4 by default) has passed since the popup last
		// showed, e.g. playCount 7 and previous 3.
		bool addMoreTimePopupNeedsTobeShown = playCount - previousAddTimePopupPlayCount >= GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Match_AddTimePopupRounds, 4);

		// && binds tighter than ||, so this reads: one to three items won, and either the popup is
		// due or an item is close. Winning four or more skips the offer, and addMoreTimePopupShown
		// limits it to once per round.
		bool needToFreezeForAddMoreTime = itemsWon.Count > 0 && itemsWon.Count < 4 && (shouldShowAddMoreTime && addMoreTimePopupNeedsTobeShown || nearRareItem != null);
		if (needToFreezeForAddMoreTime && powerupPanel.activeSelf && powerupPanel.activeInHierarchy && !addMoreTimePopupShown)
		{
			// make sure selected item is released
			if (GamePlay.Instance.selectedItem != null)
			{
				// Any tile the player is holding is dropped before the game freezes.
				GamePlay.Instance.selectedItem.itemObject.ForceDrop();
			}

			yield return null;

			// show add more time popup, freeze game
			AddMoreTimePopup popup = null;
			var prefab = Resources.Load("Prefabs/AddMoreTimePopup", typeof( GameObject )) as GameObject;
			
			GameObject creator = NGUITools.AddChild(Camera.main.gameObject, prefab);
			creator.layer = prefab.layer;
			creator.transform.localPosition += new Vector3(0, 0, 150);
			popup = creator.GetComponent<AddMoreTimePopup>();

			if (popup != null)
			{
				bool userChoice = false;

				FreezeGame();

				popup.Show(nearRareItem);
				// GetStatus stays false until the player answers and writes the answer into
				// userChoice; yield return null still resumes every frame while timeScale is zero.
				while (!popup.GetStatus(ref userChoice))
				{
					yield return null;
				}

				UnfreezeGame();
				popup.Hide();

				addMoreTimePopupShown = true;
				// Recorded before the answer is acted on, so declining also restarts the round
				// count for the next offer.
				previousAddTimePopupPlayCount = playCount;
				ValPlayerPrefs.SetInt("PreviousAddTimePopupPlayCount", previousAddTimePopupPlayCount);
				ValPlayerPrefs.Save();

				// add time powerup and continue playing
				if (userChoice)
				{
					// Accepting with a time powerup in stock extends the clock and leaves End with
					// playing still true, so LateUpdate can start End again later; declining or
					// having none falls through and ends the round.
					if (PowerupManager.Get(PowerupType.TIME) > 0)
					{
						ExtendTime(null);
						
						endCoroutineIsRunning = false;
						yield break;
					}
				}
			}
		}
		else if (itemsWon.Count == 0)
		{
			// With nothing won, End returns without ending the round.
			endCoroutineIsRunning = false;
			yield break;
		}
		
		// From here the round is over; clearing playing stops LateUpdate and disables the pause,
		// info and store freezes.
		playing = false;
		
		// Remove the tiles
		yield return StartCoroutine(GamePlay.Instance.ForceEnd());
		
		// shuffle out the music
		shouldFadeMusicOut = true;
		
		// Match cleanup
		yield return StartCoroutine(GamePlay.Instance.TileCleanup());

		// log first match won
		TutorialManager.SetCurrentTutorial("Item_Rescued", true);

		// Sort Items, show money bag first
		for (int i = 0; i < itemsWon.Count; ++i)
		{
			// List.Remove(int) removes by value, here the stored frame index, so the money bag
			// moves to the front, e.g. [2,0,3] with money at 0 becomes [0,2,3].
			int index = itemsWon[i];
			Item item = itemFrames[index].item;
			if (item.key == "MONEY")
			{
				itemsWon.Remove(index);
				itemsWon.Insert(0, index);
				break;
			}
		}
		
		// Sort Items, show mystery last
		for (int i = 0; i < itemsWon.Count-1; ++i)
		{
			// The last slot is not checked because a mystery already there needs no move; a found
			// one is moved to the end, e.g. [1,3,2] with mystery at 3 becomes [1,2,3].
			int index = itemsWon[i];
			Item item = itemFrames[index].item;
			if (item.key == "MYSTERY")
			{
				itemsWon.Remove(index);
				itemsWon.Insert(itemsWon.Count, index);
				break;
			}
		}
		
		int rescuedCoins = 0;
		List<RescuedItemInfo> rescuedItems = new List<RescuedItemInfo>();
		for (int i = 0; i < itemsWon.Count; ++i)
		{
			RescuedItemInfo rescuedInfo = new RescuedItemInfo();
			rescuedInfo.item = itemFrames[itemsWon[i]].item;
			rescuedInfo.reward = itemFrames[itemsWon[i]].item.rewardCoins;


			// Handle mystery items
			if (rescuedInfo.item.key == "MYSTERY")
			{
				// The mystery is swapped for a real item drawn from collected items that may be a
				// mystery and belong to an unlocked collection.
				rescuedInfo.isMystery = true;
				List<Item> allItems = new List<Item>(PlayerItemManager.GetCollectedItems());

				for (int j = allItems.Count - 1; j >= 0; --j)
				{
					if (allItems[j].cantBeMysteryItem || !CollectionManager.IsUnlocked(allItems[j].collection))
					{
						allItems.RemoveAt(j);
					}
				}

				// A player with no such item yet draws from every unlocked item a mystery may be.
				if (allItems.Count == 0)
				{
					allItems = CollectionDataManager.GetAllItems().FindAll(delegate(Item item) { return !item.cantBeMysteryItem && CollectionManager.IsUnlocked(item.collection); });
				}

				// Items won this round are removed from the pool so the mystery does not duplicate
				// them. The pool is never emptied by this.
				for (int j = 0; j < itemsWon.Count; ++j)
				{
					Item item = itemFrames[itemsWon[j]].item;

					// in case you have every item... 
					if (allItems.Count > 1)
					{
						allItems.Remove(item);
					}
					else if (allItems.Count == 1 && allItems[0].key != item.key)
					{
						allItems.Remove(item);	
					}
				}

				// Random.Range with ints excludes the upper bound, so every remaining pool entry
				// can be drawn.
				rescuedInfo.item = allItems[Random.Range(0, allItems.Count)];
				rescuedInfo.reward = rescuedInfo.item.rewardCoins;
			}

			// Handle Money Bags, modify money rewards
			if (rescuedInfo.item.key == "MONEY")
			{
				// The upper bound is excluded, so the defaults pay 1 to 99 coins.
				rescuedInfo.reward = Random.Range(GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Match_MoneyBagRewardMin,1), GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Match_MoneyBagRewardMax,100));
			}
			
			// Bonus for getting all four items.
			if (itemsWon.Count >= 4)
			{
				// Only when four or more are rescued, each item's base rewardCoins adds to a bonus
				// paid once after the loop.
				rescuedCoins += rescuedInfo.item.rewardCoins;
			}
			
			rescuedItems.Add(rescuedInfo);
			
			// update analytics stats - was it previously not in the collection?
			int old = CollectionManager.GetItemCount(rescuedInfo.item);
			
			// A first copy of an item increments a running distinct-item count kept in PlayerPrefs
			// and logs it.
			if (old == 0)
			{
				int count = PlayerPrefs.GetInt("DistinctItemCount", 0);
				
				TTCommon.LogEvent("Distinct_Items_Won", false, new string[]{"Unique_Items", (++count).ToString()}); // do NOT want String.Format here, hurts perf
				PlayerPrefs.SetInt("DistinctItemCount", count);
				PlayerPrefs.Save();
			}
			
			TTCommon.LogEvent("ItemsCollected_" + rescuedInfo.item.key, false, new string[]{"Collected_Time", old.ToString()}); // do NOT want String.Format here, hurts perf
			// Collect item
			CollectionManager.SetItemCount(rescuedInfo.item, CollectionManager.GetItemCount(rescuedInfo.item) + rescuedInfo.item.rewardXP);
			CoinManager.AddPromised(rescuedInfo.reward);
		}
		CollectionManager.UpdateUnlockStatus();
		
		// block the collection button
		CoinDisplay.AddStoreBlocker(this);
		SaleTimerDisplay.AddSaleHider(this);

		// The overlay gets the unscaled bonus; the payout is scaled by the all-four modifier and
		// floored, e.g. 250 at 1.5 gives 375, and the coroutine waits until the overlay closes.
		if (itemsWon.Count >= 4)
		{
			allItemsRescuedOverlay.Show();
			allItemsRescuedOverlay.SetItems(rescuedItems, rescuedCoins);

			// adjust all four reward by multiplier
			rescuedCoins = Mathf.FloorToInt(rescuedCoins * GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Match_AllFourRewardPriceMod, 1.0f));
			CoinManager.AddPromised(rescuedCoins);
			
			while(allItemsRescuedOverlay.IsVisible())
			{
				yield return null;
			}
		}
		
		// analytics
		Dictionary<string, object> stats = GetAnalyticsStats();
		
		// The analytics total is built from the bonus plus each item's base rewardCoins.
		int totalRewardCoins = rescuedCoins;
		
		foreach (RescuedItemInfo info in rescuedItems)
		{
			totalRewardCoins += info.item.rewardCoins;
		}
		
		stats["coin_reward"] = totalRewardCoins;
		
		// Kill the save data for the GameBoard
		GameBoardManager.DeleteSavedGameBoard();


		// Show the results popup
		itemRescuedOverlay.Show();
		itemRescuedOverlay.SetRescuedItems(rescuedItems);
		
		// Unlock the collection button
		CoinDisplay.RemoveStoreBlocker(this);
		SaleTimerDisplay.RemoveSaleHider(this);

		// calculate new average and set
		float avg = ValPlayerPrefs.GetInt("MatchGameAverageRescued", 0) / 1000.0f;
		// The average of items rescued per round is stored as thousandths in an int and kept at
		// least 1, e.g. stored 2500, playCount 3 and 4 won gives (7.5+4)/4 = 2.875, saved as 2875.
		avg = Mathf.Clamp((avg * playCount + itemsWon.Count) / (playCount + 1), 1, float.MaxValue);
		ValPlayerPrefs.SetInt("MatchGameAverageRescued", Mathf.CeilToInt(avg * 1000));
		ValPlayerPrefs.SetInt("MatchGamePlayCount", playCount+1);

		endCoroutineIsRunning = false;
	}
	
	/// <summary>
	/// Shows the configured extra seconds, 20 by default.
	/// </summary>
	public void ShowPowerupAvailablePopup()
	{
		// update timer text based on game variable
		powerupTutorialTimerText.text = "Adds " + GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Match_TimePowerupAdditionalTime, 20).ToString() + " Seconds!";
		powerupTutorialTimerText.Commit();
		
		powerupAvailablePopup.SetActive(true);
	}
	
	public void HidePowerupAvailablePopup()
	{
		powerupAvailablePopup.SetActive(false);
		
		ShowStartPopup();
	}
	
	/// <summary>
	/// Any time scale that is not positive counts as frozen, matching the zero set by FreezeGame.
	/// </summary>
	public bool IsGameFrozen()
	{
		return !(Time.timeScale > 0);
	}
	
	/// <summary>
	/// A zero time scale halts the timer in LateUpdate, the music fades in Update and the score
	/// trail tweens, which all run on scaled time.
	/// </summary>
	public void FreezeGame()
	{
		Time.timeScale = 0;
		SoundManager.Pause();
	}
	
	public void UnfreezeGame()
	{
		Time.timeScale = 1;
		SoundManager.Resume();
	}
	
	
	/// <summary>
	/// The exit button appears only after the tutorial is finished; music is ducked until
	/// HidePausePopup restores it.
	/// </summary>
	public void ShowPausePopup()
	{
		if (TutorialManager.HasFinishedTutorial())
		{
			pauseExitButton.SetActive(true);
		}
		else
		{
			pauseExitButton.SetActive(false);
		}

		MusicManager.Duck(0.8f);
		pausePopup.SetActive(true);
	}
	
	public void HidePausePopup()
	{
		MusicManager.Duck(0);
		pausePopup.SetActive(false);
	}
	
	public void ShowStartPopup()
	{
		startPopup.Show();
	}
	
	/// <summary>
	/// Hiding the start popup moves the board into its Loading state.
	/// </summary>
	public void HideStartPopup()
	{
		startPopup.Hide();

		GamePlay.Instance.currentState = GameState.Loading;
	}
	
	public void ShowInfoPopup()
	{
		MusicManager.Duck(0.8f);
		infoPopup.SetActive(true);
	}
	
	public void HideInfoPopup()
	{
		MusicManager.Duck(0);
		infoPopup.SetActive(false);
	}
	
	void ApplicationWillBackground()
	{
		if (playing && !isTutorialGame && !IsGameFrozen())
		{
			FreezeGame();
			HideInfoPopup();
			ShowPausePopup();
		}
	}
	
	/// <summary>
	/// Tutorial rounds are neither frozen nor saved; otherwise the frames, scores and elapsed time
	/// go to GameBoardManager so Restore can reload them.
	/// </summary>
	void ApplicationBackgrounded()
	{
		if (playing && !isTutorialGame && !IsGameFrozen())
		{
			FreezeGame();
			HideInfoPopup();
			ShowPausePopup();

			if(!isTutorialGame)
			{
				GameBoardManager.SaveGameBoard(itemFrames, scores, timeElapsed);
			}
		}
	}
	
	void Update()
	{		
		// Music behavior
		if (shouldFadeMusicIn)
		{
			// Each fade lasts 1.5 seconds of scaled time, sampling its curve from 0 to 1, e.g.
			// 0.75 seconds in samples 0.5.
			float t = Mathf.Clamp01(musicFadeInTimeElapsed / 1.5f);
			MusicManager.SetFadeVolume(musicFadeInCurve.Evaluate(t));
			musicFadeInTimeElapsed += Time.deltaTime;
			
			// end the fading
			if (t >= 1.0f)
			{
				shouldFadeMusicIn = false;
			}
		}

		
		if (shouldFadeMusicOut)
		{
			float t = Mathf.Clamp01(musicFadeOutTimeElapsed / 1.5f);
			MusicManager.SetFadeVolume(musicFadeOutCurve.Evaluate(t));
			musicFadeOutTimeElapsed += Time.deltaTime;
			
			// end the fading
			if (t >= 1.0f)
			{
				shouldFadeMusicOut = false;
			}
		}
	}
	
	void LateUpdate()
	{
		if (playing)
		{
			// Tick the timer unless tutorial
			if (!isTutorialGame)
			{
				// Tutorial rounds never tick, so they reach End only by winning every item.
				timeElapsed += Time.deltaTime;
			}
			
			bool timerExpired = timeElapsed >= duration;

			// End starts when time is up or every target is won, but only with at least one item
			// won and while the board is not already ending.
			if (timerExpired || itemsWon.Count == itemFrames.Count)
			{
				if (!endCoroutineIsRunning && itemsWon.Count > 0 && !(GamePlay.Instance.currentState == GameState.Ending || GamePlay.Instance.currentState == GameState.GameOver) )
					StartCoroutine(End());
			}
			
			if (timeElapsed >= 0.0f && !timerStarted)
			{
				SoundManager.Play(Resources.Load("Sounds/Effects/Match/SFX_TimerStart", typeof(AudioClip)) as AudioClip, 1);
				timerStarted = true;
			}
			
			// The warning sounds once inside the last five seconds; extending time clears the
			// flag, e.g. duration 90 raised to 110 lets it sound again at 105.
			if (timeElapsed >= duration - 5.0f)
			{
				if (!timerWarning)
				{
					SoundManager.Play(Resources.Load("Sounds/Effects/Match/SFX_TimerWarning", typeof(AudioClip)) as AudioClip, 1);
					timerWarning = true;
				}
			}
			else
			{
				timerWarning = false;
			}
			
			UpdateTime();
		}
	}
	
	void UpdateTime()
	{
		// Remaining time is clamped to 0..duration; the stopwatch rounds up, e.g. 90 with 30.2
		// elapsed shows 60 and a bar of about 0.66.
		float timeRemaining = Mathf.Min(Mathf.Max(duration - timeElapsed, 0.0f), duration);
		
		// Update Stopwatch
		stopwatch.SetTime(Mathf.CeilToInt(timeRemaining));
		
		// Update TimerBar
		if (timeElapsed >= 0.0f)
		{
			// With progress1 at 1, progress2 is 0, so the bar value is exactly
			// timeRemaining/duration.
			const float progress1 = 1.0f;
			const float progress2 = 1.0f - progress1;
			timerProgressBar.Value = (timeRemaining/duration) * progress1 + progress2;
		}
		else
		{	// Don't update timerBar if it shouldn't start yet
			timerProgressBar.Value = 1;
		}
	}
	
	// Score callback
	void AddScore(MatchItemType type, Vector3 tilePosition, int score)
	{
		// Every target whose collection tile equals the matched type gets the points; itemsWon
		// gains an index only the first time its score reaches the requirement.
		for (int i = 0; i < itemFrames.Count; ++i)
		{
			if (itemFrames[i].item.collection.tile == type)
			{
				// if on tutorial, hack the score to max for the first sparkle - 
				if (isTutorialGame && type == MatchItemType.Winter)
				{
					if (TutorialManager.GetCurrentTutorial() == "Match_Move_Tile_Anywhere")
					{
						// During the Match_Move_Tile_Anywhere step a Winter match scores the full
						// requirement, completing that item at once.
						score = requiredScores[i];
					}
				}
				scores[i] += score;
				
				// Scored all the required items!
				if (scores[i] >= requiredScores[i] && itemsWon.IndexOf(i) < 0)
				{
					itemsWon.Add(i);
				}

				// Update the progress bar
				float progress = scores[i]/requiredScores[i];
				// Progress can pass 1 as scores keep rising; the trail coroutine applies it to the
				// frame after its flight.
				StartCoroutine(ScoreTrailFX(type, itemFrames[i], tilePosition, score, progress));
			}
		}
	}
	
	
	void CreateParticles()
	{
		// Generate pool of sparkle effects
		var prefab_sparkle = Resources.Load("Prefabs/Sparkle", typeof(GameObject)) as GameObject;
		// Pools of 64 sparkles and 64 trails are built once; an active object counts as in use, so
		// ScoreTrailFX finds a free one by scanning for activeSelf false.
		for (int i = 0; i < 64; ++i)
		{
			GameObject fx = NGUITools.AddChild(particleParent.gameObject, prefab_sparkle);
			ParticleSystem[] fxParticleSystems = fx.GetComponentsInChildren<ParticleSystem>(true);
			sparkles.Add(fx);
			sparkleParticles.Add(fxParticleSystems);
			fx.SetActive(false);
		}
		
		// Generate pool of trail effects
		var prefab_trail = Resources.Load("Prefabs/ParticleTrailPrefab", typeof(GameObject)) as GameObject;
		// Pooled trails get their emission rate overwritten per score, so this inactive copy keeps
		// the prefab's base rates.
		unmodifiedTrail = NGUITools.AddChild(particleParent.gameObject, prefab_trail);
		unmodifiedTrailParticles = unmodifiedTrail.GetComponentsInChildren<ParticleSystem>(true);
		unmodifiedTrail.SetActive(false);
		
		for (int i = 0; i < 64; ++i)
		{
			GameObject fx = NGUITools.AddChild(particleParent.gameObject, prefab_trail);
			ParticleSystem[] fxParticleSystems = fx.GetComponentsInChildren<ParticleSystem>(true);
			trails.Add(fx);
			trailParticles.Add(fxParticleSystems);
			fx.SetActive(false);
		}
	}

	/// <summary>
	/// Plays a sparkle at the matched tile and flies a trail to the item frame, then sets the
	/// frame's progress once the flight time has passed.
	/// </summary>
	IEnumerator ScoreTrailFX(MatchItemType type, ItemFrame itemFrame, Vector3 tilePosition, int score, float progress)
	{
		// Get a sparkle effect from the pool
		GameObject newSparkleFX = null;
		ParticleSystem[] particleSystems = null;
		for (int i = 0; i < sparkles.Count; ++i)
		{
			if (!sparkles[i].activeSelf)
			{
				newSparkleFX = sparkles[i];
				particleSystems = sparkleParticles[i];
				break;
			}
		}
		
		// paranoid
		if(newSparkleFX == null){
			// When all pooled sparkles (or, below, trails) are active, the effect is skipped along
			// with the final frame update; AddScore has already recorded the points.
			yield break;
		}
		
		// Setup the sparkle effect
		newSparkleFX.SetActive(true);
		newSparkleFX.transform.position = tilePosition;
		
		for (int j = 0; j < particleSystems.Length; ++j)
		{
			ParticleSystem ps = particleSystems[j];
			ps.startColor = itemFrame.item.collection.color;
		}
		
		// Sparkles return to the pool after twice the gravity delay, 0.66 seconds by default.
		newSparkleFX.GetComponent<DeactivateAfterDelay>().Deactivate(GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Match_GravityDelay,0.33f) * 2.0f);
		
		// Hack
		float effectDelay = GameVariablesManager.GetManager().GetValueOrDefault<float>(GameVariableID.Match_MatchCheckDelay, 0.66f) * Camera.main.aspect * 2;

		// Get a trail effect from the pool
		GameObject newParticleFX = null;
		ParticleSystem[] trailParticleSystems = null;
		for (int i = 0; i < trails.Count; ++i)
		{
			if (!trails[i].activeSelf)
			{
				newParticleFX = trails[i];
				trailParticleSystems = trailParticles[i];
				break;
			}
		}
		
		// paranoid
		if(newParticleFX == null){
			yield break;
		}
		
		// Hack position for UI / popup reasons
		newParticleFX.SetActive(true);
		// The parent is the item location, which is why Reset skips pooled trails.
		newParticleFX.transform.parent = itemFrame.gameObject.transform.parent;
		newParticleFX.transform.position = tilePosition;

		// The trail tweens to local zero, the frame's own spot, over effectDelay, e.g. 0.66 × 1.5
		// × 2 = 1.98 s at aspect 1.5. It runs on scaled time, and on finish its particles are
		// cleared and it goes inactive, back in the pool.
		TweenPosition tween = UITweener.Begin<TweenPosition>(newParticleFX, effectDelay);
		tween.from = newParticleFX.transform.localPosition;
		tween.to = Vector3.zero;
		tween.method = UITweener.Method.EaseOut;
		tween.ignoreTimeScale = false;
		EventDelegate.Add(tween.onFinished, delegate()
		{
			for (int j = 0; j < trailParticleSystems.Length; ++j)
			{
				ParticleSystem ps = trailParticleSystems[j];
				ps.Clear();
			}
			newParticleFX.SetActive(false);
		});

		// Setup the particle effect
		for (int j = 0; j < trailParticleSystems.Length; ++j)
		{
			ParticleSystem ps = trailParticleSystems[j];
			// Emission scales the reference trail's base rate by the score, e.g. base 10 and score
			// 3 gives 30; both arrays come from the same prefab, so index j lines up.
			ps.emissionRate = unmodifiedTrailParticles[j].emissionRate * score;
			ps.startColor = itemFrame.item.collection.color;
		}
		
		yield return new WaitForSeconds(effectDelay);
		itemFrame.SetValue(progress);
		if(progress >= 1){
			itemFrame.ShowRescueIndicator();
		}else{
			itemFrame.HideRescueIndicator();
		}
	}

	/// <summary>
	/// firstMoveTime takes the elapsed time of the first match; in a tutorial round the clock stays
	/// at 0, so it keeps being set to 0.
	/// </summary>
	void TileMatched(MatchItemType type, Vector3 tilePosition, int score)
	{
		if (firstMoveTime <= 0)
		{
			firstMoveTime = timeElapsed;
		}
		
		tilesRemoved++;
		totalScore += score;
		
		AddScore(type, tilePosition, score);
	}

	public void SaveGame()
	{
		GameBoardManager.SaveGameBoard(itemFrames, scores, timeElapsed);
	}

	/// <summary>
	/// Store visits from the add-time popup are ignored, since End has already frozen the game and
	/// is waiting on that popup.
	/// </summary>
	void StoreVisited(string entryPoint)
	{
		if (entryPoint == "AddMoreTimePopup")
		{
			return;
		}

		if (playing)
		{
			FreezeGame();
			HideInfoPopup();
			ShowPausePopup();
		}
	}

	void StoreVisitFailed(string entryPoint)
	{
		if (entryPoint == "AddMoreTimePopup")
		{
			return;
		}

		if (playing)
		{
			FreezeGame();
			HideInfoPopup();
			ShowPausePopup();
		}
	}

	// Start popup button callback
	public void StartClicked()
	{
		// playing is set first so PauseClicked below passes its check for restored rounds.
		playing = true;
		
		UnfreezeGame();
		HideStartPopup();
		HideInfoPopup();

		if(isRestoredGame){
			// A restored round pauses at once when no TTCommon instance exists or an interstitial
			// was shown.
			if(TTCommon.Instance == null ||	TTCommon.Instance.IsInterstitialShown){
				PauseClicked();
			}
		}

		MusicManager.PlayBackgroundMusic();
		shouldFadeMusicIn = true;
	}
	
	// Pause Info callback
	public void InfoClicked()
	{
		if (playing)
		{
			FreezeGame();
			ShowInfoPopup();
		}
	}
	
	public void InfoDismissClicked()
	{
		UnfreezeGame();
		HideInfoPopup();
	}
	
	// Pause Button callback
	public void PauseClicked()
	{
		if (playing && !isTutorialGame)
		{
			FreezeGame();
			HideInfoPopup();
			ShowPausePopup();
		}
	}
	
	public void ResumeClicked()
	{
		UnfreezeGame();
		HidePausePopup();
	}


	/// <summary>
	/// The saved board is deleted so an exited round cannot be restored, then unused assets are
	/// unloaded and a collection forced on the way to the main menu.
	/// </summary>
	public void ExitClicked()
	{
		playing = false;
		UnfreezeGame();
		HidePausePopup();
		SoundManager.StopAll();
		SaleTimerDisplay.RemoveSaleHider(this);

		GameBoardManager.DeleteSavedGameBoard();
		ScreenController.GetScreenController().GoToMainMenu();
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	public Dictionary<string, object> GetAnalyticsStats()
	{
		Dictionary<string, object> stats = new Dictionary<string, object>();
		stats["bombs_used"]		  = powerupBombUsed.ToString();
		stats["shuffle_used"]	  = powerupShuffleUsed.ToString();
		stats["time_used"]		  = powerupTimeUsed.ToString();
		stats["first_move_time"]	  = firstMoveTime.ToString();
		// timeout uses a strict comparison; time_prompt_shown is 1 after End offered the popup
		// this round, since End then sets previousAddTimePopupPlayCount to playCount.
		stats["timeout"]			  = ((timeElapsed > duration) ? "1" : "0");
		stats["tot_points"]		  = totalScore.ToString();
		stats["tot_tiles"]		  = tilesRemoved.ToString();
		stats["match_duration"]	  = duration.ToString("0.00");
		stats["match_elapsed"]	  = timeElapsed.ToString("0.00");
		stats["time_prompt_shown"]	= (previousAddTimePopupPlayCount == playCount ? "1" : "0");
		
		List<string> itemStrings = new List<string>();
		foreach (ItemFrame itemFrame in itemFrames)
		{
			if (itemFrame != null)
			{
				itemStrings.Add(itemFrame.item.name + "_" + CollectionManager.GetItemCount(itemFrame.item).ToString());
			}
		}
		stats["items"]			  = itemStrings;
		
		List<string> tileStrings = new List<string>();
		foreach (ItemFrame itemFrame in itemFrames)
		{
			if (itemFrame != null)
			{
				// Each entry is the tile type and the frame value as a rounded-up percent, e.g.
				// 0.834 gives 84.
				tileStrings.Add(itemFrame.item.collection.tile.ToString() + "_" + Mathf.CeilToInt(itemFrame.GetValue()*100.0f));
			}
		}
		stats["tiles"]			  = tileStrings;
		
		return stats;
	}
	
	// Used by the tutorial to follow the tutorial panels
	public void TutorialPanelClicked(string tutorial)
	{
		if (tutorial == "Match_Intro")
		{
			TutorialPanelUpdate("Match_Move_Tile");
			TutorialManager.SetCurrentTutorial("Match_Move_Tile", false);
		}
	}
	
	// Used by the tutorial to follow the tutorial panels
	public void TutorialPanelUpdate(string tutorial)
	{
		if (tutorial == "Match_Move_Tile")
		{
			matchMoveTileTutorial.Show();
			
			var collider = matchMoveTileTutorial.gameObject.GetComponent<BoxCollider>();
			if (collider != null)
			{
				collider.size = new Vector3(2000, 400, 1);
				collider.center = new Vector3(0, -500, 0);
			}
			
			matchMoveTileTutorialHand.SetActive(true);
		}
		else if (tutorial == "Match_Move_Tile_Anywhere")
		{
			matchMoveTileTutorial.Hide();
			matchMoveTileAnywhereTutorial.Show();
			
			var collider = matchMoveTileAnywhereTutorial.gameObject.GetComponent<BoxCollider>();
			if (collider != null)
			{
				collider.size = new Vector3(2000, 400, 1);
				collider.center = new Vector3(0, -500, 0);
			}
			
			matchMoveTileTutorialHand.SetActive(false);
			matchMoveTileAnywhereTutorialHand.SetActive(true);
		}
		else
		{
			// Any other step ends the tutorial: LateUpdate starts ticking the timer and the store
			// blocker added in Setup is removed.
			matchMoveTileAnywhereTutorial.Hide();
			matchMoveTileAnywhereTutorialHand.SetActive(false);

			isTutorialGame = false;
			CoinDisplay.RemoveStoreBlocker(matchMoveTileTutorial);
		}
	}
	
	/// <summary>
	/// Sets the item's rarity, then creates a frame under this controller placed at y 2000; Setup
	/// later reparents it to an item location.
	/// </summary>
	ItemFrame GetItemFrame(Item item)
	{
		item.rarity = RarityDataManager.GetRarityOfItem(item);	
		var prefab = Resources.Load("Prefabs/ItemFrame", typeof(GameObject)) as GameObject;
		GameObject go = NGUITools.AddChild(gameObject, prefab);
		go.transform.position = new Vector3(0, 2000, 0);
		
		ItemFrame itemFrame = go.GetComponent<ItemFrame>();
		itemFrame.SetItem(item);
		
		return itemFrame;
	}


	// Powerups

	public void PowerupClicked (Powerup powerup)
	{
		// note: set this true when temp boards are being created
		if(!GamePlay.Instance.isBlockedInput){
			// Clicks are ignored while the board blocks input or the previous cooldown is running;
			// the cooldown starts before the powerup acts, even when the action only opens the
			// store.
			if(unBlockInputForPowerup == null || !unBlockInputForPowerup.IsRunning){
				unBlockInputForPowerup = TTCommon.StartSGFCoroutine(DisableClickedPowerup(powerup));
			
				switch (powerup.powerupType)
				{
					case PowerupType.BOMB:
						BombTile(powerup);
						break;
					case PowerupType.RESCUE:
						RescueRandomItem();
						break;
					case PowerupType.SHUFFLE:
						ShuffleAllTiles(powerup);
						break;
					case PowerupType.TIME:
						ExtendTime(powerup);
						break;
					default:
						break;
				}
			}
		}
	}

	/// <summary>
	/// Counts spent powerups for GetAnalyticsStats; rescue spends are not counted.
	/// </summary>
	public void PowerupSpent (PowerupType powerupType)
	{
		switch (powerupType)
		{
			case PowerupType.BOMB:
				powerupBombUsed++;
				break;
			case PowerupType.SHUFFLE:
				powerupShuffleUsed++;
				break;
			case PowerupType.TIME:
				powerupTimeUsed++;
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Clears the handle only after the emitter is off and all tiles have landed, which ends the
	/// click cooldown.
	/// </summary>
	public IEnumerator DisableClickedPowerup (Powerup powerup)
	{
		yield return new WaitForSeconds(0.5f);
		powerup.DisableEmitter();
		
		yield return StartCoroutine(Map.Instance.WaitForAllTilesInPlace());
		unBlockInputForPowerup = null;
	}

	public void RescueRandomItem ()
	{
		// With no rescue powerup the store opens, over the pause popup if a round is playing.
		if (PowerupManager.Get(PowerupType.RESCUE) <= 0)
		{
			if (playing)
			{
				FreezeGame();
				HideInfoPopup();
				ShowPausePopup();
			}

			StoreManager.ShowMerchandising("Store");
			return;
		}

		// find list of non-rescued items
		List<int> unrescuedIndices = new List<int>();
		// An item counts as unrescued while its score is below the requirement; with none left,
		// nothing is spent.
		for( int i = 0; i < itemFrames.Count; ++i )
		{
			if (scores[i] < requiredScores[i])
			{
				unrescuedIndices.Add(i);
			}
		}
		
		// see if there's anything left to rescue
		if (unrescuedIndices.Count > 0)
		{
			SoundManager.Play(Resources.Load("Sounds/Effects/UI/SFX_ButtonPress3", typeof(AudioClip)) as AudioClip, 1);

			PowerupManager.Spend(PowerupType.RESCUE, 1);
			
			// choose random remaining item and add all it's required matches to its score
			int rndIndex = Random.Range(0, unrescuedIndices.Count);
			int scoreIndex = unrescuedIndices[rndIndex];
			ItemFrame itemFrame = itemFrames[scoreIndex];
			// Adding the full requirement completes the chosen item at once; its trail starts from
			// the world origin.
			AddScore(itemFrame.item.collection.tile, Vector3.zero, requiredScores[scoreIndex]);
		}
	}

	public void BombTile (Powerup powerup)
	{
		SoundManager.Play(Resources.Load("Sounds/Effects/UI/SFX_ButtonPress2", typeof(AudioClip)) as AudioClip, 1);

		if (PowerupManager.Get(PowerupType.BOMB) > 0)
		{
			// Random.Range with ints excludes the maximum, so x is 2, 3 or 4; for x 3 or 4, y is
			// 2, 3 or 4, and for x 2, Random.Range(3, 4) always gives 3.
			int target_y = 3;
			int target_x = Random.Range(2, 5);
			if (target_x >= 3 && target_x <= 4)
			{
				target_y = Random.Range(2, 5);
			}
			else
			{
				target_y = Random.Range(3, 4);
			}

			Square square = Map.Instance.GetSquare(target_x, target_y);
			// Nothing is spent when the chosen square is empty; otherwise input is blocked so the
			// player cannot move tiles while the bomb clears them.
			if (square != null && square.item != null)
			{
				// Block input
				GamePlay.Instance.BlockInput(true);

				// call CombineBomb to create the bomb and start coroutine to destory nearby tiles
				Map.Instance.CombineBomb(square.item);

				// spend the bomb
				PowerupManager.Spend(PowerupType.BOMB, 1);

				// play wand sound
				SoundManager.Play(Resources.Load("Sounds/Effects/Match/SFX_MagicWand", typeof(AudioClip)) as AudioClip, 1);

				powerup.EnableEmitter();
			}
		}
		else
		{
			if (playing)
			{
				FreezeGame();
				HideInfoPopup();
				ShowPausePopup();
			}

			StoreManager.ShowMerchandising("Store");
		}
	}

	public void ExtendTime (Powerup powerup)
	{
		if (PowerupManager.Get(PowerupType.TIME) > 0)
		{
			PowerupManager.Spend(PowerupType.TIME, 1);

			// Overtime is dropped before adding, so the full bonus remains, e.g. elapsed 91 and
			// duration 90 become 90 and 110, leaving 20 seconds.
			timeElapsed = Mathf.Min(duration, timeElapsed);
			duration = duration + GameVariablesManager.GetManager().GetValueOrDefault<int>(GameVariableID.Match_TimePowerupAdditionalTime, 20);
			
			if (powerup != null)
			{
				powerup.EnableEmitter();
			}

			SoundManager.Play(Resources.Load("Sounds/Effects/Match/SFX_AddTime", typeof(AudioClip)) as AudioClip, 1);

			// fly an added time graphic away from the timer
			var prefab = Resources.Load("Prefabs/SpecialItems/Time", typeof( GameObject )) as GameObject;
			
			// The graphic starts just left of the timer bar, moves 200 units right over 0.75
			// seconds and is destroyed 0.01 seconds after the tween ends.
			GameObject add_time	= Instantiate(prefab) as GameObject;
			if (add_time != null)
			{
				add_time.transform.parent		= timerProgressBar.gameObject.transform;
				add_time.transform.localPosition= Vector3.zero;
				Vector3 position				= add_time.transform.localPosition;
				position.x						-= 1;
				position.z						= -150;
				add_time.transform.localPosition = position;
				position.x						+= 200;
				TweenPosition tween				= UITweener.Begin<TweenPosition>(add_time, 0.75f);
				tween.to						= position;
				
				// Cleanup
				Destroy(add_time, 0.75f + 0.01f);
			}
		}
		else
		{
			// play click sound
			SoundManager.Play(Resources.Load("Sounds/Effects/UI/SFX_ButtonPress1", typeof(AudioClip)) as AudioClip, 1);

			if (playing)
			{
				FreezeGame();
				HideInfoPopup();
				ShowPausePopup();
			}

			StoreManager.ShowMerchandising("Store");
		}
	}

	public void ShuffleAllTiles (Powerup powerup)
	{
		if (PowerupManager.Get(PowerupType.SHUFFLE) > 0)
		{
			PowerupManager.Spend(PowerupType.SHUFFLE, 1);

			// prevent clicking on the tiles
			GamePlay.Instance.BlockInput(true);

			// shuffle tiles
			StartCoroutine(Map.Instance.ShuffleBoard());

			powerup.EnableEmitter();

			// play potion sound
			SoundManager.Play(Resources.Load("Sounds/Effects/Match/SFX_Drink_Potion", typeof(AudioClip)) as AudioClip, 1);
			
			// show drink effect
			var prefab = Resources.Load("Prefabs/SpecialItems/Potion", typeof(GameObject)) as GameObject;
			
			GameObject potion		= Instantiate(prefab) as GameObject;
			// The potion effect sits at the first powerup's position whichever button was pressed,
			// and is removed after 4 seconds.
			potion.transform.position = Powerups[0].gameObject.transform.position;
			
			// Cleanup
			Destroy(potion, 4.0f);

		}
		else
		{
			if (playing)
			{
				FreezeGame();
				HideInfoPopup();
				ShowPausePopup();
			}

			StoreManager.ShowMerchandising("Store");
		}
	}
	
	// Event from the power up store button.
	public void PowerupStoreClicked()
	{
		if (playing)
		{
			FreezeGame();
			HideInfoPopup();
			ShowPausePopup();
		}
		
		StoreManager.ShowMerchandising("Store");
	}
	
	public void BackButtonInputClicked(){
		// The back button handles the topmost layer first: result overlay, all-items overlay,
		// powerup popup, info popup, add-time popup, and otherwise toggles pause.
		if(itemRescuedOverlay.gameObject.activeSelf){
			if (itemRescuedOverlay.noVideoAvailablePopup.activeSelf)
			{
				itemRescuedOverlay.HideNoVideoAvailablePopup();
			}

			if(itemRescuedOverlay.loadingVideoOverlay.activeSelf){
				// can't click back during this state.
				return;
			}

			if(itemRescuedOverlay.nextButton.activeSelf){
				itemRescuedOverlay.NextClicked();
				return;
			}else if(itemRescuedOverlay.addToCollectionButton.activeSelf){
				itemRescuedOverlay.AddToCollectionClicked();
				return;
			}
			
			return;
		}else if(allItemsRescuedOverlay.gameObject.activeSelf){
			allItemsRescuedOverlay.Hide();

			return;
		}else if(powerupAvailablePopup.activeSelf){
			HidePowerupAvailablePopup();
			return;
		}else if(infoPopup.activeSelf){
			InfoDismissClicked();
			return;
		}
		
		AddMoreTimePopup popup = GameObject.FindObjectOfType<AddMoreTimePopup>();
		if(popup != null){
			popup.DontUsePowerup();
			return;
		}
		
		if(!pausePopup.activeSelf){
			PauseClicked();
		}else{
			ResumeClicked();
		}
	}
}
