/// <summary>
/// The daily bonus keys: where TimeManager saves the launch day.
/// </summary>
public static class DailyBonusManager
{
    // PlayerPrefs key of the day number (days since 1970) of this launch, B64X-encrypted with dateFormat.
    public const string thisLaunchedDayKey = "ThisLaunchedDay";
    public const string dateFormat = "yyyyMMdd";
}
