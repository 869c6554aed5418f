/*
 * Keeps a shared list of assemblies and a replaceable lookup that returns the first exported type
 * among them whose full name matches, or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Bribebex.WPF.Core
{
    public static class AssemblySource
    {
        public static readonly List<Assembly> Instance = new List<Assembly>();

        /// <summary>
        /// Each call scans every exported type of every listed assembly in list order.
        /// </summary>
        public static Func<string, System.Type> FindTypeByName = name => Instance.SelectMany(a => a.GetExportedTypes()).FirstOrDefault(t => t.FullName == name);
    }
}
