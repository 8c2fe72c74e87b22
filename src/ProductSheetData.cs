/*
 * Table asset of ProductRowData rows, looked up by key through VSheetData.
 */
using Dalmevia;

public class ProductSheetData : VSheetData<ProductRowData>
{
}
