/*
 * A concrete VSceneLoader that keeps all of its base behaviour unchanged.
 */
using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// 单个场景加载器
    /// </summary>
    public class VSingleSceneLoader : VSceneLoader
    {
        public VSingleSceneLoader()
        {
        }
    }
}
