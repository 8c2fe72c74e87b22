/*
 * Table asset of fever level rows, looked up by key through VSheetData.
 */
using Dalmevia;

namespace Dalmevia
{
    public class Balls_bounce_fever_levelSheetData : VSheetData<Balls_bounce_fever_levelRowData>
    {
    }
}
