using System.Linq;

namespace QUABERIX.Tool.CodeEditor.QFormula
{
    /// <summary>
    /// Request shape for a code analyzer; the default constructor leaves source null and line and
    /// column zero.
    /// </summary>
    public class CompletionRequest
    {
        /// <summary>
        /// The id this request, this will allow the receiving code analyzer to verify that the
        /// result is from the current request
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Configuration object
        /// </summary>
        public RequestConfig config { get; set; }

        /// <summary>
        /// The path to the document to analyze
        /// </summary>
        public string path { get; set; }

        /// <summary>
        /// The source content to analyze
        /// </summary>
        public string source { get; set; }

        /// <summary>
        /// The zero-based line and column within the text document where completion was requested.
        /// </summary>
        public int line { get; set; }
        public int column { get; set; }

        /// <summary>
        /// The config and path are never null after construction, so consumers need not check them.
        /// </summary>
        public CompletionRequest()
        {
            this.id = 0;
            this.config = new RequestConfig();
            this.path = string.Empty;
        }

        /// <summary>
        /// Chains to the default constructor first so id, config and path get their defaults before
        /// the position is set.
        /// </summary>
        public CompletionRequest(
            string source,
            int line,
            int column) : this()
        {
            this.source = source;
            this.line = line;
            this.column = column;
        }
    }
}
