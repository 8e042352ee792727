/*
 * Sets up the game shell at a 1280x720 base size. In initialize it adds the Master and World
 * components from level files, sends a start metric, creates the highscore client, and builds the
 * main, highscores, tutorial, lobby, pause and game-over menus. The menu buttons call into Master
 * and World, so both components are created before any button is built. LoadContent adds a bloom
 * post-process and turns off audio. drawMenu draws five highscore tables, one for each player
 * count, while the highscores submenu is showing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using prirotra;
using prirotra.Tools;
using UI = prirotra.Interface;
using Network = prirotra.Network;

namespace Shenzhen
{
	class ShenzhenGame : GameBase
	{
		public World World { get; private set; }
		public Highscore Highscore { get; private set; }

		public ShenzhenGame()
			: base(null, 1280, 720)
		{
		}

		protected override void initialize()
		{
			Screen.Resizable = true;
			Screen.ScalingMode = ScalingMode.Scale;
			Sampler = SamplerState.PointClamp;
			// Master is added first, and the background, menu colours and lobby input maps below
			// read values from it.
			GComponents.Add(new Master(this, "Data/Levels/shenzhen.oep"));
			GComponents.Add(World = new World(this, "Data/Levels/factory2.oel"));

			// ext starts as the text "null" so the metric still gets a string if the IP lookup
			// throws. The OS version is then appended after a space.
			string ext = "null";
			try {
				ext = prirotra.Tools.Net.GetExternalIP(1800).ToString();
			} catch { Logger.Warning("Error fetching external IP");  }
			try {
				ext += " " + Environment.OSVersion;
			} catch { Logger.Warning("Error fetching OS"); }
			// Sends one PlayerStart metric with the first profile's name and the IP/OS string.
			Network.Metrics.Call(Network.StandardMetrics.PlayerStart, 1, Profile.GetName(0), true, ext);

			GComponents.Add(Highscore = new Highscore(this, Name, 1, "http://highscores.example/"));
			Highscore.FetchCount = 100;
			// The default list and statistics drawing are off; drawMenu draws the lists and calls
			// DrawStatisticsOverlay itself.
			Highscore.DrawDefaultHighscoreList = false;
			Highscore.DrawDefaultStatistics = false;
			ClearBGColor = Master.Background;

			DefaultMenu.Style.ForeColor = Master.PaleRed;
			DefaultMenu.Style.BackColor = Master.Black;
			DefaultMenu.Style.HighlightColor = Master.OffWhite;
			DefaultMenu.Style.HoverColor = Master.OffWhite;
			DefaultMenu.Style.UseColor = Master.OffWhite;
			DefaultMenu.Style.DisabledColor = Master.DarkRed;
			// The logo is centred by taking half its width off the screen centre; with a game
			// width of 1280 that is 640 - 512 = 128.
			int logoW = 1024;
			int logoH = 372;
			var tb = UI.Control.CreateTextBox(Profile.GetName(0), 150, 30);
			// When the box loses focus, its text is saved to profile 0 and then read back, so the
			// box shows the name that SetName stored.
			tb.OnFocusLost += () => {
				Profile.SetName(tb.Text, 0);
				tb.SetText(Profile.GetName(0));
			};
			DefaultMenu.Add(UI.Control.CreateImage("Textures/logo", logoW, logoH),
				new Point2(Screen.GameWidth / 2 - logoW / 2, 10));
			DefaultMenu.Add(tb, UI.LayoutPositioning.NewRowBelowLastCenter);
			
			// Each of these navigation buttons also turns off the highscore message overlay before
			// switching submenu.
			DefaultMenu.Add(UI.Control.CreateButton("Tutorial", new UI.UseEvent((p, s) => {
				DefaultMenu.MoveToMenu("tutorial");
				Highscore.DrawDefaultMessageOverlay = false;
			}), 150, 30), UI.LayoutPositioning.NewRowBelowLastCenter);
			DefaultMenu.Add(UI.Control.CreateButton("Play", new UI.UseEvent((p, s) => {
				DefaultMenu.MoveToMenu("lobby");
				Highscore.DrawDefaultMessageOverlay = false;
			}), 150, 30), UI.LayoutPositioning.NewRowBelowLastCenter);
			DefaultMenu.Add(UI.Control.CreateButton("Global Highscores", new UI.UseEvent((p, s) => {
				// A fresh fetch is requested before the highscores submenu opens.
				Highscore.Refresh();
				DefaultMenu.MoveToMenu("highscores");
				Highscore.DrawDefaultMessageOverlay = false;
			}), 150, 30), UI.LayoutPositioning.NewRowBelowLastCenter);
			DefaultMenu.Add(UI.Control.CreateButton("Exit", new UI.UseEvent((p, s) => {
				Exit();
			}), 150, 30), UI.LayoutPositioning.NewRowBelowLastCenter);
			DefaultMenu.Add(UI.Control.CreateLabel("Created in 48h by studio.example for Ludum Dare 37", UI.HAlign.Center, UI.VAlign.Top, 400, 30),
				UI.LayoutPositioning.BottomCenter);
			DefaultMenu.Add("highscores", UI.Control.CreateImage("Textures/logo", logoW, logoH),
				new Point2(Screen.GameWidth / 2 - logoW / 2, 10));
			DefaultMenu.Add("highscores", UI.Control.CreateButton("Back", new UI.UseEvent((p, s) => {
				DefaultMenu.MenuMoveBack();
			}), 150, 30), UI.LayoutPositioning.BottomCenter, 0, -80);
			DefaultMenu.Add("tutorial", UI.Control.CreateImage("Textures/tutorial", 1280, 720),
				UI.LayoutPositioning.Center);
			DefaultMenu.Add("tutorial", UI.Control.CreateButton("Back", new UI.UseEvent((p, s) => {
				DefaultMenu.MenuMoveBack();
			}), 150, 30), UI.LayoutPositioning.BottomLeft);
			// OnStart passes its argument straight to Master.Start, which begins the game for the
			// lobby's players.
			var LobbyCtrl = new UI.LocalLobbyControl<PlayerCmd>(5, 1, Master.InputMaps, PlayerCmd.Use, PlayerCmd.Help);
			LobbyCtrl.OnStart += (a) => {
				Master.Start(a);
			};
			DefaultMenu.Add("lobby", LobbyCtrl, UI.LayoutPositioning.Center);

			// The pause submenu lives on the default frame's interface, not on the main menu.
			Frames.Default.Interface.Add("pause", UI.Control.CreateLabel("Paused"), UI.LayoutPositioning.Center);
			Frames.Default.Interface.Add("pause", UI.Control.CreateButton("Resume", new UI.UseEvent((p, s) => {
				Master.Unpause();
			}), 150, 30), UI.LayoutPositioning.NewRowBelowLastCenter);
			Frames.Default.Interface.Add("pause", UI.Control.CreateButton("Quit", new UI.UseEvent((p, s) => {
				Master.EndGame();
			}), 150, 30), UI.LayoutPositioning.NewRowBelowLastCenter);
			// Retry is stored in Master.GameOverControl. Both game-over buttons ignore presses
			// within one second of Master.LastGameOver: a press 0.4 s after is dropped, while one
			// 1.2 s after goes through. Retry ends the World before restarting with
			// Master.LastPlayers.
			Master.GameOverControl = UI.Control.CreateButton("Retry", new UI.UseEvent((p, s) => {
				if (DateTime.Now - TimeSpan.FromSeconds(1.0) < Master.LastGameOver)
					return;
				World.End();
				Master.Start(Master.LastPlayers);
			}), 150, 30);
			Frames.Default.Interface.Add("gameover", Master.GameOverControl, UI.LayoutPositioning.Center, 300, 200);
			Frames.Default.Interface.Add("gameover", UI.Control.CreateButton("Exit", new UI.UseEvent((p, s) => {
				if (DateTime.Now - TimeSpan.FromSeconds(1.0) < Master.LastGameOver)
					return;
				Master.ExitToMenu();
			}), 150, 30), UI.LayoutPositioning.Center, -300, 200);
			base.initialize();
		}

		protected override void LoadContent()
		{
			base.LoadContent();
			// The bloom hook is attached after the base has loaded its content.
			PostProcessing += (t) => { Shaders.ApplyBloom(t, Shaders.BloomPreset.StrongSat); };
			Audio.MasterEnabled = false;
		}

		protected override void update(GTime gt)
		{
			base.update(gt);
		}

		protected override void drawMenu()
		{
			// Draws five columns for 1 to 5 players. Each title sits at y 400, and its list of up
			// to 10 entries sits 20 below, at y 420. yoff then steps back up 20 and xoff moves
			// right 240, giving x positions of 50, 290, 530, 770 and 1010.
			if (DefaultMenu.CurrentSubmenu == "highscores") {
				sb.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null);
				int xoff = 50;
				int yoff = 400;
				Color c = Color.Yellow;
				int yoffd = 20;
				int yoffInc = -20;
				int xoffInc = 240;
				int border = 1;
				int list = 10;
				Draw2D.DrawStringWithBorder(sb, DefaultFont, "Global Highscores - 1 Player", new Vector2(xoff, yoff), c, Color.Black,
					false, border);
				yoff += yoffd;
				World.drawHSList(1, new Vector2(xoff, yoff), list, border);
				yoff += yoffInc;
				xoff += xoffInc;
				Draw2D.DrawStringWithBorder(sb, DefaultFont, "Global Highscores - 2 Players", new Vector2(xoff, yoff), c, Color.Black,
					false, border);
				yoff += yoffd;
				World.drawHSList(2, new Vector2(xoff, yoff), list, border);
				yoff += yoffInc;
				xoff += xoffInc;
				Draw2D.DrawStringWithBorder(sb, DefaultFont, "Global Highscores - 3 Players", new Vector2(xoff, yoff), c, Color.Black,
					false, border);
				yoff += yoffd;
				World.drawHSList(3, new Vector2(xoff, yoff), list, border);
				yoff += yoffInc;
				xoff += xoffInc;
				Draw2D.DrawStringWithBorder(sb, DefaultFont, "Global Highscores - 4 Players", new Vector2(xoff, yoff), c, Color.Black,
					false, border);
				yoff += yoffd;
				World.drawHSList(4, new Vector2(xoff, yoff), list, border);
				yoff += yoffInc;
				xoff += xoffInc;
				Draw2D.DrawStringWithBorder(sb, DefaultFont, "Global Highscores - 5 Players", new Vector2(xoff, yoff), c, Color.Black,
					false, border);
				yoff += yoffd;
				World.drawHSList(5, new Vector2(xoff, yoff), list, border);

				// The statistics overlay is drawn below the tables, inside the same sprite batch.
				Highscore.DrawStatisticsOverlay(new Vector2(30, 620), Color.White, Color.Black, 1f, null);
				sb.End();
			}
			// The base menu is drawn after this batch ends, so it draws after the tables.
			base.drawMenu();
		}

		/// <summary>
		/// draw2D and drawFinal only call the base versions.
		/// </summary>
		protected override void draw2D(Frame frame, SpriteBatch sb)
		{
			base.draw2D(frame, sb);
		}

		protected override void drawFinal()
		{
			base.drawFinal();
		}
	}
}
