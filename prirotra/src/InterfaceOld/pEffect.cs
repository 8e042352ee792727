/*
 * Holds a scale with a matching scale matrix and a draw position; its constructor and Trigger have
 * empty bodies, and its overrides only call the base element.
 */
using System;
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.InterfaceOld
{
	public class pEffect : JElement
	{
		public bool AutoLoop = true;
		
		public float scale;
		Matrix transform;
		int str = 40;
		
		public float Scale
		{
			get { return scale; }
			set
			{
				// The setter rebuilds the matrix as a uniform X and Y scale with Z at 1; writing
				// the scale field directly does not.
				scale = value;
				transform = Matrix.CreateScale(scale, scale, 1);
			}
		}
		
		Vector2 drawPosition = Vector2.Zero;
		
		public Vector2 DrawPosition
		{
			get { return drawPosition; }
		}
		
		public pEffect(String particlePath)
		{
		}
		
		public void Trigger(Vector2 position)
		{
		}

		protected override void update(JPointer pointer)
		{
			base.update(pointer);
		}

		public override void Draw3D()
		{
			base.Draw3D();
		}

		protected override void draw(SpriteBatch sb)
		{
			base.draw(sb);
		}
	}
}
