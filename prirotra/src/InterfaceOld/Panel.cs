/*
 * Draws a resizable panel by nine-slice. The texture is cut into corner, edge and centre regions
 * of TexBorder size, and the edges and centre are stretched to the panel size through UV quads.
 * The region tables are rebuilt when Width or Height change, but only after LoadContent. A
 * draggable panel follows the mouse from a left click until the button is released, an exit button
 * hides it, and an additive overlay fills the area inside the border.
 */
using System.Collections.Generic;
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.InterfaceOld
{
	public class Panel : TexUVElement
	{
		public static Dictionary<string, Properties> SettingsPresets = new Dictionary<string, Properties>()
		{
			{
			"default", new Properties()
			{
				TexBorder = 32,
				BorderPadding = 36,
				ItemPadding = 12,
				TexturePath = "Interface/panel1",
				OverlayTexturePath = "Interface/panel1overlay",
				TexWidth = 256,
				TexHeight = 256
			}
			}
		};
		
		public class Properties
		{
			public string TexturePath, OverlayTexturePath;
			public int TexWidth, TexHeight;
			public int TexBorder, BorderPadding, ItemPadding; 
			public Color Color = Color.White;
			
			public Texture2D Texture { get; private set; }
			public Texture2D LightTexture { get; private set; }
			
			public void LoadContent(ContentManager content)
			{
				Texture = content.Load<Texture2D>(TexturePath);
				LightTexture = content.Load<Texture2D>(OverlayTexturePath);
			}
		}
		
		public Properties settings;
		bool dragging, loadedContent;
		
		public JPointerEvent OnDragBeginHandler, OnDragHandler, OnDragStopHandler;
		
		TexElement overlay;
		Button exitButton;
		
		public int InnerWidth { get { return Width - settings.BorderPadding * 2; } }
		public int InnerHeight { get { return Height - settings.BorderPadding * 2; } }
		public int InnerTop { get { return settings.BorderPadding; } }
		public int InnerLeft { get { return settings.BorderPadding; } }
		
		public Point2 InnerPos { get { return new Point2(InnerLeft, InnerTop); } }

		public override int Width
		{
			get { return base.Width; }
			set
			{
				base.Width = value;
				genDestRectangles();
			}
		}

		public override int Height
		{
			get { return base.Height; }
			set
			{
				base.Height = value;
				genDestRectangles();
			}
		}

		public Panel(bool dragable = false, string settingsName = "default", bool exitButton = false)
		{
			// An unknown preset name throws here; panels naming the same preset share one
			// Properties object.
			settings = SettingsPresets[settingsName];
			TexturePath = settings.TexturePath;
			
			if (dragable)
			{
				OnLeftClickHandler += delegate(JElement e, JPointer p)
				{
					if (OnDragBeginHandler != null) OnDragBeginHandler(p);
				};
				
				OnDragBeginHandler += startDragging;
				OnDragHandler += drag;
				OnDragStopHandler += stopDrag;
				
				IsClickstopper = true;
			}
			
			overlay = new TexElement();
			overlay.Width = Width;
			overlay.Height = Height;
			
			overlay.AlphaMode = AlphaBlendMode.AlphaAdditive;
			
			overlay.TopLeftRel = new Point2(settings.TexBorder, settings.TexBorder);
			Add(overlay);
			
			if (exitButton)
			{
				Add(this.exitButton = new Button()
				{
					TexturePath = "Interface/exit",
					Width = 32,
					Height = 32,
					RightRel = RightSelf,
					OnLeftClickHandler = delegate (JElement e, JPointer p)
					{
						// Hides the whole panel, not just the button.
						Visible = false;
					}
				});
			}
			
			updSize();
		}
		
		public override void LoadContent(ContentManager content)
		{
			loadedContent = true;
			
			base.LoadContent(content);
			
			// Without an overlay path the overlay element is detached rather than drawn empty.
			if (!string.IsNullOrEmpty(settings.OverlayTexturePath)) overlay.Texture = content.Load<Texture2D>(settings.OverlayTexturePath);
			else overlay.ClearParent();
			updSize();

			genSourceRectangles();
			genDestRectangles();
		}
		
		protected override void update(JPointer pointer)
		{
			// Moves the panel each frame while dragging and stops once the left button is up.
			if (dragging && OnDragHandler != null) OnDragHandler(pointer);
			if (dragging && !Input.KeyDown(MouseKeys.Left) && OnDragStopHandler != null) OnDragStopHandler(pointer);

			base.update(pointer);
		}
		
		protected override void updSize()
		{
			base.updSize(); // update size before class-specific code
			
			if (overlay.Texture != null)
			{
				overlay.Width = Width - settings.TexBorder * 2;
				overlay.Height = Height - settings.TexBorder * 2;
			}
			
			if (exitButton != null) exitButton.RightRel = RightSelf;
		}
		
		public void AutoPanelSize(int border = -999)
		{
			// -999 means use BorderPadding. The size becomes the furthest right and bottom edge of
			// any child plus the border, the overlay and exit button included; nothing is added
			// for the top or left.
			if (border == -999) border = settings.BorderPadding;
			
			Point2 p = Point2.Zero;
			
			foreach (JElement e in Children)
			{
				if (e.RightRel > p.X) p.X = e.RightRel;
				if (e.BottomRel > p.Y) p.Y = e.BottomRel;
			}
			
			p.X += border;
			p.Y += border;
			
			Width = p.X;
			Height = p.Y;
			
			genDestRectangles();
		}
		
		protected void genSourceRectangles()
		{
			if (!loadedContent) return;

			// With TexBorder 32 and a 256 by 256 texture, innx is 192: source[1] is (32,0,192,32),
			// source[2] is (224,0,32,32), and the bottom row starts at y 224.
			int brdr = settings.TexBorder, 			//the texture border length
				border = brdr * 2, 					//the combined border length
				txtx = settings.TexWidth, 			//the texture width
				txty = settings.TexHeight,			//the texture height
				innx = txtx - border;				//the inner texture width

			source[0] = new Rectangle(0, 			0, 			brdr, 				brdr);
			source[1] = new Rectangle(brdr, 		0, 			txtx - border, 		brdr);
			source[2] = new Rectangle(brdr + innx, 	0			, brdr,				brdr);
			source[3] = new Rectangle(0, 			brdr, 		brdr, 				txty - border);
			source[4] = new Rectangle(brdr, 		brdr, 		source[1].Width,	source[3].Height);
			source[5] = new Rectangle(brdr + innx, 	brdr,		brdr,				source[3].Height);
			source[6] = new Rectangle(0, 			source[3].Bottom, brdr,			brdr);
			source[7] = new Rectangle(brdr, 		source[3].Bottom, source[1].Width, brdr);
			source[8] = new Rectangle(brdr + innx, 	source[3].Bottom, brdr, brdr);
			
			// swap the top and bottom rows since the positions are flipped vertically
			swapTop(source, 0, 6);
			swapTop(source, 1, 7);
			swapTop(source, 2, 8);
		}

		private void swapTop(Rectangle[] r, int a, int b)
		{
			// Swaps only the Top values: source[0] and source[6] trade 0 and 224 and keep their x
			// and size.
			int top = r[a].Top;
			r[a] = new Rectangle(r[a].Left, r[b].Top, r[a].Width, r[a].Height);
			r[b] = new Rectangle(r[b].Left, top, r[b].Width, r[b].Height);
		}

		Rectangle[] dest = new Rectangle[9], source = new Rectangle[9];

		protected void genDestRectangles()
		{
			// UVs need the loaded texture, so size changes before LoadContent are skipped here and
			// caught up there.
			if (!loadedContent) return;
			
			int brdr = settings.TexBorder, 			//the texture border length
				border = brdr * 2, 					//the combined border length
				wdth = width, 			//the panel width
				hght = height,			//the panel height
				innx = wdth - border,				//the inner width
				inny = hght - border;				//the inner height

			// For a 300 by 200 panel with TexBorder 32, innx is 236 and inny is 136, so the centre
			// is (32,32,236,136) and the bottom-right corner is (268,168,32,32).
			dest[0] = new Rectangle(0, 			0, 			brdr, 				brdr);
			dest[1] = new Rectangle(brdr, 		0, 			innx, 				brdr);
			dest[2] = new Rectangle(brdr + innx, 	0,		brdr,				brdr);
			dest[3] = new Rectangle(0, 			brdr, 		brdr, 				inny);
			dest[4] = new Rectangle(brdr, 		brdr, 		innx,				inny);
			dest[5] = new Rectangle(brdr + innx, 	brdr,	brdr,				inny);
			dest[6] = new Rectangle(0, 				brdr + inny, brdr,			brdr);
			dest[7] = new Rectangle(brdr,			brdr + inny, innx,			brdr);
			dest[8] = new Rectangle(brdr + innx,	brdr + inny, brdr,			brdr);
			
			UVTarget[] uvt = new UVTarget[source.Length];
			
			for (int i = 0; i < source.Length; i++)
			{
				uvt[i] = new UVTarget()
				{
					PositionPixels = new Vector2(dest[i].X, Height - dest[i].Y),
					Size = new Vector2(dest[i].Width, dest[i].Height),
					UVPosition = new Vector2((float)source[i].X / Texture.Width, (float)source[i].Y / Texture.Height),
					UVSize = new Vector2((float)source[i].Width / Texture.Width, (float)source[i].Height / Texture.Height)
				};
			}

			BuildUVs(uvt);
		}

		private void startDragging(JPointer pointer)
		{
			dragging = true;
			// Brings the panel to the front when a drag begins.
			GetOnTop();
		}

		private void drag(JPointer pointer)
		{
			TopLeftRel += Input.MouseDelta;
			// Eating the pointer keeps elements beneath from reacting to the drag.
			pointer.Eaten = true;
		}

		private void stopDrag(JPointer pointer)
		{
			dragging = false;
		}
	}
}
