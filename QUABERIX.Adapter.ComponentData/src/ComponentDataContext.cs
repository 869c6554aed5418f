using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace QUABERIX.Adapter.ComponentData
{
    /// <summary>
    /// Component data adapter Context
    /// </summary>
    public class ComponentDataContext
    {
        /// <summary>
        /// Return Adapter of specific hyperlink system
        /// </summary>
        public static AbstractComponentDataAdapter ComponentDataAdapter { get; private set; }

        /// <summary>
        /// Load Component Data Adapter according to the information of configuration
        /// </summary>
        /// <param name="dllName">Dll name</param>
        /// <param name="className">Class name</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitializeComponentDataAdapter(string dllName, string className)
        {
            // Assembly.Load throws on a missing or unloadable assembly rather than returning null,
            // so a bad dllName stops startup with an exception.
            var ass = Assembly.Load(dllName);
            if (null == ass) return;

            var fAdapter = ass.GetType(className);
            // An unknown class or one not derived from the abstract adapter is skipped silently,
            // leaving ComponentDataAdapter unchanged and possibly null.
            if (null == fAdapter || !fAdapter.IsSubclassOf(typeof(AbstractComponentDataAdapter))) return;

            ComponentDataAdapter = Activator.CreateInstance(fAdapter) as AbstractComponentDataAdapter;
            // Initialize runs only after the property is set, so code reached from Initialize sees
            // the new adapter through ComponentDataContext.
            ComponentDataAdapter.Initialize();
        }
    }
}
