/*
 * Extends the single-asset pool so each loaded prefab can be cloned many times. Idle clones are
 * hidden under the pool's root node in a per-path list and reused last-in first-out. A second map
 * remembers the path of every clone this pool has created; it decides whether a returned object
 * belongs here and lets the pool destroy all of them. The asset must be loaded before the
 * synchronous GetInstance can create anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Dalmevia
{
    /// <summary>
    /// 多实例资源池: 每个资源可以产生多个实例, 回收的实例隐藏后挂在池子节点下等待复用
    /// </summary>
    public class VMultInstancePool : VNoneInstancePool
    {
        private Dictionary<string, List<GameObject>> _path2IdleInstances = new Dictionary<string, List<GameObject>>();
        /// <summary>
        /// An entry is added for each created clone and cleared only in DoDestroy, so clones that
        /// have been handed out stay recorded too.
        /// </summary>
        private Dictionary<GameObject, string> _instance2Path = new Dictionary<GameObject, string>();

        public VMultInstancePool(string poolName) : base(poolName)
        {
        }

        /// <summary>
        /// 预先产生实例, 让空闲实例至少有 count 个
        /// </summary>
        public void PreInstances(string shortPath, int count, Action<string, object[]> loadBack = null, params object[] args)
        {
            LoadAsset(shortPath, (path, a) =>
            {
                List<GameObject> idle = GetIdleList(path);
                // Tops up rather than adds: with 1 idle clone and count 3, two are created. It
                // stops early if the asset is missing and CreateInstance returns null.
                while (idle.Count < count)
                {
                    GameObject instance = CreateInstance(path);
                    if (instance == null)
                    {
                        break;
                    }
                    Park(instance, true);
                    idle.Add(instance);
                }
                if (loadBack != null)
                {
                    loadBack(path, a);
                }
            }, args);
        }

        /// <summary>
        /// 同步获取实例, 资源没有加载时返回 null
        /// </summary>
        public GameObject GetInstance(string shortPath)
        {
            List<GameObject> idle = GetIdleList(shortPath);
            GameObject instance = null;
            // Pops from the end and skips clones that were destroyed while parked, which compare
            // equal to null.
            while (idle.Count > 0 && instance == null)
            {
                instance = idle[idle.Count - 1];
                idle.RemoveAt(idle.Count - 1);
            }
            if (instance == null)
            {
                instance = CreateInstance(shortPath);
            }
            if (instance != null)
            {
                // Detached to the scene root and shown before it is returned; the caller places
                // it.
                instance.transform.SetParent(null);
                instance.SetActive(true);
            }
            return instance;
        }

        /// <summary>
        /// 异步获取实例, 加载完成后回调
        /// </summary>
        public void GetInstance(string shortPath, Action<string, GameObject, object[]> loadBack, params object[] args)
        {
            LoadAsset(shortPath, (path, a) =>
            {
                // Runs after the load, so instance is null only when the asset failed to load.
                GameObject instance = GetInstance(path);
                if (loadBack != null)
                {
                    loadBack(path, instance, a);
                }
            }, args);
        }

        /// <summary>
        /// 回收实例, 不是本池产生的对象直接销毁
        /// </summary>
        public void RetrieveInstance(GameObject instance, bool worldPositionStays = true)
        {
            if (instance == null)
            {
                return;
            }
            string path;
            if (!_instance2Path.TryGetValue(instance, out path))
            {
                Object.Destroy(instance);
                return;
            }
            List<GameObject> idle = GetIdleList(path);
            // The Contains check makes a second return of the same clone a no-op.
            if (!idle.Contains(instance))
            {
                Park(instance, worldPositionStays);
                idle.Add(instance);
            }
        }

        private GameObject CreateInstance(string shortPath)
        {
            GameObject instance = NewInstance(shortPath);
            if (instance != null)
            {
                _instance2Path[instance] = shortPath;
            }
            return instance;
        }

        /// <summary>
        /// 产生一个新实例, 默认复制加载到的预制体
        /// </summary>
        protected virtual GameObject NewInstance(string shortPath)
        {
            GameObject asset = GetAsset(shortPath) as GameObject;
            if (asset == null)
            {
                return null;
            }
            GameObject instance = Object.Instantiate(asset);
            // Copying the asset's name drops the "(Clone)" suffix that Instantiate adds, so clones
            // keep the prefab's name.
            instance.name = asset.name;
            return instance;
        }

        private void Park(GameObject instance, bool worldPositionStays)
        {
            // Hidden first, then moved under poolRoot, which the base class creates on first
            // access.
            instance.SetActive(false);
            instance.transform.SetParent(poolRoot.transform, worldPositionStays);
        }

        private List<GameObject> GetIdleList(string shortPath)
        {
            List<GameObject> idle;
            if (!_path2IdleInstances.TryGetValue(shortPath, out idle))
            {
                idle = new List<GameObject>();
                _path2IdleInstances.Add(shortPath, idle);
            }
            return idle;
        }

        public override void DoDestroy()
        {
            // Destroys every clone the pool created, including ones still out in use.
            foreach (var instance in _instance2Path.Keys)
            {
                if (instance != null)
                {
                    Object.Destroy(instance);
                }
            }
            _instance2Path.Clear();
            _path2IdleInstances.Clear();
            base.DoDestroy();
        }
    }
}
