namespace QUABERIX.Tool.CodeEditor.Python
{
    /// <summary>补全列表里的一个词及其说明。</summary>
    public class CompletionEntry
    {
        public CompletionEntry(string text, string description)
        {
            Text = text;
            Description = description;
        }

        public string Text { get; private set; }

        public string Description { get; private set; }
    }

    /// <summary>PythonCompletion.xml 里的一项（XML 序列化）。</summary>
    public class CustomCompletion
    {
        public string Text { get; set; }

        public string Description { get; set; }
    }
}
