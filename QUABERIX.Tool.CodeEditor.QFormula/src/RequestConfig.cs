/*
 * Holds no settings; CompletionRequest creates an empty instance by default.
 */
namespace QUABERIX.Tool.CodeEditor.QFormula
{
    public class RequestConfig
    {
    }
}
