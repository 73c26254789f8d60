/// <summary>
/// STATS_NONE is the default before any session starts.
/// </summary>
public enum STATS_STATE_t { STATS_NONE, STATS_GAME_SESSION_START, STATS_GAME_SESSION_END }
