/// <summary>
/// Stage ids, the keys of the stage sheet.
/// </summary>
public enum BasicStageId
{
    Add_Level_01 = 1,
}
