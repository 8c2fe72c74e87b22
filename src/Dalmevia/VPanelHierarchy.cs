/*
 * Snapshots every transform under this object into parallel key and node arrays, then answers name
 * lookups from that snapshot. The public RecrodPanel clears everything and walks the tree depth
 * first, each parent before its children. For each node it builds a lowercase key of the form
 * siblingIndex|full/path/from/scene/root, and it logs and skips any duplicate key. It then copies
 * the lists into the serialized arrays that FindNode scans.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dalmevia
{
    /// <summary>
    /// 记录当前面板的节点层级信息
    /// </summary>
    public class VPanelHierarchy : MonoBehaviour
    {
        [SerializeField]
        private string[] _runtimeKeyArray;
        [SerializeField]
        private Transform[] _runtimeValueArray;

        List<string> _infoKeyList = new List<string>();
        List<Transform> _infoValueList = new List<Transform>();

/// <summary>
/// Requires RecrodPanel to have filled the arrays first. Matching ignores case and looks at the
/// last path segment: "Btn" matches "2|canvas/panel/btn" through "/btn", while "|btn" only matches
/// a node with no parent. The first match in depth-first order wins, so a node hides any later node
/// with the same name.
/// </summary>
public Transform FindNode(string tfName)
{
    string tempPostfix = "/" + tfName.ToLower();
    string tempPostfix2 = "|" + tfName.ToLower();

    for (int i = 0, imax = _runtimeKeyArray.Length; i < imax; i++)
    {
        if (_runtimeKeyArray[i].EndsWith(tempPostfix) || _runtimeKeyArray[i].EndsWith(tempPostfix2))
        {
            return _runtimeValueArray[i];
        }
    }

    return null;
}

        void RecrodPanel(Transform currentTransform, bool reset = false)
        {
            if (reset)
            {
                _infoKeyList.Clear();
                _infoValueList.Clear();
                _runtimeKeyArray = null;
                _runtimeValueArray = null;
            }

            // Duplicate keys can happen. Two siblings both named B, each with a first child named
            // C, both produce the key 0|…/b/c.
            string key = (currentTransform.GetSiblingIndex() + "|" + GetHierarchyInfo(currentTransform)).ToLower();
            if (_infoKeyList.IndexOf(key) < 0)
            {
                _infoKeyList.Add(key);
                _infoValueList.Add(currentTransform);
            }
            else
            {
                Debug.LogError("重复的节点信息,如果需要代码访问该节点,请修改名称, Transform " + key);
            }

            foreach (var iter in currentTransform)
            {
                RecrodPanel(iter as Transform, false);
            }
        }

        public void RecrodPanel()
        {
            RecrodPanel(transform, true);
            _runtimeKeyArray = new string[_infoKeyList.Count];
            _infoKeyList.CopyTo(_runtimeKeyArray);

            _runtimeValueArray = new Transform[_infoValueList.Count];
            _infoValueList.CopyTo(_runtimeValueArray);
        }

        string GetHierarchyInfo(Transform tf)
        {
            if (tf == null)
            {
                return string.Empty;
            }

            string str = tf.name;
            while (tf.transform.parent != null)
            {
                tf = tf.parent;
                str = tf.name + "/" + str;
            }
            return str;
        }
    }
}
