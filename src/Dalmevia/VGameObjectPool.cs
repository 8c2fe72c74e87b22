/*
 * Hands out and takes back bare GameObjects, all kept under the empty path key. NewInstance builds
 * them directly, so GetInstance() works without any asset load, and the null-asset warning is
 * bypassed.
 */
using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// 空游戏对象池, 实例是没有资源的空对象
    /// </summary>
    public class VGameObjectPool : VMultInstancePool
    {
        public VGameObjectPool() : base("GameObject")
        {
        }

        public GameObject GetInstance()
        {
            return GetInstance(string.Empty);
        }

        protected override GameObject NewInstance(string shortPath)
        {
            return new GameObject("GameObject");
        }

        /// <summary>
        /// 空对象没有资源可加载
        /// </summary>
        protected override void OnAssetLoadBack(string shortPath, Object asset)
        {
        }
    }
}
