/*
 * Pairs a request id with the completion results returned for it.
 */
using System.Collections.Generic;

namespace QUABERIX.Tool.CodeEditor.QFormula
{
    public class CompletionResultRoot
    {
        public int id { get; set; }
        public List<CompletionResult> results { get; set; }
    }
}
