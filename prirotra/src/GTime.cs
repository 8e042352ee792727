using System;
using Microsoft.Xna.Framework;

namespace prirotra
{
	/// <summary>
	/// Frame time handed to every component. GameBase keeps one instance and updates it from XNA's
	/// GameTime at the start of each Update. Paused is only a flag: time keeps running while it is
	/// set, and each user decides what pausing means for it.
	/// </summary>
	public class GTime
	{
		/// <summary>
		/// Length of the nominal frame, 1/60 s; ElapsedFraction counts in these.
		/// </summary>
		static readonly TimeSpan frameTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

		/// <summary>
		/// One nominal frame, for stepping a simulation without a running game.
		/// </summary>
		public static GTime StaticFrame { get; } = new GTime(frameTime);

		public bool Paused { get; set; }
		public TimeSpan ElapsedGameTime { get; private set; }
		public float ElapsedSec { get; private set; }
		/// <summary>
		/// Elapsed time in nominal frames: 1 at 60 updates per second, 2 at 30.
		/// </summary>
		public float ElapsedFraction { get; private set; }

		public GTime()
		{
		}

		GTime(TimeSpan elapsed)
		{
			set(elapsed);
		}

		public void Update(GameTime gt)
		{
			set(gt.ElapsedGameTime);
		}

		void set(TimeSpan elapsed)
		{
			ElapsedGameTime = elapsed;
			ElapsedSec = (float)elapsed.TotalSeconds;
			ElapsedFraction = (float)(elapsed.Ticks / (double)frameTime.Ticks);
		}
	}
}
