/*
 * Renders the engine's 3D primitives, meshes, splines, skybox and debug drawing into small
 * off-screen targets, then checks chosen pixels and the geometry each shape builds. Each test
 * calls Init first and then hands a draw action to Render. Render sets the shared view and
 * projection fields from its camera before it runs the action, so a draw lambda must read view and
 * proj inside the action. Pixels are checked by index row * width + column, or the whole readback
 * is searched for a colour.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Game3D;
using prirotra.Tools;
using Xunit;

namespace Shenzhen.Tests
{
	public class Primitive3DTests
	{
		/// <summary>
		/// These are fields so that the draw lambdas built in each test, which pass them by ref,
		/// read the matrices Render has just set.
		/// </summary>
		static Matrix view, proj;
		/// <summary>
		/// Read-only access to the same matrices for code outside this class.
		/// </summary>
		internal static Matrix View => view;
		internal static Matrix Proj => proj;

		/// <summary> Draws into a 64x64 target, seen from -Y looking at the origin, and reads it back. </summary>
		internal static void Init()
		{
			// This runs at the start of every test, so both initialisations run once per test
			// rather than once per run.
			Primitive3D.Initialize(TestGame.Instance);
			Draw3D.Initialize(TestGame.Instance.GraphicsDevice);
		}

		/// <summary>
		/// By default the eye sits 5 units down -Y and looks along +Y at the origin. With Aspect 1
		/// and a square target, the origin falls near the centre pixel (32,32), which is index 32 *
		/// 64 + 32.
		/// </summary>
		internal static Color[] Render(Action draw, Vector3? eye = null, int w = 64, int h = 64)
		{
			var gd = TestGame.Instance.GraphicsDevice;
			var cam = new Camera3D { Aspect = 1 };
			cam.LookAt(Vector3.Zero, eye ?? new Vector3(0, -5, 0));
			view = cam.GetView();
			proj = cam.GetProjection();
			// Depth24 backs the depth test enabled below. The target is made and disposed on every
			// call, so each render starts from black with a fresh depth buffer.
			var rt = new RenderTarget2D(gd, w, h, false, SurfaceFormat.Color, DepthFormat.Depth24);
			gd.SetRenderTarget(rt);
			// Black is the test's meaning of "nothing drawn" in every assertion.
			gd.Clear(Color.Black);
			// This is set on every call, so device state left over from earlier drawing cannot
			// switch off depth testing.
			gd.DepthStencilState = DepthStencilState.Default;
			draw();
			gd.SetRenderTarget(null);
			// The readback is row-major, so pixel (x, y) sits at y * w + x.
			var pixels = new Color[w * h];
			rt.GetData(pixels);
			rt.Dispose();
			return pixels;
		}

		[Fact]
		public void ShapesDrawSolidWireframeNormalsAndInstanced()
		{
			Init();
			var box = new Box3D { Size = new Vector3(2) };
			box.LoadContent();
			// (37,32) lies on the box's front face, off both triangle diagonals.
			Assert.NotEqual(Color.Black, Render(() => box.Draw(ref view, ref proj))[32 * 64 + 37]);
			// In wireframe only edges remain: the same interior pixel turns black while some edge
			// pixel stays lit.
			box.FillMode = PrimitiveFillMode.Wireframe;
			var wire = Render(() => box.Draw(ref view, ref proj));
			Assert.Equal(Color.Black, wire[32 * 64 + 37]);
			Assert.Contains(wire, c => c != Color.Black);

			// Invisible hides the faces so only the normal lines can show. The check then looks
			// for a bluish pixel (B > 100, R < 50).
			box.FillMode = PrimitiveFillMode.Invisible;
			box.ShowNormals = true;
			box.Update();
			Assert.Contains(Render(() => box.Draw(ref view, ref proj)), c => c.B > 100 && c.R < 50);

			// Two identity instances place the box twice at the same spot, and the face pixel must
			// still be lit.
			box.SetInstances(new[] { new Primitive3D.InstanceData(Matrix.Identity, Color.White), new Primitive3D.InstanceData(Matrix.Identity, Color.White) });
			Assert.NotEqual(Color.Black, Render(() => box.DrawInstances(ref view, ref proj))[32 * 64 + 37]);

			var sphere = new Sphere3D { Radius = 1, Segments = 12 };
			sphere.LoadContent();
			Assert.NotEqual(Color.Black, Render(() => sphere.Draw(ref view, ref proj))[32 * 64 + 32]);
			// Every vertex away from the origin must carry a unit-length normal, to three
			// decimals.
			Assert.All(sphere.ConvertToEditableMesh().EditVertices().Where(v => v.Position != Vector3.Zero), v => Assert.Equal(1, v.Normal.Length(), 3));
		}

		[Fact]
		public void HeightmapPlaneDrawsAndRayPickFindsItsHeight()
		{
			Init();
			var plane = new Plane3D(4, 4) { Size = new Vector2(4) };
			plane.LoadContent();
			// Raises grid point (2, 2) to height 1. The rays below treat Z as up.
			plane.SetHeight(2, 2, 1);
			// The camera at (0,-3,4) looks from above and in front, because the default eye on the
			// -Y axis at height 0 would see the plane edge-on.
			Assert.Contains(Render(() => plane.Draw(ref view, ref proj), new Vector3(0, -3, 4)), c => c != Color.Black);
			// The peak in the middle is 1 high: a level ray at .5 hits its slope, one at 1.5 passes over.
			Assert.True(plane.RayIntersection(new Ray(new Vector3(-3, 0, .5f), Vector3.UnitX)));
			Assert.False(plane.RayIntersection(new Ray(new Vector3(-3, 0, 1.5f), Vector3.UnitX)));
			// The same point is hit by a ray coming down from above but not by one rising from
			// below, so a hit is expected only from the upper side.
			Assert.True(plane.RayIntersection(new Ray(new Vector3(1.5f, 1.5f, 3), -Vector3.UnitZ)));
			Assert.False(plane.RayIntersection(new Ray(new Vector3(1.5f, 1.5f, -3), Vector3.UnitZ)));

			// A heightmap sloping up along X: heights and every normal, the far corner's too, follow it.
			plane.SetHeightmap((x, y) => x, Vector2.Zero);
			// Each height equals the x index, so point (3,1) reads 3.
			Assert.Equal(3, plane.GetHeight(3, 1));
			// (-1,0,1) normalised is the normal of a surface that rises one unit in Z per unit of
			// X. It is checked on every vertex, edge ones included.
			Assert.All(plane.ConvertToEditableMesh().EditVertices(), v => Assert.True(Vector3.Distance(Vector3.Normalize(new Vector3(-1, 0, 1)), v.Normal) < 1e-3f, v.Normal.ToString()));
		}

		[Fact]
		public void ShapesKeepTheirTexturesColoursAndCoordinates()
		{
			Init();
			// Two shapes on the shared default effect each draw with their own texture.
			var ground = new Box3D { Size = new Vector3(2), TexturePath = "Textures/ground1" };
			ground.LoadContent();
			var alone = Render(() => ground.Draw(ref view, ref proj));
			// This throwaway box loads a different texture after ground does, and ground's repeat
			// render must match the first one pixel for pixel.
			new Box3D { TexturePath = "Textures/logo" }.LoadContent();
			Assert.Equal(alone, Render(() => ground.Draw(ref view, ref proj)));
			// With textures off it draws as a box without one.
			var plain = new Box3D { Size = new Vector3(2) };
			plain.LoadContent();
			ground.TexturesEnabled = false;
			Assert.Equal(Render(() => plain.Draw(ref view, ref proj)), Render(() => ground.Draw(ref view, ref proj)));
			// Restored so the rest of the test runs with textures on.
			ground.TexturesEnabled = true;

			// Colours set on a box survive a resize.
			ground.SetColor(Color.Red);
			ground.Size = new Vector3(3);
			// The resize followed by Update rebuilds the vertices, and every one must still be
			// red.
			ground.Update();
			Assert.All(ground.ConvertToEditableMesh().EditVertices(), v => Assert.Equal(Color.Red, v.Color));

			// A sphere's coordinates run from the pole at 0 to TextureScale at the other pole.
			var sphere = new Sphere3D();
			sphere.LoadContent();
			// The scale is set after LoadContent and read straight back with no Update in between.
			sphere.TextureScale = new Vector2(2);
			var coords = sphere.ConvertToEditableMesh().EditVertices().Select(v => v.TextureCoordinate).ToList();
			// The first vertex is the pole at (0,0), and the largest X and Y both reach the scale
			// of 2.
			Assert.Equal(Vector2.Zero, coords[0]);
			Assert.Equal(new Vector2(2), new Vector2(coords.Max(c => c.X), coords.Max(c => c.Y)));
		}

		[Fact]
		public void Mesh3DBuildsEditableMeshes()
		{
			Init();
			EditableMesh strip(bool reuseVertices)
			{
				var built = new EditableMesh();
				Mesh3D.CreateQuad(built, Vector3.Zero, Vector3.UnitX, new Vector3(1, 0, 1), Vector3.UnitZ);
				Mesh3D.ContinueQuad(built, new Vector3(2, 0, 1), new Vector3(2, 0, 0), reuseVertices);
				Mesh3D.ContinueTriangle(built, new Vector3(3, 0, 0), reuseVertices);
				return built;
			}
			var mesh = strip(true);
			// Reusing vertices, each step adds only its new points: 4 + 2 + 1 = 7 vertices, and 2
			// + 2 + 1 = 5 triangles.
			Assert.Equal((7, 5), (mesh.VertexCount, mesh.TriangleCount));
			// Copies of the shared vertices wind each face as the shared vertices do.
			var copied = strip(false);
			// Positions are compared through the index lists, so both meshes must list the same
			// triangles in the same order and winding, whatever their vertex counts.
			Assert.Equal(mesh.EditIndices().Select(i => mesh.EditVertices()[i].Position), copied.EditIndices().Select(i => copied.EditVertices()[i].Position));
			Vector3 normal = mesh.EditVertices()[0].Normal;
			// Flipping the triangle list reverses the normal of vertex 0.
			Mesh3D.FlipTriangleList(mesh);
			Assert.Equal(-normal, mesh.EditVertices()[0].Normal);
			// The mesh was built in memory, so it is loaded before it is drawn.
			mesh.LoadContent();
			Assert.Contains(Render(() => mesh.Draw(ref view, ref proj)), c => c != Color.Black);

			var box = new Box3D().ConvertToEditableMesh();
			// Six faces of four vertices each give 24 vertices, and two triangles per face give
			// 12.
			Assert.Equal((24, 12), (box.VertexCount, box.TriangleCount));
		}

		[Fact]
		public void Draw3DDrawsLinesBoxesCirclesAndModels()
		{
			Init();
			var gd = TestGame.Instance.GraphicsDevice;
			var box = Render(() => Draw3D.DrawWireBox(Matrix.Identity, view, proj, Color.Lime));
			// Rows 20 to 43 (Skip 20 * 64, Take 24 * 64) must hold some lime edge, while corner
			// pixel 0 stays black.
			Assert.Contains(box.Skip(20 * 64).Take(24 * 64), c => c == Color.Lime);
			Assert.Equal(Color.Black, box[0]);
			// Rows 31 and 32, which are 128 pixels, must show the red line running from -X to +X
			// across the middle.
			Assert.Contains(Render(() => Draw3D.DrawLine(-Vector3.UnitX, Vector3.UnitX, Color.Red, Matrix.Identity, view, proj)).Skip(31 * 64).Take(128), c => c == Color.Red);
			// Line3D is set up with the device before the first Line3D is drawn.
			Line3D.Init3DRendering(gd);
			// The line's own ends are white: Draw takes the colour it is given.
			var line = new Line3D(-Vector3.UnitZ, Vector3.UnitZ);
			Assert.Contains(Render(() => line.Draw(ref view, ref proj, Color.Red)), c => c == Color.Red);
			// A spline of one line draws, and Lerp walks along it.
			var spline = new Spline3D(-Vector3.UnitZ, Vector3.UnitZ);
			spline.Update();
			// No colour is passed to Draw here, and the check expects lime.
			Assert.Contains(Render(() => spline.Draw(ref view, ref proj)), c => c == Color.Lime);
			// Half way along the line from -Z to +Z is the origin.
			Assert.Equal(Vector3.Zero, spline.Lerp(.5f));
			Assert.Contains(Render(() => Draw3D.DrawCircle(Vector3.UnitY, 1, Matrix.Identity, view, proj, Color.Blue)), c => c == Color.Blue);
			// Labels are placed through the frame's camera and viewport.
			var frame = TestGame.Instance.Frames.Default;
			// The frame's own camera is aimed like Render's because DrawLabel places text through
			// the frame, not through the matrices Render sets.
			frame.Camera3D.LookAt(Vector3.Zero, new Vector3(0, -5, 0));
			// The target is sized to the frame's viewport so the label's screen position maps onto
			// the readback.
			var label = Render(() => Draw3D.DrawLabel("Label", Vector3.Zero, frame, Color.Red, TestGame.Instance.DefaultFont), null, frame.Viewport.Width, frame.Viewport.Height);
			// Searches the 20 rows from the middle row down for a strongly red pixel.
			Assert.Contains(label.Skip(frame.Viewport.Width * frame.Viewport.Height / 2).Take(frame.Viewport.Width * 20), c => c.R > 200 && c.G < 50);
			Assert.Contains(Render(() => new Pathnode(Vector3.Zero).DrawDebug(10, Matrix.Identity, view, proj, Color.Yellow)), c => c == Color.Yellow);

			// A one-triangle model, facing the camera.
			var vb = new VertexBuffer(gd, VertexPositionNormalTexture.VertexDeclaration, 3, BufferUsage.None);
			// The triangle lies in the plane y = 0 with normals along -Y, toward the camera.
			vb.SetData(new[] { new VertexPositionNormalTexture(new Vector3(-1, 0, -1), -Vector3.UnitY, Vector2.Zero), new VertexPositionNormalTexture(new Vector3(0, 0, 1), -Vector3.UnitY, Vector2.Zero), new VertexPositionNormalTexture(new Vector3(1, 0, -1), -Vector3.UnitY, Vector2.Zero) });
			var ib = new IndexBuffer(gd, IndexElementSize.SixteenBits, 3, BufferUsage.None);
			ib.SetData(new short[] { 0, 1, 2 });
			var part = new ModelMeshPart { VertexBuffer = vb, IndexBuffer = ib, NumVertices = 3, PrimitiveCount = 1 };
			var mesh = new ModelMesh(gd, new System.Collections.Generic.List<ModelMeshPart> { part });
			part.Effect = new BasicEffect(gd);
			// The bone lifts the mesh 1 along Z.
			var bone = new ModelBone { Transform = Matrix.CreateTranslation(0, 0, 1) };
			mesh.ParentBone = bone;
			var model = new Model(gd, new System.Collections.Generic.List<ModelBone> { bone }, new System.Collections.Generic.List<ModelMesh> { mesh });
			Assert.Contains(Render(() => Draw3D.DrawModel(model, Matrix.Identity, view, proj)), c => c != Color.Black);
			var verts = new System.Collections.Generic.List<Draw3D.Utils.Vertex3DSMAX>();
			var tris = new System.Collections.Generic.List<Draw3D.Utils.TriangleVertexIndices>();
			Draw3D.Utils.ExtractTrianglesFrom(model, verts, tris, Matrix.CreateTranslation(5, 0, 0));
			// The bone's +1 in Z and the given +5 in X combine, so vertex 1 at (0,0,1) comes out
			// at (5,0,2).
			Assert.Equal(new Vector3(5, 0, 2), verts[1].Position);
			Assert.Equal((0, 1, 2), (tris[0].A, tris[0].B, tris[0].C));
		}

		[Fact]
		public void SkyboxBlendsItsTexturesWithTheSunAndQuadDrawerDraws()
		{
			Init();
			var game = TestGame.Instance;
			// A 1x1 texture of one colour makes the sky at the centre pixel exactly that colour,
			// or a blend of two.
			Func<Color, Texture2D> solid = c => { var t = new Texture2D(game.GraphicsDevice, 1, 1); t.SetData(new[] { c }); return t; };
			var sky = new Skybox(game) { Texture0 = solid(Color.Red), Texture1 = solid(Color.Blue) };
			sky.LoadContent();
			// This re-renders the skybox and reads the middle pixel after each setting change.
			Func<Color> centre = () => Render(() => sky.Draw(Matrix.Identity, view, ref proj))[32 * 64 + 32];
			// At the start the centre shows Texture0 (red). With SkyFade at 1 it shows Texture1
			// (blue).
			Assert.Equal(Color.Red, centre());
			sky.SkyFade = 1;
			Assert.Equal(Color.Blue, centre());
			// The camera looks along +Y, into a sun whose light travels along -Y.
			sky.SunDirection = -Vector3.UnitY;
			sky.SunIntensity = 1;
			sky.SunColor = Color.White;
			// A full-intensity white sun straight ahead pushes green above 240 even though
			// Texture1 is pure blue.
			Assert.True(centre().G > 240);
			sky.BGColor = Color.Lime;
			sky.BGFade = 1;
			// With BGFade at 1 the background colour replaces the whole result, sun included.
			Assert.Equal(Color.Lime, centre());

			var quad = new QuadDrawer(game.GraphicsDevice, 1, 1);
			quad.LoadContent(game.Content, "Textures/ground1");
			// Seen from (0,-1,4), above and in front, the centre pixel must show the textured
			// quad.
			Assert.NotEqual(Color.Black, Render(() => quad.Draw(ref view, ref proj), new Vector3(0, -1, 4))[32 * 64 + 32]);
		}

		[Fact]
		public void SplineTubeRunsRoundTheSmoothedSpline()
		{
			Init();
			var spline = new SmoothSpline3D();
			// Four points on the Z axis form a straight, open spline.
			spline.FromPoints(new[] { new Vector3(0, 0, -2), new Vector3(0, 0, -1), new Vector3(0, 0, 1), new Vector3(0, 0, 2) }, false);
			var tube = new Spline3DV(spline, .3f) { DrawBaseLine = false };
			tube.LoadContent();
			tube.Update();
			var verts = tube.ConvertToEditableMesh().EditVertices();
			// Each ring has 7 vertices, with one ring per point of the smoothed spline, which is
			// Count + 1.
			Assert.Equal((spline.Smoothed.Count + 1) * 7, verts.Count);
			// Every ring point lies .3 from the straight spline's axis.
			Assert.All(verts, v => Assert.Equal(.3f, new Vector2(v.Position.X, v.Position.Y).Length(), 3));
			// The seam column closes the texture round the tube.
			Assert.Equal(1, verts.Max(v => v.TextureCoordinate.X), 3);
			// The additive overlay widens its ring at the next update.
			tube.SetRadius(0, .3f);
			tube.Update();
			tube.SetSmoothRadiusAddative(0, .2f);
			tube.Update();
			var ring = tube.ConvertToEditableMesh().EditVertices()[0].Position;
			// SetRadius gives .3, and the additive overlay puts .2 on top, each followed by
			// Update, so ring 0 sits .3 + .2 = .5 from the axis.
			Assert.Equal(.5f, new Vector2(ring.X, ring.Y).Length(), 3);
			// The radii follow the spline when it gains a point.
			spline.FromPoints(new[] { new Vector3(0, 0, -2), new Vector3(0, 0, -1), new Vector3(0, 0, 1), new Vector3(0, 0, 2), new Vector3(0, 0, 3) }, false);
			tube.Update();
			// After a fifth point, the radius at the new last index still reads the .3 the tube
			// was built with.
			Assert.Equal(.3f, tube.GetRadius(spline.Count));
			Assert.Contains(Render(() => tube.Draw(ref view, ref proj)), c => c != Color.Black);
		}
	}
}
