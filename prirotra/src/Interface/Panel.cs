/*
 * Draws a resizable panel from a nine-slice frame texture, with an optional additive overlay, an
 * optional close button and optional mouse dragging. A named preset from SettingsPresets supplies
 * the texture paths, the frame border size and the paddings. LoadContent must run before any
 * geometry is built: it marks content as loaded, lets the base class load the frame texture, then
 * calls genSourceRectangles and genDestRectangles, which pass nine UV targets to BuildUVs to
 * become tiled sprites. After that, every Width or Height change rebuilds the destination
 * geometry, while dragging is polled each frame in update.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.Interface
{
    public class Panel : TexUVElement
    {
        /// <summary>
        /// Presets are Properties objects, so every panel built from the same name holds the same
        /// instance, and changing one panel's settings changes them for all of those panels.
        /// </summary>
        public static Dictionary<string, Properties> SettingsPresets = new Dictionary<string, Properties>()
        {
            {"default",new Properties(){TexBorder = 32,BorderPadding = 36, ItemPadding = 12, TexturePath = "MarsSprites/Interface/BaseFrame6",OverlayTexturePath = "MarsSprites/Interface/Shine1",TexWidth =256,TexHeight=256} }
        };

        public Properties settings;
        /// <summary>
        /// True from the left click that starts a drag until update sees that the left button is no
        /// longer down.
        /// </summary>
        bool isDragging;

        public SimpleEventHandler OnDragBeginHandler;
        public SimpleEventHandler OnDragHandler;
        public SimpleEventHandler OnDragStopHandler;

        /// <summary>
        /// TexBorder is the corner size in texture pixels and is used both to cut the texture and
        /// as the drawn border width; BorderPadding only feeds the Inner* layout values; TexWidth
        /// and TexHeight give the cutting grid in pixels.
        /// </summary>
        public class Properties
        {
            public string TexturePath;
            public string OverlayTexturePath;
            public int TexWidth;
            public int TexHeight;
            public int TexBorder;
            public int BorderPadding;
            public int ItemPadding;

            public Color Color = Color.White;

            Texture2D texture;
            Texture2D lightTexture;

            public Texture2D Texture
            {
                get
                {
                    return texture;
                }
            }

            public Texture2D LightTexture
            {
                get
                {
                    return lightTexture;
                }
            }

            /// <summary>
            /// Panel.LoadContent loads the frame and the overlay on its own, so Texture and
            /// LightTexture stay null unless this method is called.
            /// </summary>
            public void LoadContent()
            {
                texture = EssentialAssets.Load(TexturePath);
                lightTexture = EssentialAssets.Load(OverlayTexturePath);
            }
        }

        /// <summary>
        /// Width of the content area between the paddings: with the default padding of 36, a
        /// 300-pixel panel gives 228. It goes negative when Width is less than twice the padding.
        /// </summary>
        public int InnerWidth
        {
            get
            {
                return Width - settings.BorderPadding * 2;
            }
        }

        public int InnerHeight
        {
            get
            {
                return Height - settings.BorderPadding * 2;
            }
        }

        /// <summary>
        /// Inner offsets are relative to the panel and equal the padding on every side.
        /// </summary>
        public int InnerTop
        {
            get
            {
                return settings.BorderPadding;
            }
        }

        public int InnerLeft
        {
            get
            {
                return settings.BorderPadding;
            }
        }

        public Point2 InnerPos
        {
            get
            {
                return new Point2(InnerLeft, InnerTop);
            }
        }

        /// <summary>
        /// Resizing rebuilds the destination slices so the frame follows the new size; before
        /// LoadContent this does nothing, because genDestRectangles returns early.
        /// </summary>
        public override int Width {
            get { return base.Width; }
            set { 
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

        /// <summary>
        /// Nine slices: 0 to 2, 3 to 5 and 6 to 8 are the rows, each left to right; the source
        /// array has its first and last rows swapped by genSourceRectangles.
        /// </summary>
        Rectangle[] destRectangles = new Rectangle[9];
        Rectangle[] sourceRectangles = new Rectangle[9];

        /// <summary>
        /// Guards both rectangle builders, which need the loaded frame texture.
        /// </summary>
        bool contentLoaded = false;

        TexElement lightTex;
        Button exitButton;

        /// <summary>
        /// Throws KeyNotFoundException when settingsName is not a key in SettingsPresets; updSize
        /// at the end aligns the overlay and button with the starting size.
        /// </summary>
        public Panel(bool dragable = false, string settingsName = "default", bool exitButton = false)
            : base()
        {
            settings = Panel.SettingsPresets[settingsName];
            // The base class loads the frame texture from this path in its LoadContent.
            TexturePath = settings.TexturePath;

            if (dragable)
            {
                // A left click only starts the drag; movement and release are polled in update.
                OnLeftClickHandler += (e) => { if (OnDragBeginHandler != null) OnDragBeginHandler(); };

                OnDragBeginHandler += dragBegin;
                OnDragHandler += dragUpdate;
                OnDragStopHandler += dragStop;

                IsClickstopper = true;
            }

            //light
            lightTex = new TexElement();
            // The overlay is inset by TexBorder, and updSize shrinks it by twice that amount once
            // it has a texture, so it covers only the frame's inner area.
            lightTex.Width = Width;
            lightTex.Height = Height;
            lightTex.AlphaMode = AlphaBlendMode.AlphaAdditive;
            lightTex.TopLeftRel = new Point2(settings.TexBorder, settings.TexBorder);

            Adopt(lightTex);

            if (exitButton)
            {
                Button closeButton = new Button();
                closeButton.TexturePath = EssentialAssets.ExitButtonPath;
                closeButton.Width = 53;
                closeButton.Height = 48;

                closeButton.RightRel = RightSelf;
                // Closing only sets Visible to false.
                closeButton.OnLeftClickHandler = (a) => { Visible = false; };

                // Stores the button in the field so that updSize can realign it, and adopts it as
                // a child.
                Adopt(this.exitButton = closeButton);
            }

            updSize();
        }

        public override void LoadContent()
        {
            // Set first so that the two rectangle builders below do real work instead of returning
            // early.
            contentLoaded = true;
            base.LoadContent();

            // Without an overlay path, the overlay element is detached instead of being left
            // without a texture.
            if (!string.IsNullOrEmpty(settings.OverlayTexturePath))
                lightTex.Texture = EssentialAssets.Load(settings.OverlayTexturePath);
            else
                lightTex.ClearParent();

            // Source slices must come first because genDestRectangles reads them to compute UVs;
            // it also divides by the size of the Texture that base.LoadContent loaded.
            genSourceRectangles();
            genDestRectangles();
        }

        void dragBegin()
        {
            isDragging = true;
            GetOnTop();
        }

        void dragUpdate()
        {
            // Moves by the mouse movement since the last frame, so the grabbed point stays under
            // the cursor.
            TopLeftRel += Input.MouseDelta;
            EssentialAssets.leaveDefaultCursor = true;
        }

        void dragStop()
        {
            isDragging = false;
        }

        protected override void update()
        {
            // The move step runs before the release check, so the panel still moves once in the
            // frame where the button is released.
            if (isDragging && OnDragHandler != null)
            {
                OnDragHandler();
            }

            if (isDragging && !Input.KeyDown(MouseKeys.Left) && OnDragStopHandler != null)
            {
                OnDragStopHandler();
            }

            base.update();
        }

        /// <summary>
        /// Keeps the overlay inset by TexBorder on every side; for example, a 300×200 panel with a
        /// border of 32 gives 236×136. Skipped until the overlay has a texture.
        /// </summary>
        protected override void updSize()
        {
            base.updSize();

            if (lightTex.Texture != null)
            {
                lightTex.Width = Width - settings.TexBorder * 2;
                lightTex.Height = Height - settings.TexBorder * 2;
            }

            if (exitButton != null)
            {
                exitButton.RightRel = RightSelf;
            }
        }

        /// <summary>
        /// This Method resizes the panel, so it takes up only as much space
        /// as nessesary to fit all children elements inside.
        /// </summary>
        /// <param name="border">Space added after the children; -999 uses the border padding.</param>
        public void AutoPanelSize(int border = -999)
        {
            // The -999 default stands for the preset's BorderPadding.
            if (border == -999)
            {
                border = settings.BorderPadding;
            }

            // Extents start at zero, so children that end at negative coordinates cannot shrink
            // the result below the border.
            Point2 lastExtent = Point2.Zero;

            // Takes the rightmost and lowest child edges: children ending at x 100 and 180 and y
            // 50 and 90, with a border of 36, give 216 by 126. With no children the panel becomes
            // border by border. Space on the left and top comes only from the children's own
            // positions.
            foreach (JElement c in children)
            {
                if (c.RightRel > lastExtent.X)
                    lastExtent.X = c.RightRel;

                if (c.BottomRel > lastExtent.Y)
                    lastExtent.Y = c.BottomRel;
            }

            lastExtent.X += border;
            lastExtent.Y += border;

            Width = lastExtent.X;
            Height = lastExtent.Y;

            genDestRectangles();
        }

        /// <summary>
        /// Sets up the source texture regions
        /// </summary>
        protected void genSourceRectangles()
        {
            if (!contentLoaded)
                return;

            int texBorder = settings.TexBorder;
            int texBorderX2 = texBorder * 2;

            int texWidth = settings.TexWidth;
            int texHeight = settings.TexHeight;

            // With the default 256×256 texture and TexBorder 32, the corners are 32×32, the edges
            // 192 long and the centre 192×192, and the bottom row starts at y 224.
            int innerWidth = texWidth - texBorderX2;

            //source texture regions
            sourceRectangles[0] = new Rectangle(0, 0, texBorder, texBorder);
            sourceRectangles[1] = new Rectangle(texBorder, 0, texWidth - texBorderX2, texBorder);
            sourceRectangles[2] = new Rectangle(texBorder + innerWidth, 0, texBorder, texBorder);

            sourceRectangles[3] = new Rectangle(0, texBorder, texBorder, texHeight - texBorderX2);
            sourceRectangles[4] = new Rectangle(texBorder, texBorder, sourceRectangles[1].Width, sourceRectangles[3].Height);
            sourceRectangles[5] = new Rectangle(texBorder + innerWidth, texBorder, texBorder, sourceRectangles[3].Height);

            sourceRectangles[6] = new Rectangle(0, sourceRectangles[3].Bottom, texBorder, texBorder);
            sourceRectangles[7] = new Rectangle(texBorder, sourceRectangles[3].Bottom, sourceRectangles[1].Width, texBorder);
            sourceRectangles[8] = new Rectangle(texBorder + innerWidth, sourceRectangles[3].Bottom, texBorder, texBorder);

            // Swaps the top and bottom rows, so indices 0 to 2 read the texture's bottom strip and
            // 6 to 8 its top strip. genDestRectangles flips Y, which places destination row 0 at
            // the bottom of the panel, so the swap keeps each corner and edge on its own side.
            swapY(sourceRectangles, 0, 6);
            swapY(sourceRectangles, 1, 7);
            swapY(sourceRectangles, 2, 8);
        }

        /// <summary>
        /// Exchanges only the Top values of two rectangles and keeps each one's Left, Width and
        /// Height; top1 is saved because rects[i1] is overwritten first.
        /// </summary>
        void swapY(Rectangle[] rects,int i1,int i2){
            int top1 = rects[i1].Top;

            rects[i1] = new Rectangle(rects[i1].Left, rects[i2].Top, rects[i1].Width, rects[i1].Height);
            rects[i2] = new Rectangle(rects[i2].Left, top1, rects[i2].Width, rects[i2].Height);
        }

        /// <summary>
        /// Sets up the destination regions, based on settings.
        /// </summary>
        protected void genDestRectangles()
        {
            if (!contentLoaded)
                return;

            int border = settings.TexBorder;
            int borderX2 = border * 2;
            // For a 300×200 panel with a border of 32, the centre slice is 236×136 at (32, 32) and
            // the right column starts at x 268.
            int width = this.width;
            int height = this.height;

            int innerWidth = width - borderX2;
            int innerHeight = height - borderX2;

            //destination regions, based on settings
            destRectangles[0] = new Rectangle(0, 0, border, border);
            destRectangles[1] = new Rectangle(border, 0, innerWidth, border);
            destRectangles[2] = new Rectangle(border + innerWidth, 0, border, border);

            destRectangles[3] = new Rectangle(0, border, border, innerHeight);
            destRectangles[4] = new Rectangle(border, border, innerWidth, innerHeight);
            destRectangles[5] = new Rectangle(border + innerWidth, border, border, innerHeight);

            destRectangles[6] = new Rectangle(0, border+innerHeight, border, border);
            destRectangles[7] = new Rectangle(border, border + innerHeight, innerWidth, border);
            destRectangles[8] = new Rectangle(border + innerWidth, border + innerHeight, border, border);

            UVTarget[] targets = new UVTarget[sourceRectangles.Length];

            for (int j = 0; j < sourceRectangles.Length; j++)
            {
                // PositionPixels.Y is Height minus the slice's top, a bottom edge that AddSplitUV
                // draws upward from, so destination row 0 ends at the panel's bottom. The UVs
                // divide source pixels by the loaded texture's actual size.
                targets[j] = new UVTarget()
                {
                    PositionPixels = new Vector2(destRectangles[j].X, Height - destRectangles[j].Y),
                    Size = new Vector2(destRectangles[j].Width, destRectangles[j].Height),
                    UVPosition = new Vector2((float)sourceRectangles[j].X / (float)Texture.Width, (float)sourceRectangles[j].Y / (float)Texture.Height),
                    UVSize = new Vector2((float)sourceRectangles[j].Width / (float)Texture.Width, (float)sourceRectangles[j].Height / (float)Texture.Height)
                };
            }

            // Replaces every existing sprite with the tiles of the nine slices.
            BuildUVs(targets);
        }
    }
}
