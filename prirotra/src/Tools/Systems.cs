using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.Tools
{
    public static class Systems
    {
        /// <summary>
        /// Lines describing the program, OS, runtime, processor, memory and graphics adapter, for
        /// crash reports.
        /// </summary>
        public static string MainSystemInfo()
        {
            var program = (Assembly.GetEntryAssembly() ?? typeof(Systems).Assembly).GetName();
            string gpu;
            try
            {
                gpu = GraphicsAdapter.DefaultAdapter.Description;
            }
            catch (Exception e)
            {
                // The report is written while crashing, so an adapter that cannot be asked must
                // not stop it.
                gpu = "unknown (" + e.GetType().Name + ")";
            }
            return string.Format(
                "Program: {0} {1}\r\nOS: {2} ({3})\r\nRuntime: {4}\r\nProcessors: {5} ({6})\r\nMemory: {7} MB used, {8} MB available\r\nGPU: {9}",
                program.Name, program.Version,
                RuntimeInformation.OSDescription, RuntimeInformation.OSArchitecture,
                RuntimeInformation.FrameworkDescription,
                Environment.ProcessorCount, RuntimeInformation.ProcessArchitecture,
                Environment.WorkingSet / (1024 * 1024), GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024),
                gpu);
        }
    }
}
