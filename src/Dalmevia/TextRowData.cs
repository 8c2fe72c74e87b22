/*
 * Serialisable text row holding Chinese and English strings for one key.
 */
namespace Dalmevia
{
    [System.Serializable]
    public class TextRowData : VRowData
    {
        public string chinese;
        public string english;
    }
}
