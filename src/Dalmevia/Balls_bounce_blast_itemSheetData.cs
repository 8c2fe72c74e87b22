/*
 * Table asset of item rows, looked up by key through VSheetData.
 */
using Dalmevia;

namespace Dalmevia
{
    public class Balls_bounce_blast_itemSheetData : VSheetData<Balls_bounce_blast_itemRowData>
    {
    }
}
