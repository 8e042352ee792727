namespace prirotra.Network
{
    /// <summary>
    /// Metric kinds. Values follow declaration order, so new entries belong at the end.
    /// </summary>
    public enum StandardMetrics
    {
        /// <summary>
        /// Fires when the game first loads. When the game relaunches after a castle breaker or something this won't fire again.
        /// Client Only
        /// </summary>
        Startup,
        /// <summary>
        /// Fires when the game loads and begins a new game, after successfully completing a game, after loading a game, after using /new, etc
        /// </summary>
        NewGame,
        /// <summary>
        /// Reports a crash.
        /// </summary>
        Crash,
        /// <summary>
        /// Fires when a death is recognised in-game.
        /// Cascades with other events.
        /// In Multiplayer, the server gets informed of any standard metric
        /// </summary>
        Death,
        /// <summary>
        /// Fires when your score and stats are taken out of the game and saved.
        /// Cascades with other events.
        /// </summary>
        GameOver,
        /// <summary>
        /// Fires when you successfully complete your one true goal in-game
        /// Cascades with other events.
        /// </summary>
        GameComplete,
        /// <summary>
        /// Fires with GameOver and GameComplete, reporting how long you played the game.
        /// </summary>
        GameEndSeconds,
        /// <summary>
        /// Reports current playtime of a game in seconds.
        /// </summary>
        SecondsPlayed,
        /// <summary>
        /// Single gameplay occurrences, each recorded as one metric event.
        /// </summary>
        AchievementUnlocked,
        SecretFound,
        ItemFound,
        Kill,
        FriendlyKill,
        Humiliation,
        PointScored,
        /// <summary>
        /// Fires once when the game starts, with the player's address and system as data.
        /// </summary>
        PlayerStart,
        /// <summary>
        /// Fires when a game ends with the players locked in.
        /// </summary>
        locked_in_room
    }
}
