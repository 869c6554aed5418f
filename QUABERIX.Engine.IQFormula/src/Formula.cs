/*
 * Holds a formula string and its named string parameters.
 */
using System.Collections.Generic;

namespace QUABERIX.Engine.IQFormula
{
    public class Formula
    {
        public string formula { get; set; }
        public Dictionary<string, string> parameters { get; set; }
    }
}
