/*
 * Runs the store overlay. Create loads the prefab and attaches it to the main camera, and
 * SetMerchandisingDisplay mounts a display and subscribes to each cell's click. A click shows a
 * blocker and a spinner and asks StoreManager to buy. StoreManager's static complete, failed and
 * cancelled events then hide the spinner and either close the overlay or leave it open, with
 * closeOnFail deciding the failure cases. Closing destroys the object and raises
 * merchandisingClosed.
 */
using UnityEngine;

public class MerchandisingController : MonoBehaviour
{
    public MerchandisingClosed merchandisingClosed;

    public GameObject closeButton;
    public GameObject blocker;

    private bool closeOnFail = false;

	public static MerchandisingController Create(string prefabFile = "Prefabs/Store/MerchandisingOverlay")
	{
        GameObject go = Instantiate(Resources.Load<GameObject>(prefabFile));
		MerchandisingController mc = go.GetComponent<MerchandisingController>();
		// Parented to the main camera at a local z of 50 so it moves with that camera.
		mc.gameObject.transform.parent = Camera.main.gameObject.transform;
		mc.gameObject.transform.localPosition = new Vector3(0,0,50);
		return mc;
	}

    void Awake()
    {
        TTCommon.LogEvent("Got_to_Store", false, "Scene_Source", ScreenController.GetScreenController().lastSceneName);

        HideActivityIndicator();

        // These are static events, so the handlers must be removed in OnDestroy; a newly built
        // delegate for the same method and instance removes the earlier one.
        StoreManager.purchaseComplete += new StoreManager.PurchaseComplete(PurchaseComplete);
        StoreManager.purchaseFailed += new StoreManager.PurchaseFailed(PurchaseFailed);
        StoreManager.purchaseCancelled += new StoreManager.PurchaseFailed(PurchaseCancelled);
    }

    void OnDestroy()
    {
        StoreManager.purchaseComplete -= new StoreManager.PurchaseComplete(PurchaseComplete);
        StoreManager.purchaseFailed -= new StoreManager.PurchaseFailed(PurchaseFailed);
        StoreManager.purchaseCancelled -= new StoreManager.PurchaseFailed(PurchaseCancelled);
    }

    public void SetMerchandisingDisplay(MerchandisingDisplay display)
    {
        // A child named "UI" is used when present, otherwise the overlay root.
        Transform uiElement = this.gameObject.transform.Find("UI");

        if(uiElement == null)
        {
            uiElement = this.gameObject.transform;
        }

        display.gameObject.transform.parent = uiElement;
        display.gameObject.transform.localPosition = Vector3.zero;
        display.gameObject.transform.localScale = Vector3.one;

        MerchandisingCell[] cells = display.GetCells();

        for(int i = 0; i < cells.Length; ++i)
        {
            // Null entries come from display slots that were never filled.
            if(cells[i] != null)
            {
                cells[i].merchandisingClicked += new MerchandisingCell.MerchandisingClicked(MerchandisingClicked);
            }
        }
    }

    public void ShowActivityIndicator()
    {
        blocker.SetActive(true);
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
        Handheld.StartActivityIndicator();
    }

    public void HideActivityIndicator()
    {
        blocker.SetActive(false);
        Handheld.StopActivityIndicator();
    }

    void MerchandisingClicked(string iapName, bool autoPurchase)
    {
        TTCommon.LogEvent("Main_Store", false, "Clicks", iapName);

        // An auto-started purchase closes the overlay on failure or cancel, while a tapped one
        // keeps it open so another item can be tried.
        closeOnFail = autoPurchase;

        ShowActivityIndicator();

        StoreManager.InitiatePurchase(iapName);
    }

    public void CloseClicked()
    {
        TTCommon.LogEvent("Main_Store", false, "Clicks", "Close");

        HideActivityIndicator();
        // Destroy takes effect at the end of the frame, so the callback below still runs.
        Destroy(gameObject);

        if(merchandisingClosed != null)
        {
            merchandisingClosed();
        }
    }

    void PurchaseComplete()
    {
        HideActivityIndicator();
       
        CloseClicked();
    }

    void PurchaseFailed()
    {
        HideActivityIndicator();

        if(closeOnFail)
        {
            CloseClicked();
        }
    }

    void PurchaseCancelled()
    {
        HideActivityIndicator();

        if(closeOnFail)
        {
            CloseClicked();
        }
    }

    public bool EscapeKeyPressed()
    {
        // While the blocker is up a purchase is in flight, so Escape is swallowed without closing;
        // either way true reports the key as handled.
        if(blocker.activeSelf)
        {
            return true;
        }

        CloseClicked();

        return true;
    }

    public delegate void MerchandisingClosed();
}
