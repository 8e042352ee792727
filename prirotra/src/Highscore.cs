using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra
{
    /// <summary>
    /// Online highscores of one game and version: the best FetchCount entries, and the statistics of
    /// the profile's player, who submits under the profile name. Requests run off the game thread and
    /// their answers are applied in Update; when the server can't be reached Status tells so.
    /// </summary>
    public class Highscore : GComponent
    {
        public const int TimeoutMs = 5000;

        readonly ConcurrentQueue<Action> done = new ConcurrentQueue<Action>();
        int sending;
        // numbers of the last refresh asked for and applied: an older answer arriving late is dropped
        int refreshes, applied;

        public string GameName { get; private set; }
        public int Version { get; private set; }
        /// <summary>
        /// Base address, ending in a slash, of the list.php, stats.php and submit.php scripts.
        /// </summary>
        public string ServerURL { get; private set; }
        public int FetchCount { get; set; } = 10;
        public bool DrawDefaultHighscoreList { get; set; } = true;
        public bool DrawDefaultStatistics { get; set; } = true;
        public bool DrawDefaultMessageOverlay { get; set; } = true;

        public HighscoreStatus Status { get; private set; }
        public HighscoreSubmitStatus SubmitStatus => sending > 0 ? HighscoreSubmitStatus.Sending : HighscoreSubmitStatus.Idle;
        /// <summary>
        /// All modes, the best first.
        /// </summary>
        public List<HighscoreEntry> StatHighscoreList { get; private set; } = new List<HighscoreEntry>();
        /// <summary>
        /// An empty entry (Score 0, no Date) until the player has a score.
        /// </summary>
        public HighscoreEntry StatPersonalBest { get; private set; } = new HighscoreEntry();
        public int StatGamesPlayed { get; private set; }
        public TimeSpan StatTimePlayed { get; private set; }
        /// <summary>
        /// Place of the personal best among StatEntries scores; 0 without one.
        /// </summary>
        public int StatRank { get; private set; }
        public int StatEntries { get; private set; }

        public Highscore(GameBase game, string gameName, int version, string serverUrl) : base(game)
        {
            GameName = gameName;
            Version = version;
            ServerURL = serverUrl;
        }

        public override void Initialize()
        {
            Refresh();
            base.Initialize();
        }

        /// <summary>
        /// Downloads the list and the player's statistics again.
        /// </summary>
        public void Refresh()
        {
            Status = HighscoreStatus.Downloading;
            int number = ++refreshes;
            var board = boardQuery();
            var listUrl = $"{ServerURL}list.php?{board}&count={FetchCount}";
            var statsUrl = $"{ServerURL}stats.php?{board}&name={Uri.EscapeDataString(Profile.GetName(0))}";
            Task.Run(() =>
            {
                try
                {
                    List<HighscoreEntry> list;
                    using (var doc = JsonDocument.Parse(Tools.Net.GetWebResponse(listUrl, TimeoutMs)))
                        list = doc.RootElement.EnumerateArray().Select(readEntry).ToList();
                    using (var doc = JsonDocument.Parse(Tools.Net.GetWebResponse(statsUrl, TimeoutMs)))
                    {
                        var stats = doc.RootElement;
                        var best = stats.GetProperty("Best");
                        var bestEntry = best.ValueKind == JsonValueKind.Null ? null : readEntry(best);
                        int played = stats.GetProperty("Played").GetInt32();
                        var time = TimeSpan.FromSeconds(stats.GetProperty("Duration").GetDouble());
                        int rank = stats.GetProperty("Rank").GetInt32();
                        int entries = stats.GetProperty("Entries").GetInt32();
                        done.Enqueue(() =>
                        {
                            if (!newest(number))
                                return;
                            StatHighscoreList = list;
                            if (bestEntry != null)
                                StatPersonalBest = bestEntry;
                            StatGamesPlayed = played;
                            StatTimePlayed = time;
                            StatRank = rank;
                            StatEntries = entries;
                            Status = HighscoreStatus.Updated;
                        });
                    }
                }
                catch (Exception e)
                {
                    done.Enqueue(() =>
                    {
                        if (newest(number))
                            fail(e);
                    });
                }
            });
        }

        /// <summary>
        /// Sends a score under the profile's name; the personal best takes it at once when it is
        /// better, and the list is downloaded again once the server has it.
        /// </summary>
        public void SubmitScore(int score, TimeSpan duration, int mode)
        {
            var name = Profile.GetName(0);
            if (StatPersonalBest.Date == default(DateTime) || score > StatPersonalBest.Score)
                StatPersonalBest = new HighscoreEntry { Name = name, Score = score, Mode = mode, Duration = duration, Date = DateTime.Now };

            sending++;
            var url = $"{ServerURL}submit.php?{boardQuery()}&name={Uri.EscapeDataString(name)}&score={score}" +
                $"&duration={duration.TotalSeconds.ToString(CultureInfo.InvariantCulture)}&mode={mode}";
            Task.Run(() =>
            {
                try
                {
                    Tools.Net.GetWebResponse(url, TimeoutMs);
                    done.Enqueue(() =>
                    {
                        sending--;
                        Refresh();
                    });
                }
                catch (Exception e)
                {
                    done.Enqueue(() =>
                    {
                        sending--;
                        fail(e);
                    });
                }
            });
        }

        public override void Update(GTime gt)
        {
            while (done.TryDequeue(out var action))
                action();
            base.Update(gt);
        }

        /// <summary>
        /// Draws the player's statistics into Game.sb, which the caller has begun.
        /// </summary>
        public void DrawStatisticsOverlay(Vector2 position, Color foreColor, Color borderColor, float scale = 1f, SpriteFont font = null)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"Games played: {StatGamesPlayed}");
            sb.AppendLine($"Time played: {(int)StatTimePlayed.TotalHours}:{StatTimePlayed.Minutes:00}:{StatTimePlayed.Seconds:00}");
            sb.AppendLine($"Personal best: {StatPersonalBest.Score}");
            sb.AppendLine(StatRank > 0 ? $"Rank: {StatRank} of {StatEntries}" : "Rank: -");
            prirotra.Draw2D.DrawStringWithBorder(Game.sb, font ?? Game.DefaultFont, sb.ToString(), position, foreColor, borderColor, Vector2.Zero, scale);
        }

        /// <summary>
        /// The status message, the list and the statistics, each while its DrawDefault switch is on.
        /// </summary>
        public override void DrawMenu()
        {
            if (DrawDefaultMessageOverlay || DrawDefaultHighscoreList || DrawDefaultStatistics)
            {
                var font = Game.DefaultFont;
                var pos = new Vector2(10, 40);
                Game.sb.Begin();
                if (DrawDefaultMessageOverlay)
                {
                    prirotra.Draw2D.DrawStringWithBorder(Game.sb, font, Message, pos, Color.White, Color.Black);
                    pos.Y += font.LineSpacing;
                }
                if (DrawDefaultHighscoreList)
                {
                    var list = new StringBuilder();
                    for (int i = 0; i < StatHighscoreList.Count; i++)
                        list.AppendLine($"{i + 1}: {StatHighscoreList[i].Score} {StatHighscoreList[i].Name}");
                    prirotra.Draw2D.DrawStringWithBorder(Game.sb, font, list.ToString(), pos, Color.White, Color.Black);
                    pos.Y += font.LineSpacing * (StatHighscoreList.Count + 1);
                }
                if (DrawDefaultStatistics)
                    DrawStatisticsOverlay(pos, Color.White, Color.Black);
                Game.sb.End();
            }
            base.DrawMenu();
        }

        /// <summary>
        /// What the message overlay shows: the submission or download in progress, or a connection error.
        /// </summary>
        public string Message
        {
            get
            {
                if (SubmitStatus == HighscoreSubmitStatus.Sending)
                    return "Sending score...";
                switch (Status)
                {
                    case HighscoreStatus.Downloading:
                        return "Downloading highscores...";
                    case HighscoreStatus.ServerConnectionError:
                        return "Could not connect to the highscore server";
                    default:
                        return "";
                }
            }
        }

        bool newest(int number)
        {
            if (number < applied)
                return false;
            applied = number;
            return true;
        }

        void fail(Exception e)
        {
            Status = HighscoreStatus.ServerConnectionError;
            Logger.Warning("Highscore: " + e.Message, this);
        }

        string boardQuery()
        {
            return $"game={Uri.EscapeDataString(GameName)}&version={Version}";
        }

        static HighscoreEntry readEntry(JsonElement e)
        {
            return new HighscoreEntry
            {
                Name = e.GetProperty("Name").GetString(),
                Score = e.GetProperty("Score").GetInt32(),
                Mode = e.GetProperty("Mode").GetInt32(),
                Duration = TimeSpan.FromSeconds(e.GetProperty("Duration").GetDouble()),
                Date = e.GetProperty("Date").GetDateTime()
            };
        }
    }
}
