using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using prirotra;
using Xunit;

namespace Shenzhen.Tests
{
	public class HostTests
	{
		[Fact]
		public void GameInitialisesLoadsContentAndRunsFrames()
		{
			var game = TestGame.Instance;
			Assert.NotNull(game.DefaultFont);
			game.Step(3);
		}
	}
}
