/*
 * Holds the data for one collection: display fields, unlock and reward numbers, and its items.
 */
using UnityEngine;

public class Collection {
	
	public string key;
	public string name;
	public MatchItemType tile;
	public Color color;
	public string icon;
	public string photo;
	public string photoThumbnail;
	public bool hideInStickerbook;

	public int requiredRescues;
	public int completionReward;

	private Item[] m_Items;
	public Item[] items{
		get{
			return m_Items;
		}
		// Setting items points each item back at this collection. A null array throws.
		set{
			m_Items = value;
			for( int i = 0; i < m_Items.Length; i++ ){
				items[i].collection = this;
			}
		}
	}
}
