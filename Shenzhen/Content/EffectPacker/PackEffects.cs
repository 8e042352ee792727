// Build task (compiled by MSBuild's RoslynCodeTaskFactory, see Effects.targets): packs each
// Shaders/*.glfx (parameter list, techniques and GLSL) into an .xnb holding an MGFX v10 effect for
// MonoGame's OpenGL profile, so effects build without mgfxc.
//
// .glfx lines before the first '@vertex NAME' / '@pixel NAME' header:
//   param TYPE NAME [= v1 v2 ...]   TYPE: float float2 float3 float4 float4x4 texture2D, or float[N] ...
//   technique NAME
//   pass NAME VS|- PS|-             shader names, '-' for none (SpriteBatch supplies its own vertex shader)
//   sampler GLSLNAME SLOT PARAM     the texture parameter PARAM feeds GLSLNAME on texture slot SLOT
// Each header starts one shader's GLSL (1.10). Every parameter a shader names gets one vec4 register
// (arrays one per element, matrices four) in its stage's uniform array, reached through a #define of
// the parameter's name: NAME for a single value, NAME(i) for an array element. Vertex attributes are
// named after their usage: Position0, Color0, TextureCoordinate0, Normal0.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

public class PackEffects : Task
{
	[Required]
	public ITaskItem[] Sources { get; set; }

	[Required]
	public string OutputDir { get; set; }

	class Param
	{
		public string Name, Type;
		public int Count; // array length, 0 for a single value
		public float[] Value = new float[0];
		public int Registers { get { return Type == "float4x4" ? 4 : Math.Max(Count, 1); } }
	}

	class Shader
	{
		public string Name;
		public bool Vertex;
		public StringBuilder Source = new StringBuilder();
	}

	class Sampler
	{
		public string Name, Param;
		public int Slot;
	}

	public override bool Execute()
	{
		Directory.CreateDirectory(OutputDir);
		foreach (var item in Sources)
		{
			try
			{
				var body = Pack(File.ReadAllLines(item.ItemSpec));
				var path = Path.Combine(OutputDir, Path.GetFileNameWithoutExtension(item.ItemSpec) + ".xnb");
				File.WriteAllBytes(path, Xnb(body));
			}
			catch (Exception e)
			{
				Log.LogError("{0}: {1}", item.ItemSpec, e.Message);
			}
		}
		return !Log.HasLoggedErrors;
	}

	static byte[] Pack(string[] lines)
	{
		var pars = new List<Param>();
		var samplers = new List<Sampler>();
		var techniques = new List<KeyValuePair<string, List<string[]>>>();
		var shaders = new List<Shader>();
		foreach (var line in lines)
		{
			var t = line.Trim();
			if (t.StartsWith("@vertex ") || t.StartsWith("@pixel "))
			{
				shaders.Add(new Shader { Vertex = t.StartsWith("@vertex"), Name = t.Split(' ')[1].Trim() });
				continue;
			}
			if (shaders.Count > 0)
			{
				shaders[shaders.Count - 1].Source.Append(line).Append('\n');
				continue;
			}
			var w = t.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("//"))
				continue;
			switch (w[0])
			{
				case "param":
					var p = new Param { Type = w[1], Name = w[2] };
					var m = Regex.Match(p.Type, @"^(\w+)\[(\d+)\]$");
					if (m.Success)
					{
						p.Type = m.Groups[1].Value;
						p.Count = int.Parse(m.Groups[2].Value);
					}
					if (w.Length > 4 && w[3] == "=")
						p.Value = w.Skip(4).Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
					Shape(p.Type); // rejects unknown types
					pars.Add(p);
					break;
				case "technique":
					techniques.Add(new KeyValuePair<string, List<string[]>>(w[1], new List<string[]>()));
					break;
				case "pass":
					techniques[techniques.Count - 1].Value.Add(new[] { w[1], w[2], w[3] });
					break;
				case "sampler":
					samplers.Add(new Sampler { Name = w[1], Slot = int.Parse(w[2]), Param = w[3] });
					break;
				default:
					throw new Exception("unknown line: " + t);
			}
		}

		var ms = new MemoryStream();
		var o = new BinaryWriter(ms);

