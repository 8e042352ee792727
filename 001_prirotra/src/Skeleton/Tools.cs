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

namespace prirotra.Tools
{
	public static class Rnd
	{
		public static int Int() { throw prirotra.Skeleton.Missing(); }
		public static int Int(int max) { throw prirotra.Skeleton.Missing(); }
		public static int Int(int min, int max) { throw prirotra.Skeleton.Missing(); }
		public static float Float() { throw prirotra.Skeleton.Missing(); }
		public static float Float(float max) { throw prirotra.Skeleton.Missing(); }
		public static float Float(float min, float max) { throw prirotra.Skeleton.Missing(); }
		public static float NextFloat(Random random) { throw prirotra.Skeleton.Missing(); }
		public static Color Color(int min, int max) { throw prirotra.Skeleton.Missing(); }
		public static Color Color(int r, int g, int b) { throw prirotra.Skeleton.Missing(); }
		public static Point2 Point2(int minX, int maxX, int minY, int maxY) { throw prirotra.Skeleton.Missing(); }
		public static Vector2 Vector2(float minX, float maxX, float minY, float maxY) { throw prirotra.Skeleton.Missing(); }
		public static T FromList<T>(IList<T> list) { throw prirotra.Skeleton.Missing(); }
	}
	public class RandomFlux
	{
		public RandomFlux(int seed) { }
		public int Next(int min, int max, float args) { throw prirotra.Skeleton.Missing(); }
		public float NextFloat(float min, float max, float args) { throw prirotra.Skeleton.Missing(); }
	}
	public static class Strings
	{
		public static string RandomName() { throw prirotra.Skeleton.Missing(); }
		public static string CutRows(string text, int rows) { throw prirotra.Skeleton.Missing(); }
		public static string ScreenResolution(int width, int height) { throw prirotra.Skeleton.Missing(); }
		public static void WrapWord(string text, StringBuilder sb, SpriteFont font, Rectangle bounds, float scale) { }
		public static int CursorIndex(string text, SpriteFont font, Vector2 position, float lineHeight, float avgCharWidth, bool b, out int row, out int lineIndex, out string line) { throw prirotra.Skeleton.Missing(); }
	}
	public static class Enums
	{
		public static string GetDescription(this Enum value) { throw prirotra.Skeleton.Missing(); }
		public static void GetCleanFlagInfo(Type enumType, out int[] values, out object[] names) { throw prirotra.Skeleton.Missing(); }
	}
	public static class BinaryExtensions
	{
		public static void Write(this BinaryWriter writer, Point2 value) { }
		public static Point2 ReadPoint2(this BinaryReader reader) { throw prirotra.Skeleton.Missing(); }
	}
	public static class Systems
	{
		public static string MainSystemInfo() { throw prirotra.Skeleton.Missing(); }
	}
	public static class Collections
	{
		public static bool HasItems(IEnumerable items) { throw prirotra.Skeleton.Missing(); }
		public static void ResizeSet<T>(ref T[] array, int size, T fill) { }
	}
	public enum SplineSmoothMethod
	{
		None,
		Bezier,
		BezierMerged,
		BezierSplit,
		CatmullRom,
		CubicBSpline,
	}
	public class LineCached
	{
		public static Pool<LineCached> Pool { get; }
		public Vector2 Start { get; set; }
		public Vector2 End { get; set; }
		public float Length() { throw prirotra.Skeleton.Missing(); }
		public float RotationRadians() { throw prirotra.Skeleton.Missing(); }
		public void Draw(SpriteBatch sb, Color color, float thickness) { }
	}
	public class Line3DCached
	{
		public static Pool<Line3DCached> Pool { get; }
		public Vector3 Start { get; set; }
		public Vector3 End { get; set; }
		public Color StartColor { get; set; }
		public Color EndColor { get; set; }
		public VertexPositionColor StartVert { get; }
		public VertexPositionColor EndVert { get; }
		public float Length() { throw prirotra.Skeleton.Missing(); }
		public float LengthSquared() { throw prirotra.Skeleton.Missing(); }
		public Vector3 Lerp(float amount) { throw prirotra.Skeleton.Missing(); }
		public void Draw(SpriteBatch sb, Color color, Matrix view, Matrix projection, float thickness) { }
	}
	public class Pool<T>
	{
		public T Fetch() { throw prirotra.Skeleton.Missing(); }
		public void Push(T item) { }
	}
	public class WeightedList<T>
	{
		public T RandomElement() { throw prirotra.Skeleton.Missing(); }
	}
	public struct VertexPosition2 : IVertexType
	{
		public VertexPosition2(Vector2 position) { }
		VertexDeclaration IVertexType.VertexDeclaration { get { throw prirotra.Skeleton.Missing(); } }
	}
}
