/*
 * Gathers static helpers for picking, mesh data and simple drawing. CursorRay unprojects a screen
 * point into a world-space ray with a normalized direction, and RayIntersectsTriangle tests such a
 * ray against one triangle. ExtractTrianglesFrom walks a model's meshes and mesh parts, reading
 * their GPU vertex and 16-bit index buffers into shared lists of Vertex3DSMAX and
 * TriangleVertexIndices, with positions moved into world space, so the triangles can then be
 * tested one by one. QuadDrawer draws one tiled, textured square, and the remaining methods smooth
 * height grids or assign an effect to a model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace prirotra.Tools
{
	/// <summary>
	/// Collections of rendering-realted functions and properties
	/// </summary>
	public static class Graphics
	{
		/// <summary>
		/// Рассчитывает, пересекся ли луч с треугольником в 3D-пространстве
		/// </summary>
		/// <param name="ray">Луч, заданный в виде 3D-вектора и направления</param>
		/// <param name="vertex1">Первая вершина треугольника в 3D-координатах</param>
		/// <param name="vertex2">Вторая вершина треугольника в 3D-координатах</param>
		/// <param name="vertex3">Третья вершина треугольника в 3D-координатах</param>
		/// <param name="result">
		/// Результат метода. Будет null, если ray не пересекает triangle.
		/// Если же пересечение есть, то результат - расстояние от пересечения до ray.Position (позиция начала луча)
		/// </param>
		public static void RayIntersectsTriangle(
			ref Ray ray,
			ref Vector3 vertex1,
			ref Vector3 vertex2,
			ref Vector3 vertex3,
			out float? result)
		{
			Vector3 v1, v2, v3, edge1, edge2, normal;
			// The copies rename the vertices so that v2 is the shared corner vertex1, and both
			// edges start from it: edge1 = vertex2 - vertex1, edge2 = vertex3 - vertex1.
			v1 = vertex2; v2 = vertex1; v3 = vertex3;
			Vector3.Subtract(ref v1, ref v2, out edge1);
			Vector3.Subtract(ref v3, ref v2, out edge2);
			// Despite its name, normal holds direction × edge2; its dot product with edge1 is the
			// determinant of the system solved for the barycentric u and v and the ray parameter.
			Vector3.Cross(ref ray.Direction, ref edge2, out normal);
			float det;
			Vector3.Dot(ref edge1, ref normal, out det);

			// A determinant within float.Epsilon of zero means the ray runs parallel to the
			// triangle's plane, and dividing by it below would blow up, so there is no hit.
			if (det > -float.Epsilon && det < float.Epsilon)
			{
				result = null;
				return;
			}

			float inverseDet = 1.0f / det;

			Vector3 distanceVertices;
			// Vector from vertex1 to the ray origin; u is the hit point's barycentric weight along
			// edge1 and must lie in [0, 1].
			Vector3.Subtract(ref ray.Position, ref v2, out distanceVertices);
			float dotproduct1;
			Vector3.Dot(ref distanceVertices, ref normal, out dotproduct1);
			float u = dotproduct1 * inverseDet;

			if (u < 0f || u > 1.0f)
			{
				result = null;
				return;
			}

			Vector3 qvec;
			Vector3.Cross(ref distanceVertices, ref edge1, out qvec);
			float dotproduct2;
			Vector3.Dot(ref ray.Direction, ref qvec, out dotproduct2);
			// v is the weight along edge2, and u + v above 1 puts the point past the edge from
			// vertex2 to vertex3. Example: a ray from (0.25, 0.25, -1) along +Z against (0,0,0),
			// (1,0,0), (0,1,0) gives det = -1, u = 0.25, v = 0.25 and t = 1.
			float v = dotproduct2 * inverseDet;

			if (v < 0f || u + v > 1.0f)
			{
				result = null;
				return;
			}

			float dotproduct3;
			Vector3.Dot(ref edge2, ref qvec, out dotproduct3);
			// The ray parameter t, counted in multiples of ray.Direction; it is a distance only
			// when Direction has unit length, as CursorRay gives. A negative t lies behind the
			// origin and is rejected.
			float rayIntersect = dotproduct3 * inverseDet;

			if (rayIntersect < 0f)
			{
				result = null;
				return;
			}

			result = rayIntersect;
		}

		/// <summary>
		/// Takes the vertices by value, so they become locals that can be passed by ref to the main
		/// overload.
		/// </summary>
		public static void RayIntersectsTriangle(
			ref Ray ray,
			Vector3 vertex1,
			Vector3 vertex2,
			Vector3 vertex3,
			out float? result)
		{
			RayIntersectsTriangle(ref ray, ref vertex1, ref vertex2, ref vertex3, out result);
		}

		/// <summary>
		/// Three positions in the vertex list filled by ExtractModelMeshPartData, forming one
		/// triangle.
		/// </summary>
		public struct TriangleVertexIndices
		{
			public int A;
			public int B;
			public int C;

			public TriangleVertexIndices(int a, int b, int c)
			{
				A = a;
				B = b;
				C = c;
			}
		}

		/// <summary>
		/// Vertex layout of 40 bytes: position at 0, normal at 12, UV at 24, packed color at 32 and
		/// material ID at 36; the declaration below must keep these offsets in step with the field
		/// order.
		/// </summary>
		public struct Vertex3DSMAX : IVertexType
		{
			/// <summary>
			/// ПОЗИЦИЯ (3 флоата, 12 байт)
			/// </summary>
			public Vector3 Position;
			/// <summary>
			/// НОРМАЛЬ (3 флоата, 12 байт)
			/// </summary>
			public Vector3 Normal;
			/// <summary>
			/// КООРДИНАТЫ ТЕКСТУРЫ (2 флоата, 8 байт)
			/// </summary>
			public Vector2 UV;
			/// <summary>
			/// ЦВЕТ ВЕРШИНЫ (4 байта)
			/// </summary>
			public Color Color;
			/// <summary>
			/// ИД МАТЕРИАЛА (1 инт, 4 байта)
			/// </summary>
			public int MaterialID;

			public Vertex3DSMAX(
				Vector3 position, 
				Vector3 normal, 
				Vector2 uv, 
				Color color, int materialID)
			{
				this.Position = position;
				this.Normal = normal;
				this.UV = uv;
				this.Color = color;
				this.MaterialID = materialID;
			}

			public static readonly VertexDeclaration VertexDeclaration;
			static Vertex3DSMAX()
			{
				VertexElement[] elements = new VertexElement[5];
				elements[0] = new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0);
				elements[1] = new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0);
				elements[2] = new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0);
				elements[3] = new VertexElement(32, VertexElementFormat.Color, VertexElementUsage.Color, 0);
				// The material ID is declared as one Single in texture coordinate channel 5, so a
				// shader reads it from that slot.
				elements[4] = new VertexElement(36, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 5);

				VertexDeclaration = new VertexDeclaration(elements);
			}

			VertexDeclaration IVertexType.VertexDeclaration
			{
				get { return VertexDeclaration; }
			}
		}

		/// <summary>
		/// Draws a square centered on the origin in the XY plane, facing +Z, with its texture
		/// repeated. LoadContent must run before Draw, because Draw uses the effect that
		/// LoadContent creates.
		/// </summary>
		public class QuadDrawer
		{
			BasicEffect effect;
			Texture2D texture;
			VertexPositionNormalTexture[] vertexBuffer;
			int[] indexBuffer;
			GraphicsDevice graphics;

			public QuadDrawer(
				GraphicsDevice graphics,
				float size,
				float texScale)
			{
				this.graphics = graphics;
				this.vertexBuffer = new VertexPositionNormalTexture[4];
				this.indexBuffer = new int[6];


				vertexBuffer[0].Position = new Vector3(-1.0f, -1.0f, 0);
				vertexBuffer[0].TextureCoordinate = new Vector2(0, 1);
				vertexBuffer[1].Position = new Vector3(1.0f, -1.0f, 0);
				vertexBuffer[1].TextureCoordinate = new Vector2(0, 0);
				vertexBuffer[2].Position = new Vector3(-1.0f, 1.0f, 0);
				vertexBuffer[2].TextureCoordinate = new Vector2(1, 1);
				vertexBuffer[3].Position = new Vector3(1.0f, 1.0f, 0);
				vertexBuffer[3].TextureCoordinate = new Vector2(1, 0);

				for (int i = 0; i < vertexBuffer.Length; i++)
				{
					vertexBuffer[i].Normal = Vector3.UnitZ;
					// Positions span -size to size while UVs span 0 to size, so a size of 4 gives
					// a quad 8 units wide with the texture tiled 4 times across it.
					vertexBuffer[i].Position *= size;
					vertexBuffer[i].TextureCoordinate *= size;
				}

				// Two triangles, (3, 1, 2) and (2, 1, 0), share the diagonal between vertices 1
				// and 2.
				indexBuffer[5] = 0;
				indexBuffer[4] = 1;
				indexBuffer[3] = 2;
				indexBuffer[2] = 2;
				indexBuffer[1] = 1;
				indexBuffer[0] = 3;
			}

			public void LoadContent(
				ContentManager content,
				string texturename)
			{
				effect = new BasicEffect(graphics);
				effect.EnableDefaultLighting();
				effect.PreferPerPixelLighting = true;

				effect.SpecularColor = new Vector3(0.1f, 0.1f, 0.1f);

				effect.World = Matrix.Identity;

				texture = content.Load<Texture2D>(texturename);
				effect.Texture = texture;
				effect.TextureEnabled = true;
			}

			public void Draw(ref Matrix view, ref Matrix proj)
			{
				// Wrap addressing is needed because the scaled UVs run beyond 1.
				graphics.SamplerStates[0] = SamplerState.LinearWrap;

				effect.View = view;
				effect.Projection = proj;

				foreach (EffectPass pass in effect.CurrentTechnique.Passes)
				{
					pass.Apply();
					// Draws the 4 vertices and 2 triangles straight from the arrays, once per
					// effect pass.
					graphics.DrawUserIndexedPrimitives<VertexPositionNormalTexture>(
						PrimitiveType.TriangleList,
						vertexBuffer, 0, 4, indexBuffer, 0, 2);
				}
			}
		}

		/// <summary>
		/// Создает список треугольников на основании 
		/// полигонов заданной GPU-модели. 
		/// Обрабатывает индекс и вершинный буфер, те же операции 
		/// с которыми можно использовать GPU.
		/// Треугольники созданы в 3D-пространстве.
		/// 
		/// Скелетная анимация не поддерживается
		/// </summary>
		/// <param name="modelToUse">
		/// Модель, из которой берутся треугольники</param>
		/// <param name="vertices">
		/// Вершины из GPU-модели, представлены вершинами Vertex3DSMAX
		/// </param>
		/// <param name="indices">
		/// Соответствующие индексы вершин, представлены структурой
		/// TriangleVertexIndices
		/// </param>
		/// <param name="worldPosition">
		/// Точка в мировом пространстве, из которой нужно рассчитывать
		/// полигоны. Этот параметр экстремально важен, если мы хотим
		/// определять пересечения нескольких моделей (они вычисляются 
		/// отдельно). 
		/// </param>
		public static void ExtractTrianglesFrom(
			Model modelToUse,
			List<Vertex3DSMAX> vertices,
			List<TriangleVertexIndices> indices,
			Matrix worldPosition)
		{
			// count is shared by ref across all meshes, so each mesh part in the model gets the
			// next material ID: 0, 1, 2 and so on, in mesh order.
			Matrix absoluteBoneTransform = Matrix.Identity;
			int count = 0;
			foreach (ModelMesh mesh in modelToUse.Meshes)
			{
				// The bone chain is applied first and then worldPosition, so vertices go from mesh
				// space to model space and then into the world.
				absoluteBoneTransform =
					Matrix.Multiply(GetAbsoluteTransform(mesh.ParentBone), worldPosition);
				Graphics.ExtractModelMeshData(mesh, ref absoluteBoneTransform, vertices, indices, ref count);
			}
		}

		/// <summary>
		/// Multiplies a bone's local transform by each ancestor's in turn up to the root, where the
		/// null parent ends the recursion with identity. For bone B under A under root R, the
		/// result is B.Transform * A.Transform * R.Transform.
		/// </summary>
		public static Matrix GetAbsoluteTransform(ModelBone bone)
		{
			if (bone == null)
				return Matrix.Identity;

			return bone.Transform * GetAbsoluteTransform(bone.Parent);
		}

		/// <summary>
		/// перечисляет вершины из одного меша трёхмерной модели
		/// </summary>
		/// <param name="mesh">
		/// Меш трёхмерной модели
		/// </param>
		/// <param name="transform">
		/// Матриц преобразования (GetAbsoluteBoneTransform)
		/// </param>
		/// <param name="vertices">
		/// Список в куда записываются вершины
		/// </param>
		/// <param name="indices">
		/// Список в куда записываются ссылки на на порядок вершин для образования треугольников
		/// </param>
		/// <param name="matID">
		/// Идентификатор материала
		/// </param>
		public static void ExtractModelMeshData(
			ModelMesh mesh,
			ref Matrix transform,
			List<Graphics.Vertex3DSMAX> vertices,
			List<TriangleVertexIndices> indices,
			ref int matID)
		{
			foreach (ModelMeshPart mmp in mesh.MeshParts)
			{
				// matID++ passes the current ID and then increments the caller's counter through
				// the ref.
				ExtractModelMeshPartData(
					mmp,
					ref transform,
					vertices,
					indices,
					matID++);
			}
		}

		public static void ExtractModelMeshPartData(
			ModelMeshPart meshPart,
			ref Matrix transform,
			List<Vertex3DSMAX> vertices,
			List<TriangleVertexIndices> indices,
			int matID)
		{
			// Indices from this part are relative to its own vertices, and startVert shifts them
			// to where those vertices land in the shared list. If the list already holds 100
			// vertices, triangle (0, 1, 2) becomes (100, 101, 102).
			int startVert = vertices.Count;
			VertexDeclaration declr = meshPart.VertexBuffer.VertexDeclaration;
			VertexElement[] elements = declr.GetVertexElements();
			VertexElement positionElem = new VertexElement();
			VertexElement uvElem = new VertexElement();
			VertexElement normalElem = new VertexElement();
			VertexElement colorElem = new VertexElement();

			// For each kind, keeps the last element whose usage and format both match; kinds that
			// are not found stay default-constructed.
			foreach (VertexElement ve in elements)
			{
				if (ve.VertexElementUsage == VertexElementUsage.Position && ve.VertexElementFormat == VertexElementFormat.Vector3)
					positionElem = ve;
				else if (ve.VertexElementUsage == VertexElementUsage.Normal && ve.VertexElementFormat == VertexElementFormat.Vector3)
					normalElem = ve;
				else if (ve.VertexElementUsage == VertexElementUsage.TextureCoordinate && ve.VertexElementFormat == VertexElementFormat.Vector2)
					uvElem = ve;
				else if (ve.VertexElementUsage == VertexElementUsage.Color && ve.VertexElementFormat == VertexElementFormat.Color)
					colorElem = ve;
			}

			// Positions are required, so a part without a Vector3 position element throws.
			if (positionElem.VertexElementUsage != VertexElementUsage.Position ||
				positionElem.VertexElementFormat != VertexElementFormat.Vector3)
			{
				throw new Exception("We're not sync!");
			}
            
			Vector3[] vertexPoses = new Vector3[meshPart.NumVertices];
			Vector3[] normals = new Vector3[meshPart.NumVertices];
			Vector2[] uvs = new Vector2[meshPart.NumVertices];
			Color[] colors = new Color[meshPart.NumVertices];

			// Each read starts at the part's first vertex plus the element's offset and steps by
			// the vertex stride, pulling one field out of the interleaved vertices.
			meshPart.VertexBuffer.GetData<Vector3>(
				meshPart.VertexOffset * declr.VertexStride + positionElem.Offset,
				vertexPoses, 0, meshPart.NumVertices, declr.VertexStride);

			meshPart.VertexBuffer.GetData<Vector3>(
				meshPart.VertexOffset * declr.VertexStride + normalElem.Offset,
				normals, 0, meshPart.NumVertices, declr.VertexStride);

			meshPart.VertexBuffer.GetData<Vector2>(
				meshPart.VertexOffset * declr.VertexStride + uvElem.Offset,
				uvs, 0, meshPart.NumVertices, declr.VertexStride);

			// Color is optional; without it, every vertex keeps the default Color, with all
			// channels zero.
			if (colorElem.VertexElementFormat == VertexElementFormat.Color)
			{
				meshPart.VertexBuffer.GetData<Color>(
					meshPart.VertexOffset * declr.VertexStride + colorElem.Offset,
					colors, 0, meshPart.NumVertices, declr.VertexStride);
			}

			for (int i = 0; i != vertexPoses.Length; i++)
			{
				// Only positions are transformed into world space; normals and UVs are copied as
				// read.
				Vector3.Transform(
					ref vertexPoses[i], 
					ref transform,
					out vertexPoses[i]);
			}

			for (int j = 0; j < vertexPoses.Length; j++)
				vertices.Add(new Vertex3DSMAX(vertexPoses[j], normals[j], uvs[j], colors[j], matID));

			// Only 16-bit index buffers are read; 32-bit ones throw.
			if (meshPart.IndexBuffer.IndexElementSize != IndexElementSize.SixteenBits)
				throw new Exception("WE're not sync!");
			short[] meshIndices = new short[meshPart.PrimitiveCount * 3];

			// StartIndex counts indices, so multiplying by 2 gives the byte offset for 16-bit
			// entries; PrimitiveCount * 3 indices make up the triangle list.
			meshPart.IndexBuffer.GetData<short>(
				meshPart.StartIndex * 2,
				meshIndices, 0, meshPart.PrimitiveCount * 3);

			Graphics.TriangleVertexIndices[] triangleVertexIndices =
				new Graphics.TriangleVertexIndices[meshPart.PrimitiveCount];

			for (int i = 0; i != triangleVertexIndices.Length; i++)
			{
				triangleVertexIndices[i].A = meshIndices[i * 3] + startVert;
				triangleVertexIndices[i].B = meshIndices[i * 3 + 1] + startVert;
				triangleVertexIndices[i].C = meshIndices[i * 3 + 2] + startVert;
			}

			indices.AddRange(triangleVertexIndices);
		}

		/// <summary>
		/// Replaces each cell with the mean of its up to eight neighbours, leaving the cell itself
		/// out, repeated Iterations times; the result is handed back through the ref. With
		/// Iterations of zero or less, the grid is left as it was.
		/// </summary>
		public static void SmoothHeightPlane(
			ref float[,] HeightData, 
			int Iterations)
		{
			float[,] copy = new float[HeightData.GetLength(0), HeightData.GetLength(1)];
			for (int iteration = 0; iteration < Iterations; iteration++)
			{
				for (int i = 0; i < HeightData.GetLength(0); i++)
				{
					for (int j = 0; j < HeightData.GetLength(1); j++)
					{
						int count = 8;
						float average = 0;
						// Neighbours outside the grid throw IndexOutOfRangeException, which is
						// caught so they drop out of count; a corner cell averages 3 neighbours
						// and an edge cell 5.
						try { average += HeightData[i-1, j]; } catch { count--; }
						try { average += HeightData[i-1, j-1]; } catch { count--; }
						try { average += HeightData[i,   j-1]; } catch { count--; }
						try { average += HeightData[i+1, j-1]; } catch { count--; }
						try { average += HeightData[i+1, j]; } catch { count--; }
						try { average += HeightData[i+1, j+1]; } catch { count--; }
						try { average += HeightData[i,   j+1]; } catch { count--; }
						try { average += HeightData[i-1, j+1]; } catch { count--; }
						copy[i, j] = average / count;
					}
				}

				HeightData = copy;
			}
		}

		/// <summary>
		/// Works like SmoothHeightPlane but averages only the four neighbours that share an edge: 2
		/// at a corner, 3 along a side, 4 inside.
		/// </summary>
		public static void SmoothHeightPlaneFast(
			ref float[,] HeightData,
			int Iterations)
		{
			float[,] copy = new float[HeightData.GetLength(0), HeightData.GetLength(1)];
			for (int iteration = 0; iteration < Iterations; iteration++)
			{
				for (int i = 0; i < HeightData.GetLength(0); i++)
				{
					for (int j = 0; j < HeightData.GetLength(1); j++)
					{
						int count = 4;
						float average = 0;
						try { average += HeightData[i - 1, j]; } catch { count--; }
						try { average += HeightData[i, j - 1]; } catch { count--; }
						try { average += HeightData[i + 1, j]; } catch { count--; }
						try { average += HeightData[i, j + 1]; } catch { count--; }
						copy[i, j] = average / count;
					}
				}

				HeightData = copy;
			}
		}

		/// <summary>
		/// Assigns the one effect instance to every mesh part, changing the model in place, and
		/// returns the same object so calls can be chained.
		/// </summary>
		public static Model SetEffectOnModel(Model model, Effect effect)
		{
			foreach (ModelMesh mesh in model.Meshes)
				foreach (ModelMeshPart mpart in mesh.MeshParts)
					mpart.Effect = effect;

			return model;
		}

		public static Ray CursorRay(
			GraphicsDevice gd,
			Vector2 CursorPosition,
			Matrix projection,
			Matrix view)
		{
			// Depths 0 and 1 are the near and far planes, so unprojecting the cursor at both gives
			// two world points on the line under the cursor.
			Vector3 nearPoint = new Vector3(CursorPosition, 0);
			Vector3 farPoint = new Vector3(CursorPosition, 1);
			Vector3 nearPointResult;
			Vector3 farPointResult;

			// With an identity world matrix, the points come back in world space for the given
			// view and projection.
			nearPointResult = gd.Viewport.Unproject(nearPoint, projection, view, Matrix.Identity);
			farPointResult = gd.Viewport.Unproject(farPoint, projection, view, Matrix.Identity);

			Vector3 direction = farPointResult - nearPointResult;
			// Normalized so that a t returned by RayIntersectsTriangle is a distance in world
			// units.
			direction.Normalize();
			return new Ray(nearPointResult, direction);
		}
	}
}
