/*
 * Compiles C# source text at run time with the CodeDOM C# provider and reaches the compiled code
 * by reflection. CreateFunction wraps a caller-supplied method body and parameter list in a fixed
 * static class, compiles it and returns that method, throwing on any compile error. ExecuteCode
 * compiles a complete source text through BuildAssembly, then resolves a named class and method
 * and invokes it, either statically or on a newly created instance. Both paths format compiler
 * errors the same way, one "Line line,column: text" entry per error.
 */
using System;
using System.CodeDom.Compiler;
using System.Reflection;
using Microsoft.CSharp;
using System.Text;
namespace prirotra.Tools
{
    public static class Compiler
    {
        /// <summary>
        /// function is the body of a static method returning object, so it must return a value on
        /// every path, and functionParameters is pasted between the parentheses, such as "int a,
        /// int b"; the returned MethodInfo is static, so it is invoked with a null target.
        /// </summary>
        public static MethodInfo CreateFunction(string function, string functionParameters = "")
        {
            string beginningpart5 = @"
                using System;
            
                namespace UserFunctions
                {                
                    public class BinaryFunction
                    {
                        public static object Function(";
            string endpart5 = @"}}}";
            // For body "return a+b;" and parameters "int a, int b" this gives "...Function(int a,
            // int b){return a+b;}}}", where the three closing braces end the method, the class and
            // the namespace.
            string code = beginningpart5 + functionParameters + "){" + function + endpart5;
            CodeDomProvider provider = new Microsoft.CSharp.CSharpCodeProvider();
            // Unlike BuildAssembly, no assembly references are listed here.
            CompilerParameters parameters = new CompilerParameters();
            CompilerResults results = provider.CompileAssemblyFromSource(parameters, code);
            if (results.Errors.HasErrors)
            {
                StringBuilder sb = new StringBuilder("Compiler Errors :\r\n");
                foreach (CompilerError err in results.Errors)
                {
                    sb.AppendFormat("Line {0},{1}\t: {2}\n",
                           err.Line, err.Column, err.ErrorText);
                }

                throw new Exception(sb.ToString());
            }
            // These names must match the wrapper literal above, or the lookups find nothing.
            return results.CompiledAssembly.GetType("UserFunctions.BinaryFunction").GetMethod("Function");
        }


        /// <summary>
        /// When compilation fails and throwExceptions is false, nothing is invoked and null is
        /// returned with the formatted messages in errors. For isstatic the class is resolved by
        /// full name and the method is invoked with a null target; otherwise a
        /// parameterless-constructed instance is the target. functionname must name a single
        /// method, since GetMethod(string) throws when it is overloaded.
        /// </summary>
        public static object ExecuteCode
        (string code, string namespacename, string classname, string functionname, bool isstatic, bool throwExceptions, out string errors, params object[] args)
        {
            Assembly asm = BuildAssembly(code, throwExceptions, out errors);
            if (!string.IsNullOrEmpty(errors))
                return null;
            object instance = null;
            Type type = null;
            if (isstatic)
                type = asm.GetType(namespacename + "." + classname);
            else
            {
                instance = asm.CreateInstance(namespacename + "." + classname);
                type = instance.GetType();
            }

            object returnval = type.GetMethod(functionname).Invoke(instance, args);
            return returnval;


        }


        /// <summary>
        /// Builds an in-memory library that references System.dll and System.Windows.Forms.dll. On
        /// errors it throws the formatted list or returns null with errors set; on success errors
        /// is null, which the IsNullOrEmpty check in ExecuteCode relies on.
        /// </summary>
        private static Assembly BuildAssembly(string code, bool throwExceptions, out string errors)
        {
            ICodeCompiler objICodeCompiler = new CSharpCodeProvider().CreateCompiler();
            CompilerParameters objCompilerParameters = new CompilerParameters(new string[]
    {
            "System.dll",
            "System.Windows.Forms.dll",
     });

            objCompilerParameters.GenerateExecutable = false;
            objCompilerParameters.GenerateInMemory = true;
            CompilerResults cr = objICodeCompiler.CompileAssemblyFromSource(objCompilerParameters, code);


            if (cr.Errors.HasErrors)
            {
                StringBuilder sb = new StringBuilder("Compiler Errors :\r\n");
                foreach (CompilerError err in cr.Errors)
                {
                    sb.AppendFormat("Line {0},{1}\t: {2}\n",
                           err.Line, err.Column, err.ErrorText);
                }
                if (throwExceptions)
                    throw new Exception(sb.ToString());
                errors = sb.ToString();
                return null;
            }
            errors = null;
            return cr.CompiledAssembly;
        }
    }
}
