/*
 * Base class for the shapes: it owns the vertex and index arrays, a chain of dirty flags, and the
 * drawing and instancing code. Subclasses fill the arrays in buildVerts, updateVerts and
 * updateCoords, and each override ends with its base call, which clears its own flag; buildVerts
 * also raises the other two flags. Update runs whichever steps are flagged and regenerates the
 * wireframe and normal-line index lists. Draw renders an optional line overlay and then the filled
 * triangles. Initialize must run before any primitive is constructed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using prirotra.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace prirotra.Game3D
{
    public abstract class Primitive3D
    {
        // Initialization and default configuration

        public static Game Game { get; private set; }
        /// <summary>
        /// One effect shared by every primitive that keeps the default. Draw overwrites its
        /// matrices and texture before each draw, and the TexturesEnabled and LightingEnabled
        /// setters change it for all of those primitives at once.
        /// </summary>
        public static BasicEffect DefaultEffect { get; private set; }

        /// <summary> Game objecct from which GraphicsDevice can be referenced for rendering </summary>
        public static void Initialize(Game game)
        {
            // Game must be stored first, because CreateDefaultEffect reads Game.GraphicsDevice.
            Game = game;
            DefaultEffect = CreateDefaultEffect();
        }

        public static BasicEffect CreateDefaultEffect()
        {
            // Returns a new effect on each call, with vertex colours enabled so per-vertex colours
            // and the coloured normal lines appear.
            var effect = new BasicEffect(Game.GraphicsDevice);
            effect.EnableDefaultLighting();
            effect.PreferPerPixelLighting = true;
            effect.SpecularColor = new Vector3(.1f, .1f, .1f);
            effect.World = Matrix.Identity;
            effect.VertexColorEnabled = true;
            effect.EnableDefaultLighting();
            return effect;
        }


        /// <summary> Number of Vertices in vertex array </summary>
        public virtual int VertexCount => vertices != null ? vertices.Length : 0;

        /// <summary> Number of triangles from vertex array </summary>
        public virtual int TriangleCount => indices.Length / 3;


        /// <summary> All the vertex attributes of the shape </summary>
        protected VertexPNTC[] vertices;

        /// <summary> Collection of vertices for constructing normals </summary>
        protected VertexPNTC[] normVerts;

        /// <summary> Reference to array of indices in vertex attributes, with one for each constructed triangle </summary>
        protected int[] indices;

        /// <summary> Generated vertices for rendering edges of triangles </summary>
        protected int[] indicesWire;

        /// <summary> Array for rendering all normals </summary>
        protected int[] indicesNorms;

        /// <summary> Controls when vertices and indices recalculated </summary>
        protected bool dirtyBuild;

        /// <summary> Controls when vertices are updated with movement of underlying control points </summary>
        protected bool dirtyUpdate;

        /// <summary> Controls when texture coordinates for vertices recalculated </summary>
        protected bool dirtyCoords;

        /// <summary> Forces tessellation whenever true for wire frame </summary>
        protected bool dirtyWire = true;

        /// <summary> Forces rebuilding of the normal lines whenever true </summary>
        protected bool dirtyNorms = true;

        /// <summary> Local transform cached to modified vertices on change </summary>
        private Matrix local = Matrix.Identity;

        /// <summary> Coordinates for texture relative to vertices of the object </summary>
        private Vector2 textureScale = Vector2.One;

        /// <summary> Shape doesn't have vertices until LoadContent is called  </summary>
        protected Primitive3D(int vertLength, int indiceLen)
        {
            // Both arrays keep these lengths from here on, and subclasses fill them in place; a
            // length of zero leaves the array null. Color still holds its initial White here, so
            // every vertex starts white.
            if (vertLength > 0)
            {
                vertices = new VertexPNTC[vertLength];
                for (int i = 0; i < vertices.Length; i++)
                    vertices[i].Color = Color;
            }
            if (indiceLen > 0)
                indices = new int[indiceLen];

            // Thrown only after the arrays are allocated; Initialize must have run before any
            // primitive is constructed.
            if (Game == null) throw new Exception("Call Primitive3D.Initialize() before using primitives!");
            // Static rasterizer states, created once and shared by all primitives; culling is off
            // so lines and back faces both draw.
            if (wireframeRaster == null)
                wireframeRaster = new RasterizerState() { CullMode = CullMode.None };
            if (wireframeFill == null)
                wireframeFill = new RasterizerState() { CullMode = CullMode.None, FillMode = Microsoft.Xna.Framework.Graphics.FillMode.WireFrame };

            // Starts on the shared default effect; LoadContent replaces it when EffectPath is set.
            Effect = DefaultEffect;
        }

        /// <summary>
        /// Length, in model units, of every normal line drawn when ShowNormals is on; it is read
        /// when the lines are rebuilt.
        /// </summary>
        public static float NormalDrawLength = .3f;
        public void LoadContent()
        {
            // An EffectPath replaces any effect already assigned; the else branch creates an
            // effect only when none is set.
            if (EffectPath != null)
                Effect = Game.Content.Load<Effect>(EffectPath);

            else if (Effect == null)
                Effect = CreateDefaultEffect();

            if (TexturePath != null)
            {
                texture = Game.Content.Load<Texture2D>(TexturePath);
                // For a custom effect the texture is only stored in the field; Draw binds it only
                // for a BasicEffect.
                if (HasBasicEffect)
                {
                    BasicEffect.Texture = texture;
                    BasicEffect.TextureEnabled = true;
                }
            }

            // Runs the three stages in order directly rather than through the flags; after
            // updateCoords all three flags are clear.
            buildVerts();
            updateVerts();
            updateCoords();
        }

        /// <summary> Calculate wireframe </summary>
        public virtual void Update()
        {
            // While paused nothing is rebuilt, including the wireframe and normal lines, and the
            // flags stay set until updating resumes.
            if (VertexUpdatingPaused) return;

            // The checks cascade within one call: buildVerts raises dirtyUpdate and dirtyCoords,
            // so the two checks below run in the same Update. Any rebuild or move also makes the
            // wireframe and normal lines stale, so both are flagged.
            if (dirtyBuild) 
            { 
                buildVerts();
                dirtyWire = true; 
                dirtyNorms = true;
            }
            if (dirtyUpdate) 
            { 
                updateVerts(); 
                dirtyWire = true; 
                dirtyNorms = true;
            }
            if (dirtyCoords) 
                updateCoords();

            // Each triangle (a, b, c) becomes three segments a-b, b-c and c-a, so the line list
            // holds twice as many indices: a box's 36 indices give 72, which is 36 lines. Edges
            // shared by two triangles are listed once per triangle.
            if (WireframeEnabled && dirtyWire)
            {
                if (indicesWire == null || indicesWire.Length != indices.Length * 2)
                    indicesWire = new int[indices.Length * 2];

                int j = 0;
                for (int i = 0; i < indices.Length; i += 3)
                {
                    int a = indices[i + 0];
                    int b = indices[i + 1];
                    int c = indices[i + 2];

                    indicesWire[j++] = (a); indicesWire[j++] = (b);
                    indicesWire[j++] = (b); indicesWire[j++] = (c);
                    indicesWire[j++] = (c); indicesWire[j++] = (a);
                }

                dirtyWire = false;
            }

            if (ShowNormals && dirtyNorms)
            {
                // Eight line-list vertices per triangle: start and tip for each of its three
                // vertex normals, plus a pair at its centroid. A box's 12 triangles give 96
                // entries, or 48 lines.
                int normDataLen = TriangleCount * 2 * 4;
                if (indicesNorms == null || indicesNorms.Length != normDataLen)
                    indicesNorms= new int[normDataLen];

                if(normVerts == null || normVerts.Length != normDataLen)
                    normVerts = new VertexPNTC[normDataLen];

                int j = 0, ind = 0;
                for (int i = 0; i < indices.Length; i += 3)
                {
                    // These are copies, so the lines show positions, normals and colours as of
                    // this rebuild and change only when dirtyNorms is raised again.
                    VertexPNTC a = vertices[indices[i + 0]];
                    VertexPNTC b = vertices[indices[i + 1]];
                    VertexPNTC c = vertices[indices[i + 2]];

                    normVerts[ind] = a;
                    indicesNorms[j++] = ind++;
                    normVerts[ind] = new VertexPNTC(a.Position + a.Normal * NormalDrawLength, a.Normal, Color.Blue, Vector2.Zero);
                    indicesNorms[j++] = (ind++);

                    normVerts[ind] = b;
                    indicesNorms[j++] = ind++;
                    normVerts[ind] = new VertexPNTC(b.Position + b.Normal * NormalDrawLength, b.Normal, Color.Blue, Vector2.Zero);
                    indicesNorms[j++] = (ind++);

                    normVerts[ind] = c;
                    indicesNorms[j++] = (ind++);
                    normVerts[ind] = new VertexPNTC(c.Position + c.Normal * NormalDrawLength, c.Normal, Color.Blue, Vector2.Zero);
                    indicesNorms[j++] = (ind++);

                    // The red centroid line uses the mean of the three vertex normals, and its
                    // dark red tip is placed from the entry just written.
                    Vector3 pos = (a.Position + b.Position + c.Position) / 3;
                    Vector3 norm = (a.Normal + b.Normal + c.Normal) / 3f;
                    normVerts[ind] = new VertexPNTC(pos, norm, Color.Red, Vector2.Zero);
                    indicesNorms[j++] = (ind++);
                    normVerts[ind] = new VertexPNTC(normVerts[ind-1].Position + normVerts[ind - 1].Normal * NormalDrawLength,
                        normVerts[ind - 1].Normal, Color.DarkRed, Vector2.Zero);
                    indicesNorms[j++] = (ind++);
                }

                dirtyNorms = false;
            }
        }

        /// <summary> Draw Polygon and wireframe to Game window </summary>
        public virtual void Draw(ref Matrix view, ref Matrix proj)
        {
            // Returns only when the shape has no vertex array; the constructor allocates one for
            // any positive vertex count.
            if (vertices == null) return;

            bool basicEffect = HasBasicEffect;
            var fx = BasicEffect;

            if (basicEffect)
            {
                // Local is combined with World for the shape's matrix. Texturing follows the
                // private texturesEnabled flag, so the shared default effect gets this primitive's
                // own setting on each draw.
                fx.World = World * Local;
                fx.View = view;
                fx.Projection = proj;
                fx.Texture = texture;
                fx.TextureEnabled = texture != null && texturesEnabled;
            }
            else 
            {
                // A custom effect must expose parameters named World, View and Projection.
                Effect.Parameters["World"].SetValue(World * Local);
                Effect.Parameters["View"].SetValue(view);
                Effect.Parameters["Projection"].SetValue(proj);
            }

            GraphicsDevice device = Game.GraphicsDevice;
            RasterizerState was = device.RasterizerState;
            BlendState blend = device.BlendState;
            // The line overlay draws first with culling off. On a BasicEffect, lighting and
            // texturing are switched off for it so the lines show their vertex colours, then
            // restored. indicesWire and normVerts are built only by Update, so an Update with the
            // matching option on must come before this draw.
            if (WireframeEnabled || ShowNormals)
            {
                device.RasterizerState = wireframeRaster;

                bool light = true, tex = true;
                if (basicEffect)
                {
                    light = fx.LightingEnabled;
                    tex = fx.TextureEnabled;
                    fx.TextureEnabled = fx.LightingEnabled = false;
                }

                // Wireframe pass
                if (WireframeEnabled)
                    foreach (var pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Apply();
                        Game.GraphicsDevice.DrawUserIndexedPrimitives<VertexPNTC>(PrimitiveType.LineList, vertices, 0, vertices.Length, indicesWire, 0, indicesWire.Length / 2);
                    }

                if (ShowNormals)
                    foreach (var pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Apply();
                        Game.GraphicsDevice.DrawUserIndexedPrimitives<VertexPNTC>(PrimitiveType.LineList, normVerts, 0, normVerts.Length, indicesNorms, 0, indicesNorms.Length / 2);
                    }
                if(basicEffect)
                {
                    fx.TextureEnabled = tex;
                    fx.LightingEnabled = light;
                }
                device.RasterizerState = was;
            }


            // SemiTransparent draws the fill with additive blending.
            if (FillMode == PrimitiveFillMode.SemiTransparent)
                device.BlendState = BlendState.Additive;
            // Wireframe draws the fill pass as triangle edges only.
            if (FillMode == PrimitiveFillMode.Wireframe)
                device.RasterizerState = wireframeFill;

            // Invisible skips only the fill; the overlay above still draws.
            if (FillMode != PrimitiveFillMode.Invisible)
                // Fill Pass
                foreach (var pass in effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    Game.GraphicsDevice.DrawUserIndexedPrimitives<VertexPNTC>(PrimitiveType.TriangleList, vertices, 0, vertices.Length, indices, 0, indices.Length / 3);
                }
            // Restores the blend and rasterizer states read at the start, so later draws see the
            // device as it was.
            device.BlendState = blend; // restore state
            device.RasterizerState = was;
        }

        /// <summary>
        /// Per-instance data; the declaration below has to describe this struct's 80 bytes, a
        /// 64-byte matrix followed by a 16-byte colour.
        /// </summary>
        public struct InstanceData
        {
            /// <summary>
            /// The matrix rows map to four Vector4 elements at offsets 0, 16, 32 and 48. The
            /// colour's 16 bytes at offset 64 are declared as a Vector3 (usage index 6) plus a
            /// float at 76 (usage index 7), for a stride of 80.
            /// </summary>
            public static VertexDeclaration DefaultVertexDecleration = new VertexDeclaration
            (
                new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 0),
                new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 1),
                new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 2),
                new VertexElement(48, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 3),

                new VertexElement(64, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 6),

                new VertexElement(76, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 7)
            );

            public Matrix WorldMatrix;

            public Vector4 Color;

            public InstanceData(Matrix matrix, Color color)
            {
                WorldMatrix = matrix;
                Color = color.ToVector4();
            }

        }

        /// <summary> Set instanced values for the faces of polygons for face normals and per-face coloring </summary>
        /// <param name="data"> Array where the location in the array is the instance passed to shader </param>
        public void SetInstances(InstanceData[] data)
        {
            // The buffer is reused until the instance count changes, since the draw takes its count
            // from buffer.VertexCount.
            if (buffer == null || buffer.VertexCount != data.Length)
                buffer = new VertexBuffer(Game.GraphicsDevice, InstanceData.DefaultVertexDecleration, data.Length, BufferUsage.WriteOnly);
            buffer.SetData(data);
        }

        public void DrawInstances(ref Matrix view, ref Matrix proj)
        {
            // Only World is set here, not World * Local as in Draw; this is skipped entirely for a
            // non-basic effect.
            var basic = BasicEffect;
            if (basic != null)
            {
                basic.World = World;
                basic.View = view;
                basic.Projection = proj;
            }
            // Needs SetInstances to have been called first; the instance count comes from
            // buffer.VertexCount.
            // Instanced drawing reads the shape from GPU buffers, bound beside the instance buffer.
            if (meshBuffer == null || meshBuffer.VertexCount != vertices.Length)
                meshBuffer = new VertexBuffer(Game.GraphicsDevice, VertexPNTC.VertexDeclaration, vertices.Length, BufferUsage.WriteOnly);
            if (indexBuffer == null || indexBuffer.IndexCount != indices.Length)
                indexBuffer = new IndexBuffer(Game.GraphicsDevice, IndexElementSize.ThirtyTwoBits, indices.Length, BufferUsage.WriteOnly);
            // Vertices and indices are uploaded on every call, while the buffers are recreated
            // only when a count changes. The index buffer is 32-bit to match the int array.
            meshBuffer.SetData(vertices);
            indexBuffer.SetData(indices);
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // The mesh buffer advances per vertex and the instance buffer once per instance
                // (frequency 1), so each instance reads one InstanceData.
                Game.GraphicsDevice.SetVertexBuffers(new VertexBufferBinding(meshBuffer), new VertexBufferBinding(buffer, 0, 1));
                Game.GraphicsDevice.Indices = indexBuffer;
                Game.GraphicsDevice.DrawInstancedPrimitives(PrimitiveType.TriangleList,
                    0, 0, vertices.Length, 0, indices.Length / 3, buffer.VertexCount);
            }
        }

        /// <summary> Generate unit vertices around the origin to be shifted by pivot and world matrices </summary>
        protected virtual void buildVerts()
        {
            // Every build makes positions and texture coordinates stale, so both flags are raised;
            // overrides call this after filling the arrays.
            dirtyBuild = false;
            dirtyUpdate = true;
            dirtyCoords = true;
        }

        protected virtual void updateVerts()
        {
            // Overrides must reach this call, or dirtyUpdate stays set and Update reruns them
            // every frame.
            dirtyUpdate = false;
        }

        protected virtual void updateCoords()
        {
            dirtyCoords = false;
        }

        public void SetColor(Color color)
        {
            // Recolours every vertex directly; the normal lines keep their copied colours until
            // they are next rebuilt.
            for (int i = 0; i < vertices.Length; i++)
                SetColor(i, color);
        }
        public void SetColor(int i, Color color)
        {
            vertices[i].Color = color;
        }

        public EditableMesh ConvertToEditableMesh()
        {

            // The vertex and index arrays are handed over by reference, so the new mesh and this
            // primitive share them. Copies of their contents are appended below through
            // EditIndices and EditVertices.
            var mesh = new EditableMesh()
            {
                World = World,
                local = local,
                Color = Color,
                PivotOffset = PivotOffset,

                TexturePath = TexturePath,
                texture = texture,
                effect = effect,

                vertices = vertices,
                indices = indices,

                FillMode = FillMode,
                TexturesEnabled = TexturesEnabled,
                LightingEnabled = LightingEnabled,
                TextureScale = TextureScale
            };
            mesh.EditIndices().AddRange(indices);
            mesh.EditVertices().AddRange(vertices);

            // Keeps Update from calling buildVerts on the new mesh.
            mesh.dirtyBuild = false;
            return mesh;
        }

        public Matrix Local { get => local; set => local = value; }

        /// <summary> Offset and causes re-buildVerts </summary>
        public Vector3 PivotOffset
        {
            get { return pivot; }
            // Applies at once through updateVerts instead of flagging dirtyUpdate; in Box3D that
            // also reruns buildVerts.
            set { pivot = value; updateVerts(); }
        } private Vector3 pivot;

        public Matrix World { get; set; } = Matrix.Identity;

        public Vector3 Position
        {
            // The translation row M41..M43 of Local; setting it leaves the rotation part
            // untouched.
            get { return new Vector3(local.M41, local.M42, local.M43); }
            set { local.M41 = value.X; local.M42 = value.Y; local.M43 = value.Z; }
        }

        public Quaternion Rotation
        {
            get { return Quaternion.CreateFromRotationMatrix(Local); }
            // Rebuilds Local from the rotation and the current translation, so any scale or shear
            // in Local is dropped.
            set { Local = Matrix.CreateFromQuaternion(value) * Matrix.CreateTranslation(Position); }
        }


        public PrimitiveFillMode FillMode { get; set; }

        public bool TexturesEnabled
        {
            // The getter reads the effect and is false for a custom effect; the setter also stores
            // the flag that Draw applies.
            get { return HasBasicEffect && BasicEffect.TextureEnabled; }
            set { texturesEnabled = value; if (HasBasicEffect ) BasicEffect.TextureEnabled = value; }
        } private bool texturesEnabled = true;

        public bool LightingEnabled
        {
            get { return HasBasicEffect && BasicEffect.LightingEnabled; }
            // Has no effect on a custom effect; on the shared default effect it changes lighting
            // for every primitive using it.
            set { if (HasBasicEffect) BasicEffect.LightingEnabled = value; }
        }

        public bool WireframeEnabled { get; set; }

        public bool ShowNormals { get; set; }

        public bool WireframeMode
        {
            get { return WireframeEnabled; }
            // Turning it off sets FillMode back to Solid, whatever mode it had before.
            set { WireframeEnabled = value; TexturesEnabled = !value; FillMode = value ? PrimitiveFillMode.Wireframe : PrimitiveFillMode.Solid; }
        }

        public string TexturePath { get; set; }

        public Vector2 TextureScale
        {
            get { return textureScale; }
            // Applies at once through updateCoords instead of flagging dirtyCoords.
            set { textureScale = value; updateCoords(); }
        }

        /// <summary>
        /// Colour given to vertices when subclasses first fill them; changing it later does not
        /// recolour existing vertices, while SetColor does.
        /// </summary>
        public Color Color = Color.White;

        public Effect Effect { get => effect; set => effect = value; }
        public string EffectPath { get; set; }

        public BasicEffect BasicEffect
        {
            get => Effect as BasicEffect;

            // Assigns the same field that Effect returns, so assigning null clears any effect.
            set { effect = value; }
        }
        /// <summary>
        /// True only when Effect is a BasicEffect; Draw, the texture and lighting properties, and
        /// LoadContent branch on it.
        /// </summary>
        public bool HasBasicEffect => BasicEffect != null;

        /// <summary> Texture loaded into VRAM via LoadContent </summary>
        protected Texture2D texture;

        /// <summary> Shape's effect, be it from the default, provided, or FX file </summary>
        protected Effect effect;

        /// <summary>
        /// The instance buffer filled by SetInstances, and the mesh and index buffers that
        /// DrawInstances uploads into.
        /// </summary>
        VertexBuffer buffer;
        VertexBuffer meshBuffer;
        IndexBuffer indexBuffer;

        /// <summary>
        /// Checked at the start of Update and stops every rebuild there.
        /// </summary>
        public bool VertexUpdatingPaused { get; set; }

        static RasterizerState wireframeRaster;
        static RasterizerState wireframeFill;
    }
}
