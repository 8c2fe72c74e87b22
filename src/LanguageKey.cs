/// <summary>
/// Keys of the text sheet read by name.
/// </summary>
public enum LanguageKey
{
    Game_Over = 10030,
    Continue = 10031,
    New_Record = 10032,
    Your_Score = 10033,
    Best_Break = 10034,
    Gift = 10035,
}
