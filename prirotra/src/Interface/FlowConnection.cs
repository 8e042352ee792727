/*
 * Links two flow ports and draws the link as a smoothed red curve between their connection boxes.
 * The link kind is taken from port A alone: an input or output port makes an InputOutput link, and
 * an inheritance port makes an Inheritance link. The curve changes only when UpdateSpline is
 * called.
 */
using Lidgren.Network;
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;
using EventBool = prirotra.Tools.EventBool;
using EventInt = prirotra.Tools.EventInt;

namespace prirotra.Interface
{
	public class FlowConnection
	{
		public FlowPort ParentA { get; private set; }
		public FlowPort ParentB { get; private set; }
		public FlowConnectionType Type { get; private set; }

		private SmoothSpline spline;
		private Vector2[] splineBase = new Vector2[4];

		public FlowConnection(FlowPort a, FlowPort b)
		{
			// A Parameter port given as A matches neither branch, so Type keeps its default value.
			if (a.Type == FlowPortType.Input || a.Type == FlowPortType.Output)
			{
				Type = FlowConnectionType.InputOutput;
			}
			else if (a.Type == FlowPortType.InheritanceChild || a.Type == FlowPortType.InheritanceParent)
			{
				Type = FlowConnectionType.Inheritance;
			}

			ParentA = a; ParentB = b;

			spline = new SmoothSpline();
			spline.Itterations = 10;

			UpdateSpline();
		}

		/// <summary>
		/// Throws for any port that is neither end of this link.
		/// </summary>
		public FlowPort OtherParent(FlowPort fromParent)
		{
			if (fromParent == ParentA) return ParentB;
			else if (fromParent == ParentB) return ParentA;

			throw new Exception("must supply a valid from parent");
		}

		public void UpdateSpline()
		{
			Point2 aPos = ParentA.ConnectionBox.AbsBounds.Center;
			Point2 bPos = ParentB.ConnectionBox.AbsBounds.Center;

			// The horizontal gap, clamped to 80..200, sets how far the control points reach out; a
			// gap of 300 becomes 200, giving 40 pixels along each port's direction.
			float distance = MathHelper.Clamp(Math.Abs(aPos.X - bPos.X), 80, 200);
			// Each inner control point is shifted 13% of the vertical gap toward the other end;
			// for a gap of 100 that is 13 pixels.
			int ydist = aPos.Y - bPos.Y;

			splineBase[0] = aPos;
			splineBase[1] = aPos + portDirection(ParentA.Type) * distance * 0.2f + new Vector2(0, -ydist * 0.13f);
			splineBase[2] = bPos + portDirection(ParentB.Type) * distance * 0.2f + new Vector2(0, ydist * 0.13f);
			splineBase[3] = bPos;

			spline.FromPoints(splineBase, true);
		}

		/// <summary>
		/// Outputs leave to the right, inputs and parameters to the left, inheritance children
		/// toward negative y and parents toward positive y.
		/// </summary>
		private static Vector2 portDirection(FlowPortType type)
		{
			switch (type)
			{
				case FlowPortType.Input:
					return new Vector2(-1, 0);
				case FlowPortType.Output:
					return new Vector2(1, 0);

				case FlowPortType.InheritanceChild:
					return new Vector2(0, -1);
				case FlowPortType.InheritanceParent:
					return new Vector2(0, 1);

				case FlowPortType.Parameter:
					return new Vector2(-1, 0);

			}

			throw new NotImplementedException();
		}

		public void Draw(SpriteBatch sb)
		{
			spline.Draw(sb, Color.Red, 1f);
		}
	}
}
