/*
 * Table asset of EffectRowData rows, looked up by key through VSheetData.
 */
using Dalmevia;

public class EffectSheetData : VSheetData<EffectRowData>
{
}
