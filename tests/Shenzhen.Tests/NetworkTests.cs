using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Lidgren.Network;
using prirotra.Interface;
using prirotra.Network;
using prirotra.Tools;
using Xunit;

namespace Shenzhen.Tests
{
	/// <summary>
	/// The web services stand-in on a free loopback port, reached through the HTTP proxy setting as the
	/// program reaches it; Down points the proxy at a closed port instead.
	/// </summary>
	sealed class Services : IDisposable
	{
#pragma warning disable SYSLIB0014
		/// <summary>
		/// Dispose puts this back, because the proxy is shared by every test in the process.
		/// </summary>
		readonly IWebProxy previous = WebRequest.DefaultWebProxy;
		public readonly GameServer.StandIn StandIn;

		public Services(bool up = true)
		{
			// When up is false, this port came from a socket that is already closed, so nothing
			// listens there and every proxied request fails.
			int port = FreePort(SocketType.Stream, ProtocolType.Tcp);
			if (up)
			{
				StandIn = new GameServer.StandIn();
				WithoutSyncContext(() => StandIn.Start(0));
				port = StandIn.Port;
			}
			WebRequest.DefaultWebProxy = new WebProxy($"http://127.0.0.1:{port}");
		}

		public void Dispose()
		{
			WithoutSyncContext(() => StandIn?.Stop());
			WebRequest.DefaultWebProxy = previous;
		}

		/// <summary>
		/// The server's own awaits would post to xunit's context of the test; one still running when
		/// the test returns makes xunit go on with the next tests on another thread, away from the game's GL thread.
		/// </summary>
		static void WithoutSyncContext(Action action)
		{
			var context = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(null);
			try
			{
				action();
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(context);
			}
		}
#pragma warning restore SYSLIB0014

		/// <summary>
		/// Binding to port 0 lets the OS choose a free port. The socket closes on return, so the
		/// port is free but held by nobody.
		/// </summary>
		public static int FreePort(SocketType type = SocketType.Dgram, ProtocolType protocol = ProtocolType.Udp)
		{
			using var s = new Socket(AddressFamily.InterNetwork, type, protocol);
			s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
			return ((IPEndPoint)s.LocalEndPoint).Port;
		}

		/// <summary>
		/// Checks done every 10 ms and calls pump between checks, for up to ten seconds. The final
		/// assert turns a timeout into a test failure instead of a silent return.
		/// </summary>
		public static void WaitFor(Func<bool> done, Action pump)
		{
			for (var until = DateTime.Now.AddSeconds(10); !done() && DateTime.Now < until; Thread.Sleep(10))
				pump();
			Assert.True(done());
		}
	}

	public class NetworkTests : IDisposable
	{
		const string App = "ShenzhenTest";
		// No request leaves the machine: without the stand-in the services are down.
		readonly Services down = new Services(up: false);

		/// <summary>
		/// Restores the proxy after every test; xunit creates a new instance of this class for each
		/// test.
		/// </summary>
		public void Dispose() => down.Dispose();

		/// <summary>A synced object of the test's own type, listing every live copy.</summary>
		class Counter : NetObj
		{
			/// <summary>
			/// The pair helper registers this header, so a create message carrying 'c' builds a
			/// Counter on the receiving peer.
			/// </summary>
			public new const char ClassHeader = 'c';
			public static readonly System.Collections.Generic.List<Counter> Live = new();
			public int Value;
			public override char Header => ClassHeader;
			public override void Write(NetOutgoingMessage msg) => msg.Write(Value);
			public override void Read(NetIncomingMessage msg) => Value = msg.ReadInt32();
			/// <summary>
			/// Every copy added on any peer lands in the one static list, which lets a test count
			/// copies across server and clients.
			/// </summary>
			public override void AddContent() => Live.Add(this);
			public override void RemoveContent() => Live.Remove(this);
		}

