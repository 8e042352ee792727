// SKELETON: temporary, member-complete declarations (from the census) of types that are still missing,
// so the tree compiles while each area writes the real type. Delete a type here when its real file lands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;
using prirotra.Tools;
using prirotra.Game2D;
using prirotra.Game3D;
using prirotra.Interface;
using prirotra.Network;
using prirotra.Generation;

namespace prirotra.InterfaceOld
{
	public class JElement
	{
		public static string DefaultFontPath;
		public static int CursorIndexPointer;
		public static int CursorIndexResizeX;
		public static int CursorIndexResizeY;
		public JElement Parent { get; }
		public List<JElement> Children { get; }
		public bool Visible { get; set; }
		public bool CheckMouse { get; set; }
		public bool TranslucentForCursor { get; set; }
		public bool IsClickstopper { get; set; }
		public string OnLeftClickSound { get; set; }
		public string OnHoverSound { get; set; }
		public Color Color { get; set; }
		public int width;
		public int height;
		public virtual int Width { get; set; }
		public virtual int Height { get; set; }
		public Point2 TopLeftRel { get; set; }
		public Point2 CenterRel { get; set; }
		public virtual int CenterXRel { get; set; }
		public virtual int CenterYRel { get; set; }
		public virtual int LeftRel { get; set; }
		public virtual int RightRel { get; set; }
		public virtual int TopRel { get; set; }
		public virtual int BottomRel { get; set; }
		public Point2 CenterSelf { get; }
		public int RightSelf { get; }
		public int BottomSelf { get; }
		public Point2 TopLeftAbs { get; }
		public Point2 XenTextPos { get; }
		public virtual Rectangle RectAbs { get; }
		public bool MouseOver { get; protected set; }
		public bool MouseOverStart { get; }
		public bool Focused { get; }
		public ElementPointerEvent OnLeftClickHandler;
		public ElementPointerEvent OnUpdate;
		public void Add(JElement element, int index = -1) { }
		public void ClearParent() { }
		public void GetOnTop() { }
		public void ArrangeChildren(ArrangementType arrangement, int itemPadding, int borderPadding, int sizeX = 0, int sizeY = 0) { }
		public virtual void LoadContent(ContentManager content) { }
		public void Draw(SpriteBatch sb) { }
		protected virtual void draw(SpriteBatch sb) { }
		protected virtual void update(JPointer pointer) { }
		public virtual void Draw3D() { }
		protected virtual void updSize() { }
		protected virtual void updPos() { }
		public virtual void Focus() { }
		public virtual void Unfocus() { }
		public enum ArrangementType
		{
			SimpleVertical,
			SimpleHorizontal,
			CollumnPackOrder,
			RandomPacker,
			SimpleTopLeft,
		}
	}
}
