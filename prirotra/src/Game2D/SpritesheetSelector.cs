/*
 * Chooses the animation each Update from an ordered list of Conditions, applies horizontal
 * mirroring, and can step through every animation. These run before the animation advances, so a
 * new choice shows the same frame.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.Game2D
{
	/// <summary>
    /// Initialized with SpritesheetAnimationSet.LoadContent(ContentManager content)
	/// </summary>
	public class SpritesheetSelector : SpritesheetAnimationSet
	{
		public List<Condition> Conditions { get; private set; } = new List<Condition>();

        public EventBool MirrorHorizontal;

        private int playAll = -1;

        public SpritesheetSelector() : base()
		{
        }

        public override void Update(GTime gt)
        {
            for (int i = 0; i < Conditions.Count; ++i)
            {
                Condition s = Conditions[i];
                // The first met condition ends the scan. Its animation starts at speed 1 from
                // StartingFrame unless it is already active and Overwrite is off; with Overwrite
                // on, it restarts every Update while met.
                if (s.IsMet())
                {
                    if (s.Overwrite || Active.Name != s.Name)
                    {
                        Play(s.Name, 1f, s.StartingFrame);
                        break;
                    }
                    else break;
                }
            }
            if (MirrorHorizontal != null)
                Effects = MirrorHorizontal() ? SpriteEffects.FlipHorizontally : SpriteEffects.None;

            // Moves on once Active has stopped or completed since its last Play. The first switch
            // goes to index 1, and passing the last index ends the walk.
            if (playAll >= 0 && Active.StoppedOrEndedLastFrame)
            {
                playAll++;
                if (playAll >= Count)
                {
                    playAll = -1;
                }
                else
                {
                    Play(playAll);
                }
            }

            base.Update(gt);
        }

        public void PlayAllAnimationsOnce()
        {
            playAll = 0;
        }
    }

    public class Condition
    {
        public string Name;
        public bool Enabled { get; set; }
        public EventBool LogicalTest { get; set; }
        public int StartingFrame { get; set; }
        public bool Overwrite { get; set; }
        public float Speed { get; set; }

        public Condition(string name, EventBool condition, bool overwriteIfCurrent = false, bool enabled = true, int startingFrame = 0)
        {
            Name = name;
            LogicalTest = condition;
            Enabled = enabled;
            StartingFrame = startingFrame;
            Overwrite = overwriteIfCurrent;
        }

        public bool IsMet()
        {
            // LogicalTest is not called while disabled.
            return Enabled && LogicalTest.Invoke();
        }
    }
}
