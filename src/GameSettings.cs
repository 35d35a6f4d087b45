// The game's own shared settings, missing from the first commit: the AI team id.
public static class GameSettings
{
    // The team every AI unit is set to; the scripts also write it as the literal 777.
    public const ulong NEUTRAL_TEAM_ID = 777;
}
