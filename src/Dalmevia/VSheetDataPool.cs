/*
 * Stores every loaded ScriptableObject sheet under its runtime type, both in a name-keyed
 * dictionary and in a list kept in load order. GetSheet without a name returns the first sheet of
 * type T; with a name it returns the sheet of that name. When T itself has no entry, both lookups
 * fall back to types derived from T.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dalmevia
{
    public class VSheetDataPool : VNoneInstancePool
    {
        //静态表的集合
        private Dictionary<System.Type, Dictionary<string, ScriptableObject>> _allStaticAssetDict = new Dictionary<System.Type, Dictionary<string, ScriptableObject>>();
        private Dictionary<System.Type, List<ScriptableObject>> _allStaticAssetList = new Dictionary<System.Type, List<ScriptableObject>>();
        public VSheetDataPool() : base("SheetData")
        {
        }

        protected override bool mainAssetIsDependAsset
        {
            get
            {
                return false;
            }
        }
        protected override bool saveMainAssetBundle
        {
            get
            {
                return false;
            }
        }
        protected override void OnAssetLoadBack(string shortPath, Object asset)
        {
            base.OnAssetLoadBack(shortPath, asset);
            //缓存ScriptableObject
            if (asset is ScriptableObject)
            {
                System.Type assetType = asset.GetType();
                if (!_allStaticAssetDict.ContainsKey(assetType))
                {
                    _allStaticAssetDict.Add(assetType, new Dictionary<string, ScriptableObject>());
                }
                // Names must be unique within a type: Dictionary.Add throws on a repeat, which
                // also skips the list append below.
                _allStaticAssetDict[assetType].Add(asset.name, asset as ScriptableObject);

                if (!_allStaticAssetList.ContainsKey(assetType))
                {
                    _allStaticAssetList.Add(assetType, new List<ScriptableObject>());
                }
                _allStaticAssetList[assetType].Add(asset as ScriptableObject);
            }
        }

        public T GetSheet<T>(string sheetName = "") where T : class
        {
            System.Type assetType = typeof(T);

            //没有指定表名的情况，返回表集合里的第一个匹配数据
            if (string.IsNullOrEmpty(sheetName))
            {
                // An exact type match returns the earliest loaded sheet of that type; an empty
                // list falls through to null.
                if (_allStaticAssetList.ContainsKey(assetType))
                {
                    if (_allStaticAssetList[assetType].Count > 0)
                    {
                        return _allStaticAssetList[assetType][0] as T;
                    }
                }
                else
                {
                    //子类型依然可以统计并返回，这为了直接获取BaseClass，而数据表为它的子类的情况考虑
                    foreach (KeyValuePair<System.Type, List<ScriptableObject>> kvp in _allStaticAssetList)
                    {
                        // The first matching type in dictionary enumeration order decides the
                        // result. Later matching types are not tried, even when that type's list
                        // is empty.
                        if (kvp.Key == assetType || kvp.Key.IsSubclassOf(assetType))
                        {
                            if (kvp.Value.Count > 0)
                            {
                                return kvp.Value[0] as T;
                            }
                            return null;
                        }
                    }
                }
            }
            else
            {
                // With an exact type entry, a missing name logs an error and returns null without
                // searching derived types.
                if (_allStaticAssetDict.ContainsKey(assetType))
                {
                    if (_allStaticAssetDict[assetType].ContainsKey(sheetName))
                    {
                        return _allStaticAssetDict[assetType][sheetName] as T;
                    }
                    else
                    {
                        Debug.LogError("无法获取 " + assetType + " 类型的数据表 " + sheetName);
                    }
                }
                else
                {
                    //子类型依然可以统计并返回，这为了直接获取BaseClass，而数据表为它的子类的情况考虑
                    foreach (KeyValuePair<System.Type, Dictionary<string, ScriptableObject>> kvp in _allStaticAssetDict)
                    {
                        // Every matching type is searched until one holds this sheet name.
                        if (kvp.Key == assetType || kvp.Key.IsSubclassOf(assetType))
                        {
                            if (kvp.Value.ContainsKey(sheetName))
                            {
                                return kvp.Value[sheetName] as T;
                            }
                        }
                    }
                }
            }
            // Reached when no exact or derived type holds a matching sheet.
            return null;
        }
    }
}
