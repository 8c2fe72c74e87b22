/*
 * Debug panel: one button clears Unity's download cache and refreshes a label showing its size in
 * megabytes, and another deletes all PlayerPrefs. Any unassigned button or label is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class VCleanCacheTools : MonoBehaviour
{
    public Text _label;
    public Button _cache_btn;
    public Button _data_btn;

	void Start ()
    {
        if(_cache_btn != null)
        {
            _cache_btn.onClick.AddListener(() => 
            {
                Caching.ClearCache();
                UpdateInfo();
            });
        }
        if (_data_btn != null)
        {
            _data_btn.onClick.AddListener(() => 
            {
                PlayerPrefs.DeleteAll();
                PlayerPrefs.Save();
            });
        }
        UpdateInfo();
	}

    void UpdateInfo()
    {
        if(_label != null)
        {
            // Bytes become megabytes rounded to a whole number, e.g. 5,767,168 bytes is 5.5 and
            // shows as 6Mb.
            _label.text = "当前缓存:" + Mathf.RoundToInt(Caching.defaultCache.spaceOccupied/1024.0f/1024.0f) +  "Mb";
        }
    }
}