		// Constant buffers: one per shader that names any value parameter.
		var cbuffers = new List<KeyValuePair<Shader, List<Param>>>();
		var glsl = new List<string>();
		foreach (var s in shaders)
		{
			var src = s.Source.ToString();
			var prefix = s.Vertex ? "vs_uniforms_vec4" : "ps_uniforms_vec4";
			var used = pars.Where(p => p.Type != "texture2D" && Regex.IsMatch(src, @"\b" + p.Name + @"\b")).ToList();
			var head = new StringBuilder("#ifdef GL_ES\nprecision mediump float;\nprecision mediump int;\n#endif\n");
			if (used.Count > 0)
			{
				int reg = 0;
				var defs = new StringBuilder();
				foreach (var p in used)
				{
					defs.Append("#define ").Append(p.Name).Append(p.Count > 0 ? "(i) " : " ");
					if (p.Type == "float4x4")
						defs.AppendFormat("mat4({0}[{1}], {0}[{2}], {0}[{3}], {0}[{4}])", prefix, reg, reg + 1, reg + 2, reg + 3);
					else
						defs.AppendFormat(p.Count > 0 ? "{0}[{1} + (i)]{2}" : "{0}[{1}]{2}", prefix, reg, Swizzle(p.Type));
					defs.Append('\n');
					reg += p.Registers;
				}
				head.AppendFormat("uniform vec4 {0}[{1}];\n", prefix, reg).Append(defs);
				cbuffers.Add(new KeyValuePair<Shader, List<Param>>(s, used));
			}
			// #version and #extension lines must stay ahead of every declaration.
			var lines2 = src.Split('\n');
			int keep = 0;
			while (keep < lines2.Length && (lines2[keep].Trim() == "" || lines2[keep].TrimStart().StartsWith("//") ||
				lines2[keep].TrimStart().StartsWith("#version") || lines2[keep].TrimStart().StartsWith("#extension")))
				keep++;
			glsl.Add(string.Join("\n", lines2.Take(keep)) + "\n" + head + string.Join("\n", lines2.Skip(keep)));
		}

		o.Write(cbuffers.Count);
		foreach (var cb in cbuffers)
		{
			o.Write(cb.Key.Vertex ? "vs_uniforms_vec4" : "ps_uniforms_vec4");
			o.Write((short)(cb.Value.Sum(p => p.Registers) * 16));
			o.Write(cb.Value.Count);
			int offset = 0;
			foreach (var p in cb.Value)
			{
				o.Write(pars.IndexOf(p));
				o.Write((ushort)offset);
				offset += p.Registers * 16;
			}
		}

		o.Write(shaders.Count);
		for (int i = 0; i < shaders.Count; i++)
		{
			var s = shaders[i];
			var bytes = Encoding.ASCII.GetBytes(glsl[i]);
			o.Write(s.Vertex);
			o.Write(bytes.Length);
			o.Write(bytes);
			var mine = s.Vertex ? new List<Sampler>() : samplers.Where(x => Regex.IsMatch(glsl[i], @"\b" + x.Name + @"\b")).ToList();
			o.Write((byte)mine.Count);
			foreach (var x in mine)
			{
				o.Write((byte)0); // 2D
				o.Write((byte)x.Slot);
				o.Write((byte)x.Slot);
				o.Write(false); // no sampler state: the device's SamplerStates apply
				o.Write(x.Name);
				int index = pars.FindIndex(p => p.Name == x.Param);
				if (index < 0)
					throw new Exception("sampler " + x.Name + " names no parameter " + x.Param);
				o.Write((byte)index);
			}
			var cbi = cbuffers.FindIndex(c => c.Key == s);
			if (cbi >= 0)
			{
				o.Write((byte)1);
				o.Write((byte)cbi);
			}
			else
				o.Write((byte)0);
			var attrs = s.Vertex ? Regex.Matches(glsl[i], @"^\s*attribute\s+\w+\s+(\w+?)(\d+)\s*;", RegexOptions.Multiline).Cast<Match>().ToList() : new List<Match>();
			o.Write((byte)attrs.Count);
			foreach (var a in attrs)
			{
				o.Write(a.Groups[1].Value + a.Groups[2].Value);
				o.Write((byte)(int)Enum.Parse(typeof(Usage), a.Groups[1].Value));
				o.Write((byte)int.Parse(a.Groups[2].Value));
				o.Write((short)0);
			}
		}

