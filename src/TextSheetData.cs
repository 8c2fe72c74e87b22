/*
 * Table asset of TextRowData rows, looked up by key through VSheetData.
 */
using Dalmevia;

public class TextSheetData : VSheetData<TextRowData>
{
}
