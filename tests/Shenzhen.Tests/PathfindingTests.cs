/*
 * Builds a small weighted graph and checks the route CalculatePath chooses, what it returns, and
 * how PathnodeWalker moves along a route by distance.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using prirotra.Tools;
using Xunit;

namespace Shenzhen.Tests
{
	public class PathfindingTests
	{
		[Fact]
		public void FindsTheShortestRouteAndWalksIt()
		{
			var a = new Pathnode(new Vector3(0, 0, 0));
			var b = new Pathnode(new Vector3(1, 0, 0));
			var c = new Pathnode(new Vector3(1, 1, 0));
			var d = new Pathnode(new Vector3(0, 1, 0));
			var e = new Pathnode(new Vector3(5, 5, 0));
			a.Connect(b);
			b.Connect(c);
			// The weight of 10 makes a-d-c (cost 11) cost more than a-b-c, which uses the default
			// weights.
			a.Connect(d, 10);
			d.Connect(c);

			var path = new List<Pathnode>();
			Assert.True(Pathnode.CalculatePath(a, c, ref path));
			Assert.Equal(new[] { a, b, c }, path);

			// Unreachable: false, and the route to the explored node nearest the goal.
			Assert.False(Pathnode.CalculatePath(a, e, ref path));
			Assert.Equal(new[] { a, b, c }, path);
			// When start and goal are the same, the path holds only that node.
			Assert.True(Pathnode.CalculatePath(c, c, ref path));
			Assert.Equal(new[] { c }, path);

			var walker = new PathnodeWalker(a);
			walker.CalculatePath(c);
			walker.Walk(0.5f);
			// Half of the unit edge from a to b.
			Assert.Equal(new Vector3(0.5f, 0, 0), walker.GetCurrentPosition());
			walker.Walk(1f);
			Assert.Equal(b, walker.Current);
			// After 1.5 in total the walker is past b, 0.5 along the edge toward c.
			Assert.Equal(new Vector3(1, 0.5f, 0), walker.GetCurrentPosition());
			// One long step passes every node it covers and stops at the goal.
			walker = new PathnodeWalker(a);
			walker.CalculatePath(c);
			walker.Walk(2.5f);
			Assert.Equal(c.Position, walker.GetCurrentPosition());
		}
	}
}
