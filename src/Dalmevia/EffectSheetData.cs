namespace Dalmevia
{
    /// <summary>
    /// Effect table in the Dalmevia namespace.
    /// </summary>
    public class EffectSheetData : VSheetData<EffectRowData>
    {
    }
}
