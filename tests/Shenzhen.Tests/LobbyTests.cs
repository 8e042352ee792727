/*
 * Tests that drive a local lobby control with simulated key presses on a UI page. Each player slot
 * gets a keyboard input map that binds one key to Join and one to Back. The tests check joining,
 * readying, backing out, the guard on Start, and a map that has neither command.
 */
using Microsoft.Xna.Framework.Input;
using prirotra;
using prirotra.Interface;
using Xunit;
using static SDL2.SDL.SDL_Keycode;

namespace Shenzhen.Tests
{
	public class LobbyTests
	{
		public enum Cmd { Join, Back, Fire }

		/// <summary>
		/// Builds one player's map from a new scheme with a Join key and a Back key; Fire is left
		/// unbound.
		/// </summary>
		static InputScheme<Cmd>.InputMap map(Keys join, Keys back)
		{
			var scheme = new InputScheme<Cmd>();
			scheme.AddMapping(Cmd.Join, join);
			scheme.AddMapping(Cmd.Back, back);
			return scheme.CreateInput(PlayerIndexExt.Keyboard);
		}

		[Fact]
		public void PlayersJoinReadyUpLeaveAndStart()
		{
			using var menu = new Ui.Page();
			var maps = new[] { map(Keys.J, Keys.K), map(Keys.U, Keys.I) };
			LocalLobbyControl<Cmd>.PlayerInfo[] started = null;
			// OnStart stores the players it receives, so null afterwards means the Start click did
			// nothing.
			var lobby = new LocalLobbyControl<Cmd>(3, 2, maps, Cmd.Join, Cmd.Back) { OnStart = p => started = p };
			menu.Add(lobby, LayoutPositioning.TopLeft);
			var start = Ui.Find(lobby, "Start");

			Ui.Key(SDLK_j);
			Assert.Equal(1, lobby.JoinedPlayers);
			// A joined player pressing Join again becomes ready; the ready count of 2 seen later
			// depends on this.
			Ui.Key(SDLK_j);
			// One ready player cannot start the game here, so started stays null.
			Ui.Click(start);
			Assert.Null(started);
			Ui.Key(SDLK_u);
			Assert.Equal("1 player is not ready yet", lobby.StatusMessage.Text);
			Ui.Click(start);
			Assert.Null(started);
			// Once both players are ready, Start passes and OnStart gets the players in join order
			// with their maps.
			Ui.Key(SDLK_u);
			Ui.Click(start);
			Assert.Equal(new[] { maps[0], maps[1] }, new[] { started[0].Input, started[1].Input });

			// Back first drops a ready player to joined only (ready count goes from 2 to 1); a
			// second Back removes the player.
			Ui.Key(SDLK_k);
			Assert.Equal(1, lobby.ReadyPlayers);
			Ui.Key(SDLK_k);
			Assert.Equal(1, lobby.JoinedPlayers);
		}

		[Fact]
		public void AMapWithoutJoinOrBackNeverJoinsWhileTheOthersDo()
		{
			using var menu = new Ui.Page();
			var fireOnly = new InputScheme<Cmd>();
			fireOnly.AddMapping(Cmd.Fire, Keys.J);
			// The first map binds J only to Fire, so J reaches neither Join nor Back and that slot
			// never joins.
			var lobby = new LocalLobbyControl<Cmd>(2, 1, new[] { fireOnly.CreateInput(PlayerIndexExt.Keyboard), map(Keys.U, Keys.I) }, Cmd.Join, Cmd.Back);
			menu.Add(lobby, LayoutPositioning.TopLeft);

			Ui.Key(SDLK_j);
			Assert.Equal(0, lobby.JoinedPlayers);
			Ui.Key(SDLK_u);
			Assert.Equal(1, lobby.JoinedPlayers);
		}
	}
}
