// Stands in for Microsoft.CSharp.CSharpCodeProvider of the System.CodeDom package (which cannot
// compile on .NET): C# source is compiled by Roslyn into an assembly in memory and loaded.
// References named by file ("System.dll") are taken from the running framework's folder, else from
// the program's folder, each with the framework assemblies it builds on; one found in neither is
// left out with a warning (e.g. System.Windows.Forms.dll, which .NET on Linux lacks).
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace Microsoft.CSharp
{
	public class CSharpCodeProvider : CodeDomProvider
	{
		public ICodeCompiler CreateCompiler()
		{
			return new Compiler();
		}

		public override CompilerResults CompileAssemblyFromSource(CompilerParameters options, params string[] sources)
		{
			var results = new CompilerResults();
			var files = new List<string>();
			// mscorlib.dll stands for the core library that CodeDom references unasked.
			foreach (var name in new[] { "mscorlib.dll" }.Concat(options.ReferencedAssemblies))
			{
				var file = new[] { Path.GetDirectoryName(typeof(object).Assembly.Location), System.AppContext.BaseDirectory }
					.Select(dir => Path.Combine(dir, name)).FirstOrDefault(File.Exists);
				if (file == null)
					results.Errors.Add(new CompilerError { IsWarning = true, ErrorText = "Referenced assembly '" + name + "' is not part of this framework or program; left out." });
				else
					AddWithFramework(file, files);
			}
			var compilation = CSharpCompilation.Create("CodeDom_" + System.Guid.NewGuid().ToString("N"),
				sources.Select(s => CSharpSyntaxTree.ParseText(s)),
				files.Select(f => MetadataReference.CreateFromFile(f)),
				new CSharpCompilationOptions(options.GenerateExecutable ? OutputKind.ConsoleApplication : OutputKind.DynamicallyLinkedLibrary)
					// Assembly version unification notes, silenced by the .NET SDK's builds too.
					.WithSpecificDiagnosticOptions(new Dictionary<string, ReportDiagnostic> { { "CS1701", ReportDiagnostic.Suppress }, { "CS1702", ReportDiagnostic.Suppress } }));
			using (var image = new MemoryStream())
			{
				var emitted = compilation.Emit(image);
				foreach (var d in emitted.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error || d.Severity == DiagnosticSeverity.Warning))
				{
					var at = d.Location.GetLineSpan().StartLinePosition;
					results.Errors.Add(new CompilerError { Line = at.Line + 1, Column = at.Character + 1, ErrorText = d.GetMessage(), IsWarning = d.Severity == DiagnosticSeverity.Warning });
				}
				if (emitted.Success)
					results.CompiledAssembly = Assembly.Load(image.ToArray());
			}
			return results;
		}

		/// <summary>
		/// Adds the file and, transitively, the framework assemblies it references: a facade such
		/// as System.dll only forwards its types to them.
		/// </summary>
		static void AddWithFramework(string file, List<string> files)
		{
			if (files.Contains(file))
				return;
			files.Add(file);
			var frameworkFolder = Path.GetDirectoryName(typeof(object).Assembly.Location);
			using (var pe = new PEReader(File.OpenRead(file)))
			{
				var metadata = pe.GetMetadataReader();
				foreach (var handle in metadata.AssemblyReferences)
				{
					var dependency = Path.Combine(frameworkFolder, metadata.GetString(metadata.GetAssemblyReference(handle).Name) + ".dll");
					if (File.Exists(dependency))
						AddWithFramework(dependency, files);
				}
			}
		}

		class Compiler : ICodeCompiler
		{
			public CompilerResults CompileAssemblyFromSource(CompilerParameters options, string source)
			{
				return new CSharpCodeProvider().CompileAssemblyFromSource(options, source);
			}
		}
	}
}
