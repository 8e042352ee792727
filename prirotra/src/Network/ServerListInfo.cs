using System.Net;

namespace prirotra.Network
{
    /// <summary>
    /// One server on a server list: a row of the master server's list, or a LAN discovery answer.
    /// </summary>
    public class ServerListInfo
    {
        public long ID { get; set; }
        public string Servername { get; set; }
        public string GameSettings { get; set; }
        /// <summary>
        /// Where to join the server.
        /// </summary>
        public IPEndPoint ExtIP { get; set; }
    }
}
