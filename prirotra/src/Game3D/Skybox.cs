/*
 * Draws a cube centred on the camera with the "Shaders/Skybox" effect and writes sun, background,
 * fade and two sky texture values into it. The property setters always store into backing fields
 * and forward to the shader only once LoadContent has fetched the parameter handles, so values may
 * be set in any order before loading. The expected order is construct, set properties or paths,
 * LoadContent, then Draw each frame. Draw uses the handles and Effect without null checks, so it
 * depends on LoadContent having run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.Game3D
{
    /// <summary>
    /// Cube drawn around the camera with a custom shader. It ignores depth, so anything drawn after
    /// it covers it.
    /// </summary>
    public class Skybox
    {
        private Game game;

        /// <summary>
        /// Built once in the constructor and sent to the device on every Draw call; no vertex or
        /// index buffers are created.
        /// </summary>
        private VertexPositionNormalTexture[] vertices;
        private int[] indices;

        /// <summary>
        /// Depth testing off means the small unit cube is never clipped by scene geometry.
        /// </summary>
        private DepthStencilState noDepthStencil;

        /// <summary>
        /// These handles stay null until LoadContent, which is why each setter uses a
        /// null-conditional call.
        /// </summary>
        private EffectParameter _world,
                                _view,
                                _projection,
                                _SunDirection,
                                _SunIntensity,
                                _SunColor,
                                _BGColor,
                                _BGFade,
                                _SkyFade,
                                _Sky0,
                                _Sky1;

        /// <summary>
        /// Backing fields keep every value so LoadContent can replay them into the shader.
        /// </summary>
        private Vector3 sunDirection;
        private float sunIntensity;
        private float skyFade;
        private float bgFade;
        private Color sunColor;
        private Color bgColor;
        private Texture2D sky0;
        private Texture2D sky1;

        public Vector3 SunDirection
        {
            get
            {
                return sunDirection;
            }
            set
            {
                sunDirection = value;
                _SunDirection?.SetValue(value);
            }
        }
        public float SunIntensity
        {
            get
            {
                return sunIntensity;
            }
            set
            {
                sunIntensity = value;
                _SunIntensity?.SetValue(value);
            }
        }
        public Color SunColor
        {
            get
            {
                return sunColor;
            }
            set
            {
                sunColor = value;
                // Alpha is dropped here because the colour goes to the shader as a Vector3, while
                // BGColor below keeps it as a Vector4. For example, opaque orange (255, 128, 0)
                // becomes about (1, 0.502, 0).
                _SunColor?.SetValue(value.ToVector3());
            }
        }
        public Color BGColor
        {
            get
            {
                return bgColor;
            }
            set
            {
                bgColor = value;
                _BGColor?.SetValue(value.ToVector4());
            }
        }
        public float BGFade
        {
            get
            {
                return bgFade;
            }
            set
            {
                // No range is enforced on either fade; the float goes to the shader as given.
                bgFade = value;
                _BGFade?.SetValue(value);
            }
        }
        public float SkyFade
        {
            get
            {
                return skyFade;
            }
            set
            {
                skyFade = value;
                _SkyFade?.SetValue(value);
            }
        }
        public Texture2D Texture0
        {
            get
            {
                return sky0;
            }
            set
            {
                sky0 = value;
                _Sky0?.SetValue(value);
            }
        }
        public Texture2D Texture1
        {
            get
            {
                return sky1;
            }
            set
            {
                sky1 = value;
                _Sky1?.SetValue(value);
            }
        }

        /// <summary>
        /// Read only inside LoadContent, so changing a path afterwards has no effect until
        /// LoadContent runs again.
        /// </summary>
        public string Texture0Path
        {
            get;
            set;
        }
        public string Texture1Path
        {
            get;
            set;
        }

        public Effect Effect { get; private set; }

        /// <summary>
        /// Only geometry is built here, with no use of Content or GraphicsDevice, so construction
        /// can happen before content loading.
        /// </summary>
        public Skybox(Game game)
        {
            this.game = game;

            // One state object is created and reused for every draw.
            noDepthStencil = new DepthStencilState();
            noDepthStencil.DepthBufferEnable = false;

            // 24 vertices, four per face, because each corner needs different UVs on each of its
            // three faces.
            vertices = new VertexPositionNormalTexture[24];
            // Six faces times two triangles times three indices gives 36.
            indices = new int[36];

            int index = 0;
            // Each face uses four consecutive vertices, and its two triangles share the diagonal
            // between the first and last of them. Here that diagonal is 0 to 3.
            indices[index++] = 3; indices[index++] = 1; indices[index++] = 0;
            indices[index++] = 0; indices[index++] = 2; indices[index++] = 3;

            indices[index++] = 4; indices[index++] = 6; indices[index++] = 5;
            indices[index++] = 6; indices[index++] = 7; indices[index++] = 5;
            
            indices[index++] = 8; indices[index++] = 10; indices[index++] = 11;
            indices[index++] = 11; indices[index++] = 9; indices[index++] = 8;
            
            indices[index++] = 12; indices[index++] = 14; indices[index++] = 15;
            indices[index++] = 15; indices[index++] = 13; indices[index++] = 12;
            
            indices[index++] = 16; indices[index++] = 18; indices[index++] = 19;
            indices[index++] = 19; indices[index++] = 17; indices[index++] = 16;
            
            indices[index++] = 20; indices[index++] = 22; indices[index++] = 23;
            indices[index++] = 23; indices[index++] = 21; indices[index++] = 20;

            // Swapping the last two indices of every triangle reverses winding, so the faces are
            // seen from inside the cube.
            for (int x = 0; x < indices.Length; x += 3)
            {
                // For the first triangle, 3, 1, 0 becomes 3, 0, 1.
                int temp = indices[x + 2];
                indices[x + 2] = indices[x + 1];
                indices[x + 1] = temp;
            }

            // These are half-extents on X, Y and Z, so 0.5 on each gives a cube of side 1.
            float s = .5f;
            float s2 = .5f;
            float s3 = .5f;

            // Each corner is shared by three vertices, one per face. Vertices 0 to 3 form the z =
            // -s3 face, 4 to 7 z = +s3, 8 to 11 y = -s2, 12 to 15 x = +s, 16 to 19 y = +s2 and 20
            // to 23 x = -s.
            vertices[0].Position = vertices[17].Position = vertices[20].Position = new Vector3(-s, s2, -s3);
            vertices[1].Position = vertices[13].Position = vertices[16].Position = new Vector3(s, s2, -s3);
            vertices[2].Position = vertices[8].Position = vertices[21].Position = new Vector3(-s, -s2, -s3);
            vertices[3].Position = vertices[9].Position = vertices[12].Position = new Vector3(s, -s2, -s3);

            vertices[4].Position = vertices[10].Position = vertices[23].Position = new Vector3(-s, -s2, s3);
            vertices[5].Position = vertices[11].Position = vertices[14].Position = new Vector3(s, -s2, s3);
            vertices[6].Position = vertices[19].Position = vertices[22].Position = new Vector3(-s, s2, s3);
            vertices[7].Position = vertices[15].Position = vertices[18].Position = new Vector3(s, s2, s3);

            // UVs place the six faces in a 2 x 3 grid of the texture. Each is inset slightly from
            // its cell edges so neighbouring cells are not sampled.
            vertices[0].TextureCoordinate = new Vector2(.501f, .6676667f);
            // The z = -s3 face takes the bottom-right cell, with u from 0.5 to 1 and v from 2/3 to
            // 1.
            vertices[1].TextureCoordinate = new Vector2(.999f, .6676667f);
            vertices[2].TextureCoordinate = new Vector2(.501f, .999f);
            vertices[3].TextureCoordinate = new Vector2(.999f, .999f);

            // The z = +s3 face takes the bottom-left cell.
            vertices[4].TextureCoordinate = new Vector2(.001f, .6676667f);
            vertices[5].TextureCoordinate = new Vector2(.499f, .6676667f);
            vertices[6].TextureCoordinate = new Vector2(.001f, .999f);
            vertices[7].TextureCoordinate = new Vector2(.499f, .999f);

            // The y = -s2 face takes the top-right cell. Here 0.33233336 is one third minus the
            // 0.001 inset.
            vertices[8].TextureCoordinate = new Vector2(.999f, .33233336f);
            vertices[9].TextureCoordinate = new Vector2(.501f, .33233336f);
            vertices[10].TextureCoordinate = new Vector2(.999f, .001f);
            vertices[11].TextureCoordinate = new Vector2(.501f, .001f);

            // The x = +s face takes the top-left cell.
            vertices[12].TextureCoordinate = new Vector2(.499f, .33233336f);
            vertices[13].TextureCoordinate = new Vector2(.001f, .33233336f);
            vertices[14].TextureCoordinate = new Vector2(.499f, .001f);
            vertices[15].TextureCoordinate = new Vector2(.001f, .001f);

            // The y = +s2 face takes the middle-right cell, inset 0.001 from both one third and
            // two thirds.
            vertices[16].TextureCoordinate = new Vector2(.999f, .6656667f);
            vertices[17].TextureCoordinate = new Vector2(.501f, .6656667f);
            vertices[18].TextureCoordinate = new Vector2(.999f, .33433333f);
            vertices[19].TextureCoordinate = new Vector2(.501f, .33433333f);

            // The x = -s face takes the middle-left cell.
            vertices[20].TextureCoordinate = new Vector2(.499f, .6656667f);
            vertices[21].TextureCoordinate = new Vector2(.001f, .6656667f);
            vertices[22].TextureCoordinate = new Vector2(.499f, .33433333f);
            vertices[23].TextureCoordinate = new Vector2(.001f, .33433333f);
        }

        /// <summary>
        /// Content.Load caches by asset name, so repeated calls are expected to return the same
        /// effect and textures.
        /// </summary>
        public void LoadContent()
        {
            // Parameters are cached here. Until then the property setters only store their values.
            Effect = game.Content.Load<Effect>("Shaders/Skybox");
            _world = Effect.Parameters["World"];
            _view = Effect.Parameters["View"];
            _projection = Effect.Parameters["Projection"];
            _SunDirection = Effect.Parameters["SunDirection"];
            _SunIntensity = Effect.Parameters["SunIntensity"];
            _SunColor = Effect.Parameters["SunColor"];
            _BGColor = Effect.Parameters["BGColor"];
            _BGFade = Effect.Parameters["BGFade"];
            _SkyFade = Effect.Parameters["SkyFade"];
            _Sky0 = Effect.Parameters["Sky0"];
            _Sky1 = Effect.Parameters["Sky1"];

            // A path set before loading replaces any texture assigned earlier.
            if (Texture0Path != null)
                Texture0 = game.Content.Load<Texture2D>(Texture0Path);

            // A null path leaves Texture1 as previously assigned.
            if (Texture1Path != null)
                Texture1 = game.Content.Load<Texture2D>(Texture1Path);


            // Re-assigning each property pushes values stored before LoadContent into the shader
            // parameters that were just fetched.
            SunDirection = SunDirection;
            SunIntensity = SunIntensity;
            SunColor = SunColor;
            BGColor = BGColor;
            BGFade = BGFade;
            SkyFade = SkyFade;
            // Textures assigned directly before loading reach their Sky0 and Sky1 parameters only
            // through these two lines.
            Texture0 = Texture0;
            Texture1 = Texture1;
        }

        /// <summary>
        /// Only the projection is passed by reference, and it is read, not changed.
        /// </summary>
        public void Draw(Matrix world, Matrix view,ref Matrix proj)
        {
            // Zeroing the translation rows keeps the cube centred on the camera whatever its
            // position. The matrices are passed by value, so the caller's copies are untouched.
            view.M41 = view.M42 = view.M43 = 0;
            // World translation is dropped too, so only its rotation and scale act on the cube.
            world.M41 = world.M42 = world.M43 = 0;
            _world.SetValue(world);
            _view.SetValue(view);
            _projection.SetValue(proj);
                        // The previous depth state is saved so it can be restored after drawing.
                        DepthStencilState depthStencilState = game.GraphicsDevice.DepthStencilState;
            game.GraphicsDevice.DepthStencilState = noDepthStencil;

            foreach (EffectPass pass in Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Each pass sends the full arrays again and draws 36 / 3 = 12 triangles.
                game.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Length, indices, 0, indices.Length / 3);
            }
            // Restoring the saved state keeps later scene draws depth tested exactly as before the
            // skybox.
            game.GraphicsDevice.DepthStencilState = depthStencilState;
        }
    }
}
