/*
 * Describes a colored, optionally rotated rectangle with an optional text label, and draws it
 * through a SpriteBatch by stretching a one-pixel texture to the box's size and writing the label
 * at the same top-left position.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;


namespace prirotra
{
	public struct BoxLabeled
	{
		#region Fields
		private Vector2 pos;

		private Vector2 size;

		private float rot;

		private Color colr;

		private string laby;

		#endregion

		#region Properties

		public Vector2 Position
		{
			get { return pos; }
			private set { pos = value; }
		}

		public Vector2 Size
		{
			get { return size; }
			private set { size = value; }
		}

		public float Rotation
		{
			get { return rot; }
			private set { rot = value; }
		}

		public Color Color
		{
			get { return colr; }
			set { colr = value; }
		}

	
		public string Label
		{
			get { return laby; }
			set { laby = value; }
		}


		#endregion
		#region Public Methods

		public BoxLabeled(Vector2 pos, Vector2 size, Color color)
			: this(pos, size, color, 0, null)
		{
		}

		/// <summary>
		/// The chained this() zeroes every field first, which a struct needs before its constructor
		/// can assign through property setters.
		/// </summary>
		public BoxLabeled(Vector2 pos, Vector2 size, Color color, float rotation, string label) : this()
		{
			Position = pos;
			Size = size;
			Rotation = rotation;
			Color = color;
			Label = label;
		}

		public void Draw(SpriteBatch sb, SpriteFont font, Texture2D Pixel)
		{
			// Size is passed as the scale, so a 1x1 texture covers Size pixels; with a zero origin
			// the box rotates about its top-left corner.
			sb.Draw(Pixel, Position, null, Color, Rotation, Vector2.Zero, Size, SpriteEffects.None, 1.0f);
			if (!String.IsNullOrEmpty(Label))
				sb.DrawString(font, Label, Position, Color);
		}

		#endregion




	}

}
