/*
 * Base for config tables: each table is a ScriptableObject holding a serialised list of rows, and
 * each row carries an int key. Lookups go through a key dictionary built lazily from the rows on
 * first access and rebuilt after CopyDataFromOther clears it. The Get helpers turn raw cell
 * values, first converted to strings, into bytes, numbers, booleans, vectors, colours and one- or
 * two-level lists, returning defaults instead of throwing on text that does not parse. The Base
 * list wrappers hold nested lists as fields of serialisable classes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dalmevia
{

    /// <summary>
    /// Base row type; key is the id that VSheetData indexes rows by.
    /// </summary>
    [System.Serializable]
    public class VRowData
    {
        public int key;
        /// <summary>
        /// A string counts as set only when non-empty and not exactly "0": "" and "0" give false,
        /// while "00" and " " give true; GetBoolean uses the same rule.
        /// </summary>
        public static bool isValidString(string str)
        {
            return !string.IsNullOrEmpty(str) && !str.Equals("0");
        }
    }



    public abstract class VSheetData<T> : ScriptableObject where T : VRowData, new()
    {
        /// <summary>
        /// Cache of _rows by key; an empty dictionary means it has not been built yet.
        /// </summary>
        private Dictionary<int, T> _key2RowDataDict = new Dictionary<int, T>();

        [SerializeField]
        private List<T> _rows = new List<T>();

        public Dictionary<int, T> key2RowDataDict
        {
            get
            {
                // Built only while empty, so a table with no rows rescans on every access, and
                // rows added to the list after the first build are not indexed until
                // CopyDataFromOther clears the cache.
                if (_key2RowDataDict.Count == 0)
                {
                    for (int i = 0, imax = _rows.Count; i < imax; i++)
                    {
                        // On a duplicate key the first row is kept and each later one is logged
                        // and skipped.
                        if (_key2RowDataDict.ContainsKey(_rows[i].key))
                        {
                            Debug.LogError(this.GetType() + ",数据表包含重复ID项目,ID " + _rows[i].key);
                        }
                        else
                        {
                            _key2RowDataDict.Add(_rows[i].key, _rows[i]);
                        }
                    }
                }
                return _key2RowDataDict;
            }
        }

        public void CopyDataFromOther(VSheetData<T> holder)
        {
            // Clears the cache so the next lookup rebuilds from the new rows; the other table's
            // list object itself is then shared, not copied.
            _key2RowDataDict.Clear();
            _rows = holder.rows;
        }

        public List<T> rows
        {
            get
            {
                return _rows;
            }
        }

        /// <summary>
        /// The key is cast to int, which in the default unchecked context turns values above
        /// int.MaxValue into negative keys, e.g. 4294967295 becomes -1. Key 0 returns null without
        /// a warning, so 0 acts as an empty reference; any other missing key logs a warning and
        /// returns null.
        /// </summary>
        public T GetRowData(uint key)
        {
            T rowData = null;
            key2RowDataDict.TryGetValue((int)key, out rowData);
            if (rowData == null && key != 0)
            {
                Debug.LogWarning("can't fing id:" + key + " in staticdata:" + this.GetType());
            }
            return rowData;
        }

        /// <summary>
        /// Same lookup for an int key: 0 is a silent miss, any other missing key warns, and a miss
        /// returns null.
        /// </summary>
        public T GetRowData(int key)
        {
            T rowData = null;
            key2RowDataDict.TryGetValue(key, out rowData);
            if (rowData == null && key != 0)
            {
                Debug.LogWarning("can't fing id:" + key + " in staticdata:" + this.GetType());
            }
            return rowData;
        }

        /// <summary>
        /// 获取byte
        /// </summary>

        public virtual byte GetByte(object s, string separator1 = null, string separator2 = null)
        {
            // Any conversion failure, such as "300" being out of range or "abc" not numeric,
            // returns 0; the separators are unused.
            try
            {
                return System.Convert.ToByte(s);
            }
            catch
            {
            }
            return 0;
        }


        /// <summary>
        /// 获取浮点数
        /// </summary>
        public virtual float GetFloat(object s, string separator1 = null, string separator2 = null)
        {
            try
            {
                // Invariant culture makes "1.5" parse the same on every device locale; any failure
                // returns 0.
                return System.Convert.ToSingle(s, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// 获取整数
        /// </summary>
        public virtual int GetInt32(object s, string separator1 = null, string separator2 = null)
        {
            try
            {
                // A string such as "1.5" does not parse as Int32 and yields 0, not 1.
                return System.Convert.ToInt32(s);
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// 获取字符串
        /// </summary>
        public virtual string GetString(object s, string separator1 = null, string separator2 = null)
        {
            try
            {
                return System.Convert.ToString(s);
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取布尔值
        /// </summary>
        public virtual bool GetBoolean(object s, string separator1 = null, string separator2 = null)
        {
            try
            {
                // True unless the text is empty or exactly "0", so the text "false" counts as
                // true.
                string temp = System.Convert.ToString(s);
                return !string.IsNullOrEmpty(temp) && !temp.Equals("0");
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// 获取Vector2
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public virtual Vector2 GetVector2(object arg, string separator1 = null, string separator2 = null)
        {
            // Empty or "0" gives zero; otherwise the text must split into exactly two parts, else
            // zero. With separator ",", "1.5,2" gives (1.5, 2) and "1,2,3" gives zero. separator1
            // must be given for any other input.
            string s = System.Convert.ToString(arg);
            if (string.IsNullOrEmpty(s) || s.Equals("0"))
            {
                return Vector3.zero;
            }
            // Each character of separator1 is its own separator, so ",;" splits on either comma or
            // semicolon.
            string[] array = s.Split(separator1.ToCharArray());
            if (array.Length != 2)
            {
                return Vector3.zero;
            }
            float x = GetFloat(array[0]);
            float y = GetFloat(array[1]);
            return new Vector2(x, y);
        }

        /// <summary>
        /// 获取Vector3
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public virtual Vector3 GetVector3(object arg, string separator1 = null, string separator2 = null)
        {
            string s = System.Convert.ToString(arg);
            if (string.IsNullOrEmpty(s) || s.Equals("0"))
            {
                return Vector3.zero;
            }
            string[] array = s.Split(separator1.ToCharArray());
            if (array.Length != 3)
            {
                return Vector3.zero;
            }
            float x = GetFloat(array[0]);
            float y = GetFloat(array[1]);
            float z = GetFloat(array[2]);
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// 获取color
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public virtual Color GetColor(object arg, string separator1 = null, string separator2 = null)
        {
            // Three parts are read as 0-255 channels divided by 255 with alpha left at 1, so
            // "255,128,0" gives about (1, 0.502, 0, 1). Empty, "0" or any part count other than
            // three gives white.
            Color resultColor = Color.white;
            string s = System.Convert.ToString(arg);
            if (string.IsNullOrEmpty(s) || s.Equals("0"))
            {
                return Color.white;
            }
            string[] splitArray = s.Split(separator1.ToCharArray());
            if (splitArray.Length != 3)
            {
                return resultColor;
            }
            resultColor.r = GetFloat(splitArray[0]) / 255;
            resultColor.g = GetFloat(splitArray[1]) / 255;
            resultColor.b = GetFloat(splitArray[2]) / 255;
            return resultColor;
        }

        /// <summary>
        /// 当前列表类型支持的数据为 []、[[]] 类型
        /// 格式最后不能带分割符，比如 Key1=Value1 的形式必须为TypeParams1=TypeParams1Value，如果直接为 Value1 的变量类型，不要配置为列表类型
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public virtual List<byte> GetByteList(object arg, string separator1 = null, string separator2 = null)
        {
            // Splits on separator1's characters and drops empty pieces, so "1,,2," gives [1, 2];
            // pieces that do not parse become 0 through GetByte. A null or empty input gives an
            // empty list, but separator1 is still required.
            List<byte> resultList = new List<byte>();
            string str = System.Convert.ToString(arg);
            string[] splits = str.Split(separator1.ToCharArray());
            for (int i = 0, imax = splits.Length; i < imax; i++)
            {
                if (string.IsNullOrEmpty(splits[i]))
                {
                    continue;
                }
                resultList.Add(GetByte(splits[i]));
            }
            return resultList;
        }

        public virtual List<int> GetIntList(object arg, string separator1 = null, string separator2 = null)
        {
            // Same splitting as GetByteList, with each piece through GetInt32, so "3,x" gives [3,
            // 0].
            List<int> resultList = new List<int>();
            string str = System.Convert.ToString(arg);
            string[] splits = str.Split(separator1.ToCharArray());
            for (int i = 0, imax = splits.Length; i < imax; i++)
            {
                if (string.IsNullOrEmpty(splits[i]))
                {
                    continue;
                }
                resultList.Add(GetInt32(splits[i]));
            }
            return resultList;
        }

        public virtual List<float> GetFloatList(object arg, string separator1 = null, string separator2 = null)
        {
            // Same splitting, with pieces parsed in invariant culture through GetFloat.
            List<float> resultList = new List<float>();
            string str = System.Convert.ToString(arg);
            string[] splits = str.Split(separator1.ToCharArray());
            for (int i = 0, imax = splits.Length; i < imax; i++)
            {
                if (string.IsNullOrEmpty(splits[i]))
                {
                    continue;
                }
                resultList.Add(GetFloat(splits[i]));
            }
            return resultList;
        }

        public virtual List<string> GetStringList(object arg, string separator1 = null, string separator2 = null)
        {
            // Pieces are kept as text unchanged, so ones holding only spaces stay in the list.
            List<string> resultList = new List<string>();
            string str = System.Convert.ToString(arg);
            string[] splits = str.Split(separator1.ToCharArray());
            for (int i = 0, imax = splits.Length; i < imax; i++)
            {
                if (string.IsNullOrEmpty(splits[i]))
                {
                    continue;
                }
                resultList.Add(splits[i]);
            }
            return resultList;
        }

        /// <summary>
        /// 支持双层分割的列表值
        /// </summary>
        public List<BaseByteList> GetByteListList(object arg, string separator1 = null, string separator2 = null)
        {
            // Two levels: separator1 splits groups and separator2 splits the values in each. Empty
            // groups are dropped, but a group made only of separators becomes an empty inner list;
            // with ";" and ",", "1,2;;3" gives [[1,2],[3]] and "," gives [[]]. separator2 is
            // needed only once some group is non-empty.
            List<BaseByteList> resultListList = new List<BaseByteList>();
            string str = System.Convert.ToString(arg);
            string[] splits = str.Split(separator1.ToCharArray());
            for (int i = 0; i < splits.Length; i++)
            {
                if (string.IsNullOrEmpty(splits[i]))
                {
                    continue;
                }
                string[] splitsChild = splits[i].Split(separator2.ToCharArray());
                BaseByteList resultList = new BaseByteList();
                resultList.list = new List<byte>();
                for (int j = 0; j < splitsChild.Length; j++)
                {
                    if (string.IsNullOrEmpty(splitsChild[j]))
                    {
                        continue;
                    }
                    resultList.list.Add(GetByte(splitsChild[j]));
                }
                resultListList.Add(resultList);
            }
            return resultListList;
        }

        /// <summary>
        /// 支持双层分割的列表值
        /// </summary>
        public virtual List<BaseIntList> GetIntListList(object arg, string separator1 = null, string separator2 = null)
        {
            // Same two-level splitting as GetByteListList, with values through GetInt32.
            List<BaseIntList> resultListList = new List<BaseIntList>();
            string str = System.Convert.ToString(arg);
            string[] splits = str.Split(separator1.ToCharArray());
            for (int i = 0; i < splits.Length; i++)
            {
                if (string.IsNullOrEmpty(splits[i]))
                {
                    continue;
                }
                string[] splitsChild = splits[i].Split(separator2.ToCharArray());
                BaseIntList resultList = new BaseIntList();
                resultList.list = new List<int>();
                for (int j = 0; j < splitsChild.Length; j++)
                {
                    if (string.IsNullOrEmpty(splitsChild[j]))
                    {
                        continue;
                    }
                    resultList.list.Add(GetInt32(splitsChild[j]));
                }
                resultListList.Add(resultList);
            }
            return resultListList;
        }

        /// <summary>
        /// 支持双层分割的列表值
        /// </summary>
        public virtual List<BaseStringList> GetStringListList(object arg, string separator1 = null, string separator2 = null)
        {
            // Same two-level splitting, with each value passed through GetString.
            List<BaseStringList> resultListList = new List<BaseStringList>();
            string str = System.Convert.ToString(arg);
            string[] splits = str.Split(separator1.ToCharArray());
            for (int i = 0; i < splits.Length; i++)
            {
                if (string.IsNullOrEmpty(splits[i]))
                {
                    continue;
                }
                string[] splitsChild = splits[i].Split(separator2.ToCharArray());
                BaseStringList resultList = new BaseStringList();
                resultList.list = new List<string>();
                for (int j = 0; j < splitsChild.Length; j++)
                {
                    if (string.IsNullOrEmpty(splitsChild[j]))
                    {
                        continue;
                    }
                    resultList.list.Add(GetString(splitsChild[j]));
                }
                resultListList.Add(resultList);
            }
            return resultListList;
        }

        /// <summary>
        /// 支持双层分割的列表值
        /// </summary>
        public virtual List<BaseFloatList> GetFloatListList(object arg, string separator1 = null, string separator2 = null)
        {
            // Same two-level splitting, with values parsed in invariant culture through GetFloat.
            List<BaseFloatList> resultListList = new List<BaseFloatList>();
            string str = System.Convert.ToString(arg);
            string[] splits = str.Split(separator1.ToCharArray());
            for (int i = 0; i < splits.Length; i++)
            {
                if (string.IsNullOrEmpty(splits[i]))
                {
                    continue;
                }
                string[] splitsChild = splits[i].Split(separator2.ToCharArray());
                BaseFloatList resultList = new BaseFloatList();
                resultList.list = new List<float>();
                for (int j = 0; j < splitsChild.Length; j++)
                {
                    if (string.IsNullOrEmpty(splitsChild[j]))
                    {
                        continue;
                    }
                    resultList.list.Add(GetFloat(splitsChild[j]));
                }
                resultListList.Add(resultList);
            }
            return resultListList;
        }
    }

    /// <summary>
    /// Wraps one list so that a list of lists can be a serialised field.
    /// </summary>
    [System.Serializable]
    public class BaseStringList
    {
        public List<string> list;
    }

    [System.Serializable]
    public class BaseIntList
    {
        public List<int> list;
    }

    [System.Serializable]
    public class BaseFloatList
    {
        public List<float> list;
    }

    [System.Serializable]
    public class BaseByteList
    {
        public List<byte> list;
    }

    /// <summary>
    /// One more nesting level, again held as a field of a serialisable class.
    /// </summary>
    [System.Serializable]
    public class BaseStringListList
    {
        public List<BaseStringList> list;
    }

    [System.Serializable]
    public class BaseIntListList
    {
        public List<BaseIntList> list;
    }

    [System.Serializable]
    public class BaseFloatListList
    {
        public List<BaseFloatList> list;
    }
}
