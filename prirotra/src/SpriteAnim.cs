/*
 * Steps a sprite-sheet animation once per update and returns the current frame's source rectangle,
 * taken either from one fixed pixel row or from per-frame row indices.
 */
using System;
using Microsoft.Xna.Framework;

namespace prirotra
{
	public class SpriteAnim
	{
		public int[] FramesX { get; private set; }
		public int[] FramesY { get; private set; }

		public int Speed { get; private set; }
		public int FrameY { get; private set; }

		public int Height;
		public int Width;
		public int FrameCounter { get; set; }
		public int FrameNum { get; set; }
		public Rectangle LastFrame { get; private set; }

		public const int DefaultSpeed = 4;

		/// <summary>
		/// frameTopY is a pixel y used as given. framesY is ignored, so FramesY stays null. The
		/// start frame and counter are seeded from Rnd.Int.
		/// </summary>
		public SpriteAnim(int width, int height, int speed, int[] frames, int frameTopY, int[] framesY = null)
		{
			FramesX = frames;
			Speed = speed;

			Width = width;
			Height = height;

			FrameY = frameTopY;
			FrameNum = prirotra.Tools.Rnd.Int(FramesX.Length);
			FrameCounter = prirotra.Tools.Rnd.Int(Speed);
		}

		/// <summary>
		/// framesY entries are row indices multiplied by Height, so both arrays must match in
		/// length; playback starts at frame 0.
		/// </summary>
		public SpriteAnim(int width, int height, int speed, int[] frames, int[] framesY = null)
		{
			if (frames == null || framesY == null || frames.Length != framesY.Length)
			{
				throw new Exception("Frames arrays must be non null and have same size");
			}

			FramesX = frames;
			FramesY = framesY;
			Speed = speed;

			Width = width;
			Height = height;
		}

		/// <summary>
		/// Iterates the animation. Call once per update.
		/// </summary>
		/// <returns>The frame to display.</returns>
		public Rectangle UpdateAndGetFrame()
		{
			// With Speed 4, FrameNum advances on every fourth call; the wrap check also resets a
			// FrameNum set beyond the last frame.
			FrameCounter++;
			if (FrameCounter >= Speed)
			{
				FrameCounter = 0;
				FrameNum++;
			}
			if (FrameNum >= FramesX.Length)
			{
				FrameNum = 0;
			}
			if (FramesY == null)
			{
				LastFrame = new Rectangle(FramesX[FrameNum] * Width, FrameY, Width, Height);
			}
			else
			{
				LastFrame = new Rectangle(FramesX[FrameNum] * Width, FramesY[FrameNum] * Height, Width, Height);
			}
			return LastFrame;
		}
	}
}
