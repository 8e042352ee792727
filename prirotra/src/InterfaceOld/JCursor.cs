/*
 * Draws a game cursor chosen by index from textures named after an enum's values, plus an optional
 * sprite for a dragged element. Initialize<T> must run first: it records the content subfolder and
 * makes one entry per enum name. LoadContent then loads those textures and selects index 0. The
 * static Corsair element follows the mouse, or sits at the screen centre while mouse centering is
 * on and CorsairVisible is set.
 */
using System;
using System.IO;
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.InterfaceOld
{
	/// <summary>
	/// Default game cursor. Cursor textures are loaded from a content subfolder, one per enum name.
	/// </summary>
	public class JCursor : JElement
	{
		protected JElement draggedItem;
		protected TexElement draggedSprite;
		protected bool drawDraggedSprite;
		
		private int interfaceSafe;
		private static GameCursor[] cursors;
		private static Type enumType;
		private static TexElement Corsair;

		private static String path;
		
		public bool IsOnInterface
		{
			get { return interfaceSafe > 0; }
			// Setting true keeps the flag on for the next three updates; setting false does
			// nothing, so callers re-set it every frame to hold it.
			set { if (value) interfaceSafe = 3; }
		}
		
		public virtual JElement DraggedItem
		{
			get
			{
				return draggedItem;
			}
			set
			{
				// Expects a non-null element, because its TranslucentForCursor flag is set at
				// once.
				draggedItem = value;
				drawDraggedSprite = true;
				draggedItem.TranslucentForCursor = true;
			}
		}
		
		public JCursor()
		{
			draggedSprite = new TexElement();
			draggedSprite.Width = 32;
			draggedSprite.Height = 32;
			draggedSprite.TranslucentForCursor = true;
			Add(draggedSprite);
			CheckMouse = false;
		}
		
		public override void LoadContent(ContentManager content)
		{
			if (enumType != null)
			{
				for (int i = 0; i < cursors.Length; i++)
				{
					cursors[i].LoadContent(content);
				}
				
				Corsair = new TexElement();
				// Replaces the element made in Initialize and gives it the first enum name's
				// texture; an enum with no names makes this throw.
				Cursor = 0;
			}
			base.LoadContent(content);
		}

		protected override void update(JPointer pointer)
		{
			if (!Input.GameIsActive) return;
			TopLeftRel = Input.MousePos;
			
			if (interfaceSafe > 0) interfaceSafe--;
			
			// The sprite shows only after DraggedItem has been set, once it has a texture, and
			// while the pointer is off the dragged element.
			draggedSprite.Visible = drawDraggedSprite && draggedSprite.Texture != null && !DraggedItem.MouseOver;
			
			if (Corsair != null)
			{
				if (CorsairVisible && Input.MouseCentering) Corsair.CenterRel = Screen.Center;
				else Corsair.TopLeftRel = Input.MousePos;
			}

			base.update(pointer);
		}
		
		protected override void draw(SpriteBatch sb)
		{
			if (Corsair != null)
			{
				if (Input.MouseCentering)
				{
					if (CorsairVisible) Corsair.Draw(sb);
				}
				else Corsair.Draw(sb);
			}
			
			base.draw(sb);
		}


		public static bool CorsairVisible { get; set; }

		class GameCursor
		{
			public Texture2D Texture { get; private set; }
			public string FilePath { get; private set; }

			public GameCursor(string filename)
			{
				this.FilePath = filename.ToLower();
			}

			public void LoadContent(ContentManager content)
			{
				// The asset name is the subfolder joined with the lowercased enum name.
				Texture = content.Load<Texture2D>(Path.Combine(path, FilePath));
			}
		}

		public static void Initialize<T>(int pointerIndex = -1, int resizeXindex = -1, int resizeYindex = -1, string subpath = "Cursor")
			where T : struct, IComparable, IConvertible, IFormattable
		{
			if (!typeof(T).IsEnum) throw new Exception("type must be enum!");

			path = subpath;

			JElement.CursorIndexPointer = pointerIndex;
			JElement.CursorIndexResizeX = resizeXindex;
			JElement.CursorIndexResizeY = resizeYindex;

			enumType = typeof(T);
			string[] names = Enum.GetNames(typeof(T));

			cursors = new GameCursor[names.Length];

			for (int i = 0; i < names.Length; i++)
				cursors[i] = new GameCursor(names[i]);

			Corsair = new TexElement();
		}

		static int cursorIndex = 0;

		public static int Cursor
		{
			get { return cursorIndex; }
			set
			{
				// Out-of-range indices throw.
				if (value < 0 || value >= cursors.Length) throw new Exception("Invalid cursor index!");

				cursorIndex = value;
				GameCursor c = cursors[cursorIndex];
				// Textures stay null until LoadContent, so a selection made earlier keeps the old
				// texture.
				if (c.Texture != null) Corsair.Texture = c.Texture;
			}
		}
	}
}
