/*
 * Table asset of AudioRowData rows, looked up by key through VSheetData.
 */
using Dalmevia;

public class AudioSheetData : VSheetData<AudioRowData>
{
}
