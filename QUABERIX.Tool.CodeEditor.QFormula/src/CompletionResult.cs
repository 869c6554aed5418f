namespace QUABERIX.Tool.CodeEditor.QFormula
{
    /// <summary>
    /// One completion entry as returned by an analyzer; all members except text may be null.
    /// </summary>
    public class CompletionResult
    {
        /// <summary>
        /// The text to display as a completion item
        /// </summary>
        public string text { get; set; }

        /// <summary>
        /// Optional right label text 
        /// </summary>
        public string rightLabel { get; set; }

        /// <summary>
        /// Optional type
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// Optional Description
        /// </summary>
        public string description { get; set; }
    }
}
