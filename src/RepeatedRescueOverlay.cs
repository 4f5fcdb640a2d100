/*
 * Shows a repeated-rescue reward popup. Awake finds the CoinDisplay, points both coin flight
 * curves' end at its coin location, and registers the overlay as a store blocker and sale hider;
 * OnDestroy undoes that registration, so Close ends it too. SetItem runs after Awake, since it
 * needs coinDisplay. It spawns the item prefab under itemParent, shows the rescue count, starts
 * both coin animations, records the claim, adds the reward as promised coins and runs the count-up
 * along the curves.
 */
using UnityEngine;


public class RepeatedRescueOverlay : MonoBehaviour
{
    public Transform itemParent;
    public tk2dTextMesh x;
    public CoinCountUp coinCountUp;
    public tk2dSpriteAnimator spinningCoin;
    public tk2dSpriteAnimator spinningCoinOutline;
    public BezierCurve landscapeCurve;
    public BezierCurve portraitCurve;

    private Item item;
    private int rescues, reward;
    private CoinDisplay coinDisplay;

    private void Awake()
    {
        coinDisplay = (CoinDisplay)FindObjectOfType(typeof(CoinDisplay));

        landscapeCurve.point3 = coinDisplay.coinLocation;
        portraitCurve.point3 = coinDisplay.coinLocation;

        CoinDisplay.AddStoreBlocker(this);
        SaleTimerDisplay.AddSaleHider(this);
    }

    void OnDestroy()
    {
        CoinDisplay.RemoveStoreBlocker(this);
        SaleTimerDisplay.RemoveSaleHider(this);
    }

    public void SetItem(Item _item, int _rescues, int _reward)
    {
        item = _item;
        rescues = _rescues;
        reward = _reward;
        // When the prefab path loads nothing, no model is shown, but the count, coins and sound
        // still run.
        GameObject go = (GameObject)Resources.Load(item.prefab, typeof(GameObject));

        if (go != null)
        {
            GameObject itemInstance = NGUITools.AddChild(itemParent.gameObject, go);
            NGUITools.SetLayer(itemInstance, this.gameObject.layer);
        }

        x.text = "x" + rescues.ToString();
        x.Commit();
        spinningCoin.Play();
        spinningCoinOutline.Play();

        CollectionManager.RepeatedRescueRewardClaimed(item);
        CoinManager.AddPromised(reward);
        StartCoroutine(coinCountUp.CountUp(reward, coinDisplay, landscapeCurve, portraitCurve));
        NGUITools.PlaySound((AudioClip)Resources.Load("Sounds/Effects/UI/SFX_10ofOneAnimal"));
    }


    public void Close()
    {
        Destroy(this.gameObject);
    }
}
