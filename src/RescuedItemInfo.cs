/// <summary>
/// Groups an item with an integer reward and a mystery flag; it holds no logic.
/// </summary>
public class RescuedItemInfo
{
    public Item item;
    public int reward;
    public bool isMystery;
}
