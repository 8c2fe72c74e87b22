namespace Dalmevia
{
    /// <summary>
    /// Audio table in the Dalmevia namespace.
    /// </summary>
    public class AudioSheetData : VSheetData<AudioRowData>
    {
    }
}
