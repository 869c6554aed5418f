/*
 * Runs formula calculations in a Python module loaded through Python.NET, which is imported once
 * and cached in a static field shared by all instances. The constructor checks the field, takes
 * the GIL and checks again, so constructors racing on first use import the module only once.
 * Calculate takes the GIL, passes the whole config object to the module's calculate function and
 * parses the string form of its result as JSON into a FormulaResult.
 */
using System;
using Python.Runtime;
using Newtonsoft.Json;

namespace QUABERIX.Engine.IQFormula
{
    public class IQFormulaEngine
    {
        private static dynamic FormulaPythonModule;

        public bool Initialized => PythonEngine.IsInitialized;

        public IQFormulaEngine()
        {
            if (FormulaPythonModule == null)
            {
                using (Py.GIL())
                {
                    if (FormulaPythonModule == null)
                    {
                        FormulaPythonModule = Py.Import(_FieldBase64.label_678);
                    }
                }
            }
        }

        public FormulaResult Calculate(FormulaConfig config)
        {
            using (Py.GIL())
            {
                try
                {
                    // The result is turned into text with ToString before parsing, so the Python
                    // function has to return something whose string form is JSON matching
                    // FormulaResult.
                    var result = FormulaPythonModule.calculate(config);
                    return JsonConvert.DeserializeObject<FormulaResult>(result.ToString());
                }
                catch (Exception ex)
                {
                    // Any failure in the Python call or in parsing is traced and returns null, so
                    // callers must check for null.
                    System.Diagnostics.Trace.TraceError("IQFormula calculation failed: {0}", ex);
                    return null;
                }
            }
        }
    }
}
