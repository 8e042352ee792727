/*
 * Plays the game on the shared test host by feeding key events and stepping frames. It checks the
 * menu, lobby, worker actions, stations, orders, HUD, pause, game over and highscores. The fields
 * capture the HUD visibility, player name, focused control and 2D camera when a test begins.
 * Dispose returns to the menu and restores them, because every test drives the same game instance.
 * Round starts a match through Master.Start, Stand and Give set positions directly to skip
 * walking, and Press holds a key for some frames before releasing it. Tests that reach the
 * highscore server run inside Services and wait on the requests it records.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra;
using prirotra.Interface;
using prirotra.Tools;
using SDL2;
using Xunit;
using K = SDL2.SDL.SDL_Keycode;
using Info = prirotra.Interface.LocalLobbyControl<Shenzhen.PlayerCmd>.PlayerInfo;

namespace Shenzhen.Tests
{
	/// <summary>
	/// The game's jobs, played on the shared test host (which is the game) with keyboard events.
	/// </summary>
	public class GameFlowTests : IDisposable
	{
		static TestGame G => TestGame.Instance;
		static World W => G.World;

		/// <summary>
		/// xUnit builds a fresh instance for each test, so these values are what that particular
		/// test found.
		/// </summary>
		readonly bool hud = G.Frames.Default.Interface.Visible;
		readonly string name = Profile.GetName(0);
		readonly Control focus = Control.FocusedControl;
		readonly Vector2 camera = G.Frames.Default.Camera2D.Position;
		readonly float zoom = G.Frames.Default.Camera2D.Zoom;

		/// <summary>Leaves the shared game as the test found it: menu at its root, no round, not paused.</summary>
		public void Dispose()
		{
			ToMenu();
			Master.Unpause();
			Profile.SetName(name, 0);
			// The menu's name box is reset along with the profile, so the two agree.
			G.DefaultMenu.OfType<TextBox>().Single().SetText(name);
			focus?.Focus();
			G.Frames.Default.Interface.Visible = hud;
			G.Frames.Default.Camera2D.Position = camera;
			G.Frames.Default.Camera2D.Zoom = zoom;
			// One frame applies the restored state before the next test runs.
			Run();
		}

		/// <summary>Runs frames without drawing them (the jobs only need the updates).</summary>
		static void Run(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
			{
				// SuppressDraw covers a single frame, so it is called before every Step.
				G.SuppressDraw();
				G.Step();
			}
		}

		/// <summary>
		/// The key is held for hold frames and then released for one more frame, so each Press
		/// costs hold + 1 frames.
		/// </summary>
		static void Press(K key, int hold = 1)
		{
			G.Key(key, true);
			Run(hold);
			G.Key(key, false);
			Run();
		}

		/// <summary>
		/// Takes the first text control with that exact text and throws if there is none.
		/// </summary>
		static TextControl Button(Control parent, string text) => parent.OfType<TextControl>().First(c => c.Text == text);
		/// <summary>
		/// Calls the control's use handler directly, passing the control itself as the second
		/// argument.
		/// </summary>
		static void Use(Control c) => c.OnUse(Point2.Zero, c);

		static void ToMenu()
		{
			// Only a running world is exited; the clock is unpaused either way so that the menu
			// frame runs.
			if (W.Enabled)
				Master.ExitToMenu();
			G.GTime.Paused = false;
			G.DefaultMenu.MoveToMenu();
			Run();
		}

		/// <summary>A round for the keyboard player and pads One.. as the lobby starts it.</summary>
		static Player Round(int players = 1)
		{
			ToMenu();
			// Player i gets input map i and the name P0, P1 and so on; map 0 is the keyboard
			// player returned as W.Players[0].
			Master.Start(Enumerable.Range(0, players).Select(i => new Info(Master.InputMaps[i], "P" + i)).ToArray());
			Run();
			return W.Players[0];
		}

		/// <summary>Puts the player on the floor and turns it to face (dx, dy) for one frame.</summary>
		static void Stand(Player p, float x, float y, K face)
		{
			p.Position = new Vector2(x, y);
			Press(face);
			// Holding the facing key also moves the player, so the position is set again after the
			// press to leave only the turn.
			p.Position = new Vector2(x, y);
		}

		/// <summary>Stands in front of the station at x (counter row) facing it.</summary>
		static void AtStation(Player p, int stationX) => Stand(p, stationX + 2, 290, K.SDLK_s);

		/// <summary>Lays a new item on the floor at a free spot and has the player take it.</summary>
		static Ingredient Give(Player p, IType type)
		{
			// Stands at (600, 150) facing S, places the item in the player's selection box and
			// picks it up with Z. TryPlace must succeed, so that spot has to be free.
			Stand(p, 600, 150, K.SDLK_s);
			var item = new Ingredient(type);
			W.Add(item);
			Assert.True(W.TryPlace(item, p.SelBox));
			Press(K.SDLK_z);
			Assert.Same(item, p.HeldItem);
			return item;
		}

		static LocalLobbyControl<PlayerCmd> Lobby()
		{
			ToMenu();
			Use(Button(G.DefaultMenu, "Play"));
			var lobby = G.DefaultMenu.OfType<LocalLobbyControl<PlayerCmd>>().Single();
			// Every player box is emptied so the joining in each test starts from nobody.
			foreach (var box in lobby.OfType<LocalLobbyControl<PlayerCmd>.PlayerBox>())
				box.SetPlayer(null);
			return lobby;
		}

		[Fact]
		public void BootShowsTheMenuWithLogoAndFonts()
		{
			ToMenu();
			Assert.True(G.DefaultMenu.Visible);
			Assert.NotNull(G.DefaultFont);
			Assert.NotNull(G.DefaultMenu.First(c => c.BGTexturePath == "Textures/logo").BGTexture);
			// The name TextBox also has a use handler, so it is excluded to keep only the four
			// buttons.
			var buttons = G.DefaultMenu.OfType<TextControl>().Where(c => c.OnUse != null && !(c is TextBox)).ToList();
			Assert.Equal(new[] { "Exit", "Global Highscores", "Play", "Tutorial" }, buttons.Select(c => c.Text).OrderBy(s => s));
			// Four distinct Y values means each button sits on its own row.
			Assert.Equal(4, buttons.Select(c => c.Position.Y).Distinct().Count());
			Assert.Equal(5, W.PlayerStarts.Count);
			Assert.False(W.Enabled);
		}

		[Fact]
		public void PlayerNameFromTheMenuBoxAndF2()
		{
			ToMenu();
			var box = G.DefaultMenu.OfType<TextBox>().Single();
			box.Focus();
			// The box is cleared first so that typing gives exactly "Ann".
			box.SetText("");
			G.Type("Ann");
			Run();
			// Moving focus off the box is what stores the typed name in the profile.
			Button(G.DefaultMenu, "Play").Focus();
			Assert.Equal("Ann", Profile.GetName(0));
			// With a single player slot, F2 opens the editor straight on player 0's name; Return
			// stores it.
			Press(K.SDLK_F2);
			G.Type("Bea");
			Run();
			Press(K.SDLK_RETURN);
			Assert.Equal("Bea", Profile.GetName(0));
		}

		[Fact]
		public void TutorialAndBack()
		{
			ToMenu();
			Use(Button(G.DefaultMenu, "Tutorial"));
			Assert.Equal("tutorial", G.DefaultMenu.CurrentSubmenu);
			Assert.NotNull(G.DefaultMenu.First(c => c.BGTexturePath == "Textures/tutorial").BGTexture);
			Use(Button(G.DefaultMenu, "Back"));
			Assert.Null(G.DefaultMenu.CurrentSubmenu);
		}

		[Fact]
		public void LobbyJoinReadyLeaveAndStartAlone()
		{
			var lobby = Lobby();
			// X steps forward and C steps back: join, ready, unready, leave, which takes the count
			// from 1 back to 0.
			Press(K.SDLK_x);
			Assert.Equal(1, lobby.JoinedPlayers);
			Press(K.SDLK_x);
			Assert.True(lobby.CanStartGame);
			Press(K.SDLK_c);
			Assert.False(lobby.CanStartGame);
			Press(K.SDLK_c);
			Assert.Equal(0, lobby.JoinedPlayers);
			Press(K.SDLK_x);
			Press(K.SDLK_x);
			Use(Button(lobby, "Start"));
			Assert.True(W.Enabled);
			Assert.Single(W.Players);
			Assert.False(G.DefaultMenu.Visible);
		}

		[Fact]
		public void LobbyStartsATeamAtItsStartsWithOwnSprites()
		{
			var lobby = Lobby();
			Press(K.SDLK_x);
			Press(K.SDLK_x);
			var pad = lobby.OfType<LocalLobbyControl<PlayerCmd>.PlayerBox>().First(b => !b.HasPlayer);
			// A second box takes input map 1; until it readies too, the lobby cannot start.
			pad.SetPlayer(Master.InputMaps[1]);
			Assert.False(lobby.CanStartGame);
			pad.ReadyUp();
			Use(Button(lobby, "Start"));
			Assert.Equal(2, W.Players.Count);
			// Player 1 is placed at start 1, and each player gets a different sprite.
			Assert.Equal(W.PlayerStarts[1].Position, W.Players[1].Position);
			Assert.Equal("Textures/char5", W.Players[0].Sprite.TexturePath);
			Assert.Equal("Textures/char1", W.Players[1].Sprite.TexturePath);
		}

		[Fact]
		public void WorkerWalksTakesAndPlacesOnBeltFloorAndStation()
		{
			var p = Round();
			float x = p.Position.X;
			Press(K.SDLK_d, 20);
			// Twenty frames holding D carry the player more than 10 units to the right.
			Assert.True(p.Position.X > x + 10);

			var item = Give(p, IType.Metal);
			// Facing W at (598, 64) puts the belt in reach, and dropping the item there gives it a
			// belt index of 0 or more.
			Stand(p, 598, 64, K.SDLK_w);
			Press(K.SDLK_z);
			Assert.True(item.BeltIndex >= 0);
			x = item.Position.X;
			Run(10);
			// Ten frames move the belt item about 4 units, roughly 0.4 per frame.
			Assert.InRange(item.Position.X - x, 3.9f, 4.1f);
			Press(K.SDLK_z);
			Assert.Same(item, p.HeldItem);
			// -1 marks an item that is off the belt.
			Assert.Equal(-1, item.BeltIndex);

			// At (118, 100) the drop lands on the floor with no station, and Z there picks the
			// item back up.
			Stand(p, 118, 100, K.SDLK_s);
			Press(K.SDLK_z);
			Assert.Null(p.HeldItem);
			Assert.Null(item.Station);
			Press(K.SDLK_z);
			Assert.Same(item, p.HeldItem);

			// The station at x 384 is a table: Z lays the item on it and Z again takes it back,
			// leaving the table empty.
			AtStation(p, 384);
			Press(K.SDLK_z);
			Assert.Equal(StationType.Table, item.Station.Type);
			Assert.Same(item, item.Station.Item);
			var table = item.Station;
			Press(K.SDLK_z);
			Assert.Same(item, p.HeldItem);
			Assert.Null(table.Item);
		}

		[Fact]
		public void PartsStackIntoAProductButNotWithADuplicate()
		{
			var p = Round();
			// The chipset is dropped on the floor and the first LCD stacks onto it. The duplicate
			// LCD is refused and stays in hand, as the next assert shows.
			foreach (var part in new[] { IType.Chipset_, IType.LCD, IType.LCD })
			{
				Give(p, part);
				Stand(p, 118, 100, K.SDLK_s);
				Press(K.SDLK_z);
			}
			Assert.Equal(IType.LCD, p.HeldItem.Type);
			// The spare LCD is put down elsewhere to free the hand. The battery then completes the
			// stack, and the following Z picks up the finished Phone.
			Stand(p, 300, 100, K.SDLK_s);
			Press(K.SDLK_z);
			Give(p, IType.Battery);
			Stand(p, 118, 100, K.SDLK_s);
			Press(K.SDLK_z);
			Press(K.SDLK_z);
			Assert.Equal(IType.Phone, p.HeldItem.Type);
		}

		/// <summary>Presses Use at the given frames after the first press started the station.</summary>
		static void Work(params int[] frames)
		{
			// The first press starts the station, and each later press lands at the given frame
			// counted from that start. Every Press costs two frames, so now moves to f + 2. For
			// example, Work(27, 94) presses, runs 25 frames, presses (now 29), runs 65 frames and
			// presses again.
			Press(K.SDLK_x);
			int now = 2;
			foreach (int f in frames)
			{
				Run(f - now);
				Press(K.SDLK_x);
				now = f + 2;
			}
		}

		[Fact]
		public void StationMinigameMakesThePartOrGarbage()
		{
			var p = Round();
			var fabric = Give(p, IType.Fabric);
			AtStation(p, 64);
			Press(K.SDLK_z);
			// Four presses 67 frames apart finish the fabric minigame, turning Fabric into Fabric_
			// and leaving the station no longer in use.
			Work(27, 27 + 67, 27 + 134, 27 + 201);
			Assert.Equal(IType.Fabric_, fabric.Type);
			Assert.False(fabric.Station.Using);

			var spoilt = Give(p, IType.LED);
			AtStation(p, 128);
			Press(K.SDLK_z);
			// A single press at frame 5 spoils the LED into Garbage.
			Work(5);
			Assert.Equal(IType.Garbage, spoilt.Type);
		}

		[Fact]
		public void PackedProductDeliveredFillsAnOrderAndTrashTakesTheRest()
		{
			var p = Round();
			var order = Master.Orders[0];
			Assert.Equal(IType.PackedCap, order.Type);
			var box = Give(p, IType.BoxedCap);
			AtStation(p, 320);
			Press(K.SDLK_z);
			// Two timed presses at the station at 320 pack the BoxedCap, and the following Z takes
			// it back into the hand.
			Work(86, 186);
			Assert.Equal(IType.PackedCap, box.Type);
			Press(K.SDLK_z);
			AtStation(p, 576);
			// Read before delivery: while this is the only order, the expected score includes a
			// bonus of half the order's score.
			int bonus = Master.Orders.Count == 1 ? order.Score / 2 : 0;
			Press(K.SDLK_z);
			Assert.Null(p.HeldItem);
			Assert.DoesNotContain(order, Master.Orders);
			Assert.Equal(order.Score + bonus, Master.Score);
			// The score counts cents and is shown divided by 100 with two decimals; 1250 would
			// read "Earnings: $12.50".
			Assert.Contains("Earnings: $" + (Master.Score / 100f).ToString("0.00"), Master.InterfaceString);

			var junk = Give(p, IType.Garbage);
			// The station at 672 takes garbage: the hand empties, and a second Z there takes
			// nothing back.
			AtStation(p, 672);
			Press(K.SDLK_z);
			Assert.Null(p.HeldItem);
			Press(K.SDLK_z);
			Assert.Null(p.HeldItem);
		}

		[Fact]
		public void HudShowsOrdersEarningsRatingAndClock()
		{
			Round();
			Run();
			Assert.Single(Master.Orders);
			Assert.Equal("Seller Rating: 3", Master.InterfaceString2);
			// Failing an order lowers the seller rating by one, from 3 to 2.
			Master.FailOrder(Master.Orders[0]);
			Assert.Equal("Seller Rating: 2", Master.InterfaceString2);
			Assert.StartsWith("Name: " + Profile.GetName(), Master.InterfaceString);
			var hud = Draw(() => W.DrawInterface(G.Frames.Default));
			Assert.Contains(hud, c => c == Color.LightGreen);
		}

		static Color[] Draw(Action draw)
		{
			// Draws into an offscreen target of the game's size cleared to transparent, then
			// restores the back buffer. Pixels are read row by row, so (x, y) sits at y *
			// GameWidth + x.
			using (var rt = new RenderTarget2D(G.GraphicsDevice, Screen.GameWidth, Screen.GameHeight))
			{
				G.GraphicsDevice.SetRenderTarget(rt);
				G.GraphicsDevice.Clear(Color.Transparent);
				draw();
				G.GraphicsDevice.SetRenderTarget(null);
				var data = new Color[rt.Width * rt.Height];
				rt.GetData(data);
				return data;
			}
		}

		[Fact]
		public void HoldingHelpShowsTheOverlayAndHoldsTheGame()
		{
			var p = Round();
			// Holding C for three frames shows the help overlay and pauses game time; releasing it
			// for three frames lifts both.
			G.Key(K.SDLK_c, true);
			Run(3);
			Assert.True(p.Help);
			Assert.True(G.GTime.Paused);
			G.Key(K.SDLK_c, false);
			Run(3);
			Assert.False(p.Help);
			Assert.False(G.GTime.Paused);
		}

		[Fact]
		public void PauseResumeAndQuit()
		{
			Round();
			Press(K.SDLK_ESCAPE);
			var ui = G.Frames.Default.Interface;
			// Escape opens the pause submenu and stops game time until Resume.
			Assert.Equal("pause", ui.CurrentSubmenu);
			Assert.True(G.GTime.Paused);
			Use(Button(ui, "Resume"));
			Run();
			Assert.Null(ui.CurrentSubmenu);
			Assert.False(G.GTime.Paused);
			Press(K.SDLK_ESCAPE);
			Use(Button(ui, "Quit"));
			Assert.Equal("gameover", ui.CurrentSubmenu);
		}

		[Fact]
		public void GameOverBreaksDownEarningsAndSubmitsTheScore()
		{
			using (var services = new Services())
			{
				// Read before the round, so that the expected record is the larger of this value
				// and the round's score.
				int best = G.Highscore.StatPersonalBest.Score;
				var p = Round(2);
				Give(p, IType.PackedCap);
				AtStation(p, 576);
				Press(K.SDLK_z);
				// Failed orders drain HP until the game ends.
				while (Master.HP > 0)
					Master.FailOrder(new Order(W, IType.PackedCap, 1, 1));
				Assert.Equal("gameover", G.Frames.Default.Interface.CurrentSubmenu);
				Assert.StartsWith("$" + (Master.Score / 100f).ToString("0.00") + "  Company Earnings", Master.GameOverText);
				var pb = G.Highscore.StatPersonalBest;
				Assert.Equal(Math.Max(best, Master.Score), pb.Score);
				// Steps frames until the server has seen a submit carrying this score and mode=2,
				// the two-player team from Round(2).
				Services.WaitFor(() => services.StandIn.Requests.Any(r => r.Contains("submit.php") && r.Contains("score=" + Master.Score + "&") && r.EndsWith("mode=2")), () => Run());
				var screen = Draw(() => W.DrawInterface(G.Frames.Default));
				// The record line is drawn centred in orange at twice the font size, in dollars. A download
				// begun before the submission may have put the server's record in place meanwhile.
				var drawn = G.Highscore.StatPersonalBest;
				// The expected width of the record line at twice the font size, worked out from
				// whichever record is in place now.
				float width = 2 * G.DefaultFont.MeasureString($"Personal record ${drawn.Score / 100d:0.00} ({drawn.Date:dd/MM/yy H:mm:ss})").X;
				// Collects every column with an orange pixel in rows 480 to 519.
				var xs = Enumerable.Range(0, Screen.GameWidth).Where(x => Enumerable.Range(480, 40).Any(y => screen[y * Screen.GameWidth + x] == Color.Orange)).ToList();
				// The span of those columns must lie between 20 pixels under and 4 pixels over the
				// expected width.
				Assert.InRange(xs.Max() - xs.Min(), width - 20, width + 4);
			}
		}

		[Fact]
		public void RetryRestartsTheTeamWithNothingLeftOver()
		{
			var p = Round(2);
			var left = Give(p, IType.Metal);
			AtStation(p, 384);
			Press(K.SDLK_z);
			var table = left.Station;
			var onBelt = Give(p, IType.Lens);
			Stand(p, 598, 64, K.SDLK_w);
			Press(K.SDLK_z);
			Master.EndGame();
			// Retry is used only after more than a second of real time has passed since the game
			// ended.
			Thread.Sleep(1100);
			Use(Button(G.Frames.Default.Interface, "Retry"));
			// Retry keeps both players and empties the table. The old belt item no longer moves,
			// and it cannot be picked up where it lay.
			Assert.Equal(2, W.Players.Count);
			Assert.Null(table.Item);
			float x = onBelt.Position.X;
			Run(5);
			Assert.Equal(x, onBelt.Position.X);
			Assert.NotSame(onBelt, W.TryPickup(onBelt.BoundingBox));
		}

		[Fact]
		public void ExitFromGameOverReturnsToTheMenu()
		{
			Round();
			Master.EndGame();
			Thread.Sleep(1100);
			Use(Button(G.Frames.Default.Interface, "Exit"));
			Assert.True(G.DefaultMenu.Visible);
			Assert.False(W.Enabled);
			Assert.Null(G.DefaultMenu.CurrentSubmenu);
		}

		[Fact]
		public void GlobalHighscoresListEachTeamSizeFromTheServer()
		{
			using (var services = new Services())
			{
				// Fifteen one-player scores plus one three-player score make sixteen entries once
				// the list is fetched, which is what the wait below counts on.
				for (int i = 0; i < 15; i++)
					G.Highscore.SubmitScore(10000 + i, TimeSpan.FromSeconds(60), 1);
				G.Highscore.SubmitScore(500, TimeSpan.FromSeconds(60), 3);
				ToMenu();
				// Submissions must finish before the list is opened, or the fetch could miss them.
				Services.WaitFor(() => G.Highscore.SubmitStatus == HighscoreSubmitStatus.Idle, () => Run());
				Use(Button(G.DefaultMenu, "Global Highscores"));
				Assert.Equal("highscores", G.DefaultMenu.CurrentSubmenu);
				Services.WaitFor(() => G.Highscore.Status == HighscoreStatus.Updated && G.Highscore.StatHighscoreList.Count >= 16, () => Run());
				var column = Draw(() =>
				{
					G.sb.Begin();
					World.drawHSList(3, new Vector2(10, 10), 10, 1);
					G.sb.End();
				});
				Assert.Contains(column, c => c == Color.White);
				Use(Button(G.DefaultMenu, "Back"));
				Assert.Null(G.DefaultMenu.CurrentSubmenu);
			}
		}
	}
}
