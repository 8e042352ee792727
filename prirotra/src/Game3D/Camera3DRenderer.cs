using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.Game3D
{
    /// <summary>
    /// Debug view of a camera as seen through another: its frustum (white), a selection box's
    /// frustum (yellow), its mouse ray (red) and centre ray (green), and a texture shown on the
    /// frustum's far end. Draws through Draw3D, so Draw3D.Initialize must have run.
    /// </summary>
    public class Camera3DRenderer
    {
        private Camera3D camera;
        private Rectangle selection;
        private Vector3[] corners;
        private Vector3[] selectionCorners = new Vector3[8];
        private BasicEffect textureEffect;
        private VertexPositionTexture[] quad = new VertexPositionTexture[6];
        private static RasterizerState noCull = new RasterizerState { CullMode = CullMode.None };

        /// <summary>
        /// A length above zero cuts the drawn frustum and rays off at that distance instead of the
        /// far clip.
        /// </summary>
        public float FrustumLengthOverride { get; set; }

        public Camera3DRenderer(Camera3D camera)
        {
            this.camera = camera;
        }

        /// <summary>
        /// An empty rectangle draws no selection frustum.
        /// </summary>
        public void SetSelectionBox(Rectangle box)
        {
            selection = box;
        }

        /// <summary>
        /// Takes the frustum corners from the camera: 0 to 3 round the near end, 4 to 7 the same
        /// way round the far end.
        /// </summary>
        public void Update()
        {
            if (corners == null)
                corners = new Vector3[8];
            camera.GetBoundingFrustum().GetCorners(corners);
            shorten(corners);
            // The selection frustum needs the camera's viewport.
            if (selection != Rectangle.Empty && camera.Frame != null)
            {
                camera.UnprojectRectangle(selection).GetCorners(selectionCorners);
                shorten(selectionCorners);
            }
        }

        private float length { get { return FrustumLengthOverride > 0 ? FrustumLengthOverride : camera.FarClip; } }

        private void shorten(Vector3[] c)
        {
            // Far corners lie on the lines from the eye through the near corners, so moving them
            // along those lines puts the far end at the given depth.
            float t = (length - camera.NearClip) / (camera.FarClip - camera.NearClip);
            for (int i = 0; i < 4; i++)
                c[i + 4] = c[i] + (c[i + 4] - c[i]) * t;
        }

        public void Draw(ref Matrix view, ref Matrix projection, bool mouseRay, bool centerRay, Texture2D projectedSceneRenderTarget)
        {
            Update();
            drawFrustum(corners, Color.White, ref view, ref projection);
            if (selection != Rectangle.Empty && camera.Frame != null)
                drawFrustum(selectionCorners, Color.Yellow, ref view, ref projection);
            // Rays are taken in the camera's viewport, so a camera outside a frame has none.
            if (mouseRay && camera.Frame != null)
                drawRay(camera.GetMouseRay(), Color.Red, ref view, ref projection);
            if (centerRay && camera.Frame != null)
                drawRay(camera.GetCenterRay(), Color.Green, ref view, ref projection);
            if (projectedSceneRenderTarget != null)
                drawTexture(projectedSceneRenderTarget, ref view, ref projection);
        }

        private void drawFrustum(Vector3[] c, Color color, ref Matrix view, ref Matrix projection)
        {
            for (int i = 0; i < 4; i++)
            {
                int next = (i + 1) % 4;
                Draw3D.DrawLine(c[i], c[next], color, Matrix.Identity, view, projection);
                Draw3D.DrawLine(c[i + 4], c[next + 4], color, Matrix.Identity, view, projection);
                Draw3D.DrawLine(c[i], c[i + 4], color, Matrix.Identity, view, projection);
            }
        }

        private void drawRay(Ray ray, Color color, ref Matrix view, ref Matrix projection)
        {
            Draw3D.DrawLine(ray.Position, ray.Position + ray.Direction * length, color, Matrix.Identity, view, projection);
        }

        private void drawTexture(Texture2D texture, ref Matrix view, ref Matrix projection)
        {
            GraphicsDevice gd = Draw3D.GraphicsDevice;
            if (textureEffect == null)
                textureEffect = new BasicEffect(gd) { TextureEnabled = true };
            // Far corners 4 to 7 run top-left, top-right, bottom-right, bottom-left.
            quad[0] = new VertexPositionTexture(corners[4], Vector2.Zero);
            quad[1] = new VertexPositionTexture(corners[5], Vector2.UnitX);
            quad[2] = new VertexPositionTexture(corners[6], Vector2.One);
            quad[3] = quad[0];
            quad[4] = quad[2];
            quad[5] = new VertexPositionTexture(corners[7], Vector2.UnitY);
            textureEffect.Texture = texture;
            textureEffect.View = view;
            textureEffect.Projection = projection;
            RasterizerState was = gd.RasterizerState;
            gd.RasterizerState = noCull;
            foreach (var pass in textureEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                gd.DrawUserPrimitives(PrimitiveType.TriangleList, quad, 0, 2);
            }
            gd.RasterizerState = was;
        }
    }
}
