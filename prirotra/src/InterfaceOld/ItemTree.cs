/*
 * Lays out one icon per value of the enum N on a grid, for each value whose stats object from
 * getStats is non-null and passes validateItem. Icons take cells on a static grid shared by every
 * tree with the same N and T. An icon whose requested cell is taken or out of range moves to a
 * free cell in the lowest filled row, and itemSetPos is told its final cell. Once its texture
 * loads, each icon draws connector lines to the icons named by itemGetConnections and raises hover
 * and click callbacks. An optional scrollbar shifts every icon vertically.
 */
using System;
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace prirotra.InterfaceOld
{
	public class ItemTree<N, T> : JElement
		where N: struct, IConvertible
		where T: class
	{
		public delegate T TDel(N name);
		public delegate bool BoolDel(T stats);
		public delegate Point2 PointDel(T stats);
		public delegate string StrDel(T stats);
		public delegate void VoidDel(T stats);
		public delegate void VoidDelPoint(T stats, Point2 point);
		public delegate void VoidDelRect(T stats, Rectangle absArea);
		public delegate void VoidDelStat(T stats, T target);
		public delegate List<N> NListDel(T stats);
		
		public Point2 GridSize { get; private set; }
		public Point2 IconSize { get; private set; }
		
		int LineThickness;
		Color LineColor;
		Point2 gridSpacing;
		Point2 iconspace;
		Scrollbar scrollbar;
		
		Type lineType;
		TDel getStats;
		Dictionary<N, TreeIcon> icons = new Dictionary<N, TreeIcon>();
		
		public enum Type
		{
			DownwardHierarchy,
			Spiderweb
		}
		
		public ItemTree(int gridWidth, Point2 iconSize, Point2 spacing, int lineThickness, Color lineColor, Type LineType, bool generateScrollbar, TDel getStats, BoolDel validateItem, PointDel statPosition, StrDel itemGetTexture, VoidDelPoint itemSetPos, VoidDelRect itemOnHover, VoidDelRect itemOnClick, VoidDelStat itemOnConnect, NListDel itemGetConnections)
		{
			// Enum.GetValues below needs N to be an enum; the struct and IConvertible constraints
			// alone also admit plain numbers.
			if (!typeof(N).IsEnum) throw new ArgumentException("N must be an enumerated type");
			
			LineThickness = lineThickness;
			LineColor = lineColor;

			GridSize = new Point2(gridWidth, 0);
			// The reset must come before the loop, because each icon's constructor places itself
			// on Grid and leftover cells would push new icons into relocation.
			TreeIcon.Grid.Clear();
			TreeIcon.GridMaxY = 5;
			gridSpacing = spacing;
			IconSize = iconSize;
			// iconspace is the pitch of one grid cell: with a 32x32 icon and 8x8 spacing, cell
			// (2,3) starts at (80,120) before scrolling.
			iconspace = iconSize + spacing;

			this.getStats = getStats;
			
			// Keys whose stats are null or rejected get no entry in icons, so connections naming
			// them resolve to the icon's own cell in getTreeRelPos.
			foreach (N key in Enum.GetValues(typeof(N)))
			{
				T stats = getStats(key);
				
				if (stats == null) continue;
				if (!validateItem(stats)) continue;
				
				TreeIcon icon = new TreeIcon(this, stats, statPosition, itemGetTexture(stats), itemSetPos, itemOnHover, itemOnClick, itemOnConnect, itemGetConnections);

				icons[key] = icon;
				Add(icon);
			}
			
			if (generateScrollbar)
			{
				scrollbar = new Scrollbar()
				{
					Height = Height,
					RightRel = RightSelf,
					OnValueChanged = onScroll
				};
				Add(scrollbar);
			}
		}
		
		protected override void update(JPointer pointer)
		{
			// The tree counts as hovered whenever its parent is; only a tree with no parent keeps
			// its own flag.
			MouseOver = Parent != null ? Parent.MouseOver : MouseOver;
			
			base.update(pointer);
		}

		protected override void updSize()
		{
			base.updSize();
			
			if (scrollbar != null)
			{
				scrollbar.RightRel = RightSelf;
				scrollbar.Height = Height;
			}
		}

		void onScroll(JElement e)
		{
			float val = scrollValue();
			foreach (TreeIcon icon in icons.Values)
				icon.UpdatePosition(val);
		}

		/// <summary>
		/// Returns the scrollbar value only when a scrollbar exists and GridMaxY rows reach the
		/// tree's height, otherwise 1. With 1, UpdatePosition subtracts the full overflow, which is
		/// negative when the rows are short: 6 rows of 40 in a 300-high tree give -60, so row 0
		/// sits at 60.
		/// </summary>
		float scrollValue()
		{
			return scrollbar != null && TreeIcon.GridMaxY * iconspace.Y >= Height ? scrollbar.Value : 1;
		}
		
		class TreeIcon : TexElement
		{
			ItemTree<N, T> treeParent;
			public T Stats;
			PathLines path;
			Point2 treePos = new Point2(-1, -1);
			PointDel getPosition;
			VoidDelPoint setPos;
			VoidDelRect onClick, onHover;
			VoidDelStat onConnect;
			NListDel getConnections;
			
			/// <summary>
			/// Grid and GridMaxY are static, so every ItemTree with the same N and T shares them;
			/// each new tree starts them afresh.
			/// </summary>
			public static Dictionary<Point2, TreeIcon> Grid = new Dictionary<Point2, TreeIcon>();
			public static int GridMaxY = 5;
			
			public Point2 TreePos
			{
				get { return treePos; }

				set
				{
					// Assigning the current position does nothing, so setPos is not called again.
					if (value != treePos)
					{
						// Frees the old cell first, so an icon never holds two cells.
						Grid.Remove(treePos);
						
						treePos = value;
						
						// Valid columns run 0..GridSize.X - 1, as in the relocation loop.
						if (treePos.X < 0 || treePos.Y < 0 || treePos.X >= treeParent.GridSize.X || Grid.ContainsKey(treePos))
						{
							// Only row GridMaxY is scanned: with GridSize.X 3, GridMaxY 5 and
							// cells (0,5) and (1,5) taken, the icon goes to (2,5); with all three
							// taken it goes to (0,6).
							for (int x = 0; x < treeParent.GridSize.X; x++)
							{
								// find free space on the grid
								if (!Grid.ContainsKey(new Point2(x, GridMaxY)))
								{
									treePos = new Point2(x, GridMaxY);
									break;
								}
								else if (x+1 == treeParent.GridSize.X) treePos = new Point2(0, GridMaxY+1);
							}
						}
						
						GridMaxY = Math.Max(GridMaxY, treePos.Y);
						
						Grid[treePos] = this;
						
						UpdatePosition(treeParent.scrollValue());
						
						// Reports the final cell, which can differ from the requested one after
						// relocation.
						if (setPos != null) setPos(Stats, treePos);
					}
				}
			}
			
			/// <summary>
			/// With iconspace.Y 40, GridMaxY 9 and Height 300 the overflow is 400 - 300 = 100, so
			/// at scroll 0.5 row 3 lands at 120 - 50 = 70.
			/// </summary>
			public void UpdatePosition(float scroll)
			{
				TopLeftRel = new Point2(treePos.X * treeParent.iconspace.X, (int)(treePos.Y * treeParent.iconspace.Y - scroll * ((GridMaxY + 1) * treeParent.iconspace.Y - treeParent.Height)));
				
				// Shown only when the whole icon height fits inside the tree.
				Visible = TopRel >= 0 && !(TopRel + treeParent.IconSize.Y > treeParent.Height);
			}
			
			public TreeIcon(ItemTree<N, T> parent, T stats, PointDel statPosition, string texPath, VoidDelPoint itemSetPos, VoidDelRect itemOnHover, VoidDelRect itemOnClick, VoidDelStat itemOnConnect, NListDel itemGetConnections)
			{
				treeParent = parent;
				Stats = stats;
				getPosition = statPosition;
				// setPos is stored first, so a relocation of the initial placement is reported.
				setPos = itemSetPos;
				TreePos = getPosition(stats);
				TexturePath = texPath;
				onHover = itemOnHover;
				onClick = itemOnClick;
				onConnect = itemOnConnect;
				getConnections = itemGetConnections;
				
				Add(path = new PathLines()
				{
					Thickness = treeParent.LineThickness,
					Color = treeParent.LineColor
				});
			}
			
			/// <summary>
			/// Builds connectors as segment pairs in this icon's local pixels: a horizontal bar at
			/// midY spanning the connected columns and this icon's own column, a vertical from this
			/// icon's centre to the bar, and one vertical from the bar to each connected icon's
			/// centre.
			/// </summary>
			void buildPaths()
			{
				List<N> connectionNames = getConnections(Stats);
				
				if (connectionNames == null || connectionNames.Count == 0)
				{
					path.ClearPoints();
					return;
				}
				
				// The bar runs at the height of the topmost connected icon.
				int midY = getTreeRelPos(connectionNames[0]).Y;
				
				int xmin = 0, xmax = 0;
				
				for (int i = 0; i < connectionNames.Count; i++)
				{
					Point2 p = getTreeRelPos(connectionNames[i]);
					if (p.Y < midY) midY = p.Y;
					if (p.X < xmin) xmin = p.X;
					if (p.X > xmax) xmax = p.X;
				}
				
				midY *= treeParent.iconspace.Y;
				xmin *= treeParent.iconspace.X;
				xmax *= treeParent.iconspace.X;
				
				// The bar is lifted by a random amount from Rnd.Int, so rebuilt paths need not
				// match.
				midY -= Rnd.Int(treeParent.IconSize.Y / 2);
				
				xmin += treeParent.IconSize.X / 2;
				xmax += treeParent.IconSize.X / 2;
				
				int midX = treeParent.IconSize.X / 2;
				
				points.Clear();
					points.Add(new Vector2(xmin, midY));
					points.Add(new Vector2(xmax, midY));
					points.Add(new Vector2(midX, treeParent.IconSize.Y / 2));
					points.Add(new Vector2(treeParent.IconSize.X / 2, midY));

				for (int i = 0; i < connectionNames.Count; i++)
				{
					Point2 pos = getTreeRelPos(connectionNames[i]);
					
					pos.X *= treeParent.iconspace.X;
					pos.Y *= treeParent.iconspace.Y;
					
					pos.X += treeParent.IconSize.X / 2;
					pos.Y += treeParent.IconSize.Y / 2;
					
					points.Add(new Vector2(pos.X, midY));
					points.Add(new Vector2(pos.X, pos.Y));
				}
				
				path.ClearPoints();
				// ToArray hands PathLines a copy, which it negates in place, leaving the shared
				// points list untouched.
				path.AddPoints(points.ToArray());
			}
			
			/// <summary>
			/// Offset in grid cells from this icon to the named one; a name with no icon gives
			/// (0,0).
			/// </summary>
			Point2 getTreeRelPos(N name)
			{
				TreeIcon icon;
				
				if (treeParent.icons.TryGetValue(name, out icon))
					return icon.TreePos - TreePos;
					
				return Point2.Zero;
			}
			
			public override void LoadContent(ContentManager content)
			{
				base.LoadContent(content);
				
				// Keep texture aspect ratio
				if (texture.Height > texture.Width)
				{
					Height = treeParent.IconSize.Y;
					Width = (int)((float)treeParent.IconSize.Y / texture.Height * texture.Width);
				}
				else
				{
					Width = treeParent.IconSize.X;
					Height = (int)((float)treeParent.IconSize.X / texture.Width * texture.Height);
				}
				
				UpdatePosition(treeParent.scrollValue());
				
				// Paths are built here rather than in the constructor, where icons created later
				// would still be missing from treeParent.icons.
				buildPaths();
			}
			
			static List<Vector2> points = new List<Vector2>();

			protected override void update(JPointer pointer)
			{
				base.update(pointer);
				
				// Hover fires once as the pointer enters; click fires on a left press while the
				// pointer is over the icon.
				if (MouseOverStart && onHover != null) onHover(Stats, RectAbs);
				if (MouseOver && Input.KeyPressed(MouseKeys.Left) && onClick != null) onClick(Stats, RectAbs);
			}
		}
	}
}
