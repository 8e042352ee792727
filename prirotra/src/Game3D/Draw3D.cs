/*
 * Static helpers that draw debug geometry and text with MonoGame: models through their own
 * BasicEffects; lines, axes, a pyramid, a box and circles through one shared BasicEffect; and a
 * Utils class that copies a model's vertex and triangle data into flat lists. Initialize must run
 * first to store the device and build the shared SpriteBatch, effect and cull-free rasterizer
 * state, and the primitive methods call checkInit, which throws while the device is null. The
 * line, pyramid, box and circle methods that take a world matrix each load world, view, projection
 * and diffuse color into the shared effect, swap in the cull-free state, draw once per effect pass
 * and then restore the saved state. Every model overload reduces its arguments to one world matrix
 * and ends in the four-argument DrawModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.Game3D
{
    /// <summary>
    /// 3D Draw object.
    /// Used for drawing wiremesh/debug graphics
    /// </summary>
    public static class Draw3D
    {
        #region Vars

        /// <summary>
        /// Set only by Initialize; checkInit treats null here as "not initialized", so every
        /// shared-effect draw depends on it.
        /// </summary>
        public static GraphicsDevice GraphicsDevice { get; private set; }
        public static BasicEffect BasicEffect { get; private set; }
        /// <summary>
        /// Holds the device's rasterizer state from just before a primitive draw so it can be put
        /// back afterwards; it is overwritten on every such call.
        /// </summary>
        private static RasterizerState orgRaster;
        /// <summary>
        /// Only disables back-face culling, so triangles and lines are drawn whichever way their
        /// vertices wind.
        /// </summary>
        private static RasterizerState wireRaster;
        /// <summary>
        /// Private batch used only by DrawLabel, which begins and ends it on each call.
        /// </summary>
        private static SpriteBatch sb;
        /// <summary>
        /// Vertex and index buffers cached across calls: the line, pyramid and box buffers are
        /// built on first use and reused, linesegVerts grows to the largest point count seen, and
        /// the circle buffers are rebuilt on every DrawCircle call.
        /// </summary>
        private static VertexPositionColor[] lineVerts;
        private static VertexPositionColor[] linesegVerts;
        private static VertexPositionColor[] pyramidVerts;
        private static short[] pyramidIndices;
        private static VertexPositionColor[] cubeVerts;
        private static short[] cubeIndices;
        private static VertexPositionColor[] circleVerts;
        private static int[] circleIndices;

        #endregion

        /// <summary>
        /// Must be called before any shared-effect draw or DrawLabel. Calling it again replaces the
        /// device, batch, effect and rasterizer state, and it does not release the previous ones.
        /// </summary>
        public static void Initialize(GraphicsDevice gd)
        {
            GraphicsDevice = gd;
            sb = new SpriteBatch(gd);
            BasicEffect = new BasicEffect(gd) 
            {
                TextureEnabled=false,
                LightingEnabled=false
            };
            // Only CullMode is set here, so every other rasterizer setting keeps the default of a
            // new RasterizerState.
            wireRaster = new RasterizerState()
            {
                CullMode = CullMode.None
            };
        }

        /// <summary>
        /// Guards the shared-effect methods by throwing while GraphicsDevice is null, which is the
        /// case until Initialize has run.
        /// </summary>
        private static void checkInit()
        {
            if (GraphicsDevice == null)
                throw new Exception("Call Draw3D.Init() first!");
        }
        #region 2D


        /// <summary>
        /// Draws a model in 3D space using 2D tricks
        /// </summary>
        /// <param name="model"></param>
        /// <param name="position"></param>
        /// <param name="camera"></param>
        /// <param name="rotX"></param>
        /// <param name="rotY"></param>
        /// <param name="rotZ"></param>
        /// <param name="scale"></param>
        /// <param name="fov"></param>
        /// <param name="aspect"></param>
        /// <param name="near"></param>
        /// <param name="far"></param>
        public static void DrawModel2D(Model model,
            Vector2 position,
            Game2D.Camera2D camera,
            float rotX = 0, float rotY = 0, float rotZ = 0,
            float scale = 1, float fov = .9f, float aspect = 1.3333333f, float near = 1, float far = 10000)
        {
            // rotX turns about the Y axis and rotY about the X axis. The scale is applied after
            // the translation, so it scales the position as well: position (10, 0) with scale 2
            // ends up at x = 20.
            Matrix transf = Matrix.CreateRotationY(rotX) * Matrix.CreateRotationX(rotY) * Matrix.CreateRotationZ(rotZ) * Matrix.CreateTranslation(new Vector3(position.X, position.Y, 0))
                * Matrix.CreateScale(scale);
            // The orthographic matrix built from the camera bounds, scaled by 0.001, is passed as
            // the view matrix. Passing Max.Y as bottom and Min.Y as top flips Y so that 2D camera
            // coordinates, which grow downward, line up with the 3D axes.
            Matrix viewMatrix = Matrix.CreateOrthographicOffCenter(camera.Min.X * .001f, camera.Max.X * .001f, camera.Max.Y * .001f, camera.Min.Y * .001f, near, far);
            // The perspective projection is applied after the orthographic "view", so both
            // transforms act on each vertex.
            Matrix projectionMatrix = Matrix.CreatePerspectiveFieldOfView(fov, aspect, near, far);
            DrawModel(model, transf, viewMatrix, projectionMatrix);
        }

        #endregion
        #region Primitives

        /// <summary>
        /// Draws a model definied by x,y,z and rotation
        /// </summary>
        /// <param name="model"></param>
        /// <param name="camPos"></param>
        /// <param name="panX"></param>
        /// <param name="panY"></param>
        /// <param name="rotX"></param>
        /// <param name="rotY"></param>
        /// <param name="rotZ"></param>
        /// <param name="scale"></param>
        /// <param name="fov"></param>
        /// <param name="aspect"></param>
        /// <param name="near"></param>
        /// <param name="far"></param>
        public static void DrawModel(Model model,
            Vector3 camPos,
            float panX = 0, float panY = 0, float rotX = 0, float rotY = 0, float rotZ = 0,
            float scale = 1, float fov = .9f, float aspect = 1.3333333f, float near = 1, float far = 10000)
        {
            // Rotations are applied in the same Y, X, Z order as DrawModel2D, then the scale.
            // There is no translation, so the model stays at the origin.
            Matrix transf = Matrix.CreateRotationY(rotX) * Matrix.CreateRotationX(rotY) * Matrix.CreateRotationZ(rotZ)* Matrix.CreateScale(scale);
            // Eye and target are shifted by the same pan, so panning slides the camera sideways
            // without changing its view direction. For example, camPos (0, 0, 10) with panX 2
            // gives eye (-2, 0, 10) looking at (-2, 0, 0).
            Matrix viewMatrix = Matrix.CreateLookAt(new Vector3(camPos.X - panX, camPos.Y - panY, camPos.Z), new Vector3(-panX, -panY, 0), Vector3.Up);
            Matrix projectionMatrix = Matrix.CreatePerspectiveFieldOfView(fov, aspect, near, far);
            DrawModel(model, transf, viewMatrix, projectionMatrix);

        }
        /// <summary>
        /// Draws a model with the pos and rot
        /// </summary>
        /// <param name="model"></param>
        /// <param name="pos"></param>
        /// <param name="rot"></param>
        /// <param name="world"></param>
        /// <param name="view"></param>
        /// <param name="projection"></param>
        /// <param name="scale"></param>
        public static void DrawModel(Model model, Vector3 pos, Quaternion rot, Matrix world, Matrix view, Matrix projection, float scale = 1)
        {
            // The order of the product is rotation, then scale, then move to pos, and only then
            // the caller's world matrix, so pos is measured in the frame that world defines.
            DrawModel(model, Matrix.CreateFromQuaternion(rot) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(pos) * world, view, projection);
        }
        /// <summary>
        /// Draws a model with the pos and rot
        /// </summary>
        /// <param name="model"></param>
        /// <param name="pos"></param>
        /// <param name="rot"></param>
        /// <param name="world"></param>
        /// <param name="view"></param>
        /// <param name="projection"></param>
        /// <param name="scale"></param>
        public static void DrawModel(Model model, Vector3 pos, Vector3 rot, Matrix world, Matrix view, Matrix projection, float scale = 1)
        {
            // Same as the quaternion overload, except that the Euler angles are applied in the
            // file's usual order: rot.X about Y, then rot.Y about X, then rot.Z about Z.
            DrawModel(model, Matrix.CreateRotationY(rot.X) * Matrix.CreateRotationX(rot.Y) * Matrix.CreateRotationZ(rot.Z) * Matrix.CreateScale(scale) * Matrix.CreateTranslation(pos) * world, view, projection);
        }

        /// <summary>
        /// Draws a model
        /// </summary>
        /// <param name="model"></param>
        /// <param name="world"></param>
        /// <param name="view"></param>
        /// <param name="projection"></param>
        public static void DrawModel(Model model, Matrix world, Matrix view, Matrix projection)
        {
            // The absolute bone transforms give each mesh its placement inside the model. Without
            // them, every mesh would be drawn at the model origin.
            Matrix[] absMat = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(absMat);

            foreach (ModelMesh mesh in model.Meshes)
            {
                // The foreach casts each effect to BasicEffect, so a model carrying any other
                // effect type throws InvalidCastException here.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // The bone transform comes first so the mesh is placed within the model before
                    // the caller's world matrix moves the whole model.
                    effect.World = absMat[mesh.ParentBone.Index] * world;
                    effect.View = view;
                    effect.Projection = projection;
                    // Lighting is re-enabled and the specular color is forced to white on every
                    // call, which overrides whatever the model's effects held before.
                    effect.EnableDefaultLighting();
                    effect.SpecularColor = Vector3.One;
                }
                mesh.Draw();
            }

        }
        /// <summary>
        /// Draws a line from point A to B
        /// </summary>
        /// <param name="Start"></param>
        /// <param name="End"></param>
        /// <param name="color"></param>
        /// <param name="sb"></param>
        /// <param name="view"></param>
        /// <param name="projection"></param>
        /// <param name="thickness"></param>
        public static void DrawLine(Vector3 Start, Vector3 End, Color color, SpriteBatch sb, Matrix view, Matrix projection, float thickness = 1)
        {

            // Both ends are projected to screen pixels with an identity world matrix, so Start and
            // End must already be in world space. The caller must have begun sb, because this
            // method only calls Draw.
            Vector3 Start2 = sb.GraphicsDevice.Viewport.Project(Start, projection, view, Matrix.Identity);
            Vector3 End2 = sb.GraphicsDevice.Viewport.Project(End, projection, view, Matrix.Identity);

            // Only X and Y of the projected points are used and depth is dropped, so the line is
            // drawn flat on screen whatever its distance.
            Vector2 edge = new Vector2(End2.X - Start2.X, End2.Y - Start2.Y);
            Vector2 v2 = new Vector2(Start2.X, Start2.Y);
            var temp = new BoundingFrustum(view * projection);
            // The one-pixel texture is stretched to the line's length along X and to thickness
            // along Y, then rotated about its top-left corner at Start. For example, an edge of
            // (3, 4) gives a length of 5 and an angle of atan2(4, 3) ≈ 0.93 rad.
            sb.Draw(Globals.Pixel, v2, null, color, (float)Math.Atan2((double)edge.Y, (double)edge.X), Vector2.Zero, new Vector2(Vector2.Distance(Vector2.Zero, edge), thickness), SpriteEffects.None, 1);
            
        }

        /// <summary>
        /// Draws a line from point A to B
        /// </summary>
        /// <param name="Start"></param>
        /// <param name="End"></param>
        /// <param name="world"></param>
        /// <param name="view"></param>
        /// <param name="projection"></param>
        /// <param name="color"></param>
        public static void DrawLine(Vector3 Start, Vector3 End, Color color, Matrix world, Matrix view, Matrix projection)
        {
            checkInit();
            // The two-vertex buffer is allocated once and reused, and each call overwrites only
            // the positions.
            if (lineVerts == null)
                lineVerts = new VertexPositionColor[2];

            lineVerts[0].Position = Start;
            lineVerts[1].Position = End;
            
            BasicEffect.World = world;
            BasicEffect.View = view;
            BasicEffect.Projection = projection;
            // With vertex colors off, the effect paints every vertex with DiffuseColor, so the
            // unset vertex colors in lineVerts have no effect.
            BasicEffect.VertexColorEnabled = false;
            BasicEffect.DiffuseColor = color.ToVector3();
            // The caller's rasterizer state is saved before the swap and restored after the
            // passes, so callers see no change in device state.
            orgRaster = GraphicsDevice.RasterizerState;
            GraphicsDevice.RasterizerState = wireRaster;
            foreach (var j in BasicEffect.CurrentTechnique.Passes)
            {
                
                j.Apply();
                // A primitive count of Length - 1 = 1 draws a single segment from lineVerts[0] to
                // lineVerts[1].
                GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineList, lineVerts, 0, lineVerts.Length - 1);
            }
            GraphicsDevice.RasterizerState = orgRaster;
        }
        /// <summary>
        /// Draws a line with multiple points
        /// </summary>
        /// <param name="points"></param>
        /// <param name="color"></param>
        /// <param name="world"></param>
        /// <param name="view"></param>
        /// <param name="projection"></param>
        public static void DrawLine(List<Vector3> points, Color color, Matrix world, Matrix view, Matrix projection)
        {
            checkInit();
            // The buffer is reallocated only when it is too short. A longer buffer from an earlier
            // call is reused, and its tail is ignored because the draw count comes from
            // points.Count.
            if (linesegVerts == null || linesegVerts.Length < points.Count)
                linesegVerts = new VertexPositionColor[points.Count];

            for (int i = 0; i < points.Count; i++)
            {
                // The per-vertex color is stored but not used, because VertexColorEnabled is
                // turned off below and DiffuseColor decides the color.
                linesegVerts[i] = new VertexPositionColor(points[i], color);
            }
            BasicEffect.World = world;
            BasicEffect.View = view;
            BasicEffect.Projection = projection;
            BasicEffect.VertexColorEnabled = false;
            BasicEffect.DiffuseColor = color.ToVector3();
            orgRaster = GraphicsDevice.RasterizerState;
            GraphicsDevice.RasterizerState = wireRaster;
            foreach (var j in BasicEffect.CurrentTechnique.Passes)
            {

                j.Apply();
                // A line strip of n points has n - 1 segments, so at least two points are needed
                // for a positive primitive count. Five points draw four connected segments.
                GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineStrip, linesegVerts, 0, points.Count - 1);
            }
            GraphicsDevice.RasterizerState = orgRaster;
        }
        /// <summary>
        /// Draws an Axis using 3 lines
        /// </summary>
        /// <param name="local"></param>
        /// <param name="world"></param>
        /// <param name="view"></param>
        /// <param name="proj"></param>
        /// <param name="length"></param>
        public static void DrawAxis(Matrix local, Matrix world, Matrix view, Matrix proj, float length = 1)
        {
            // Each line starts at the matrix's translation and follows one of its basis vectors
            // scaled by length: Forward in green, Right in red and Up in blue. All three lines
            // then go through the caller's world matrix.
            var pos = local.Translation;
            DrawLine(pos, pos + local.Forward * length, Color.Green, world, view, proj);
            DrawLine(pos, pos + local.Right * length, Color.Red, world, view, proj);
            DrawLine(pos, pos + local.Up * length, Color.Blue, world, view, proj);
        }

        /// <summary>
        /// Draws a wire pyramid
        /// </summary>
        /// <param name="world"></param>
        /// <param name="view"></param>
        /// <param name="proj"></param>
        /// <param name="color"></param>
        public static void DrawPyramid(Matrix world, Matrix view, Matrix proj, Color color)
        {
            checkInit();
            if (pyramidVerts == null)
            {
                // The unit pyramid is built once: four base corners at z = 0 spanning -1..1 in X
                // and Y, and an apex at (0, 0, 1). The yellow vertex colors are overridden by
                // DiffuseColor.
                pyramidVerts = new VertexPositionColor[]{
                    new VertexPositionColor(new Vector3(-1, -1, 0), Color.Yellow),
                    new VertexPositionColor(new Vector3(1, -1, 0), Color.Yellow),
                    new VertexPositionColor(new Vector3(-1, 1, 0), Color.Yellow),
                    new VertexPositionColor(new Vector3(1, 1, 0), Color.Yellow),
                    new VertexPositionColor(new Vector3(0, 0, 1), Color.Yellow),
                };
                // Six triangles of three indices each: four join a pair of base vertices to the
                // apex (index 4), and two lie in the base plane.
                pyramidIndices = new short[]{
                   0, 1, 4,
                   1, 2, 4,
                   2, 3, 4,
                   3, 0, 4,
                   0, 1, 2,
                   1, 2, 3,

                };
            }
            BasicEffect.World = world;
            BasicEffect.View = view;
            BasicEffect.Projection = proj;
            BasicEffect.VertexColorEnabled = false;
            BasicEffect.DiffuseColor = color.ToVector3();
            orgRaster = GraphicsDevice.RasterizerState;
            GraphicsDevice.RasterizerState = wireRaster;
            foreach (var j in BasicEffect.CurrentTechnique.Passes)
            {
                j.Apply();
                // Six triangles, eighteen indices, are read from pyramidIndices over the five
                // vertices. Culling is off, so faces seen from either side are drawn.
                GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList,
                    pyramidVerts, 0, pyramidVerts.Length,
                    pyramidIndices, 0, 6
                    );
            }
            GraphicsDevice.RasterizerState = orgRaster;
        }
        /// <summary>
        /// Draws a wire box
        /// </summary>
        /// <param name="world"></param>
        /// <param name="view"></param>
        /// <param name="proj"></param>
        /// <param name="color"></param>
        public static void DrawWireBox(Matrix world, Matrix view, Matrix proj, Color color)
        {
            checkInit();
            if (cubeVerts == null)
            {
                // Eight corners of a cube spanning -1..1 on every axis: the first four lie at z =
                // -1 and the last four at z = +1, with X and Y alternating as in the pyramid's
                // base.
                cubeVerts = new VertexPositionColor[]
                {
                new VertexPositionColor(new Vector3(-1,1,-1), Color.Yellow),
                new VertexPositionColor(new Vector3(1,1,-1), Color.Yellow),
                new VertexPositionColor(new Vector3(-1,-1,-1), Color.Yellow),
                new VertexPositionColor(new Vector3(1,-1,-1), Color.Yellow),
                new VertexPositionColor(new Vector3(-1,1,1), Color.Yellow),
                new VertexPositionColor(new Vector3(1,1,1), Color.Yellow),
                new VertexPositionColor(new Vector3(-1,-1,1), Color.Yellow),
                new VertexPositionColor(new Vector3(1,-1,1), Color.Yellow)
                };
                // The sixteen indices are walked as one continuous line strip, so each index
                // connects to the one after it.
                cubeIndices = new short[] {
                1,3,7,
                5,1,0,
                2,3,7,
                6,2,0,
                4,5,4,
                6,
                };
            }
            BasicEffect.World = world;
            BasicEffect.View = view;
            BasicEffect.Projection = proj;
            BasicEffect.DiffuseColor = color.ToVector3();
            BasicEffect.VertexColorEnabled = false;
            orgRaster = GraphicsDevice.RasterizerState;
            GraphicsDevice.RasterizerState = wireRaster;
            foreach (var j in BasicEffect.CurrentTechnique.Passes)
            {
                j.Apply();
                // A strip of sixteen indices yields Length - 1 = 15 segments.
                GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.LineStrip,
                    cubeVerts, 0, cubeVerts.Length,
                    cubeIndices, 0, cubeIndices.Length - 1);

            }
            GraphicsDevice.RasterizerState = orgRaster;
        }
        #endregion
        #region Text
        /// <summary>
        /// Draws a wire circle around an axis
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="radius"></param>
        /// <param name="world"></param>
        /// <param name="view"></param>
        /// <param name="proj"></param>
        /// <param name="color"></param>
        /// <param name="segments"></param>
        public static void DrawCircle(Vector3 axis, float radius,
            Matrix world, Matrix view, Matrix proj,
            Color color, int segments = 16)
        {
            checkInit();
            // Both buffers are reallocated on every call to fit segments. segments must be at
            // least 1, because with 0 the writes at Length - 2 below index out of range.
            circleVerts = new VertexPositionColor[segments + 1];
            circleIndices = new int[segments * 2];

            for (var i = 0; i < segments; i++)
            {
                circleIndices[i * 2] = i;
                circleIndices[i * 2 + 1] = i + 1;
            }

            // Replaces the last pair, (segments-1, segments), with (segments-1, 0) so the final
            // segment closes the ring back to the first vertex. With segments 4 the pairs are
            // (0,1), (1,2), (2,3), (3,0).
            circleIndices[circleIndices.Length - 2] = segments - 1;
            circleIndices[circleIndices.Length - 1] = 0;

            for (var i = 0; i < segments; i++)
            {
                // Vertices are spaced evenly in angle, starting at (0, radius) with X = sin and Y
                // = cos. With 4 segments the positions are (0,r), (r,0), (0,-r), (-r,0), so the
                // ring lies in the local XY plane.
                var a = MathHelper.TwoPi / segments * i;
                circleVerts[i].Position = new Vector3(
                                        (float)Math.Sin(a) * radius,
                                        (float)Math.Cos(a) * radius,
                                        0);
            }
            // The ring is first transformed by a matrix built from axis and UnitZ, and the
            // caller's world matrix is applied after it.
            Matrix axisMat = Tools.Matrices.CreateFromForwardDirection(axis, Vector3.UnitZ);

            BasicEffect.World = axisMat * world;
            BasicEffect.View = view;
            BasicEffect.Projection = proj;
            BasicEffect.DiffuseColor = color.ToVector3();
            BasicEffect.VertexColorEnabled = false;
            orgRaster = GraphicsDevice.RasterizerState;
            GraphicsDevice.RasterizerState = wireRaster;
            foreach (var j in BasicEffect.CurrentTechnique.Passes)
            {
                j.Apply();
                // A line list with circleVerts.Length - 1 = segments primitives uses all 2 ×
                // segments indices, one pair per segment.
                GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.LineList, circleVerts, 0,
                    circleVerts.Length, circleIndices, 0, circleVerts.Length - 1);
            }
            GraphicsDevice.RasterizerState = orgRaster;

        }

        /// <summary>
        /// Draws a string at a given postiion
        /// </summary>
        /// <param name="text"></param>
        /// <param name="position"></param>
        /// <param name="frame"></param>
        /// <param name="font"></param>
        public static void DrawLabel(string text, Vector3 position, Frame frame, SpriteFont font = null)
        {
            DrawLabel(text, position, frame, Color.White, font);
        }

        /// <summary>
        /// Draws a string at a given postiion
        /// </summary>
        /// <param name="text"></param>
        /// <param name="position"></param>
        /// <param name="color"></param>
        /// <param name="frame"></param>
        /// <param name="font"></param>
        public static void DrawLabel(string text, Vector3 position, Frame frame, Color color, SpriteFont font = null)
        {
            // An explicit font takes priority. Otherwise Globals.DebugFont is used, and if both
            // are null the method throws before any drawing starts.
            if (font == null)
            {
                if (Globals.DebugFont == null)
                    throw new Exception("Must set either font in method or Globals.DebugFont");
                else
                    font = Globals.DebugFont;
            }
            // The point is projected with the frame's own viewport and camera, so the label
            // follows that frame's view rather than the device's current matrices.
            Vector3 screenpos = frame.Viewport.Project(position,
                    frame.Camera3D.GetProjection(), frame.Camera3D.GetView(),
                    Matrix.Identity);
            // Viewport.Project adds the viewport's X and Y offset, while SpriteBatch draws
            // relative to the viewport origin. The translation removes the offset so the text
            // lands on the projected point.
            sb.Begin(SpriteSortMode.Deferred, null, null, null, null,null, Matrix.CreateTranslation(-(frame.Viewport.X), -(frame.Viewport.Y), 0));
            // A projected depth of 1 or more means the point is at or beyond the far plane, or
            // behind the camera, so no text is drawn for it. Begin and End still run as a pair
            // either way.
            if (screenpos.Z < 1.0f)
            {
                sb.DrawString(font, text, new Vector2(
                screenpos.X,
                screenpos.Y),
                color);
            }
            sb.End();
        }
        #endregion
        #region Utils
        /// <summary>
        /// Helpers that copy geometry out of a Model's GPU buffers into CPU-side lists of
        /// Vertex3DSMAX and triangle index triples.
        /// </summary>
        public static class Utils
        {
            /// <summary>
            /// One combined vertex: position, normal, UV, color and a material id. Its fields are
            /// declared in the same order as the offsets in VertexDeclaration.
            /// </summary>
            public struct Vertex3DSMAX : IVertexType
            {
                public Vector3 Position;
                public Vector3 Normal;
                public Vector2 UV;
                public Color Color;
                public int MaterialID;
                VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }

                public Vertex3DSMAX(Vector3 position, Vector3 normal, Vector2 uv, Color color, int materialID)
                {
                    Position = position;
                    Normal = normal;
                    UV = uv;
                    Color = color;
                    MaterialID = materialID;
                }

                /// <summary>
                /// Byte offsets: position at 0, normal at 12, UV at 24, a 4-byte packed color at
                /// 32, and the material id at 36, exposed to shaders as TextureCoordinate usage
                /// index 5.
                /// </summary>
                public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
                  new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                  new VertexElement(sizeof(float) * 3, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
                  new VertexElement(sizeof(float) * 6, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
                  new VertexElement(sizeof(float) * 8, VertexElementFormat.Color, VertexElementUsage.Color, 0),
                  new VertexElement(sizeof(float) * 8 + 4, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 5)
                );
            }

            /// <summary>
            /// Three vertex indices for one triangle. After extraction they point into the combined
            /// vertex list, not into a single mesh part.
            /// </summary>
            public struct TriangleVertexIndices
            {
                public int A, B, C;

                public TriangleVertexIndices(int a, int b, int c)
                {
                    A = a; B = b; C = c;
                }
            }

            /// <summary>
            /// matID starts at 0 and is shared across every mesh, so each mesh part in the model
            /// gets its own number. For example, a mesh with two parts followed by a mesh with one
            /// part gives ids 0, 1, 2.
            /// </summary>
            public static void ExtractTrianglesFrom(Model modelToUse, List<Vertex3DSMAX> vertices, List<TriangleVertexIndices> indices, Matrix worldPosition)
            {
                Matrix transform = Matrix.Identity;
                int matID = 0;
                foreach (ModelMesh mesh in modelToUse.Meshes)
                {
                    // Uses the bone chain's absolute transform first and then worldPosition, so
                    // the extracted vertices land in world space the same way DrawModel places
                    // them.
                    transform = Matrix.Multiply(GetAbsoluteTransform(mesh.ParentBone), worldPosition);
                    ExtractModelMeshData(mesh, ref transform, vertices, indices, ref matID);
                }
            }

            public static Matrix GetAbsoluteTransform(ModelBone bone)
            {
                if (bone == null) return Matrix.Identity;
                // Walks up to the root: each bone's transform is applied before its parent's. The
                // root's parent is null, which ends the recursion with the identity.
                return bone.Transform * GetAbsoluteTransform(bone.Parent);
            }

            public static void ExtractModelMeshData(ModelMesh mesh, ref Matrix transform, List<Vertex3DSMAX> vertices, List<TriangleVertexIndices> indices, ref int matID)
            {
                // The post-increment hands each part the current id and then advances the shared
                // counter through ref, so the count carries over to the next mesh.
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                    ExtractModelMeshPartData(meshPart, ref transform, vertices, indices, matID++);
            }

            public static void ExtractModelMeshPartData(ModelMeshPart meshPart, ref Matrix transform, List<Vertex3DSMAX> vertices, List<TriangleVertexIndices> indices, int matID)
            {
                // Records how many vertices were already in the list. Each part's local indices
                // are later shifted by this value so that they point into the combined list.
                int startIndex = vertices.Count;

                // Pull vertex information from buffer
                VertexDeclaration vertexDecl = meshPart.VertexBuffer.VertexDeclaration;
                VertexElement[] elements = vertexDecl.GetVertexElements();
                VertexElement posElement = new VertexElement(), normElement = new VertexElement(),
                    uvElement = new VertexElement(), colorElement = new VertexElement();
                // Picks each element by its usage and format; if several match, the last one wins.
                // Elements that are never matched keep the default VertexElement, whose format is
                // Single, so the checks below can tell that they were not found.
                foreach (var element in elements)
                {
                    if (element.VertexElementUsage == VertexElementUsage.Position &&
                        element.VertexElementFormat == VertexElementFormat.Vector3)
                        posElement = element;
                    else if (element.VertexElementUsage == VertexElementUsage.Normal &&
                        element.VertexElementFormat == VertexElementFormat.Vector3)
                        normElement = element;
                    else if (element.VertexElementUsage == VertexElementUsage.TextureCoordinate &&
                        element.VertexElementFormat == VertexElementFormat.Vector2)
                        uvElement = element;
                    else if (element.VertexElementUsage == VertexElementUsage.Color &&
                        element.VertexElementFormat == VertexElementFormat.Color)
                        colorElement = element;
                }
                // A Vector3 position is required; the other channels are optional.
                if (posElement.VertexElementUsage != VertexElementUsage.Position ||
                    posElement.VertexElementFormat != VertexElementFormat.Vector3)
                { throw new Exception("Model uses unsupported vertex format!"); }

                // Lookup how many vertices in this mesh
                var numVerts = meshPart.NumVertices;

                // Lookup vertex positions, normals, uv's, colors
                var verticesP = new Vector3[numVerts];
                var verticesN = new Vector3[numVerts];
                var uvs = new Vector2[numVerts];
                var vertexUsingColorChannel = new Color[numVerts];
                // Each read begins at the part's first vertex plus the element's offset and steps
                // by the vertex stride, so it pulls just that field. For example, stride 32,
                // VertexOffset 10 and normal offset 12 start at byte 332. Only the positions are
                // then transformed into world space.
                meshPart.VertexBuffer.GetData(
                    meshPart.VertexOffset * vertexDecl.VertexStride + posElement.Offset,
                    verticesP, 0, numVerts, vertexDecl.VertexStride);
                meshPart.VertexBuffer.GetData(
                    meshPart.VertexOffset * vertexDecl.VertexStride + normElement.Offset,
                    verticesN, 0, numVerts, vertexDecl.VertexStride);
                meshPart.VertexBuffer.GetData(
                    meshPart.VertexOffset * vertexDecl.VertexStride + uvElement.Offset,
                    uvs, 0, numVerts, vertexDecl.VertexStride);
                // Colors are read only when a Color element was found; otherwise every vertex
                // keeps the default transparent black.
                if (colorElement.VertexElementFormat == VertexElementFormat.Color)
                    meshPart.VertexBuffer.GetData(
                        meshPart.VertexOffset * vertexDecl.VertexStride + colorElement.Offset,
                        vertexUsingColorChannel, 0, numVerts, vertexDecl.VertexStride);

                // Transform the model the the world matrix
                for (int i = 0; i != verticesP.Length; ++i)
                    Vector3.Transform(ref verticesP[i], ref transform, out verticesP[i]);

                // Store the meshPart vertices in the main vertex buffer
                for (int i = 0; i < verticesP.Length; ++i)
                    vertices.Add(new Vertex3DSMAX(verticesP[i], verticesN[i],
                        uvs[i], vertexUsingColorChannel[i], matID));

                // Pull triangle information from buffer
                if (meshPart.IndexBuffer.IndexElementSize != IndexElementSize.SixteenBits)
                    throw new Exception("Model uses 32-bit indices, which are not supported.");
                // Reads three indices per primitive, so the part is treated as a triangle list.
                var shortIndices = new short[meshPart.PrimitiveCount * 3];
                // StartIndex counts 16-bit indices, so it is doubled to give the byte offset into
                // the index buffer.
                meshPart.IndexBuffer.GetData(meshPart.StartIndex * 2, shortIndices, 0, meshPart.PrimitiveCount * 3);
                var tIndices = new TriangleVertexIndices[meshPart.PrimitiveCount];
                for (int i = 0; i != tIndices.Length; ++i)
                {
                    // The part-local indices are shifted into the combined list. With startIndex
                    // 100, the triple (0, 1, 2) becomes (100, 101, 102).
                    tIndices[i].A = shortIndices[i * 3 + 0] + startIndex;
                    tIndices[i].B = shortIndices[i * 3 + 1] + startIndex;
                    tIndices[i].C = shortIndices[i * 3 + 2] + startIndex;
                }

                // Store the meshPart triangles in the main triangle buffer
                indices.AddRange(tIndices);
            }


        }

        #endregion
    }
}
