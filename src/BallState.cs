public enum BallState
{
    /// <summary>
    /// A ball goes from Falling to Falled to Dead.
    /// </summary>
    Falling,        // 正在下落
    Falled,         // 已经落到地上
    Dead,           // 球死了不见了
}
