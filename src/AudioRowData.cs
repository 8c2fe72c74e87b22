using System.Collections.Generic;
using Dalmevia;

/// <summary>
/// Mirrors Dalmevia.AudioRowData in the global namespace; the two types are distinct to the
/// serialiser.
/// </summary>
[System.Serializable]
public class AudioRowData : VRowData
{
	public byte soundType;
	public List<string> typeParams;
	public float delayTime;
	public float fadeInTime;
	public float fadeOutTime;
	public float volume;
	public int loopCount;
	public float interval;
	public int random;
	public string path;
}
