// SKELETON: temporary, member-complete declarations (from the census) of types that are still missing,
// so the tree compiles while each area writes the real type. Delete a type here when its real file lands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;
using prirotra.Tools;
using prirotra.Game2D;
using prirotra.Game3D;
using prirotra.Interface;
using prirotra.Network;
using prirotra.Generation;

namespace prirotra.Network
{
	public class Client : Peer
	{
		public override bool Connected { get { throw prirotra.Skeleton.Missing(); } }
		public override void SendMessage(NetOutgoingMessage msg) { }
		public Client(string username, string playername, NetPeerConfiguration config, Dictionary<char, NetObjConstructor> constructors) : base(config, constructors) { }
		public NetClient NetClient { get; }
		public void Start(IPEndPoint externalMSRequestOnReady, IPEndPoint internalMSRequestOnReady) { }
		public void Connect(IPAddress ip, int port) { }
	}
	public class NetObjConstructorCollection : Dictionary<char, NetObjConstructor>
	{
	}
	public abstract class NetObj : INetObj
	{
		public static char ClassHeader;
		public static NetObjConstructor Constructor;
		public ushort UID { get; set; }
		public Peer Peer { get; set; }
		public char Header { get; }
		public void Write(NetOutgoingMessage msg) { }
		public void Read(NetIncomingMessage msg) { }
		public void ReadValue(NetIncomingMessage msg) { }
		public void AddContent() { }
		public void RemoveContent() { }
	}
	public class ClientInfo : INetObj
	{
		public static char ClassHeader;
		public static NetObjConstructor Constructor;
		public ushort UID { get; set; }
		public Peer Peer { get; set; }
		public char Header { get; }
		public long UniqueIdentifier { get; set; }
		public string PlayerName { get; }
		public bool IsLocal { get; }
		public NetConnection Connection { get; set; }
		public IPEndPoint PublicIP { get; set; }
		public void Write(NetOutgoingMessage msg) { }
		public void Read(NetIncomingMessage msg) { }
		public void ReadValue(NetIncomingMessage msg) { }
		public void AddContent() { }
		public void RemoveContent() { }
	}
	public class ServerInfo : INetObj
	{
		public static char ClassHeader;
		public static NetObjConstructor Constructor;
		public ushort UID { get; set; }
		public Peer Peer { get; set; }
		public char Header { get; }
		public string Name { get; set; }
		public string Game { get; set; }
		public IPEndPoint IP { get; set; }
		public IPEndPoint LocalIP { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime LastSeen { get; set; }
		public long ServerID { get; set; }
		public void Write(NetOutgoingMessage msg) { }
		public void Read(NetIncomingMessage msg) { }
		public void ReadValue(NetIncomingMessage msg) { }
		public void AddContent() { }
		public void RemoveContent() { }
	}
	public class ServerListInfo
	{
		public string Servername { get; }
		public string GameSettings { get; }
		public IPEndPoint ExtIP { get; }
	}
	public class ServerList : DatabaseLinker<ServerListInfo>
	{
		public ServerList(Peer peer, string url) : base(url) { }
		public long LastInsertID { get; }
		public event EventVoid OnServerAddedToList;
		public event EventVoid OnBeforeSendServerInfo;
	}
	public class DatabaseLinker<T>
	{
		public DatabaseLinker(string url) { }
		public Dictionary<long, T> Data { get; }
		public EventVoid OnDataChanged;
		public Action<T> OnDataAdded;
		public StringEvent OnLog;
		public void RefreshData(string query = null) { }
		public void Update() { }
	}
	public class DatabaseWorker
	{
		public event StringEvent OnLog;
		public event StringEvent OnResult;
		public void QueRequest(string request) { }
		public void Update() { }
	}
}