		/// <summary>
		/// Both instances get the same port: the server listens on it and the client joins on it.
		/// The player names are the ones matched in the player-list assertions.
		/// </summary>
		static NetworkInstance[] pair(out int port)
		{
			port = Services.FreePort();
			var constructors = new NetObjConstructorCollection { [Counter.ClassHeader] = () => new Counter() };
			var a = new NetworkInstance(App, (ushort)port, constructors);
			var b = new NetworkInstance(App, (ushort)port, constructors);
			a.SetPlayer("alice", "Alice");
			b.SetPlayer("bob", "Bob");
			return new[] { a, b };
		}

		static void waitFor(Func<bool> done, params NetworkInstance[] instances)
		{
			// Only the listed instances are pumped, so a test passes just the survivor once the
			// other has shut down.
			Services.WaitFor(done, () => { foreach (var n in instances) n.Update(); });
		}

		[Fact]
		public void ListenServerIsJoinedByAddressAndBothListThePlayersWithPing()
		{
			var n = pair(out int port);
			try
			{
				n[0].StartListenServer("Alice's");
				n[1].JoinGame("127.0.0.1", port);
				// The listen server counts two connections with one guest, while the dedicated
				// server below counts one, so the host's own player is part of the count.
				waitFor(() => n[0].Status == NetworkInstanceStatus.ListenServerConnected && n[1].Status == NetworkInstanceStatus.ClientConnected
					&& n[0].Server.ConnectionCount == 2 && n[1].Client.ConnectionCount == 2, n);

				foreach (var list in new[] { n[0].Server.GetPlayerList(), n[1].Client.GetPlayerList() })
				{
					Assert.Matches(@"Alice .*: \d+ms", list);
					Assert.Matches(@"Bob .*: \d+ms", list);
				}
				Assert.Equal(n[0].Server.ObjectCount, n[1].Client.ObjectCount);
				Assert.Contains(n[0].LogHistory, l => l.StartsWith("Network.Server.New client connected: "));
				Assert.Contains(n[1].LogHistory, l => l.StartsWith("Network.Client.Status changed: Connected"));
				Assert.Contains("New client connected", n[0].GetLatestLog(true, 500));
			}
			finally
			{
				n[0].Shutdown();
				n[1].Shutdown();
			}
		}

		[Fact]
		public void LeavingAndStoppingDropThePlayerOnTheOtherSide()
		{
			var n = pair(out int port);
			try
			{
				n[0].StartListenServer("Alice's");
				n[1].JoinGame(IPAddress.Loopback, port);
				waitFor(() => n[0].Server.ConnectionCount == 2, n);
				var bob = n[1].Client.NetClient.UniqueIdentifier;

				// Shutdown sets the status to NotStarted at once; the server sees the drop only
				// after it is pumped.
				n[1].Shutdown();
				Assert.Equal(NetworkInstanceStatus.NotStarted, n[1].Status);
				waitFor(() => n[0].Server.ConnectionCount == 1, n[0]);
				Assert.Contains($"Network.Server.Client disconnected: {bob}", n[0].LogHistory);
				Assert.DoesNotContain("Bob", n[0].Server.GetPlayerList());

				// The same instance can join again after Shutdown.
				n[1].JoinGame(IPAddress.Loopback, port);
				waitFor(() => n[1].Client.ConnectionCount == 2, n);
				n[0].Shutdown();
				// When the host stops, the client goes to ClientDisconnected with no connections
				// and an empty player list.
				waitFor(() => n[1].Status == NetworkInstanceStatus.ClientDisconnected && n[1].Client.ConnectionCount == 0, n[1]);
				Assert.Equal("", n[1].Client.GetPlayerList());
			}
			finally
			{
				n[0].Shutdown();
				n[1].Shutdown();
			}
		}

