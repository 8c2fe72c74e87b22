namespace Dalmevia
{
    /// <summary>
    /// Shop product row in the Dalmevia namespace.
    /// </summary>
    [System.Serializable]
    public class ProductRowData : VRowData
    {
        public int nameInShop;
        public int productType;
        public string googleplay;
    }
}
