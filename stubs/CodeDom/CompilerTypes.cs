// Stands in for System.CodeDom.Compiler (the System.CodeDom package, whose compiler throws
// PlatformNotSupportedException on .NET): the provider, compiler, parameter and result types
// that Tools/Compiler.cs calls. The C# compile itself is in CSharpCodeProvider.cs (Roslyn).
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace System.CodeDom.Compiler
{
	public abstract class CodeDomProvider
	{
		public abstract CompilerResults CompileAssemblyFromSource(CompilerParameters options, params string[] sources);
	}

	public interface ICodeCompiler
	{
		CompilerResults CompileAssemblyFromSource(CompilerParameters options, string source);
	}

	public class CompilerParameters
	{
		public CompilerParameters()
		{
		}

		/// <summary>
		/// Assemblies by file name ("System.dll") or path. As with CodeDom, the core library is
		/// referenced without being named.
		/// </summary>
		public CompilerParameters(string[] assemblyNames)
		{
			ReferencedAssemblies = assemblyNames.ToArray();
		}

		internal string[] ReferencedAssemblies { get; } = new string[0];
		public bool GenerateExecutable { get; set; }
		/// <summary>
		/// The assembly is always built in memory and loaded from there.
		/// </summary>
		public bool GenerateInMemory { get; set; }
	}

	public class CompilerResults
	{
		public CompilerErrorCollection Errors { get; } = new CompilerErrorCollection();
		/// <summary>
		/// Null when the source did not compile.
		/// </summary>
		public Assembly CompiledAssembly { get; internal set; }
	}

	/// <summary>
	/// Errors and warnings; only errors count for HasErrors.
	/// </summary>
	public class CompilerErrorCollection : Collection<CompilerError>
	{
		public bool HasErrors
		{
			get { return this.Any(e => !e.IsWarning); }
		}
	}

	public class CompilerError
	{
		/// <summary>
		/// 1-based, in the source given.
		/// </summary>
		public int Line { get; set; }
		public int Column { get; set; }
		public string ErrorText { get; set; }
		public bool IsWarning { get; set; }
	}
}
