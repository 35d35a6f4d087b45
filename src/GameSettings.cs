/// <summary>
/// Settings shared by the scripts: the AI team id.
/// </summary>
public static class GameSettings
{
    // The team every AI unit is set to.
    public const ulong NEUTRAL_TEAM_ID = 777;
}
