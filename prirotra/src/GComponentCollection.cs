using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra
{
	/// <summary>
	/// GameBase's components, called in the order they were added. A component added after the
	/// collection has loaded content or initialised gets those calls at once, in the game's order
	/// (LoadContent, then Initialize). Loops run by index, so a component added during a call is
	/// reached in the same pass.
	/// </summary>
	public class GComponentCollection : IEnumerable<GComponent>
	{
		readonly List<GComponent> components = new List<GComponent>();
		bool loaded;
		bool initialized;

		public GComponentCollection(GameBase game)
		{
		}

		public void Add(GComponent component)
		{
			components.Add(component);
			if (loaded)
				component.LoadContent();
			if (initialized)
				component.Initialize();
		}

		public void Initialize()
		{
			initialized = true;
			for (int i = 0; i < components.Count; i++)
				components[i].Initialize();
		}

		public void LoadContent()
		{
			loaded = true;
			for (int i = 0; i < components.Count; i++)
				components[i].LoadContent();
		}

		public void UnloadContent()
		{
			loaded = false;
			for (int i = 0; i < components.Count; i++)
				components[i].UnloadContent();
		}

		public void Update(GTime gt)
		{
			for (int i = 0; i < components.Count; i++)
				if (components[i].Enabled)
					components[i].Update(gt);
		}

		public void PreDraw()
		{
			for (int i = 0; i < components.Count; i++)
				if (components[i].Visible)
					components[i].PreDraw();
		}

		public void PreDrawView(Frame frame)
		{
			for (int i = 0; i < components.Count; i++)
				if (components[i].Visible)
					components[i].PreDrawView(frame);
		}

		public void Draw3D(Frame frame)
		{
			for (int i = 0; i < components.Count; i++)
				if (components[i].Visible)
					components[i].Draw3D(frame);
		}

		public void Draw2D(Frame frame, SpriteBatch sb)
		{
			for (int i = 0; i < components.Count; i++)
				if (components[i].Visible)
					components[i].Draw2D(frame, sb);
		}

		public void DrawInterface(Frame frame)
		{
			for (int i = 0; i < components.Count; i++)
				if (components[i].Visible)
					components[i].DrawInterface(frame);
		}

		public void DrawMenu()
		{
			for (int i = 0; i < components.Count; i++)
				if (components[i].Visible)
					components[i].DrawMenu();
		}

		public void DrawFinal()
		{
			for (int i = 0; i < components.Count; i++)
				if (components[i].Visible)
					components[i].DrawFinal();
		}

		public IEnumerator<GComponent> GetEnumerator()
		{
			return components.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
