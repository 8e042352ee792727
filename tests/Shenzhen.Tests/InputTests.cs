using System.Diagnostics;
using Microsoft.Xna.Framework.Input;
using prirotra;
using Xunit;
using static SDL2.SDL.SDL_Keycode;

namespace Shenzhen.Tests
{
	public class InputTests
	{
		enum Cmd { Use, Move, Pause, Help }

		[Fact]
		public void SchemeMapsAKeyToACommand()
		{
			var game = TestGame.Instance;
			using var menu = new HostTests.MenuHidden();
			var scheme = new InputScheme<Cmd>();
			scheme.AddMapping(Cmd.Use, Keys.X);
			scheme.AddMapping(Cmd.Use, PadKeys.X);
			scheme.AddMapping(Cmd.Move, InputVector.WASD);
			scheme.AddMapping(Cmd.Move, InputVector.DPad);
			scheme.AddMapping(Cmd.Pause, PadKeys.Start);
			var all = scheme.CreateInput(PlayerIndexExt.All);
			var keyboard = scheme.CreateInput(PlayerIndexExt.Keyboard);
			var pad = scheme.CreateInput(PlayerIndexExt.One);

			// Each player gets the bindings of its device; All gets both.
			Assert.Equal(2, all[Cmd.Use].Count);
			Assert.Equal("X", Assert.Single(keyboard[Cmd.Use]).GetValueName());
			Assert.Equal(InputKey.InputKeyType.Gamepad, Assert.Single(pad[Cmd.Use]).Type);
			// The same button of another pad is the same key to a join prompt.
			Assert.True(pad[Cmd.Use][0].KeyEquals(all[Cmd.Use][1]));
			Assert.False(pad[Cmd.Use][0].KeyEquals(all[Cmd.Use][0]));
			Assert.Empty(keyboard[Cmd.Pause]);
			Assert.Null(keyboard[Cmd.Help]);
			// A menu navigator for one pad binds that pad only.
			var padNav = new prirotra.Interface.KeyNavigator(null, PlayerIndexExt.One);
			padNav.Initialize();
			Assert.Equal(InputKey.InputKeyType.Gamepad, Assert.Single(padNav.Enter.Key).Type);

			game.Key(SDLK_x, true);
			game.Key(SDLK_w, true);
			game.Key(SDLK_d, true);
			game.Step(1);
			Assert.True(keyboard[Cmd.Use].KeyPressed());
			Assert.True(all[Cmd.Use].KeyDown());
			Assert.False(pad[Cmd.Use].KeyDown());
			// WASD points y down the screen; the sum is cut to length 1.
			var move = keyboard[Cmd.Move].KeyValue();
			Assert.Equal(0.7071, move.X, 3);
			Assert.Equal(-0.7071, move.Y, 3);
			Assert.Equal(0, pad[Cmd.Move].KeyValue().Length());
			game.Step(1);
			Assert.False(keyboard[Cmd.Use].KeyPressed());
			Assert.True(keyboard[Cmd.Use].KeyDown());
			game.Key(SDLK_x, false);
			game.Key(SDLK_w, false);
			game.Key(SDLK_d, false);
			game.Step(1);
			Assert.False(keyboard[Cmd.Use].KeyDown());
			Assert.Equal(0, keyboard[Cmd.Move].KeyValue().Length());
		}

		[Fact]
		public void ChordsFireOnceAndHeldKeysRepeat()
		{
			var game = TestGame.Instance;
			using var menu = new HostTests.MenuHidden();
			var chord = new HotKey(Keys.LeftControl, Keys.K);
			Assert.Equal("LeftControl+K", chord.ToString());
			game.Key(SDLK_k, true);
			try
			{
				game.Step(1);
				Assert.False(chord.Pressed());
				// Completed by its last key, the chord is pressed for that frame only.
				var clock = Stopwatch.StartNew();
				game.Key(SDLK_LCTRL, true);
				game.Step(1);
				Assert.True(chord.Pressed());
				Assert.True(Input.KeyPressedRepeated(Keys.LeftControl));
				game.Step(1);
				Assert.False(chord.Pressed());
				Assert.False(Input.KeyPressedRepeated(Keys.LeftControl));
				// Held past the repeat delay (500 ms), a key repeats.
				bool repeated = false;
				while (!repeated && clock.ElapsedMilliseconds < 2000)
				{
					game.Step(1);
					repeated = Input.KeyPressedRepeated(Keys.LeftControl);
				}
				Assert.True(repeated);
				Assert.True(clock.ElapsedMilliseconds >= 500, clock.ElapsedMilliseconds.ToString());
			}
			finally
			{
				// Released even when an assert fails, so later tests don't start with the keys held.
				game.Key(SDLK_k, false);
				game.Key(SDLK_LCTRL, false);
				game.Step(1);
			}

			// Typed text: backspace removes, enter breaks a line only when multiline.
			game.Type("ab");
			game.Key(SDLK_BACKSPACE, true);
			game.Key(SDLK_RETURN, true);
			game.Type("c");
			game.Step(1);
			game.Key(SDLK_BACKSPACE, false);
			game.Key(SDLK_RETURN, false);
			Assert.Equal("x" + "a" + "c", Input.TextInputEdit("x", false, null, null));
			Assert.Equal("xa\nc", Input.TextInputEdit("x", true, game.DefaultFont, null));
			game.Step(1);
		}
	}
}