		[Fact]
		public void DedicatedServerIsFoundOnTheLanAndJoinedFromTheList()
		{
			var n = pair(out int port);
			try
			{
				n[0].StartDedicatedServer("Dedicated");
				Assert.Equal(NetworkInstanceStatus.DedicatedServerConnected, n[0].Status);
				int changes = 0;
				n[1].OnServerListChanged += () => changes++;
				n[1].DiscoverLocalGames();
				waitFor(() => n[1].ServerList.Count == 1, n);

				var found = n[1].ServerList[0];
				Assert.Equal("Dedicated", found.Servername);
				Assert.Equal(App, found.GameSettings);
				Assert.Equal(port, found.ExtIP.Port);
				// The list-changed event fires at least twice in one discovery that finds one
				// server.
				Assert.True(changes >= 2);
				Assert.Contains(n[0].LogHistory, l => l.StartsWith("Network.Server.Discovery request from: "));

				n[1].JoinGame(found.ExtIP);
				waitFor(() => n[1].Status == NetworkInstanceStatus.ClientConnected && n[0].Server.ConnectionCount == 1, n);
				// A dedicated server has no host player, so Bob's line comes first.
				Assert.Matches(@"^Bob .*: \d+ms", n[0].Server.GetPlayerList());
			}
			finally
			{
				n[0].Shutdown();
				n[1].Shutdown();
			}
		}

		[Fact]
		public void ObjectsAreCreatedUpdatedAndRemovedOnEverySide()
		{
			var n = pair(out int port);
			// Live is static and shared by all tests, so it is cleared before copies are counted.
			Counter.Live.Clear();
			try
			{
				n[0].StartListenServer("Alice's");
				n[1].JoinGame("127.0.0.1", port);
				waitFor(() => n[1].Client.ConnectionCount == 2, n);

				var made = new Counter { Value = 5 };
				n[0].Server.AddObject(made);
				// The one added object appears as three copies with the same UID and value, each
				// on a different peer, one of which is Bob's client.
				waitFor(() => Counter.Live.Count == 3, n);
				Assert.All(Counter.Live, c => Assert.Equal((made.UID, 5), (c.UID, c.Value)));
				Assert.Equal(3, Counter.Live.Select(c => c.Peer).Distinct().Count());

				var bobs = Counter.Live.Single(c => c.Peer == n[1].Client);
				bobs.Value = 7;
				// An update sent from a client's copy reaches the server's copy and the other
				// client's copy.
				bobs.SendFullUpdate();
				waitFor(() => Counter.Live.All(c => c.Value == 7), n);

				// Requesting a create by header makes a new object on all three peers, so the
				// count rises from 3 to 6.
				n[1].Client.RequestCreate(Counter.ClassHeader);
				waitFor(() => Counter.Live.Count == 6, n);
				// Removing Bob's copy removes the object's copies on every peer, leaving only the
				// three copies of the client-created object.
				n[1].Client.RequestRemove(bobs);
				waitFor(() => Counter.Live.Count == 3, n);
				Assert.DoesNotContain(Counter.Live, c => c.UID == made.UID);
				Assert.Equal(n[0].Server.ObjectCount, n[1].Client.ObjectCount);
			}
			finally
			{
				n[0].Shutdown();
				n[1].Shutdown();
			}
		}

		[Fact]
		public void OnlineServerListShowsARegisteredServerWhichGetsItsId()
		{
			var n = pair(out int port);
			try
			{
				using (var services = new Services())
				{
					n[0].StartDedicatedServer("Online");
					waitFor(() => n[0].Server.Info.ServerID != 0, n[0]);
					Assert.Contains(services.StandIn.Requests, r => r.StartsWith("master.gamelobby.example/serverlist.php?set=server&id=0&name=Online&game=ShenzhenTest"));

					n[1].DiscoverOnlineGames();
					waitFor(() => n[1].ServerList.Count == 1, n);
					var listed = n[1].ServerList[0];
					Assert.Equal((n[0].Server.Info.ServerID, "Online"), (listed.ID, listed.Servername));
					Assert.Equal(new IPEndPoint(IPAddress.Loopback, port), listed.ExtIP);
				}

				n[1].DiscoverOnlineGames();
				waitFor(() => n[1].LogHistory.Any(l => l.StartsWith("Network.Client.Request failed: http://master.gamelobby.example/serverlist.php?get=list")), n[1]);
				Assert.Single(n[1].ServerList);
			}
			finally
			{
				n[0].Shutdown();
				n[1].Shutdown();
			}
		}

