using Microsoft.Xna.Framework.Graphics;

namespace prirotra
{
	/// <summary>
	/// A part of the game that GameBase drives through its GComponentCollection. The collection
	/// skips Update while Enabled is false and every draw call while Visible is false; Initialize,
	/// LoadContent and UnloadContent always run. Draw2D runs inside the frame's SpriteBatch.Begin,
	/// the other draw calls outside any Begin.
	/// </summary>
	public abstract class GComponent
	{
		public GameBase Game { get; private set; }
		public bool Enabled { get; set; } = true;
		public bool Visible { get; set; } = true;

		public GComponent(GameBase game)
		{
			Game = game;
		}

		public virtual void Initialize() { }
		public virtual void LoadContent() { }
		public virtual void UnloadContent() { }
		public virtual void Update(GTime gt) { }
		/// <summary>
		/// Once per draw, before any frame is drawn.
		/// </summary>
		public virtual void PreDraw() { }
		/// <summary>
		/// Once per frame, before the frame's render target is bound.
		/// </summary>
		public virtual void PreDrawView(Frame frame) { }
		public virtual void Draw3D(Frame frame) { }
		public virtual void Draw2D(Frame frame, SpriteBatch sb) { }
		/// <summary>
		/// Per frame, after post-processing, on the frame's render target.
		/// </summary>
		public virtual void DrawInterface(Frame frame) { }
		/// <summary>
		/// Once per draw, on the main frame's target after the frames are composed on it.
		/// </summary>
		public virtual void DrawMenu() { }
		/// <summary>
		/// Once per draw, on the back buffer after the game frame.
		/// </summary>
		public virtual void DrawFinal() { }
	}
}
