/*
 * Serialisable shop product row with an int name, product type and googleplay string.
 */
using Dalmevia;

[System.Serializable]
public class ProductRowData : VRowData
{
	public int nameInShop;
	public int productType;
	public string googleplay;
}
