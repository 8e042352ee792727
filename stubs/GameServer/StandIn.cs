// Stand-in for the game's web services (ip-lookup, metrics, master server list, highscores).
// Requests arrive through an HTTP proxy setting, so they are dispatched on the path whatever the host.
// Everything it answers comes from what it was sent and stored (in memory).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public class StandIn
    {
        /// <summary>
        /// Servers not heard from for this long drop out of the list.
        /// </summary>
        public static readonly TimeSpan ServerExpiry = TimeSpan.FromSeconds(90);

        readonly object sync = new object();
        WebApplication app;

        readonly List<Statistic> statistics = new List<Statistic>();
        readonly List<MetricEvent> events = new List<MetricEvent>();
        readonly List<ServerRow> servers = new List<ServerRow>();
        readonly List<Entry> scores = new List<Entry>();

        public int Port { get; private set; }
        /// <summary>
        /// Every request as "host/path?query", oldest first.
        /// </summary>
        public List<string> Requests { get; } = new List<string>();

        public void Start(int port)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
            app = builder.Build();
            app.Run(handle);
            app.StartAsync().GetAwaiter().GetResult();
            Port = new Uri(app.Urls.First()).Port;
        }

        /// <summary>
        /// Blocks until the process is asked to stop (Ctrl+C, SIGTERM), then stops.
        /// </summary>
        public void WaitForShutdown()
        {
            app.WaitForShutdownAsync().GetAwaiter().GetResult();
        }

        public void Stop()
        {
            app?.StopAsync().GetAwaiter().GetResult();
            app = null;
        }

        async Task handle(HttpContext ctx)
        {
            var q = ctx.Request.Query;
            string line = $"{ctx.Request.Host}{ctx.Request.Path}{ctx.Request.QueryString}";
            Console.WriteLine(line);
            int status = 200;
            string body;
            lock (sync)
            {
                Requests.Add(line);
                switch (ctx.Request.Path.Value)
                {
                    case "/whatsmyip.php":
                        body = remoteAddress(ctx).ToString();
                        break;
                    case "/metrics.php":
                        body = metrics(q, ref status);
                        break;
                    case "/serverlist.php":
                        body = serverList(q, remoteAddress(ctx), ref status);
                        break;
                    case "/submit.php":
                        body = submit(q, ref status);
                        break;
                    case "/list.php":
                        body = list(q);
                        break;
                    case "/stats.php":
                        body = stats(q);
                        break;
                    default:
                        status = 404;
                        body = "Not found";
                        break;
                }
            }
            ctx.Response.StatusCode = status;
            await ctx.Response.WriteAsync(body);
        }

        static IPAddress remoteAddress(HttpContext ctx)
        {
            var address = ctx.Connection.RemoteIpAddress;
            return address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address;
        }

        static string json(object value) => JsonSerializer.Serialize(value);

        static bool matches(string filter, string value) => string.IsNullOrEmpty(filter) || filter == value;

        // metrics.php: "game, name, value, event[, data][, user]" adds to a statistic and keeps an event when event=1;
        // "get=stat" and "get=event" (with game, user, name, limit; an empty filter matches all) answer the rows.
        string metrics(IQueryCollection q, ref int status)
        {
            string game = q["game"], user = q["user"], name = q["name"];
            switch ((string)q["get"])
            {
                case "stat":
                    return json(statistics.Where(s => matches(game, s.Game) && matches(user, s.User) && matches(name, s.Name)));
                case "event":
                    int limit = int.TryParse(q["limit"], out var l) ? l : int.MaxValue;
                    return json(events.Where(e => matches(game, e.Game) && matches(user, e.User) && matches(name, e.Name))
                        .OrderByDescending(e => e.ID).Take(limit));
                case null:
                    if (string.IsNullOrEmpty(game) || string.IsNullOrEmpty(name) || !int.TryParse(q["value"], out var value))
                    {
                        status = 400;
                        return "game, name and value are needed";
                    }
                    user = user ?? "";
                    var stat = statistics.FirstOrDefault(s => s.Game == game && s.User == user && s.Name == name);
                    if (stat == null)
                        statistics.Add(stat = new Statistic { ID = statistics.Count + 1, Game = game, User = user, Name = name });
                    stat.Value += value;
                    if (q["event"] == "1")
                        events.Add(new MetricEvent { ID = events.Count + 1, Game = game, User = user, Name = name, Date = DateTime.Now, Value = value, Data = q["data"] });
                    return json(stat);
                default:
                    status = 400;
                    return "unknown get";
            }
        }

        // serverlist.php: "get=list&game=" answers the servers of that game seen lately;
        // "set=server" with id, name, game, ip, localip, start stores a heartbeat and answers the row's id.
        // An ip of 0.0.0.0 means the server does not know its address: the request's is taken.
        string serverList(IQueryCollection q, IPAddress remote, ref int status)
        {
            var now = DateTime.Now;
            servers.RemoveAll(s => now - s.LastSeen > ServerExpiry);
            if (q["get"] == "list")
                return json(servers.Where(s => matches(q["game"], s.GameSettings)));
            if (q["set"] != "server" || !IPEndPoint.TryParse(q["ip"], out var ip))
            {
                status = 400;
                return "get=list or set=server with ip expected";
            }
            if (ip.Address.Equals(IPAddress.Any))
                ip.Address = remote;

            long.TryParse(q["id"], out var id);
            var row = servers.FirstOrDefault(s => s.ID == id);
            if (row == null)
                servers.Add(row = new ServerRow { ID = servers.Select(s => s.ID).DefaultIfEmpty(0).Max() + 1 });
            row.Servername = q["name"];
            row.GameSettings = q["game"];
            row.ExtIP = ip.ToString();
            row.IntIP = q["localip"];
            row.StartTime = DateTime.TryParse(q["start"], out var start) ? start : now;
            row.LastSeen = now;
            return row.ID.ToString();
        }

        // submit.php: game, version, name, score, duration (seconds), mode; answers the stored entry.
        string submit(IQueryCollection q, ref int status)
        {
            if (string.IsNullOrEmpty(q["game"]) || !int.TryParse(q["score"], out var score))
            {
                status = 400;
                return "game and score are needed";
            }
            int.TryParse(q["version"], out var version);
            int.TryParse(q["mode"], out var mode);
            double.TryParse(q["duration"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var duration);
            var entry = new Entry
            {
                ID = scores.Count + 1, Game = q["game"], Version = version, Name = q["name"], Score = score,
                Duration = duration, Mode = mode, Date = DateTime.Now
            };
            scores.Add(entry);
            return json(entry.Row());
        }

        IEnumerable<Entry> board(IQueryCollection q)
        {
            int.TryParse(q["version"], out var version);
            return scores.Where(s => s.Game == q["game"] && s.Version == version).OrderByDescending(s => s.Score).ThenBy(s => s.ID);
        }

        // list.php: game, version, count; the best first.
        string list(IQueryCollection q)
        {
            int count = int.TryParse(q["count"], out var c) ? c : int.MaxValue;
            return json(board(q).Take(count).Select(s => s.Row()));
        }

        // stats.php: game, version, name; that player's games, time played, best entry and its rank.
        string stats(IQueryCollection q)
        {
            var all = board(q).ToList();
            var mine = all.Where(s => s.Name == q["name"]).ToList();
            var best = mine.FirstOrDefault();
            return json(new
            {
                Played = mine.Count,
                Duration = mine.Sum(s => s.Duration),
                Best = best?.Row(),
                Rank = best == null ? 0 : all.Count(s => s.Score > best.Score) + 1,
                Entries = all.Count
            });
        }

        class Statistic
        {
            public int ID { get; set; }
            public string Game { get; set; }
            public string User { get; set; }
            public string Name { get; set; }
            public int Value { get; set; }
        }

        class MetricEvent
        {
            public int ID { get; set; }
            public string Game { get; set; }
            public string User { get; set; }
            public string Name { get; set; }
            public DateTime Date { get; set; }
            public int Value { get; set; }
            public string Data { get; set; }
        }

        class ServerRow
        {
            public long ID { get; set; }
            public string Servername { get; set; }
            public string GameSettings { get; set; }
            public string ExtIP { get; set; }
            public string IntIP { get; set; }
            public DateTime StartTime { get; set; }
            public DateTime LastSeen { get; set; }
        }

        class Entry
        {
            public int ID;
            public string Game;
            public int Version;
            public string Name;
            public int Score;
            public double Duration;
            public int Mode;
            public DateTime Date;

            public object Row() => new { ID, Name, Score, Duration, Mode, Date };
        }
    }
}
