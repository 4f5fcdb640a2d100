/*
 * Builds the "Game" scene in code, object by object, much as the editor would hold it. Each screen
 * is a root object placed ScreenSpacing further along x: the main menu at 0, then the item park,
 * the match and the sticker book. Most controllers are first created with a plain AddComponent,
 * their fields are set by hand, and only then is Build.Fill called. That way Fill creates children
 * only for the fields still unset. The coin display is registered with Build.Share, so any
 * component Fill meets later with an unset CoinDisplay field gets this one instead of a new copy.
 * Hiding tutorial hands and popups comes last, after the objects exist.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The scene "Game" as Unity's editor would hold it: the camera with the one coin display, the
/// ScreenController, and the four screens side by side (main menu, item park, match, sticker
/// book). Popups and tutorial panels start hidden.
/// </summary>
public static class GameScene
{
	/// <summary>
	/// The world-unit gap along x between one screen's origin and the next.
	/// </summary>
	public const float ScreenSpacing = 2000f;

	public static void Create()
	{
		GameObject camera = Scenes.Camera();
		camera.AddComponent<tk2dCamera>();
		// Add runs the setup before Fill, so these sizes are in place before any field is filled.
		Build.Add<CameraOrthographicSize>(camera, delegate(CameraOrthographicSize size)
		{
			size.portraitSize = 512;
			size.landscapeSize = 384;
		});

		// Being a child of the camera, the coin display stays at the same place in view on every
		// screen.
		GameObject display = Obj("CoinDisplay", camera, 250, 470);
		display.AddComponent<BoxCollider>();
		Orientation(display, new Vector3(250, 470, 0), new Vector3(380, 340, 0));
		CoinDisplay coins = Build.Add<CoinDisplay>(display);
		// Share replaces any earlier shared CoinDisplay, and every Fill after this point reuses
		// this one.
		Build.Share(coins);
		GameObject sale = Obj("SaleTimerDisplay", camera, -250, 470);
		Build.Add<SaleTimerDisplay>(sale);

		// The setup runs before Add's Fill, so the four screen fields are already non-null and
		// Fill creates nothing for them.
		Build.Add<ScreenController>(new GameObject("ScreenController"), delegate(ScreenController screens)
		{
			screens.mainMenu = MainMenu(screens);
			// The item park needs the coin display to aim its tutorial curve at it.
			screens.itemFinder = ItemFinder(coins);
			screens.matchController = Match();
			screens.stickerbook = Stickerbook();
		});
	}

	static GameObject MainMenu(ScreenController screens)
	{
		GameObject menu = Obj("MainMenu", null, 0, 0);
		GameObject title = Text("Title", menu, "Item Rescue").gameObject;
		title.transform.localPosition = new Vector3(0, 380, 0);
		OrientationScale scale = title.AddComponent<OrientationScale>();
		scale.portraitScale3_4_AKA_Default = Vector3.one;
		// In landscape the title shrinks to three quarters of its portrait size.
		scale.landscapeScale4_3_AKA_Default = new Vector3(0.75f, 0.75f, 1);
		OrientationGameObjectState backgrounds = menu.AddComponent<OrientationGameObjectState>();
		backgrounds.enabledInPortraitMode = new GameObject[] { Obj("PortraitBackground", menu, 0, 0) };
		backgrounds.enabledInLandscapeMode = new GameObject[] { Obj("LandscapeBackground", menu, 0, 0) };
		Build.Add<ItemSpawnController>(Obj("Spawners", menu, 0, -100), delegate(ItemSpawnController spawner)
		{
			spawner.itemSpawns = new ItemSpawn[3];
			for (int i = 0; i < spawner.itemSpawns.Length; i++)
			{
				GameObject spot = Obj("Spawn" + i, spawner.gameObject, -250 + 250 * i, 0);
				// The BoneAnimation is added before Build.Add<ItemSpawn>. Fill's Find checks the
				// component's own object before its ancestors, so any unset field of that type
				// reuses this animation instead of getting a new child.
				spot.AddComponent<SmoothMoves.BoneAnimation>();
				RandomBoneAnimation idle = spot.AddComponent<RandomBoneAnimation>();
				idle.animations = new string[] { "Idle", "Blink" };
				idle.min = 3;
				idle.max = 8;
				spawner.itemSpawns[i] = Build.Add<ItemSpawn>(spot);
				// The three spots sit at x -250, 0 and 250, and only the rightmost one flips its
				// item.
				spawner.itemSpawns[i].flipItem = i == 2;
			}
		});
		GameObject bar = Obj("BottomBar", menu, 0, -420);
		bar.AddComponent<BannerHeightOffset>();
		Button("PlayButton", bar, screens, "GoToItemFinder").transform.localPosition = new Vector3(0, 80, 0);
		Button("StickerbookButton", bar, screens, "GoToStickerbook").transform.localPosition = new Vector3(-250, 0, 0);
		// With a null target, ButtonMessage calls the static method named after the last dot and
		// passes "MainMenu" when that method takes one parameter.
		Button("MoreAppsButton", bar, null, "CrossPromoManager.ShowCatalog").argument = "MainMenu";
		return menu;
	}

	static ItemFinderController ItemFinder(CoinDisplay coins)
	{
		GameObject park = Obj("ItemFinder", null, ScreenSpacing, 0);
		GameObject bar = Obj("BottomBar", park, 0, -420);
		bar.AddComponent<BannerHeightOffset>();
		// This uses a plain AddComponent, not Build.Add, so no Fill runs until every field below
		// has been set by hand.
		ItemFinderController finder = park.AddComponent<ItemFinderController>();
		finder.bushes = new Bush[] { MakeBush(park, "SmallBush", Bush.BushType.Small, -250), MakeBush(park, "MediumBush", Bush.BushType.Medium, 0), MakeBush(park, "LargeBush", Bush.BushType.Large, 250) };
		// The large bush, at x 250, doubles as the golden bush, and its sign is placed at the same
		// x.
		finder.goldenBush = finder.bushes[2];
		finder.goldenBushSign = Button("GoldenBushSign", park, finder, "GoldenBushSignClicked").gameObject;
		finder.goldenBushSign.transform.localPosition = new Vector3(250, 0, 0);
		finder.itemLocations = new Transform[4];
		finder.itemMarkers = new ItemMarker[4];
		for (int i = 0; i < 4; i++)
		{
			// The four locations sit at x -300, -100, 100 and 300.
			GameObject location = Obj("ItemLocation" + i, park, -300 + 200 * i, 250);
			finder.itemLocations[i] = location.transform;
			finder.itemMarkers[i] = Build.Add<ItemMarker>(location, delegate(ItemMarker marker)
			{
				// The name tags are set in the setup, so Fill, which runs after it, leaves them
				// alone.
				marker.nameTag = Build.Object("nameTag", location);
				marker.nameTagCommon = Build.Object("nameTagCommon", marker.nameTag).AddComponent<tk2dSlicedSprite>();
				marker.nameTagUncommon = Build.Object("nameTagUncommon", marker.nameTag).AddComponent<tk2dSlicedSprite>();
				marker.nameTagRare = Build.Object("nameTagRare", marker.nameTag).AddComponent<tk2dSlicedSprite>();
				marker.nameTagUltraRare = Build.Object("nameTagUltraRare", marker.nameTag).AddComponent<tk2dSlicedSprite>();
				marker.nameText = Text("nameText", marker.nameTag, string.Empty);
			});
		}
		finder.rerollButton = ImageButton("RerollButton", bar, finder, "RerollClicked", -250);
		// The cost text is a child of the reroll button and moves with it.
		finder.rerollCostText = Text("RerollCost", finder.rerollButton.gameObject, string.Empty);
		finder.rescueButton = ImageButton("RescueButton", bar, finder, "RescueClicked", 250);
		finder.backButton = Button("BackButton", park, finder, "BackClicked").gameObject;
		Button("VideoButton", bar, finder, "PlayVideoClicked");
		finder.goToScrapbookButton = Button("GoToScrapbookButton", park, finder, "GoToScrapbookClicked").gameObject;
		// The OK button calls CancelStoreClicked; the store and video buttons are added beside it.
		GameObject insufficient = Popup("InsufficientCoinsPopup", park, finder, "CancelStoreClicked");
		GameObject background = Obj("Background", insufficient, 0, 0);
		background.AddComponent<tk2dSlicedSprite>();
		OrientationTk2d9SliceSpriteDimensions dimensions = background.AddComponent<OrientationTk2d9SliceSpriteDimensions>();
		dimensions.portraitDimensions3_4_AKA_Default = new Vector2(600, 400);
		dimensions.landscapeDimensions4_3_AKA_Default = new Vector2(700, 350);
		Button("StoreButton", insufficient, finder, "GoToStoreClicked");
		Button("VideoButton", insufficient, finder, "PlayVideoClicked");
		finder.insufficientCoinsPopup = insufficient;
		finder.goldenBushAvailablePopup = Popup("GoldenBushAvailablePopup", park, finder, "HideGoldenBushAvailablePopup");
		finder.rerollAvailablePopup = Popup("RerollAvailablePopup", park, finder, "HideRerollAvailablePopup");
		finder.noVideoAvailablePopup = Popup("NoVideoAvailablePopup", park, finder, "HideNoVideoAvailablePopup");
		finder.loadingVideoOverlay = Loading("LoadingVideoOverlay", park);
		// This popup object already exists and is inactive; the component is added to it, and its
		// counter and coin are set before Fill.
		finder.coinsEarnedFromVideoPopup = Build.Add<CoinsEarnedFromVideoPopup>(Popup("CoinsEarnedFromVideoPopup", park, finder, "HideCoinsEarnedFromVideoPopup"), delegate(CoinsEarnedFromVideoPopup popup)
		{
			popup.coinCountUp = CountUp(popup.gameObject);
			popup.spinningCoin = SpinningCoin(popup.gameObject);
		});
		finder.itemParkTutorial = Panel("ItemParkTutorial", park, "Item_Park");
		finder.itemParkItemsChosenTutorial = Panel("ItemParkItemsChosenTutorial", park, "Item_Park_Items_Chosen");
		// The item park's count-up sits under its first tutorial panel.
		finder.coinCountUp = CountUp(finder.itemParkTutorial.gameObject);
		finder.itemParkTutorialPortraitCurve = Build.Add<BezierCurve>(Obj("ItemParkTutorialPortraitCurve", park, 0, 0), delegate(BezierCurve curve)
		{
			// The curve ends at the shared display's coin location, tying the tutorial's path to
			// that display.
			curve.point3 = coins.coinLocation;
		});
		GameObject hand = Obj("FirstStepTutorialHand", park, 0, 0);
		hand.AddComponent<BoxCollider>();
		hand.AddComponent<StartTutorial>().ItemFinder = park;
		finder.firstStepTutorialHand = hand;
		BushDiscountText discount = Obj("BushDiscountText", finder.bushes[2].gameObject, 0, 120).AddComponent<BushDiscountText>();
		// labels is a non-public field, so it is set by reflection; the list holds one text mesh
		// on the discount object itself.
		Set(discount, "labels", new System.Collections.Generic.List<tk2dTextMesh> { discount.gameObject.AddComponent<tk2dTextMesh>() });
		// Fill now fills only the item park's remaining null references, creating each one as a
		// child or reusing the shared display.
		Build.Fill(finder);
		// The tutorial hands and coin are not assigned above, so they come from Fill. This loop
		// has to come after that call, or these references are still null.
		foreach (GameObject hidden in new GameObject[] { hand, finder.itemParkTutorialHand, finder.itemParkItemsChosenTutorialHand, finder.itemParkTutorialCoinPortrait })
		{
			hidden.SetActive(false);
		}
		return finder;
	}

	static Bush MakeBush(GameObject park, string name, Bush.BushType type, float x)
	{
		GameObject go = Obj(name, park, x, -150);
		go.AddComponent<BoxCollider>();
		Bush made = Build.Add<Bush>(go, delegate(Bush bush)
		{
			bush.bushType = type;
			bush.animationName = "Rustle";
			bush.goldAnimationName = "GoldRustle";
			bush.freeAnimationName = "FreeRustle";
			bush.audioClip = Resources.Load<AudioClip>("Sounds/Effects/UI/SFX_BushRustle");
		});
		// sign is not set in the setup, so it comes from Fill; the collider makes it tappable.
		made.sign.AddComponent<BoxCollider>();
		// The ButtonProxy on the sign points at the bush's own object.
		made.sign.AddComponent<ButtonProxy>().target = go;
		return made;
	}

	static MatchController Match()
	{
		// The match screen sits at x 4000, two gaps along.
		GameObject match = Obj("Match", null, 2 * ScreenSpacing, 0);
		MatchController controller = match.AddComponent<MatchController>();
		controller.matchParent = Obj("MatchParent", match, 0, -100).transform;
		Stopwatch stopwatch = Obj("Stopwatch", match, 0, 430).AddComponent<Stopwatch>();
		// The two-digit and three-digit groups share a position and hold separate NumberLists.
		stopwatch.twoDigitParent = Obj("TwoDigits", stopwatch.gameObject, 0, 0);
		stopwatch.twoDigitLeft = Digits("Left", stopwatch.twoDigitParent);
		stopwatch.twoDigitRight = Digits("Right", stopwatch.twoDigitParent);
		stopwatch.threeDigitParent = Obj("ThreeDigits", stopwatch.gameObject, 0, 0);
		stopwatch.threeDigitLeft = Digits("Left", stopwatch.threeDigitParent);
		stopwatch.threeDigitMiddle = Digits("Middle", stopwatch.threeDigitParent);
		stopwatch.threeDigitRight = Digits("Right", stopwatch.threeDigitParent);
		controller.stopwatch = stopwatch;
		controller.itemLocations = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			// These item locations sit at y 330, above the board parent at y -100.
			controller.itemLocations[i] = Obj("ItemLocation" + i, match, -300 + 200 * i, 330).transform;
		}
		// The popup's OK button resumes the match; exit and store are added as extra buttons.
		GameObject pause = Popup("PausePopup", match, controller, "ResumeClicked");
		controller.pauseExitButton = Button("ExitButton", pause, controller, "ExitClicked").gameObject;
		Button("StoreButton", pause, controller, "PowerupStoreClicked");
		controller.pausePopup = pause;
		controller.infoPopup = Popup("InfoPopup", match, controller, "InfoDismissClicked");
		Build.Add<PowerupInfoController>(Obj("PowerupInfo", controller.infoPopup, 0, 0), delegate(PowerupInfoController info)
		{
			info.bombAnimation = Animated("BombInfo", info.gameObject);
			info.shuffleAnimation = Animated("ShuffleInfo", info.gameObject);
			info.timeAnimation = Animated("TimeInfo", info.gameObject);
		});
		controller.powerupAvailablePopup = Popup("PowerupAvailablePopup", match, controller, "HidePowerupAvailablePopup");
		EnableAnimation appear = controller.powerupAvailablePopup.AddComponent<EnableAnimation>();
		// AnimationsToEnable is non-public, so it is set by reflection, with one "Appear"
		// animation under the popup.
		Set(appear, "AnimationsToEnable", new System.Collections.Generic.List<Animation> { Animated("Appear", controller.powerupAvailablePopup) });
		controller.powerupTutorialTimerText = Text("TimerText", controller.powerupAvailablePopup, string.Empty);
		// With a null method, Popup adds no OK button.
		controller.startPopup = Build.Add<StartPopup>(Popup("StartPopup", match, null, null), delegate(StartPopup popup)
		{
			popup.whiteTiles = new WhiteTileRow[2];
			for (int i = 0; i < popup.whiteTiles.Length; i++)
			{
				// The rows sit at y 0 and 100, and each holds two tiles at x -50 and 50.
				popup.whiteTiles[i] = Obj("WhiteTiles" + i, popup.gameObject, 0, 100 * i).AddComponent<WhiteTileRow>();
				popup.whiteTiles[i].tiles = new GameObject[] { Obj("Tile0", popup.whiteTiles[i].gameObject, -50, 0), Obj("Tile1", popup.whiteTiles[i].gameObject, 50, 0) };
			}
		});
		controller.pauseButton = Button("PauseButton", match, controller, "PauseClicked").gameObject;
		Button("InfoButton", match, controller, "InfoClicked");
		// The fade-in goes linearly from 0 to 1 over one time unit, and the fade-out mirrors it.
		controller.musicFadeInCurve = AnimationCurve.Linear(0, 0, 1, 1);
		controller.musicFadeOutCurve = AnimationCurve.Linear(0, 1, 1, 0);
		controller.powerupPanel = Obj("PowerupPanel", match, 0, -430);
		controller.powerupPanel.AddComponent<BannerHeightOffset>();
		controller.Powerups = new System.Collections.Generic.List<Powerup>();
		foreach (PowerupType type in new PowerupType[] { PowerupType.BOMB, PowerupType.RESCUE, PowerupType.SHUFFLE, PowerupType.TIME })
		{
			// x is -270 + 180 * (int)type, so if the four types are 0 to 3 the buttons sit at
			// -270, -90, 90 and 270.
			GameObject go = Obj(type.ToString(), controller.powerupPanel, -270 + 180 * (int)type, 0);
			go.AddComponent<BoxCollider>();
			Powerup powerup = Build.Add<Powerup>(go, delegate(Powerup p)
			{
				p.powerupType = type;
				p.audioClip = Resources.Load<AudioClip>("Sounds/Effects/Match/SFX_Powerup_" + type);
			});
			// The powerup's own object is the button, and a tap is sent to the powerup.
			Listen(go, powerup, "PowerupButtonClick");
			// count and countLabel are set by Fill during Add, so the label can only be reparented
			// under the count after Add returns.
			powerup.countLabel.transform.parent = powerup.count.transform;
			controller.Powerups.Add(powerup);
		}
		Button("PowerupStoreButton", controller.powerupPanel, controller, "PowerupStoreClicked");
		controller.matchMoveTileTutorial = Panel("MatchMoveTileTutorial", match, "Match_Move_Tile");
		controller.matchMoveTileAnywhereTutorial = Panel("MatchMoveTileAnywhereTutorial", match, "Match_Move_Tile_Anywhere");
		controller.itemRescuedOverlay = RescuedOverlay(match);
		// This overlay has no OK button of its own; its continue button calls Hide.
		controller.allItemsRescuedOverlay = Build.Add<AllItemsRescuedOverlay>(Popup("AllItemsRescuedOverlay", match, null, null), delegate(AllItemsRescuedOverlay overlay)
		{
			Button("ContinueButton", overlay.gameObject, overlay, "Hide");
			overlay.coinCountUp = CountUp(overlay.gameObject);
			// coinReward is the text mesh that CountUp put on the same object.
			overlay.coinReward = overlay.coinCountUp.GetComponent<tk2dTextMesh>();
			overlay.spinningCoin = SpinningCoin(overlay.gameObject);
			overlay.itemLocations = new Transform[4];
			for (int i = 0; i < 4; i++)
			{
				overlay.itemLocations[i] = Obj("ItemLocation" + i, overlay.gameObject, -300 + 200 * i, 100).transform;
			}
		});
		// Fill runs after the manual wiring, so it adds only what is still missing, such as the
		// timer bar and the tutorial hands.
		Build.Fill(controller);
		// timerProgressBar is not assigned above, so it comes from the Fill just before.
		controller.timerProgressBar.clippedSpriteBar.gameObject.AddComponent<ForceColorUpdate>();
		controller.matchMoveTileTutorialHand.SetActive(false);
		controller.matchMoveTileAnywhereTutorialHand.SetActive(false);
		return controller;
	}

	static ItemRescuedOverlay RescuedOverlay(GameObject match)
	{
		return Build.Add<ItemRescuedOverlay>(Popup("ItemRescuedOverlay", match, null, null), delegate(ItemRescuedOverlay overlay)
		{
			GameObject go = overlay.gameObject;
			overlay.banner = Build.Object("banner", go);
			overlay.itemName = Text("itemName", overlay.banner, string.Empty);
			overlay.coinCountUp = CountUp(go);
			overlay.coinReward = overlay.coinCountUp.GetComponent<tk2dTextMesh>();
			overlay.spinningCoin = SpinningCoin(go);
			overlay.nextButton = Button("NextButton", go, overlay, "NextClicked").gameObject;
			overlay.addToCollectionButton = Button("AddToCollectionButton", go, overlay, "AddToCollectionClicked").gameObject;
			overlay.videoBonusButtonSprite = ImageButton("VideoBonusButton", go, overlay, "PlayBonusRewardedVideo", 0);
			overlay.videoBonusButton = overlay.videoBonusButtonSprite.gameObject;
			overlay.noVideoAvailablePopup = Popup("NoVideoAvailablePopup", go, overlay, "HideNoVideoAvailablePopup");
			overlay.loadingVideoOverlay = Loading("LoadingVideoOverlay", go);
			overlay.elationText = new GameObject[] { Text("Amazing", go, "Amazing!").gameObject, Text("Wonderful", go, "Wonderful!").gameObject, Text("Hooray", go, "Hooray!").gameObject };
			overlay.youRescuedText = Text("YouRescued", go, "You rescued").gameObject;
			overlay.fireworksParent = Obj("Fireworks", go, 0, 0).transform;
			// The fireworks sets hold 2, 2, 3 and 4 particle systems, named like "Rare0" to
			// "Rare2".
			overlay.commonFireworks = Particles(overlay.fireworksParent.gameObject, "Common", 2);
			overlay.uncommonFireworks = Particles(overlay.fireworksParent.gameObject, "Uncommon", 2);
			overlay.rareFireworks = Particles(overlay.fireworksParent.gameObject, "Rare", 3);
			overlay.ultraRarerFireworks = Particles(overlay.fireworksParent.gameObject, "UltraRare", 4);
			GameObject box = Obj("MysteryBox", go, 0, 0);
			// The collider makes the mystery box tappable.
			box.AddComponent<BoxCollider>();
			overlay.mysteryBox = Build.Add<MysteryBox>(box);
		});
	}

	static StickerbookController Stickerbook()
	{
		// The sticker book sits at x 6000, three gaps along.
		GameObject book = Obj("Stickerbook", null, 3 * ScreenSpacing, 0);
		StickerbookController controller = book.AddComponent<StickerbookController>();
		GameObject panel = Obj("Panel", book, 0, 0);
		controller.panel = panel.AddComponent<UIPanel>();
		// The starting clip region matches the portrait range. Landscape cuts the height from 760
		// to 500.
		controller.panel.baseClipRegion = new Vector4(0, 0, 700, 760);
		OrientationPanelSize clip = panel.AddComponent<OrientationPanelSize>();
		clip.portraitClippingRange = new Vector4(0, 0, 700, 760);
		clip.landscapeClippingRange = new Vector4(0, 0, 700, 500);
		controller.scrollView = panel.AddComponent<UIScrollView>();
		controller.content = Obj("Content", panel, 0, 0).transform;
		GameObject bar = Obj("BottomBar", book, 0, -440);
		bar.AddComponent<BannerHeightOffset>();
		controller.rescueButton = ImageButton("RescueButton", bar, controller, "NextButtonClicked", 250);
		Button("BackButton", bar, controller, "BackButtonClicked").transform.localPosition = new Vector3(-250, 0, 0);
		controller.introTutorial = Panel("IntroTutorial", book, "Intro");
		controller.itemRescuedTutorial = Panel("ItemRescuedTutorial", book, "Item_Rescued");
		controller.storeInfoTutorial = Panel("StoreInfoTutorial", book, "Store_Info");
		controller.endTutorial = Panel("EndTutorial", book, "End");
		// Fill comes after the manual wiring, and the two hands it provides are hidden only after
		// it.
		Build.Fill(controller);
		controller.introTutorialHand.SetActive(false);
		controller.storeInfoTutorialHand.SetActive(false);
		return controller;
	}

	static NumberList Digits(string name, GameObject parent)
	{
		NumberList digits = Build.Object(name, parent).AddComponent<NumberList>();
		digits.numbers = new GameObject[10];
		for (int i = 0; i < 10; i++)
		{
			digits.numbers[i] = Text(i.ToString(), digits.gameObject, i.ToString()).gameObject;
			// One text object per numeral, "0" to "9", all hidden at first.
			digits.numbers[i].SetActive(false);
		}
		return digits;
	}

	public static GameObject Obj(string name, GameObject parent, float x, float y)
	{
		GameObject go = Build.Object(name, parent);
		// Build.Object zeroes the local position under a parent, so the position has to be set
		// afterwards.
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	public static tk2dTextMesh Text(string name, GameObject parent, string text)
	{
		tk2dTextMesh mesh = Build.Object(name, parent).AddComponent<tk2dTextMesh>();
		mesh.text = text;
		return mesh;
	}

	public static ButtonMessage Button(string name, GameObject parent, Component target, string method)
	{
		GameObject go = Build.Object(name, parent);
		// The collider makes the object tappable, and the ButtonMessage carries the target and
		// method.
		go.AddComponent<BoxCollider>();
		return Listen(go, target, method);
	}

	static ButtonMessage Listen(GameObject go, Component target, string method)
	{
		ButtonMessage message = go.AddComponent<ButtonMessage>();
		message.target = target;
		message.method = method;
		return message;
	}

	public static UIImageButtonTk2d ImageButton(string name, GameObject parent, Component target, string method, float x)
	{
		ButtonMessage button = Button(name, parent, target, method);
		// Only x is set; the button sits at y 0 under its parent.
		button.transform.localPosition = new Vector3(x, 0, 0);
		UIImageButtonTk2d image = button.gameObject.AddComponent<UIImageButtonTk2d>();
		image.target = button.gameObject.AddComponent<tk2dSprite>();
		image.normalSprite = "button";
		image.disabledSprite = "button_disabled";
		return image;
	}

	/// <summary>
	/// A popup, hidden at first, with an OK button that calls the method on the target.
	/// </summary>
	public static GameObject Popup(string name, GameObject parent, Component target, string method)
	{
		GameObject popup = Obj(name, parent, 0, 0);
		// The popup is moved to z -50, off the z 0 plane the screens' other objects use.
		popup.transform.localPosition = new Vector3(0, 0, -50);
		if (method != null)
		{
			Button("OkButton", popup, target, method);
		}
		// The popup is deactivated last, after its button has been added.
		popup.SetActive(false);
		return popup;
	}

	public static TutorialPanel Panel(string name, GameObject parent, string tutorialId)
	{
		GameObject go = Obj(name, parent, 0, 0);
		go.AddComponent<BoxCollider>();
		TutorialPanel panel = go.AddComponent<TutorialPanel>();
		panel.tutorialId = tutorialId;
		// Tutorial panels start hidden, like popups.
		go.SetActive(false);
		return panel;
	}

	/// <summary>
	/// An object whose Animation holds one clip of the object's name.
	/// </summary>
	static Animation Animated(string name, GameObject parent)
	{
		Animation animation = Build.Object(name, parent).AddComponent<Animation>();
		animation.clip = Prefabs.Clip(name, 1f, WrapMode.Once);
		return animation;
	}

	/// <summary>
	/// An overlay, hidden at first, that pulses its dots while something loads.
	/// </summary>
	public static GameObject Loading(string name, GameObject parent)
	{
		// A popup with no method, so the overlay has no OK button.
		GameObject overlay = Popup(name, parent, null, null);
		AnimatedDots dots = overlay.AddComponent<AnimatedDots>();
		dots.dots = new tk2dSprite[3];
		for (int i = 0; i < 3; i++)
		{
			// The three dots sit at x -40, 0 and 40.
			dots.dots[i] = Obj("Dot" + i, overlay, -40 + 40 * i, 0).AddComponent<tk2dSprite>();
		}
		return overlay;
	}

	public static CoinCountUp CountUp(GameObject parent)
	{
		GameObject go = Build.Object("CoinCountUp", parent);
		// The text mesh is added before the counter on the same object; the overlays read it back
		// with GetComponent as their coin reward.
		go.AddComponent<tk2dTextMesh>();
		return go.AddComponent<CoinCountUp>();
	}

	public static tk2dSpriteAnimator SpinningCoin(GameObject parent)
	{
		GameObject go = Build.Object("SpinningCoin", parent);
		// The "coin" sprite is set before the animator is added to the same object.
		go.AddComponent<tk2dSprite>().SetSprite("coin");
		return go.AddComponent<tk2dSpriteAnimator>();
	}

	public static ParticleSystem[] Particles(GameObject parent, string name, int count)
	{
		ParticleSystem[] systems = new ParticleSystem[count];
		for (int i = 0; i < count; i++)
		{
			systems[i] = Build.Object(name + i, parent).AddComponent<ParticleSystem>();
		}
		return systems;
	}

	public static void Orientation(GameObject go, Vector3 portrait, Vector3 landscape)
	{
		OrientationPosition position = go.AddComponent<OrientationPosition>();
		position.portraitPosition3_4_AKA_Default = portrait;
		position.landscapePosition4_3_AKA_Default = landscape;
	}

	/// <summary>
	/// Sets a private serialized field, as the editor's inspector does.
	/// </summary>
	public static void Set(object target, string field, object value)
	{
		// Only non-public instance fields are looked up; for any other name GetField returns null
		// and SetValue throws.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}
}
