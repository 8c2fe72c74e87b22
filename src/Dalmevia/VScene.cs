/*
 * Holds the scene's VGameObject instances, grouped by exact runtime type, and forwards the Unity
 * update callbacks to them. _gameObjectTypeList keeps the types in first-added order and fixes the
 * update order. _type2GameObjectListDict holds each type's objects, and AddGameObject keeps the
 * two in step. DoUpdate also prunes destroyed objects and drops types whose lists empty, while the
 * other callbacks only skip destroyed objects. Leave destroys every object still alive and clears
 * both collections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// 场景逻辑类
    /// </summary>
    public class VScene : VLogic
    {
        /// <summary>
        /// Raised after OnAddGameObject, and only when the object was not already present.
        /// </summary>
        public event Action<VGameObject> onAddWGameObject;
        public event Action<VGameObject> onRemoveWGameObject;

        private VSceneLoader _sceneLoader;

        /// <summary>
        /// Scratch reference shared by every loop below; it points at whichever type's list is
        /// being walked.
        /// </summary>
        private List<VGameObject> _tempGameObjectList;
        private Dictionary<System.Type, List<VGameObject>> _type2GameObjectListDict = new Dictionary<System.Type, List<VGameObject>>();
        //按添加顺序统计Type顺序
        private List<System.Type> _gameObjectTypeList = new List<System.Type>();
        public VScene()
        {
        }

        public VSceneLoader sceneLoader
        {
            get
            {
                return _sceneLoader;
            }
        }

        public Dictionary<System.Type, List<VGameObject>> type2GameObjectListDict
        {
            get
            {
                return _type2GameObjectListDict;
            }
        }
        public List<System.Type> gameObjectTypeList
        {
            get
            {
                return _gameObjectTypeList;
            }
        }
        public virtual bool Enter(VSceneLoader loader,params object[] args_)
        {
            // A null loader leaves the previous loader in place and fails the entry.
            if (loader != null)
            {
                _sceneLoader = loader;
                Debug.Log("成功进入 " + GetType());
                return true;
            }
            Debug.LogError("缺少SceneLoader,无法进入场景……");
            return false;
        }

        /// <summary>
        /// 离开当前场景时做出的相应的卸载工作
        /// </summary>
        /// <param name="nextScene"></param>
        /// <param name="loader"></param>
        /// <param name="args_"></param>
        public virtual void Leave(VScene nextScene, VSceneLoader loader, params object[] args_)
        {
            // DoDestroy runs only for objects whose isDestroyed is false. Objects detached by
            // RemoveGameObject are no longer in these lists and are not destroyed here.
            for (int i = 0, len = _gameObjectTypeList.Count; i < len; ++i)
            {
                _tempGameObjectList = _type2GameObjectListDict[_gameObjectTypeList[i]];
                for (int j = 0, jLen = _tempGameObjectList.Count; j < jLen; ++j)
                {
                    if (!_tempGameObjectList[j].isDestroyed)
                    {
                        _tempGameObjectList[j].DoDestroy();
                    }
                }
            }
            _gameObjectTypeList.Clear();
            _type2GameObjectListDict.Clear();
        }
        public override void DoUpdate()
        {
            base.DoUpdate();
            // len and jLen are read before each loop, so objects or types added during an update
            // are first updated on the next frame.
            for (int i = 0, len = _gameObjectTypeList.Count; i < len; ++i)
            {
                _tempGameObjectList = _type2GameObjectListDict[_gameObjectTypeList[i]];
                for (int j = 0, jLen = _tempGameObjectList.Count; j < jLen; ++j)
                {
                    if (_tempGameObjectList[j].isDestroyed)
                    {
                        // Removing at j shifts later items left, so j and jLen step back one.
                        // Example: with three objects and the first destroyed, the next pass reads
                        // index 0 again with a length of 2.
                        _tempGameObjectList.RemoveAt(j);
                        --j;
                        --jLen;
                    }
                    else
                    {
                        _tempGameObjectList[j].DoUpdate();
                    }
                }
                // A type whose list has emptied, through destruction or RemoveGameObject, leaves
                // both collections here, which keeps the type list equal to the dictionary keys.
                if(_tempGameObjectList.Count==0)
                {
                    _type2GameObjectListDict.Remove(_gameObjectTypeList[i]);
                    _gameObjectTypeList.RemoveAt(i);
                    --i;
                    --len;
                }
            }
        }

        public override void DoFixedUpdate()
        {
            base.DoFixedUpdate();
            for (int i = 0, len = _gameObjectTypeList.Count; i < len; ++i)
            {
                _tempGameObjectList = _type2GameObjectListDict[_gameObjectTypeList[i]];
                for (int j = 0, jLen = _tempGameObjectList.Count; j < jLen; ++j)
                {
                    if (!_tempGameObjectList[j].isDestroyed)
                    {
                        _tempGameObjectList[j].DoFixedUpdate();
                    }
                }
            }
        }

        public override void DoLateUpdate()
        {
            base.DoLateUpdate();
            for (int i = 0, len = _gameObjectTypeList.Count; i < len; ++i)
            {
                _tempGameObjectList = _type2GameObjectListDict[_gameObjectTypeList[i]];
                for (int j = 0, jLen = _tempGameObjectList.Count; j < jLen; ++j)
                {
                    if (!_tempGameObjectList[j].isDestroyed)
                    {
                        _tempGameObjectList[j].DoLateUpdate();
                    }
                }
            }
        }
        public override void DoOnGUI()
        {
            base.DoOnGUI();
            for (int i = 0, len = _gameObjectTypeList.Count; i < len; ++i)
            {
                _tempGameObjectList = _type2GameObjectListDict[_gameObjectTypeList[i]];
                for (int j = 0, jLen = _tempGameObjectList.Count; j < jLen; ++j)
                {
                    if (!_tempGameObjectList[j].isDestroyed)
                    {
                        _tempGameObjectList[j].DoOnGUI();
                    }
                }
            }
        }

        public void AddGameObject(VGameObject obj)
        {
            if (obj != null)
            {
                Type type = obj.GetType();
                // Keyed by exact runtime type, so a subclass instance goes to its own list rather
                // than its base type's list.
                if (!_type2GameObjectListDict.ContainsKey(type))
                {
                    _type2GameObjectListDict.Add(type, new List<VGameObject>());
                }
                if(!_gameObjectTypeList.Contains(type))
                {
                    _gameObjectTypeList.Add(type);
                }

                // Adding the same object twice changes nothing and raises no event.
                if (!_type2GameObjectListDict[type].Contains(obj))
                {
                    _type2GameObjectListDict[type].Add(obj);
                    OnAddGameObject(obj);
                    if (onAddWGameObject != null)
                    {
                        onAddWGameObject(obj);
                    }
                }
            }
        }
        protected virtual void OnAddGameObject(VGameObject obj)
        {
        }

        /// <summary>
        /// Searches every stored type equal to or derived from T, in type order. Within each type
        /// it first looks for an object whose own transform is tf, and only then for one whose
        /// hierarchy contains tf. So a descendant match in an earlier type wins over an exact match
        /// in a later type.
        /// </summary>
        public virtual T GetGameObjectByTf<T>(Transform tf) where T : VGameObject
        {
            Type wGOType = typeof(T);
            List<VGameObject> tempList = null;
            for (int i = 0, len = _gameObjectTypeList.Count; i < len; ++i)
            {
                if (_gameObjectTypeList[i] == wGOType || _gameObjectTypeList[i].IsSubclassOf(wGOType))
                {
                    tempList = _type2GameObjectListDict[_gameObjectTypeList[i]];
                    for (int j = 0, jLen = tempList.Count; j < jLen; ++j)
                    {
                        if (tempList[j].transform == tf)
                        {
                            return tempList[j] as T;
                        }
                    }
                    for (int j = 0, jLen = tempList.Count; j < jLen; ++j)
                    {
                        if (Array.IndexOf(tempList[j].transform.GetComponentsInChildren<Transform>(), tf) >= 0)
                        {
                            return tempList[j] as T;
                        }
                    }
                }
            }
            return null;
        }

        public void RemoveGameObject(VGameObject obj)
        {
            if (obj != null)
            {
                Type type = obj.GetType();
                // An unknown type returns quietly. A type stays listed even after its list
                // empties, until DoUpdate removes it.
                if (!_gameObjectTypeList.Contains(type))
                {
                    return;
                }

                if (!_type2GameObjectListDict[type].Contains(obj))
                {
                    return;
                }
                // This only detaches the object: DoDestroy is not called, and Leave will not reach
                // it later either.
                _type2GameObjectListDict[type].Remove(obj);
                OnRemoveGameObject(obj);
                if (onRemoveWGameObject != null)
                {
                    onRemoveWGameObject(obj);
                }
            }
        }

        protected virtual void OnRemoveGameObject(VGameObject obj)
        {
        }
    }
}