		/// <summary>
		/// The optional type lets the caller read a private field declared on a base class, since
		/// GetField with these flags does not search private fields of base types.
		/// </summary>
		static T field<T>(object o, string name, Type type = null)
		{
			return (T)(type ?? o.GetType()).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
		}

		/// <summary>
		/// Finds the button with this caption across all submenus and calls OnUse directly. Single
		/// throws if the caption is missing or appears twice.
		/// </summary>
		static void use(Control menu, string caption)
		{
			var button = field<System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Control>>>(menu, "submenus", typeof(Control))
				.Values.SelectMany(c => c).OfType<TextControl>().Single(c => c.Text == caption);
			button.OnUse(new Point2(), button);
		}

		[Fact]
		public void NetworkControlHostsSearchesJoinsAndLeaves()
		{
			int port = Services.FreePort();
			var host = new NetworkInstanceControl(App, (ushort)port);
			var guest = new NetworkInstanceControl(new NetPeerConfiguration(App) { Port = port });
			Action pump = () => { host.Update(); guest.Update(); };
			using (var services = new Services())
			{
				field<TextBox>(host, "txtServerName").SetText("Hosted");
				use(host, "Start Server");
				// Right after start, the host's single connection is its own player.
				Services.WaitFor(() => host.Instance.Server.Info.ServerID != 0 && host.Instance.Server.ConnectionCount == 1, pump);
				Assert.Equal("Network: ListenServerConnected", field<TextControl>(host, "txtStatus").Text);
				Assert.Equal("Hosted", host.Instance.Server.Info.Name);
				string hostPlayer = field<TextBox>(host, "txtServerPlayerName").Text;

				field<TextBox>(guest, "txtPlayerName").SetText("Guest");
				field<TextBox>(guest, "txtJoinIP").SetText("127.0.0.1");
				use(guest, "Join IP");
				Services.WaitFor(() => host.Instance.Server.ConnectionCount == 2 && guest.Instance.Client.ConnectionCount == 2, pump);
				Assert.Equal("Network: ClientConnected", field<TextControl>(guest, "txtStatus").Text);
				Assert.Matches($@"{hostPlayer} .*: \d+ms", field<TextBox>(guest, "txtPlayerList").Text);
				Assert.Matches(@"Guest .*: \d+ms", field<TextBox>(host, "txtPlayerList").Text);
				Assert.Contains("Network.Client.Status changed: Connected", field<TextBox>(guest, "txtNetLog").Text);

				var games = field<Control>(guest, "gameList");
				// Reads the game list's child captions on each call, so polling sees rows as they
				// arrive.
				Func<string[]> rows = () => field<System.Collections.Generic.List<Control>>(games, "children", typeof(Control)).Cast<TextControl>().Select(r => r.Text).ToArray();
				use(guest, "Search LAN");
				Services.WaitFor(() => rows().Length == 1, pump);
				Assert.Matches($@"^Hosted: {App} \(.*:{port}\)$", rows()[0]);
				use(guest, "Search Online");
				Services.WaitFor(() => rows()[0].EndsWith($"(127.0.0.1:{port})"), pump);

				// The X button leaves the game, and the status is back to NotStarted immediately.
				use(guest, "X");
				Assert.Equal(NetworkInstanceStatus.NotStarted, guest.Instance.Status);
				Services.WaitFor(() => host.Instance.Server.ConnectionCount == 1, pump);
				use(host, "X");
				Assert.Equal(NetworkInstanceStatus.NotStarted, host.Instance.Status);
			}
		}