		o.Write(pars.Count);
		foreach (var p in pars)
		{
			WriteParam(o, p, p.Name, p.Count);
		}

		o.Write(techniques.Count);
		foreach (var t in techniques)
		{
			o.Write(t.Key);
			o.Write(0); // annotations
			o.Write(t.Value.Count);
			foreach (var pass in t.Value)
			{
				o.Write(pass[0]);
				o.Write(0);
				o.Write(shaders.FindIndex(s => s.Vertex && s.Name == pass[1]));
				o.Write(shaders.FindIndex(s => !s.Vertex && s.Name == pass[2]));
				o.Write(false); // blend, depth-stencil and rasterizer states: keep the device's
				o.Write(false);
				o.Write(false);
			}
		}
		o.Write(Encoding.ASCII.GetBytes("MGFX"));
		o.Flush();
		var body = ms.ToArray();

		// The key tells effects apart in the device's effect cache.
		uint key = 2166136261;
		foreach (var b in body)
			key = (key ^ b) * 16777619;
		var mgfx = new MemoryStream();
		var h = new BinaryWriter(mgfx);
		h.Write(Encoding.ASCII.GetBytes("MGFX"));
		h.Write((byte)10);
		h.Write((byte)0); // OpenGL
		h.Write((int)key);
		h.Write(body);
		h.Flush();
		return mgfx.ToArray();
	}

	enum Usage { Position, Color, TextureCoordinate, Normal, Binormal, Tangent, BlendIndices, BlendWeight, Depth, Fog, PointSize, Sample, TessellateFactor }

	static string Swizzle(string type)
	{
		switch (type)
		{
			case "float": return ".x";
			case "float2": return ".xy";
			case "float3": return ".xyz";
			default: return "";
		}
	}

	// class, type, rows, columns
	static int[] Shape(string type)
	{
		switch (type)
		{
			case "float": return new[] { 0, 3, 1, 1 };
			case "float2": return new[] { 1, 3, 1, 2 };
			case "float3": return new[] { 1, 3, 1, 3 };
			case "float4": return new[] { 1, 3, 1, 4 };
			case "float4x4": return new[] { 2, 3, 4, 4 };
			case "texture2D": return new[] { 3, 7, 0, 0 };
		}
		throw new Exception("unknown parameter type " + type);
	}

	static void WriteParam(BinaryWriter o, Param p, string name, int count)
	{
		var shape = Shape(p.Type);
		o.Write((byte)shape[0]);
		o.Write((byte)shape[1]);
		o.Write(name);
		o.Write(""); // semantic
		o.Write(0); // annotations
		o.Write((byte)shape[2]);
		o.Write((byte)shape[3]);
		o.Write(count); // elements
		for (int i = 0; i < count; i++)
			WriteParam(o, p, "", 0);
		o.Write(0); // struct members
		if (count == 0 && p.Type != "texture2D")
		{
			for (int i = 0; i < shape[2] * shape[3]; i++)
				o.Write(i < p.Value.Length ? p.Value[i] : 0f);
		}
	}

	static byte[] Xnb(byte[] mgfx)
	{
		var ms = new MemoryStream();
		var o = new BinaryWriter(ms);
		o.Write(Encoding.ASCII.GetBytes("XNBd"));
		o.Write((byte)5);
		o.Write((byte)0);
		o.Write(0); // size, patched below
		o.Write((byte)1); // one type reader (7-bit encoded)
		o.Write("Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework, Version=3.8.3.0, Culture=neutral, PublicKeyToken=null");
		o.Write(0); // reader version
		o.Write((byte)0); // shared resources
		o.Write((byte)1); // primary object's reader, 1-based
		o.Write(mgfx.Length);
		o.Write(mgfx);
		o.Flush();
		var bytes = ms.ToArray();
		BitConverter.GetBytes(bytes.Length).CopyTo(bytes, 6);
		return bytes;
	}
}
