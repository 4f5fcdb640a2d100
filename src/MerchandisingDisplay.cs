/*
 * Holds a fixed set of slot transforms and fills them in order with store cell prefabs, keeping
 * the created cells in a parallel array for the controller to wire up. With no slots it instead
 * collects cells already placed under it, inactive ones included.
 */
using UnityEngine;

public class MerchandisingDisplay : MonoBehaviour
{
    public Transform[] locations; // keep around in case we want to re-organize them differently
    private MerchandisingCell[] cells;

    private int last = 0;

    void Awake()
    {
        cells = new MerchandisingCell[locations.Length];

        if(locations == null || locations.Length == 0)
        {
            cells = gameObject.GetComponentsInChildren<MerchandisingCell>(true);
        }
    }

    public void Add(string cellPrefab)
    {
        // Once every slot is used, further prefabs are ignored, and slots never filled stay null
        // in the cells array.
        if(last >= locations.Length)
        {
            return;
        }

        Transform location = locations[last];
        GameObject buyButton = Instantiate(Resources.Load<GameObject>(cellPrefab));//using Instantiate since it resizes properly
        buyButton.transform.parent = location;
        buyButton.transform.localPosition = Vector3.zero;
        buyButton.transform.localScale = Vector3.one;

        cells[last] = buyButton.GetComponent<MerchandisingCell>();
        ++last;
    }

    public MerchandisingCell[] GetCells()
    {
        return cells;
    }
}