		[Fact]
		public void JoinIPWithABadOrEmptyAddressSaysSoAndStaysOnTheJoinPage()
		{
			using var page = new Ui.Page();
			var guest = new NetworkInstanceControl(App, (ushort)Services.FreePort());
			page.Add(guest, LayoutPositioning.TopLeft);
			guest.MoveToMenu("join");
			var menu = page.Root;
			try
			{
				// An unresolvable host name and an empty string are handled the same way: a
				// message box opens and the control stays on the join page.
				foreach (var address in new[] { "no.such.host.invalid", "" })
				{
					field<TextBox>(guest, "txtJoinIP").SetText(address);
					use(guest, "Join IP");
					Assert.Equal("join", guest.CurrentSubmenu);
					Assert.Equal(NetworkInstanceStatus.NotStarted, guest.Instance.Status);
					// The message box is the page root's first child, and clicking Ok removes it.
					var box = menu[0];
					Ui.Find(box, "Invalid IP adress!");
					Ui.Click(Ui.Find(box, "Ok"));
					Assert.DoesNotContain(box, menu);
				}
			}
			finally
			{
				guest.Instance.Shutdown();
			}
		}

		[Fact]
		public void MetricsReachTheServiceAndComeBack()
		{
			var log = new System.Collections.Generic.List<string>();
			var stats = new System.Collections.Generic.List<MetricStatistic>();
			var events = new System.Collections.Generic.List<MetricEvent>();
			// The Metrics callbacks are static, so these lists capture whatever any metrics call
			// reports during the test.
			Metrics.OnLog = log.Add;
			Metrics.OnStatisticRecieved = stats.Add;
			Metrics.OnEventListRecieved = events.AddRange;
			var component = new Metrics.Component(null, "Shenzhen", "http://master.metrics.example/metrics.php");
			// The metrics component's work is driven by this Update call, which WaitFor pumps.
			Action pump = () => component.Update(null);

			using (var services = new Services())
			{
				Metrics.Call(StandardMetrics.PlayerStart, 1, "bob", true, "1.2.3.4 Unix 6");
				Metrics.Call("Garbage", 2, "bob");
				Services.WaitFor(() => log.Count == 2, pump);
				Assert.Equal("master.metrics.example/metrics.php?game=Shenzhen&name=PlayerStart&value=1&event=1&data=1.2.3.4%20Unix%206&user=bob", services.StandIn.Requests[0]);
				Assert.Equal("Metric.worker: {\"ID\":2,\"Game\":\"Shenzhen\",\"User\":\"bob\",\"Name\":\"Garbage\",\"Value\":2}", log[1]);

				Metrics.GetStatistic("Garbage", "bob");
				Metrics.GetEvent("PlayerStart", "bob", 5);
				Services.WaitFor(() => stats.Count == 1 && events.Count == 1, pump);
				Assert.Equal(("bob", "Garbage", 2), (stats[0].User, stats[0].Name, stats[0].Value));
				Assert.Equal(("PlayerStart", 1, "1.2.3.4 Unix 6"), (events[0].Name, events[0].Value, events[0].Data));
				Assert.Equal(DateTime.Today, events[0].Date.Date);

				Assert.Equal(IPAddress.Loopback, prirotra.Tools.Net.GetExternalIP(2000));
			}

			log.Clear();
			Metrics.Call("Garbage", 1, "bob");
			Metrics.GetStatistic("Garbage", "bob");
			Services.WaitFor(() => log.Count == 2, pump);
			Assert.Contains(log, l => l.StartsWith("Request failed: http://master.metrics.example/metrics.php?game=Shenzhen&name=Garbage"));
			Assert.Contains(log, l => l.StartsWith("Metrics.statLinker: Request failed: "));
			// A failed statistic request logs the failure and adds nothing to stats.
			Assert.Single(stats);
			// With the services unreachable, GetExternalIP throws a plain Exception carrying this
			// message.
			Assert.Equal("Error recieving external IP adress.", Assert.Throws<Exception>(() => prirotra.Tools.Net.GetExternalIP(2000)).Message);
		}
	}
}
