/// <summary>
/// Ids of the audio sheet's rows that the game plays by name.
/// </summary>
public enum BasicAudioId
{
    UIButtonClick = 10001,
    Countdown = 10005,
}
