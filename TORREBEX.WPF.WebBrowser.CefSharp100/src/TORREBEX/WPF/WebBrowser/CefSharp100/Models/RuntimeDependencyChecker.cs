using System;
using System.IO;

namespace TORREBEX.WPF.WebBrowser.CefSharp100.Models
{
    public enum RuntimeType
    {
        CEFSHARPR40,
    }

    public static class RuntimeDependencyChecker
    {
        private static readonly string[] VisualCppRuntime = { "msvcp140.dll", "vcruntime140.dll" };

        /// <summary>
        /// Throws when a runtime library that the browser engine needs is neither in the system folder nor beside the
        /// program.
        /// </summary>
        public static void CheckRuntimeDependency(RuntimeType type)
        {
            foreach (string file in VisualCppRuntime)
            {
                if (!File.Exists(Path.Combine(Environment.SystemDirectory, file)) && !File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file)))
                    throw new FileNotFoundException($"{file}, which {type} needs, is not installed.", file);
            }
        }
    }
}
