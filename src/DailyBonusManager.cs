// The game's own daily bonus keys, missing from the first commit: where TimeManager saves the launch day.
public static class DailyBonusManager
{
    // PlayerPrefs key of the day number (days since 1970) of this launch, B64X-encrypted with dateFormat.
    public const string thisLaunchedDayKey = "ThisLaunchedDay";
    public const string dateFormat = "yyyyMMdd";
}
