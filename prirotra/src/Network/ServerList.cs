using System;
using System.Globalization;
using prirotra.Tools;

namespace prirotra.Network
{
    /// <summary>
    /// The master server's list of running servers. A client reads it with RefreshData; a server
    /// sends its ServerInfo as a heartbeat on every HeartbeatInterval, and the master answers the
    /// id of its row.
    /// </summary>
    public class ServerList : DatabaseLinker<ServerListInfo>
    {
        public static readonly TimeSpan HeartbeatInterval = TimeSpan.FromSeconds(30);

        readonly Peer peer;
        readonly DatabaseWorker heartbeat = new DatabaseWorker();
        DateTime nextHeartbeat = DateTime.MinValue;

        /// <summary>
        /// The id the master gave this server's row.
        /// </summary>
        public long LastInsertID { get; private set; }
        public EventVoid OnServerAddedToList { get; set; }
        public EventVoid OnBeforeSendServerInfo { get; set; }

        public ServerList(Peer peer, string url) : base(url)
        {
            this.peer = peer;
            heartbeat.OnResult += onHeartbeatAnswer;
            heartbeat.OnLog += s => OnLog?.Invoke(s);
        }

        /// <summary>
        /// Asks for the servers of this game.
        /// </summary>
        public void RefreshData()
        {
            RefreshData("get=list&game=" + Uri.EscapeDataString(peer.Config.AppIdentifier));
        }

        public override void Update()
        {
            base.Update();
            heartbeat.Update();

            var server = peer as Server;
            if (server != null && server.Connected && DateTime.Now >= nextHeartbeat)
            {
                nextHeartbeat = DateTime.Now + HeartbeatInterval;
                OnBeforeSendServerInfo?.Invoke();
                var info = server.Info;
                heartbeat.QueRequest($"{URL}?set=server&id={info.ServerID}&name={Uri.EscapeDataString(info.Name ?? "")}" +
                    $"&game={Uri.EscapeDataString(info.Game)}&ip={info.IP}&localip={info.LocalIP}" +
                    $"&start={info.StartTime.ToString("s", CultureInfo.InvariantCulture)}");
            }
        }

        void onHeartbeatAnswer(string answer)
        {
            if (!long.TryParse(answer, out var id))
            {
                OnLog?.Invoke("Unreadable heartbeat answer: " + answer);
                return;
            }
            if (id != LastInsertID)
            {
                LastInsertID = id;
                OnServerAddedToList?.Invoke();
            }
        }
    }
}
