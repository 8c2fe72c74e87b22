using Dalmevia;

[System.Serializable]
public class EffectRowData : VRowData
{
    /// <summary>
    /// The global EffectRowData has the same fields as the Dalmevia one but is a separate type.
    /// </summary>
    public string resPath;
    public float delayTime;
    public float lastTime;
	public float originTime;
}
