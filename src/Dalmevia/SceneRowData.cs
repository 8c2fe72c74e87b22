/*
 * Serialisable row mapping a scene id to its bundle path string.
 */
using Dalmevia;

namespace Dalmevia
{
    [System.Serializable]
    public class SceneRowData : VRowData
    {
        public int sceneId;
        public string sceneBunldePath;
    }
}
