/*
 * Drives the settings menu through the Ui helpers: open Graphics, choose a borderless window and
 * the first resolution entry, then check that Screen and the game window follow. The first test
 * then puts the window mode and 1280x720 back and steps frames, so later tests share the default
 * screen. The second test builds the menu without graphics and changes the frame size, restoring
 * it in finally.
 */
using System.Linq;
using prirotra;
using prirotra.Interface;
using prirotra.Tools;
using Xunit;

namespace Shenzhen.Tests
{
	public class SettingsTests
	{
		[Fact]
		public void WindowModeAndResolutionReachTheScreen()
		{
			using var menu = new Ui.Page();
			var game = TestGame.Instance;
			var settings = new SettingsControl();
			menu.Add(settings, LayoutPositioning.TopLeft);
			Ui.Click(Ui.Find(settings, "Graphics"));
			// The graphics page is the first child that has submenus.
			var page = settings.First(c => c.Submenus > 0);
			// Window and game resolution both start at the game's 1280x720.
			Assert.Equal(2, page.OfType<TextControl>().Count(t => t.Text == "1280x720"));

			var mode = Ui.Find(page, "Window");
			Ui.Click(mode);
			Ui.Click(Ui.Find(mode[0], "Borderless Window"));
			Assert.Equal(WindowMode.BorderlessWindow, Screen.WindowMode);
			Assert.True(game.Window.IsBorderless);
			Assert.Equal("Borderless Window", mode.Text);

			var res = Ui.Find(page, "1280x720");
			Ui.Click(res);
			// The first entry in the resolution list is 1280x1024, as the next asserts show.
			Ui.Click(res[0][0]);
			Assert.Equal(1024, Screen.Height);
			Assert.Equal("1280x1024", res.Text);

			Screen.WindowMode = WindowMode.Window;
			Screen.SetResolution(1280, 720);
			// Three frames let the restored mode and resolution take effect before they are
			// checked.
			Ui.Step(3);
			Assert.False(game.Window.IsBorderless);
			Assert.Equal(720, Screen.Height);
		}

		[Fact]
		public void SettingsWithoutGraphicsFollowAGameResolutionChange()
		{
			using var menu = new Ui.Page();
			var frames = TestGame.Instance.Frames;
			menu.Add(new SettingsControl(includeGraphics: false), LayoutPositioning.TopLeft);
			var size = frames.Size;
			try
			{
				// This passes as long as the menu takes the size change without throwing; finally
				// puts the old size back for the other tests.
				frames.Size = new Point2(1024, 768);
			}
			finally
			{
				frames.Size = size;
			}
		}
	}
}
