namespace Dalmevia
{
    /// <summary>
    /// Text table in the Dalmevia namespace.
    /// </summary>
    public class TextSheetData : VSheetData<TextRowData>
    {
    }
}
