/*
 * Serialisable text row with Chinese and English strings, keyed through VRowData.
 */
using Dalmevia;

[System.Serializable]
public class TextRowData : VRowData
{
	public string chinese;
	public string english;
}
