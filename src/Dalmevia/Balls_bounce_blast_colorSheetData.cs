/*
 * Table asset of colour rows, looked up by key through VSheetData.
 */
using Dalmevia;

namespace Dalmevia
{
    public class Balls_bounce_blast_colorSheetData : VSheetData<Balls_bounce_blast_colorRowData>
    {
    }
}
