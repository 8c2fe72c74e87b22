namespace Dalmevia
{
    /// <summary>
    /// Product table in the Dalmevia namespace.
    /// </summary>
    public class ProductSheetData : VSheetData<ProductRowData>
    {
    }
}
