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

namespace Lidgren.Network
{
	public enum NetIncomingMessageType
	{
		Error,
		StatusChanged,
		UnconnectedData,
		Data,
		DiscoveryRequest,
		VerboseDebugMessage,
		DebugMessage,
		WarningMessage,
		ErrorMessage,
		NatIntroductionSuccess,
	}
	public enum NetDeliveryMethod
	{
		ReliableOrdered,
	}
	public enum NetConnectionStatus
	{
		Connected,
		Disconnected,
	}
	public enum NetPeerStatus
	{
		Running,
	}
	public class NetPeerConfiguration
	{
		public NetPeerConfiguration(string appIdentifier) { }
		public string AppIdentifier { get; }
		public int Port { get; set; }
		public NetPeerConfiguration Clone() { throw prirotra.Skeleton.Missing(); }
		public void EnableMessageType(NetIncomingMessageType type) { }
	}
	public class NetIncomingMessage
	{
		public NetIncomingMessageType MessageType { get; }
		public NetConnection SenderConnection { get; }
		public IPEndPoint SenderEndPoint { get; }
		public byte[] Data { get; }
		public int LengthBytes { get; }
		public byte ReadByte() { throw prirotra.Skeleton.Missing(); }
		public ushort ReadUInt16() { throw prirotra.Skeleton.Missing(); }
		public string ReadString() { throw prirotra.Skeleton.Missing(); }
	}
	public class NetOutgoingMessage
	{
		public void Write(byte[] source) { }
		public void Write(short source) { }
		public void Write(ushort source) { }
		public void Write(byte source) { }
	}
	public class NetConnection
	{
		public long RemoteUniqueIdentifier { get; }
		public NetIncomingMessage RemoteHailMessage { get; }
		public float AverageRoundtripTime { get; }
	}
	public class NetPeer
	{
		public NetPeer(NetPeerConfiguration config) { }
		public long UniqueIdentifier { get; }
		public NetPeerStatus Status { get; }
		public List<NetConnection> Connections { get; }
		public void Start() { }
		public void Shutdown(string bye) { }
		public NetIncomingMessage ReadMessage() { throw prirotra.Skeleton.Missing(); }
		public void Recycle(NetIncomingMessage msg) { }
		public NetOutgoingMessage CreateMessage() { throw prirotra.Skeleton.Missing(); }
		public NetOutgoingMessage CreateMessage(int initialCapacity) { throw prirotra.Skeleton.Missing(); }
		public void SendMessage(NetOutgoingMessage msg, NetConnection recipient, NetDeliveryMethod method) { }
		public void SendDiscoveryResponse(NetOutgoingMessage msg, IPEndPoint recipient) { }
		public void DiscoverLocalPeers(int serverPort) { }
	}
	public class NetServer : NetPeer
	{
		public NetServer(NetPeerConfiguration config) : base(config) { }
		public void SendToAll(NetOutgoingMessage msg, NetDeliveryMethod method) { }
	}
	public class NetClient : NetPeer
	{
		public NetClient(NetPeerConfiguration config) : base(config) { }
		public NetConnectionStatus ConnectionStatus { get; }
	}
	public static class NetUtility
	{
		public static IPAddress Resolve(string ipOrHost) { throw prirotra.Skeleton.Missing(); }
		public static IPAddress GetMyAddress(out IPAddress mask) { throw prirotra.Skeleton.Missing(); }
	}
}
