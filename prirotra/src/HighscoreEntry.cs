using System;

namespace prirotra
{
    /// <summary>
    /// One submitted score; Mode tells the kind of game it was played in (for example the player count).
    /// </summary>
    public class HighscoreEntry
    {
        public string Name { get; set; }
        public int Score { get; set; }
        public int Mode { get; set; }
        public TimeSpan Duration { get; set; }
        public DateTime Date { get; set; }
    }
}
