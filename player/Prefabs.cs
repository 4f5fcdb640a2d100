/*
 * Registers with Host a delegate for each prefab path the game loads, and each delegate builds its
 * object in code. Register first reads the collections' definitions and registers a blank sprite
 * for every icon and item art path they name. It then registers the fixed UI, effect and popup
 * prefabs, then Store's purchase prefabs and Match's tiles and boards. Many delegates hide some
 * children after building, so the prefab starts in its idle state.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prefabs Unity's editor would hold, under the paths the game loads them from. The items'
/// and collections' art is a blank sprite.
/// </summary>
public static class Prefabs
{
	public static void Register()
	{
		// The definitions must decode to a JSON array of objects; each entry becomes a Collection
		// whose icon and item art paths get blank sprite prefabs below.
		TextAsset definitions = (TextAsset)Resources.Load("SSFDefaults/CollectionsDefinitions", typeof(TextAsset));
		foreach (object entry in (List<object>)Json.Decode(definitions.text))
		{
			Collection collection = Json.Deserialize<Collection>((Dictionary<string, object>)entry);
			// Art returns at once for a null or empty path, so an item without a second or locked
			// prefab registers nothing for that slot.
			Art(collection.icon);
			foreach (Item item in collection.items)
			{
				Art(item.prefab);
				Art(item.prefab2);
				Art(item.lockedPrefab);
			}
		}

		Host.RegisterPrefab("Prefabs/ItemFrame", delegate()
		{
			// The rescue indicator starts hidden in every new frame.
			ItemFrame frame = Build.Add<ItemFrame>(new GameObject("ItemFrame"));
			frame.rescueIndicator.SetActive(false);
			return frame.gameObject;
		});
		Host.RegisterPrefab("Prefabs/Money", delegate()
		{
			GameObject coin = new GameObject("Money");
			coin.AddComponent<tk2dSprite>().SetSprite("coin");
			coin.AddComponent<Coin>();
			return coin;
		});
		Host.RegisterPrefab("Prefabs/CoinAdded", delegate()
		{
			GameObject added = new GameObject("CoinAdded");
			added.AddComponent<CoinFadeOut>();
			GameScene.Text("Text", added, string.Empty);
			return added;
		});
		Host.RegisterPrefab("Prefabs/Score", delegate()
		{
			GameObject score = new GameObject("Score");
			GameScene.Text("Text", score, string.Empty);
			return score;
		});
		// Each effect path gets the same build, named after its last path segment:
		// "Particles/In_Game_Rescue" gives an object named "In_Game_Rescue".
		foreach (string path in new string[] { "Particles/Common_MagicPoof", "Particles/Uncommon_MagicPoof", "Particles/Rare_MagicPoof", "Particles/UltraRare_MagicPoof", "Particles/First_Rescue_Sparkle", "Particles/In_Game_Rescue", "Prefabs/Items/ItemHighlight", "Prefabs/ParticleTrailPrefab" })
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Host.RegisterPrefab(path, delegate()
			{
				GameObject effect = new GameObject(name);
				effect.AddComponent<ParticleScaler>();
				GameScene.Particles(effect, "Particles", 1);
				return effect;
			});
		}
		Host.RegisterPrefab("Prefabs/Sparkle", delegate()
		{
			GameObject sparkle = new GameObject("Sparkle");
			sparkle.AddComponent<DeactivateAfterDelay>();
			GameScene.Particles(sparkle, "Particles", 1);
			return sparkle;
		});
		foreach (string special in new string[] { "Potion", "Time" })
		{
			// Each delegate keeps its own copy of the name, and the sprite is its lower-case form,
			// so "Time" uses the sprite "time".
			string name = special;
			Host.RegisterPrefab("Prefabs/SpecialItems/" + name, delegate()
			{
				GameObject item = new GameObject(name);
				item.AddComponent<tk2dSprite>().SetSprite(name.ToLower());
				return item;
			});
		}
		Host.RegisterPrefab("Prefabs/NoInternetConnectionAvailablePopup", delegate()
		{
			GameObject popup = new GameObject("NoInternetConnectionAvailablePopup");
			GameScene.Text("Message", popup, "No Internet Connection Available");
			// The OK button is wired to a DestroyGameObject component on the popup itself, under
			// the message name "DestroyObject".
			GameScene.Button("OkButton", popup, popup.AddComponent<DestroyGameObject>(), "DestroyObject");
			return popup;
		});
		Host.RegisterPrefab("Prefabs/AddMoreTimePopup", delegate()
		{
			GameObject go = new GameObject("AddMoreTimePopup");
			AddMoreTimePopup popup = go.AddComponent<AddMoreTimePopup>();
			popup.powerupItemOnlyGroup = GameScene.Obj("PowerupOnly", go, 0, 0);
			popup.itemAndPowerupGroup = GameScene.Obj("ItemAndPowerup", go, 0, 0);
			popup.timerPowerupCount = new List<tk2dTextMesh>();
			// Both groups get the same three children, so timerPowerupCount holds two labels:
			// index 0 is in the powerup-only group and index 1 is in the item-and-powerup group.
			foreach (GameObject group in new GameObject[] { popup.powerupItemOnlyGroup, popup.itemAndPowerupGroup })
			{
				popup.timerPowerupCount.Add(GameScene.Text("TimeCount", group, string.Empty));
				GameScene.Button("UseButton", group, popup, "UsePowerup");
				GameScene.Button("NoButton", group, popup, "DontUsePowerup");
			}
			Build.Fill(popup);
			go.SetActive(false);
			return go;
		});
		Host.RegisterPrefab("Prefabs/CollectionCell", CollectionCell);
		Host.RegisterPrefab("Prefabs/CollectionUnlockedOverlay", delegate()
		{
			CollectionUnlockedOverlay overlay = Build.Add<CollectionUnlockedOverlay>(new GameObject("CollectionUnlockedOverlay"), delegate(CollectionUnlockedOverlay o)
			{
				// Four locations run from y 300 down to y 0. The two firework systems start
				// hidden, which needs Particles to return at least two.
				o.itemLocations = Locations(o.gameObject, 4);
				o.fireworks = GameScene.Particles(o.gameObject, "Fireworks", 2);
				o.fireworks[0].gameObject.SetActive(false);
				o.fireworks[1].gameObject.SetActive(false);
			});
			GameScene.Button("CloseButton", overlay.gameObject, overlay, "Close");
			return overlay.gameObject;
		});
		Host.RegisterPrefab("Prefabs/PhotoFrame", delegate()
		{
			PhotoFrame frame = Build.Add<PhotoFrame>(new GameObject("PhotoFrame"), delegate(PhotoFrame f)
			{
				f.quad = GameScene.Obj("Quad", f.gameObject, 0, 0);
				f.quad.AddComponent<MeshRenderer>();
				f.coinCountUp = GameScene.CountUp(f.gameObject);
				f.spinningCoin = GameScene.SpinningCoin(f.gameObject);
				f.closeButton = GameScene.Button("CloseButton", f.gameObject, f, "Close").gameObject;
				f.saveButton = GameScene.Button("SaveButton", f.gameObject, f, "SaveToCameraRoll").gameObject;
				f.unableToSavePopup = GameScene.Popup("UnableToSavePopup", f.gameObject, f, "HideUnableToSavePopup");
				f.savingOverlay = GameScene.Popup("SavingOverlay", f.gameObject, null, null);
				// The saving overlay's text animates dots, and AnimatedDots2 is pointed at the
				// first text mesh under the overlay, inactive ones included.
				GameScene.Text("Saving", f.savingOverlay, "Saving").gameObject.AddComponent<AnimatedDots2>().text = f.savingOverlay.GetComponentInChildren<tk2dTextMesh>(true);
				f.completedSetRewardMessage = GameScene.Obj("CompletedSetRewardMessage", f.gameObject, 0, 0);
				GameScene.Button("CollectButton", f.completedSetRewardMessage, f, "Close");
			});
			frame.completedSetRewardMessage.SetActive(false);
			frame.reward.SetActive(false);
			return frame.gameObject;
		});
		foreach (string path in new string[] { "Prefabs/RepeatedRescueOverlay", "Prefabs/100RepeatedRescueOverlay" })
		{
			// The overlay's name is the path after "Prefabs/", for example
			// "100RepeatedRescueOverlay"; both overlays are built alike.
			string name = path.Substring("Prefabs/".Length);
			Host.RegisterPrefab(path, delegate()
			{
				RepeatedRescueOverlay overlay = Build.Add<RepeatedRescueOverlay>(new GameObject(name), delegate(RepeatedRescueOverlay o)
				{
					o.coinCountUp = GameScene.CountUp(o.gameObject);
					o.spinningCoin = GameScene.SpinningCoin(o.gameObject);
				});
				GameScene.Button("CloseButton", overlay.gameObject, overlay, "Close");
				return overlay.gameObject;
			});
		}
		Store();
		Match();
	}

	/// <summary>
	/// The match board (the low-end tablet's alike) and a tile prefab per tile type: a sprite, the
	/// drop and idle animations, the drag timer's bar.
	/// </summary>
	static void Match()
	{
		// Every tile type gets a prefab at "Prefabs/Tiles/" plus its name, and the type's
		// lower-cased name picks the sprite, so Spring uses "tile_spring".
		foreach (MatchItemType tileType in System.Enum.GetValues(typeof(MatchItemType)))
		{
			string name = tileType.ToString();
			Host.RegisterPrefab("Prefabs/Tiles/" + name, delegate()
			{
				GameObject tile = new GameObject(name);
				tile.AddComponent<BoxCollider>();
				UIImageButtonTk2d button = tile.AddComponent<UIImageButtonTk2d>();
				button.target = GameScene.Obj("Sprite", tile, 0, 0).AddComponent<tk2dSprite>();
				button.target.SetSprite("tile_" + name.ToLower());
				Animation animation = GameScene.Obj("Animation", tile, 0, 0).AddComponent<Animation>();
				// Both clips are empty: ItemDrop lasts 0.3 seconds and plays once, and ItemIdle
				// lasts one second and loops.
				animation.AddClip(Clip("ItemDrop", 0.3f, WrapMode.Once));
				animation.AddClip(Clip("ItemIdle", 1f, WrapMode.Loop));
				MatchItemObject item = tile.AddComponent<MatchItemObject>();
				item.anim = animation;
				item.progress = GameScene.Obj("DragTimer", tile, 0, 40).AddComponent<tk2dUIProgressBar>();
				return tile;
			});
		}
		// The low-end tablet's board is built exactly like the regular one; only its path and name
		// differ.
		foreach (string path in new string[] { "Prefabs/Match3", "Prefabs/Match3_ipad2" })
		{
			string name = path.Substring("Prefabs/".Length);
			Host.RegisterPrefab(path, delegate()
			{
				GameObject board = new GameObject(name);
				board.AddComponent<GamePlay>();
				Map map = board.AddComponent<Map>();
				map.itemParent = GameScene.Obj("Items", board, 0, 0).transform;
				// There are six slots indexed by the enum's int value, so each MatchItemType must
				// convert to 0 through 5. Map takes a type's prefab from this array when its pool
				// for that type is empty.
				map.tilePrefabs = new GameObject[6];
				foreach (MatchItemType tileType in System.Enum.GetValues(typeof(MatchItemType)))
				{
					// Looks up each tile by the same path the loop above registers it under.
					map.tilePrefabs[(int)tileType] = Resources.Load<GameObject>("Prefabs/Tiles/" + tileType);
				}
				return board;
			});
		}
	}

	/// <summary>
	/// Builds an empty clip that carries only a name, length and wrap mode, which is enough to add
	/// it to an Animation under that name.
	/// </summary>
	public static AnimationClip Clip(string name, float length, WrapMode wrapMode)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.length = length;
		clip.wrapMode = wrapMode;
		return clip;
	}

	static void Store()
	{
		Host.RegisterPrefab("Prefabs/Store/MerchandisingOverlay", delegate()
		{
			MerchandisingController store = Build.Add<MerchandisingController>(new GameObject("MerchandisingOverlay"), delegate(MerchandisingController m)
			{
				GameScene.Obj("UI", m.gameObject, 0, 0);
				m.closeButton = GameScene.Button("CloseButton", m.gameObject, m, "CloseClicked").gameObject;
			});
			store.blocker.SetActive(false);
			return store.gameObject;
		});
		Host.RegisterPrefab("Prefabs/Store/MerchandisingDisplay", delegate()
		{
			GameObject display = new GameObject("MerchandisingDisplay");
			// Eight locations run from y 300 down to y -400 in steps of 100.
			display.AddComponent<MerchandisingDisplay>().locations = Locations(display, 8);
			return display;
		});
		string[] names = { "NO_ADS", "GOLDEN_BUSH", "COINS_SMALL", "COINS_LARGE", "POWERUP_BOMB", "POWERUP_SHUFFLE", "POWERUP_TIME", "POWERUP_RESCUE" };
		foreach (string iap in names)
		{
			string iapName = iap;
			Host.RegisterPrefab("Prefabs/Store/" + iapName, delegate()
			{
				GameObject go = new GameObject(iapName);
				MerchandisingCell cell = Build.Add<MerchandisingCell>(go, delegate(MerchandisingCell c)
				{
					c.iapName = iapName;
					c.maxPriceWidth = 200;
					// Coin packs name their currency "Coins", and every other purchase uses "x".
					c.currencyName = iapName.StartsWith("COINS_") ? "Coins" : "x";
				});
				GameScene.Button("BuyButton", go, cell, "BuyClicked");
				// Only coin packs and powerups keep their amount label, so NO_ADS and GOLDEN_BUSH
				// lose it. DestroyImmediate removes the label before the prefab is returned, where
				// Destroy would wait until the end of the frame. The field is then nulled so the
				// cell sees no label.
				if (!iapName.StartsWith("COINS_") && !iapName.StartsWith("POWERUP_"))
				{
					Object.DestroyImmediate(cell.amountLabel.gameObject);
					cell.amountLabel = null;
				}
				cell.purchased.SetActive(false);
				return go;
			});
		}
	}

	/// <summary>
	/// A collection's cell in the sticker book: its locked view with the rescues still needed,
	/// and its unlocked view with four item cells and the photo's puzzle.
	/// </summary>
	static GameObject CollectionCell()
	{
		GameObject root = new GameObject("CollectionCell");
		UIWidget widget = root.AddComponent<UIWidget>();
		widget.width = 700;
		widget.height = 560;
		CollectionCell cell = root.AddComponent<CollectionCell>();
		cell.cell = GameScene.Obj("Cell", root, 0, 0);
		cell.collectionName = GameScene.Text("Name", cell.cell, string.Empty);
		cell.locked = GameScene.Obj("Locked", cell.cell, 0, 0);
		GameScene.Obj("LockedSprite", cell.locked, 0, 0).AddComponent<tk2dSprite>().SetSprite("locked_collection");
		cell.unlockText = GameScene.Text("UnlockText", cell.locked, string.Empty);
		cell.unlocked = GameScene.Obj("Unlocked", cell.cell, 0, 0);
		cell.itemCells = new ItemCell[4];
		// Four item cells sit in a row at y 120 with x = -240 + 160 * i, giving -240, -80, 80 and
		// 240, and each has a star sprite on its spinning coin.
		for (int i = 0; i < 4; i++)
		{
			GameObject go = GameScene.Obj("ItemCell" + i, cell.unlocked, -240 + 160 * i, 120);
			cell.itemCells[i] = Build.Add<ItemCell>(go, delegate(ItemCell itemCell)
			{
				itemCell.star = GameScene.SpinningCoin(go);
				itemCell.star.Sprite.SetSprite("star");
				itemCell.unlockedItem = null;
			});
			Object.DestroyImmediate(cell.itemCells[i].unlockedItem);
			Object.DestroyImmediate(cell.itemCells[i].lockedItem);
			cell.itemCells[i].unlockedItem = null;
			cell.itemCells[i].lockedItem = null;
		}
		// The photo's puzzle sits at y -120 with a collider, and its four pieces are at x = -60 +
		// 40 * i, giving -60, -20, 20 and 60.
		GameObject puzzle = GameScene.Obj("Puzzle", cell.unlocked, 0, -120);
		puzzle.AddComponent<BoxCollider>();
		cell.puzzle = Build.Add<Puzzle>(puzzle, delegate(Puzzle p)
		{
			p.pieces = new tk2dBaseSprite[4];
			for (int i = 0; i < 4; i++)
			{
				p.pieces[i] = GameScene.Obj("Piece" + i, puzzle, -60 + 40 * i, 0).AddComponent<tk2dSprite>();
			}
		});
		return root;
	}

	static Transform[] Locations(GameObject parent, int count)
	{
		// Each location is a child of parent at x 0 and y = 300 - 100 * i, so four locations span
		// 300 to 0; a count of zero gives an empty array.
		Transform[] locations = new Transform[count];
		for (int i = 0; i < count; i++)
		{
			locations[i] = GameScene.Obj("Location" + i, parent, 0, 300 - 100 * i).transform;
		}
		return locations;
	}

	/// <summary>
	/// A blank sprite prefab: its sprite is a child of the root, as the item cells expect.
	/// </summary>
	static void Art(string path)
	{
		if (string.IsNullOrEmpty(path))
		{
			return;
		}
		Host.RegisterPrefab(path, delegate()
		{
			// The root is named after the path's last segment, or the whole path when it has no
			// slash, since LastIndexOf then gives -1. Its child "Sprite" uses the sprite of that
			// same name.
			GameObject root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			Build.Object("Sprite", root).AddComponent<tk2dSprite>().SetSprite(root.name);
			return root;
		});
	}
}
