/*
 * Table asset of stage rows, looked up by key through VSheetData.
 */
using Dalmevia;

namespace Dalmevia
{
    public class Balls_bounce_blast_stageSheetData : VSheetData<Balls_bounce_blast_stageRowData>
    {
    }
}
