/*
 * Sends game metrics to a web endpoint and fetches stored statistics and events back, all through
 * static state that Metrics.Component sets up. The Component constructor stores the game name and
 * server URL and creates one worker for outgoing calls and two linkers for queries, forwarding
 * their logs and results to the static events. Call and the Get methods only queue work; nothing
 * is sent or received until Component.Update pumps the worker and linkers. A Call or Get made
 * before any Component is constructed meets a null worker or linker and throws.
 */
using Lidgren.Network;
using System;
using System.Linq;
using prirotra.Tools;
using static prirotra.Tools.MiscExtensions;

namespace prirotra.Network
{
    public static class Metrics
    {
        
        public static StringEvent OnLog { get; set; }
        public static string ServerURL { get; private set; }
        public static string GameName { get; private set; }

        // Statistic
        public static MetricStatisticEvent OnStatisticRecieved { get; set; }

        // Events, notifier when we get a full list of events -> this is used for event notificaitons so we never miss one
        public static MetricEventlistEvent OnEventListRecieved { get; set; }

        // event, this triggered onces per event recieved, so we could miss a metric event.
        public static MetricEventEvent OnEventRecieved { get; set; }

        private static DatabaseWorker worker;
        private static DatabaseLinker<MetricStatistic> statLinker;
        private static DatabaseLinker<MetricEvent> eventLinker;

        /// <summary>
        /// Builds the request as query parameters on ServerURL: game, name, value, and the event
        /// flag as 1 or 0. The data parameter is added only when saveEvent is set, and user only
        /// when given. For example, Call("kills", 3) with no user gives
        /// game=…&amp;name=kills&amp;value=3&amp;event=0.
        /// </summary>
        public static void Call(string name, int value = 1, string user = null, bool saveEvent = false, string data = null)
        {
            if (data != null && !saveEvent)
                Logger.Warning("To save data you must save event, data ignored.", typeof(Metrics));

            var str = $"{ServerURL}?game={GameName}&name={name}&value={value}&event={(saveEvent?"1" : "0")}";

            if (data != null && saveEvent)
                str += "&data=" + data;

            if (user != null)
                str += "&user=" + user;

            worker.QueRequest(str);
        }
        /// <summary>
        /// Sends the enum member's name as the metric name.
        /// </summary>
        public static void Call(StandardMetrics standardMetric, int value = 1, string user = null, bool saveEvent = false, string data = null)
        {
            Call(standardMetric.ToString(), value, user, saveEvent, data);
        }


        /// <summary>
        /// Only queues the query; the reply comes back later through statLinker's OnDataAdded,
        /// which raises OnStatisticRecieved.
        /// </summary>
        public static void GetStatistic(string name, string user = "")
        {
            statLinker.RefreshData($"&get=stat&game={GameName}&user={user}&name={name}");
        }
        /// <summary>
        /// limit is sent as its own parameter; results come back through the eventLinker change
        /// handler set up in Component.
        /// </summary>
        public static void GetEvent(string name, string user = "", int limit = 1)
        {
            eventLinker.RefreshData($"&get=event&game={GameName}&user={user}&name={name}&limit={limit}");
        }


        

        /// <summary>
        /// Each construction replaces the game name, URL, worker and both linkers, so the most
        /// recently built Component owns the static state.
        /// </summary>
        public class Component : GComponent
        {
            public Component(GameBase game, string gameName, string serverURL = "http://master.gamehost.example/metrics.php") : base(game)
            {
                Metrics.GameName = gameName;
                Metrics.ServerURL = serverURL;

                Metrics.worker = new DatabaseWorker();
                Metrics.worker.OnLog += (s) => OnLog?.Invoke(s);
                Metrics.worker.OnResult += (s) => OnLog?.Invoke($"Metric.worker: {s}");

                Metrics.statLinker = new DatabaseLinker<MetricStatistic>(serverURL);
                Metrics.statLinker.OnDataAdded += (d => OnStatisticRecieved?.Invoke(d));
                Metrics.statLinker.OnLog += s => OnLog?.Invoke("Metrics.statLinker: " + s);

                Metrics.eventLinker = new DatabaseLinker<MetricEvent>(serverURL);
                // On each change of eventLinker's data, every stored event is raised one at a time
                // through OnEventRecieved, and then the whole set is raised as a list through
                // OnEventListRecieved.
                Metrics.eventLinker.OnDataChanged += () =>
                {
                    if (OnEventRecieved != null)
                    {
                        foreach (var ev in Metrics.eventLinker.Data)
                            OnEventRecieved.Invoke(ev.Value);
                    }

                    if (OnEventListRecieved != null)
                    {
                        var events = Metrics.eventLinker.Data.Values.ToList();
                        OnEventListRecieved.Invoke(events);
                    }

                };
                Metrics.eventLinker.OnLog += s => OnLog?.Invoke("Metrics.eventLinker: " + s);

            }

            /// <summary>
            /// Must run every frame for queued calls and queries to progress; the base update runs
            /// last.
            /// </summary>
            public override void Update(GTime gt)
            {
                Metrics.worker.Update();
                Metrics.statLinker.Update();
                Metrics.eventLinker.Update();
                base.Update(gt);
            }
        }

    }

    public struct MetricStatistic
    {
        public int ID { get; set; }
        public string Game { get; set; }
        public string User { get; set; }
        public string Name { get; set; }
        public int Value { get; set; }
    }

    public struct MetricEvent
    {
        public int ID { get; set; }
        public string Game { get; set; }
        public string User { get; set; }
        public string Name { get; set; }
        public DateTime Date { get; set; }
        public int Value { get; set; }
        public string Data { get; set; }
    }
}
