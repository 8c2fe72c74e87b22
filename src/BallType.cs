/// <summary>
/// Twenty numbered ball kinds; values run 1 to 20, so the default 0 is not a named member.
/// </summary>
public enum BallType
{
    BallType_1 = 1,
    BallType_2,
    BallType_3,
    BallType_4,
    BallType_5,
    BallType_6,
    BallType_7,
    BallType_8,
    BallType_9,
    BallType_10,
    BallType_11,
    BallType_12,
    BallType_13,
    BallType_14,
    BallType_15,
    BallType_16,
    BallType_17,
    BallType_18,
    BallType_19,
    BallType_20,
}
