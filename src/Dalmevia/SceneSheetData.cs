/*
 * Table asset of scene rows, looked up by key through VSheetData.
 */
using Dalmevia;

namespace Dalmevia
{
    public class SceneSheetData : VSheetData<SceneRowData>
    {
    }
}
