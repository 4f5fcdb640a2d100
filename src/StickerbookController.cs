/*
 * Builds and runs the sticker-book screen. LoadCollections waits for collection data, then lays
 * out one CollectionCell for each visible collection down a vertical scroll view, with cap objects
 * at the top and bottom. LateUpdate shows only the cells the panel can see. Process collects the
 * items to highlight, and CenterItems scrolls to each matching cell in turn and refreshes it. The
 * tutorial steps Intro, Item_Rescued, Store_Info and End advance through NextTutorial, panel
 * clicks and store events, and two flags carry a pending step into the next centering pass. While
 * the scroll view is disabled, rotation is blocked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StickerbookController : MonoBehaviour, AutoRotateBlocker
{
    public UIPanel panel;
    public UIScrollView scrollView;
    public Transform content;
    public GameObject topLandscape;
    public GameObject bottomLandscape;
    public GameObject topPortrait;
    public GameObject bottomPortrait;
    public UIImageButtonTk2d rescueButton;

    public TutorialPanel introTutorial;
    public TutorialPanel itemRescuedTutorial;
    public TutorialPanel storeInfoTutorial;
    public TutorialPanel endTutorial;
    
    public GameObject introTutorialHand;
    public GameObject storeInfoTutorialHand;
    
    private CollectionUnlockedOverlay collectionUnlockedOverlay;
    private CollectionCell[] cells;
    /// <summary>
    /// Set while Item_Rescued is current. CenterCell then skips its glide and shows the
    /// Item_Rescued panel after refreshing, and an empty Process list is filled with every owned
    /// item.
    /// </summary>
    private bool showItemRescuedTutorialOnCenter;
    /// <summary>
    /// Set while Store_Info is current. The store-info panel appears at the end of the next
    /// CenterItems pass, or at once when _Process receives no items and Item_Rescued is not
    /// pending.
    /// </summary>
    private bool showStoreInfoTutorialOnCenterEnd;

    private void Awake()
    {
        OrientationManager.orientationChanged += OrientationChanged;
        // Registers this screen as a rotation blocker; BlocksRotation answers whether rotation is
        // blocked at the moment.
        OrientationManager.AddBlocker(this);

        introTutorial.tutorialPanelClicked += TutorialPanelClicked;
        itemRescuedTutorial.tutorialPanelClicked += TutorialPanelClicked;
        storeInfoTutorial.tutorialPanelClicked += TutorialPanelClicked;
        endTutorial.tutorialPanelClicked += TutorialPanelClicked;

        // Store visits, successful or failed, move the tutorial from Store_Info to End.
        StoreManager.storeVisited += StoreVisited;
        StoreManager.storeVisitFailed += StoreVisitFailed;
    }

    private void Start()
    {
        StartCoroutine(LoadCollections());
    }

    /// <summary>
    /// The tutorial panel events subscribed in Awake go with the panels.
    /// </summary>
    private void OnDestroy()
    {
        OrientationManager.orientationChanged -= OrientationChanged;
        OrientationManager.RemoveBlocker(this);
        StoreManager.storeVisited -= StoreVisited;
        StoreManager.storeVisitFailed -= StoreVisitFailed;
    }

    private void LateUpdate()
    {
        // Cells are shown or hidden only while this screen is the centred one, once LoadCollections
        // has made them.
        if (cells == null || !ScreenController.GetScreenController().IsCameraCentered(gameObject))
        {
            return;
        }

        for (int i = 0; i < cells.Length; i++)
        {
            CollectionCell cell = cells[i];

            if (cell == null)
            {
                continue;
            }
            
            // Cells outside the panel's clip area are hidden; the rest are shown.
            if (panel.IsVisible(cell.GetUIWidget()))
            {
                cell.Show();
            }
            else
            {
                cell.Hide();
            }
        }
    }

    private IEnumerator ScrollToFirst()
    {
        // Scrolling and the rescue button are locked during the 2-second glide to the first cell,
        // and BlocksRotation reports true meanwhile.
        scrollView.enabled = false;
        rescueButton.isEnabled = false;
        yield return StartCoroutine(CenterCell(cells[0], 2));
        scrollView.enabled = true;
        
        introTutorialHand.gameObject.SetActive(true);
        
        rescueButton.isEnabled = true;
    }

    #region Tutorial

    public void NextTutorial()
    {
        if (TutorialManager.HasFinishedTutorial())
        {
            return;
        }
        
        // The store is blocked under the storeInfoTutorial key. The block is lifted when the
        // Store_Info panel is clicked or the End step is shown.
        CoinDisplay.AddStoreBlocker(storeInfoTutorial);
        
        string tutorial = TutorialManager.GetCurrentTutorial();

        if (tutorial == "Intro")
        {
            scrollView.enabled = false;

            introTutorial.Show();

            Vector3 origPos = panel.gameObject.transform.localPosition;
            Vector3 origPosAfter = origPos;

            // Negating the cell's local y, scaled by the content, puts that cell's position at the
            // panel's origin. This requires at least nine cells, since index 8 is read.
            origPos.y = -cells[8].gameObject.transform.localPosition.y * content.localScale.y;

            Vector3 posAfter = origPos;
            
            panel.gameObject.transform.localPosition = origPos;
            
            // The change in panel position is subtracted from clipOffset, which keeps the visible
            // window fixed on screen while the content moves. Example: if the panel rises by 300,
            // clipOffset.y drops by 300.
            Vector3 delta = posAfter - origPosAfter;
            Vector2 clipOffset = panel.clipOffset;
            clipOffset.x -= delta.x;
            clipOffset.y -= delta.y;
            panel.clipOffset = clipOffset;
        }
        
        if (tutorial == "Item_Rescued")
        {
            showItemRescuedTutorialOnCenter = true;
        }
        
        if (tutorial == "Store_Info")
        {
            showStoreInfoTutorialOnCenterEnd = true;
        }
        
        if (tutorial == "End")
        {
            endTutorial.Show();
            // Ends the store block added at the top of this method.
            CoinDisplay.RemoveStoreBlocker(storeInfoTutorial);
        }
    }
    
    /// <summary>
    /// Called by each panel's click event and by BackButtonInputClicked; the string names the panel
    /// that was clicked.
    /// </summary>
    public void TutorialPanelClicked(string tutorial)
    {
        if (tutorial == "Intro")
        {
            introTutorial.Hide();
            // ScrollToFirst glides to the first cell and shows the pointing hand only once it
            // arrives.
            StartCoroutine(ScrollToFirst());
        }
        
        if (tutorial == "Item_Rescued")
        {
            itemRescuedTutorial.Hide();
            
            TutorialManager.SetCurrentTutorial("Store_Info", true);
            
            // With Store_Info now current, NextTutorial only sets the pending flag; the panel
            // appears after the next centering pass.
            NextTutorial();
        }
        
        if (tutorial == "Store_Info")
        {
            storeInfoTutorial.Hide();
            storeInfoTutorialHand.gameObject.SetActive(true);
            // Lifts the store block so the player can follow the hand into the store.
            CoinDisplay.RemoveStoreBlocker(storeInfoTutorial);
        }
        
        if (tutorial == "End")
        {
            endTutorial.Hide();
            
            rescueButton.isEnabled = true;

            TutorialManager.SetFinishedTutorial();

            TTCommon.Instance.ShowBannerAds();
        }
    }
    
    public void StoreVisited(string entryPoint)
    {
        if (TutorialManager.GetCurrentTutorial() == "Store_Info")
        {
            storeInfoTutorialHand.gameObject.SetActive(false);
            
            // A successful visit and a failed one both move the tutorial to End; the two handlers
            // differ only in the flag passed to SetCurrentTutorial.
            TutorialManager.SetCurrentTutorial("End", true);
            
            NextTutorial();
        }
    }
    
    public void StoreVisitFailed(string entryPoint)
    {
        if (TutorialManager.GetCurrentTutorial() == "Store_Info")
        {
            storeInfoTutorialHand.gameObject.SetActive(false);
            
            TutorialManager.SetCurrentTutorial("End", false);
            
            NextTutorial();
        }
    }
    
    #endregion
    
    public void Process(List<Item> items)
    {
        StartCoroutine(_Process(items));
    }

    private IEnumerator _Process(List<Item> items)
    {
        // A null list refreshes every cell's values first and is then handled as an empty list.
        if (items == null)
        {
            items = new List<Item>();
            RefreshValues();
        }
        
        if (items.Count == 0)
        {
            if (showItemRescuedTutorialOnCenter)
            {
                List<Item> allItems = CollectionDataManager.GetAllItems();

                for (int i = 0; i < allItems.Count; i++)
                {
                    Item item = allItems[i];
                    // Only items with a count above zero are added, so every owned item gets its
                    // cell centred for the Item_Rescued step.
                    if (CollectionManager.GetItemCount(item) > 0)
                    {
                        items.Add(item);
                    }
                }
            }
            else if (showStoreInfoTutorialOnCenterEnd)
            {
                storeInfoTutorial.Show();
                showStoreInfoTutorialOnCenterEnd = false;
            }
        }
        
        List<Collection> collections = CollectionDataManager.GetAllCollections();
        for (int i = 0; i < collections.Count; i++)
        {
            for (int j = 0; j < collections[i].items.Length; j++)
            {
                Item item = collections[i].items[j];
                Dictionary<string, int> repeatedRescue = CollectionManager.GetRepeatedRescueReward(collections[i].items[j]);

                // An item with a pending repeated-rescue reward is listed once. Otherwise, a
                // collection with a completion reward is represented by its first item, because
                // CenterItems matches cells by collection only.
                if (repeatedRescue != null && !items.Contains(item))
                {
                    items.Add(item);
                }
                else if (CollectionManager.HasCompletionReward(collections[i]))
                {
                    items.Add(collections[i].items[0]);
                }
            }
        }
        
        for (int i = 0; i < collections.Count; i++)
        {
            // A collection due to be revealed is marked through its first item, unless that item
            // is already listed.
            if (CollectionManager.ShouldReveal(collections[i]))
            {
                Item item = collections[i].items[0];
                if (!items.Contains(item))
                {
                    items.Add(item);
                }
            }
        }

        if (items.Count > 0)
        {
            // The scroll reset waits for the end of the frame, so centering starts from the top
            // position.
            yield return StartCoroutine(ResetScrollPosition());

            yield return StartCoroutine("CenterItems", items);
        }
        
        // Only the second and later locked collections get faded lock sprites. Example: if the
        // collections in cells 3, 4 and 5 are locked, cells 4 and 5 fade and cell 3 stays at full
        // alpha.
        bool locked = false;
        for (int i = 0; i < cells.Length; i++)
        {
            if (!CollectionManager.IsUnlocked(cells[i].collection))
            {
                if (locked)
                {
                    cells[i].LowerLockedSpritesAlpha();
                }
                
                locked = true;
            }
        }
        
        // We only want to show the interstitial ad after all the tutorial panels are cleared.
        if (TutorialManager.HasFinishedTutorial() && TTCommon.Instance != null && !Game.AreAdsDisabled())
        {
            TTCommon.Instance.ShowInterstitial(TTCommon.kInterstitialKey);
        }
    }

    private IEnumerator CenterItems(List<Item> items)
    {
        // For the whole pass, the store is blocked, scrolling is off and the rescue button is
        // disabled. Scrolling off also makes BlocksRotation return true.
        CoinDisplay.AddStoreBlocker(this);
        
        scrollView.enabled = false;
        rescueButton.isEnabled = false;

        for (int i = 0; i < cells.Length; i++)
        {
            bool cellUpdated = false;

            for (int j = 0; j < items.Count; j++)
            {
                if (items[j].collection == cells[i].collection)
                {
                    // The first listed item whose collection matches this cell triggers an awaited
                    // glide and refresh; the break keeps any further matches from centring the
                    // cell again.
                    yield return StartCoroutine(CenterCell(cells[i]));
                    cellUpdated = true;
                    break;
                }
            }
            
            if (!cellUpdated)
            {
                // This refresh is not awaited, so it runs alongside the following centering steps.
                cells[i].StartCoroutine("Refresh", false);
            }
        }

        CoinDisplay.RemoveStoreBlocker(this);
        
        scrollView.enabled = true;
        
        if (showStoreInfoTutorialOnCenterEnd)
        {
            storeInfoTutorial.Show();
            showStoreInfoTutorialOnCenterEnd = false;
        }
        
        // The rescue button stays disabled while Item_Rescued or Store_Info is the current step.
        if (TutorialManager.GetCurrentTutorial() != "Item_Rescued" &&
            TutorialManager.GetCurrentTutorial() != "Store_Info")
        {
            rescueButton.isEnabled = true;
        }
    }
    
    /// <summary>
    /// A negative duration means the glide time is derived from the distance to travel.
    /// ScrollToFirst passes 2 seconds.
    /// </summary>
    private IEnumerator CenterCell(CollectionCell cell, float duration = -1)
    {
        // While the Item_Rescued step is pending, the glide is replaced by a jump back to the
        // reset scroll position.
        if (!showItemRescuedTutorialOnCenter)
        {
            float t = 0;
            float timeElapsed = 0;
            Vector3 from = panel.gameObject.transform.localPosition;
            Vector3 to = from;
            to.y = -cell.gameObject.transform.localPosition.y * content.localScale.y;

            bool finalToCalculated = false;
            
            if (duration < 0)
            {
                // maxY is the distance between the first and last cells. Example: with maxY at
                // 2000 and a distance of 1000, the duration is 0.5 × 2.7 + 0.3 = 1.65 seconds.
                float maxY = Mathf.Abs(cells[cells.Length - 1].gameObject.transform.localPosition.y - cells[0].gameObject.transform.localPosition.y);
                float diff = Mathf.Abs(to.y - from.y);
                
                float minDuration = 0.3f;
                float maxDuration = 3;
                
                // Duration is currently in range [minDuration, maxDuration]
                // Want to also ensure that 100% => maxDuration, 0% => minDuration (since movement is not constant).
                duration = Mathf.Clamp01(diff / maxY) * (maxDuration - minDuration) + minDuration;
            }
            
            // On the first pass the panel jumps to the target, RestrictWithinBounds clamps it, and
            // the clamped position becomes the real target. The loop then continues without
            // yielding, so that jump is never drawn. Later passes ease from the start position
            // toward the clamped target.
            while (t < 1)
            {
                if (duration != 0)
                {
                    // Sine ease-out: at half the elapsed time, t is sin(π/4), about 0.71. A zero
                    // duration sets t to 1, so the loop ends right after the clamp pass.
                    t = Mathf.Sin(Mathf.PI / 2 * Mathf.Clamp01(timeElapsed / duration));
                }
                else
                {
                    t = 1;
                }

                Vector3 before = panel.gameObject.transform.localPosition;

                Vector3 finalTo = to;

                if (finalToCalculated)
                {
                    finalTo = Vector3.Lerp(from, to, t);
                }

                panel.gameObject.transform.localPosition = finalTo;
                
                // Moving clipOffset by the opposite of the panel's movement keeps the visible
                // window in place while the content scrolls.
                Vector3 offset = finalTo - before;
                Vector2 clipOffset = panel.clipOffset;
                clipOffset.x -= offset.x;
                clipOffset.y -= offset.y;
                panel.clipOffset = clipOffset;
                
                if (finalToCalculated)
                {
                    timeElapsed += Time.deltaTime;
                }
                else
                {
                    // Clamped immediately, so the position read back on the next line is already
                    // inside the scroll bounds.
                    scrollView.RestrictWithinBounds(true);

                    to = panel.gameObject.transform.localPosition;
                    finalToCalculated = true;

                    continue;
                }

                yield return null;
            }

            yield return new WaitForSeconds(0.5f);
        }
        else
        {
            yield return StartCoroutine(ResetScrollPosition());
            yield return new WaitForSeconds(0.2F);
        }

        // The centred cell's refresh is awaited with true; cells that are not centred are
        // refreshed with false.
        yield return cell.StartCoroutine("Refresh", true);
        yield return new WaitForSeconds(0.2F);
        
        if (showItemRescuedTutorialOnCenter)
        {
            itemRescuedTutorial.Show();
            // Polls every frame until the panel is hidden by a click, so the whole CenterItems
            // pass waits on the player.
            while(itemRescuedTutorial.IsVisible())
            {
                yield return null;
            }
            showItemRescuedTutorialOnCenter = false;
        }
    }
    
    private IEnumerator LoadCollections()
    {
        List<Collection> collections = CollectionDataManager.GetAllCollections();
        
        // Polls each frame until collection data exists. Copying the list afterwards means the
        // removals below change only the copy.
        while (collections.Count == 0)
        {
            yield return null;
        }
        collections = new List<Collection>(collections);

        for (int i = 0; i < collections.Count; i++)
        {
            if (collections[i].hideInStickerbook)
            {
                collections.RemoveAt(i);
                // Stepping back re-checks the same index, because removal shifts the next
                // collection into it.
                i--;
            }
        }

        cells = new CollectionCell[collections.Count];

        // startY is the top edge of the panel's clip region (centre plus half the height),
        // converted into the content's local space.
        float startY = content.InverseTransformPoint(panel.gameObject.transform.TransformPoint(new Vector3(0, panel.finalClipRegion.y + panel.finalClipRegion.w / 2, 0))).y;

        for (int i = 0; i < collections.Count; i++)
        {
            GameObject prefab = (GameObject)Resources.Load("Prefabs/CollectionCell", typeof(GameObject));
            GameObject cell = NGUITools.AddChild(content.gameObject, prefab);
            CollectionCell collectionCell = cell.GetComponent<CollectionCell>();
            collectionCell.LoadCollection(collections[i]);
            cells[i] = collectionCell;

            UIWidget widget = cell.GetComponent<UIWidget>();

            // The first cell's centre sits half a height below the top, and each later cell sits
            // one full height below the previous one. Example: a top of 400 with 200-high cells
            // gives 300, 100 and -100.
            if (i == 0)
            {
                startY -= widget.localSize.y / 2;
            }
            else
            {
                startY -= widget.localSize.y;
            }
            
            cell.transform.localPosition = new Vector3(0, Mathf.Round(startY), 0);
        }

        GameObject top = NGUITools.AddChild(content.gameObject);
        top.name = "Top";
        // The caps are anchored at the first and last cells. Both the landscape and portrait
        // variants are reparented under them with unit scale.
        top.transform.localPosition = cells[0].gameObject.transform.localPosition;
        topLandscape.transform.parent = top.transform;
        topLandscape.transform.localScale = Vector3.one;
        topPortrait.transform.parent = top.transform;
        topPortrait.transform.localScale = Vector3.one;

        GameObject bottom = NGUITools.AddChild(content.gameObject);
        bottom.name = "Bottom";
        bottom.transform.localPosition = cells[cells.Length -1].gameObject.transform.localPosition;
        bottomLandscape.transform.parent = bottom.transform;
        bottomLandscape.transform.localScale = Vector3.one;
        bottomPortrait.transform.parent = bottom.transform;
        bottomPortrait.transform.localScale = Vector3.one;

        UpdateCapGameObjects(OrientationManager.GetOrientation());

        // The reset is deferred to the end of the frame, after the new cells are in place.
        StartCoroutine(ResetScrollPosition());

        RefreshValues();
    }

    public void RefreshValues()
    {
        // Does nothing until LoadCollections has created the cells.
        if (cells != null)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                cells[i].StartCoroutine("Refresh", false);
            }
        }
    }

    private void UpdateCapGameObjects(ScreenOrientation orientation)
    {
        // Any landscape variant uses the landscape caps; every other orientation uses the portrait
        // caps.
        bool usesLandscape = (orientation == ScreenOrientation.Landscape || orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight);

        topLandscape.SetActive(usesLandscape);
        bottomLandscape.SetActive(usesLandscape);
        topPortrait.SetActive(!usesLandscape);
        bottomPortrait.SetActive(!usesLandscape);

        // With DontRequireReceiver, a cap that has no OrientationChanged handler raises no error.
        topLandscape.SendMessage("OrientationChanged", orientation, SendMessageOptions.DontRequireReceiver);
        bottomLandscape.SendMessage("OrientationChanged", orientation, SendMessageOptions.DontRequireReceiver);
        topPortrait.SendMessage("OrientationChanged", orientation, SendMessageOptions.DontRequireReceiver);
        bottomPortrait.SendMessage("OrientationChanged", orientation, SendMessageOptions.DontRequireReceiver);
    }

    private IEnumerator ResetScrollPosition()
    {
        // Waits until the end of the frame so that layout changes made this frame are done before
        // the position resets.
        yield return new WaitForEndOfFrame();

        scrollView.ResetPosition();
    }

    private void OrientationChanged(ScreenOrientation orientation)
    {
        UpdateCapGameObjects(orientation);
        StartCoroutine(ResetScrollPosition());
    }

    public void BackButtonClicked()
    {
        ScreenController.GetScreenController().GoToItemFinder();
    }

    public void NextButtonClicked()
    {
        if (TutorialManager.GetCurrentTutorial() == "Intro")
        {
            introTutorialHand.gameObject.SetActive(false);
            // Leaving the screen during the Intro step moves the tutorial on to Item_Park.
            TutorialManager.SetCurrentTutorial("Item_Park", true);
        }
        
        ScreenController.GetScreenController().GoToItemFinder();
        
        // Runs after the screen switch is requested, to release unused assets and force a garbage
        // collection.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public bool BlocksRotation()
    {
        // Rotation is blocked whenever scrolling is off, which covers the intro jump, the
        // centering passes and the first-cell glide.
        return !scrollView.enabled;
    }

    /// <summary>
    /// Handles the back input in priority order: a visible tutorial panel first, then any open
    /// overlay or photo frame. It leaves the screen only when scrolling is on and the tutorial is
    /// finished.
    /// </summary>
    public void BackButtonInputClicked()
    {
        if (introTutorial.IsVisible())
        {
            TutorialPanelClicked("Intro");
            return;
        }
        
        if (itemRescuedTutorial.IsVisible())
        {
            TutorialPanelClicked("Item_Rescued");
            return;
        }
        
        if (storeInfoTutorial.IsVisible())
        {
            TutorialPanelClicked("Store_Info");
            return;
        }
        
        if (endTutorial.IsVisible())
        {
            TutorialPanelClicked("End");
            return;
        }
        
        RepeatedRescueOverlay repeatedRescueOverlay = GameObject.FindObjectOfType<RepeatedRescueOverlay>();
        if (repeatedRescueOverlay != null)
        {
            repeatedRescueOverlay.Close();
            return;
        }
        
        CollectionUnlockedOverlay collectionUnlockedOverlay = GameObject.FindObjectOfType<CollectionUnlockedOverlay>();
        if (collectionUnlockedOverlay != null)
        {
            collectionUnlockedOverlay.Close();
            return;
        }
        
        PhotoFrame photoFrame = GameObject.FindObjectOfType<PhotoFrame>();
        if (photoFrame != null)
        {
            photoFrame.Close();
            return;
        }
        
        if (!scrollView.enabled)
        {
            return;
        }
        
        if (!TutorialManager.HasFinishedTutorial())
        {
            return;
        }
        
        ScreenController.GetScreenController().GoToItemFinder();
    }
}
