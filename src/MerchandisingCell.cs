/*
 * Drives one store button. On Start it fills the name and amount labels from the store catalog,
 * then shows either an unlocked state or a buy state with a price. A tap reaches BuyClicked, which
 * turns away items that are owned or can no longer be bought, then raises merchandisingClicked
 * with the IAP name and the autoPurchase flag so a listener can start the purchase. With
 * autoPurchase set, Start raises that event at once, so the delegate must be attached before the
 * cell's first frame or the request goes nowhere.
 */
using UnityEngine;

public class MerchandisingCell : MonoBehaviour
{
    public MerchandisingClicked merchandisingClicked;

    public GameObject header;
    public GameObject purchased;
    public tk2dTextMesh nameLabel;
    public tk2dTextMesh amountLabel;
    public tk2dTextMesh priceLabel;
    public float maxPriceWidth;
    public string currencyName;
    public bool autoPurchase;
    public string iapName;

    public bool isUnlockAll;

    void Start()
    {
        if(autoPurchase)
        {
            PerformPurchase();
        }

        PurchasableItem item = Unibiller.GetPurchasableItemById(StoreManager.GetID(iapName));

        if(item != null)
        {
            if(nameLabel != null)
            {
                nameLabel.text = item.name;
                nameLabel.Commit();
            }

            if(amountLabel != null)
            {
                // With currencyName "x" the amount reads like "x500"; any other name goes after
                // the number, as "500 " plus the name.
                if(currencyName == "x")
                {
                    amountLabel.text = currencyName + StoreManager.GetRewardAmount(iapName).ToString();
                }
                else
                {
                    amountLabel.text = StoreManager.GetRewardAmount(iapName).ToString() + " " + currencyName;
                }

                amountLabel.Commit();
            }
        }

        // && binds tighter than ||, so this reads: owned, or (unlock-all or non-consumable) while
        // everything is purchased. A consumable that is not owned always takes the buy branch.
        if(IAPManager.HasIAP(iapName) || (isUnlockAll || (item != null && item.PurchaseType == PurchaseType.NonConsumable)) && Game.IsEverythingPurchased())
        {
            SetPrice("Unlocked");

            if(header != null)
            {
                header.SetActive(false);
            }

            if(purchased != null)
            {
                purchased.SetActive(true);
            }
        }
        else 
        {
            // Falls back to "Buy" when the catalog has no item or no localized price.
            if (item != null && !string.IsNullOrEmpty(item.localizedPriceString))
            {
                SetPrice(item.localizedPriceString);
            }
            else
            {
                SetPrice("Buy");
            }
         
            if(header != null)
            {
                header.SetActive(true);
            }

            if(purchased != null)
            {
                purchased.SetActive(false);
            }
        }
    }

    private void SetPrice(string price)
    {
        // Empty strings and a missing label are ignored, which leaves the previous text in place.
        if(!string.IsNullOrEmpty(price) && priceLabel != null)
        {
            // The label only shrinks and never goes above unit scale: a width limit of 100, an
            // estimated width of 125 and scale x 1 give 100 / 125 * 1 = 0.8, applied to all three
            // axes to keep proportions.
            if(maxPriceWidth > 0)
            {
                float origScaleX = priceLabel.scale.x;

                Vector3 size = priceLabel.GetEstimatedMeshBoundsForString(price).size;

                if(size.x > maxPriceWidth)
                {
                    float newScaleX = Mathf.Clamp01(maxPriceWidth / size.x * origScaleX);

                    priceLabel.scale = new Vector3(newScaleX, newScaleX, newScaleX);
                }
            }

            priceLabel.text = price;
            priceLabel.Commit();
        }
    }

    private void PerformPurchase()
    {
        if(merchandisingClicked != null)
        {
            merchandisingClicked(iapName, autoPurchase);
        }
    }

    public void BuyClicked()
    {
        NGUITools.PlaySound(Resources.Load<AudioClip>("Sounds/Effects/UI/ui_select"));

        // Each early return below skips PerformPurchase, so a tap that cannot buy anything never
        // shows the overlay's activity indicator.
        if(IAPManager.HasIAP(iapName))
        {
            return;
        }

        PurchasableItem item = Unibiller.GetPurchasableItemById(StoreManager.GetID(iapName));

        if(item == null)
        {
            return;
        }

        if(isUnlockAll || item.PurchaseType == PurchaseType.NonConsumable)
        {
            if(Game.IsEverythingPurchased())
            {
                return;
            }
        }

        // A non-consumable the store has already counted is not bought again, even when not
        // everything is purchased.
        if(Unibiller.GetPurchaseCount(item) > 0 && item.PurchaseType == PurchaseType.NonConsumable)
        {
            return;
        }

        PerformPurchase();
    }

    public delegate void MerchandisingClicked(string name, bool autoPurchase);
}
