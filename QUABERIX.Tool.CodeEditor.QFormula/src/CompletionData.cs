/*
 * Wraps one completion entry for the AvalonEdit completion window. The constructor stores the text
 * to insert, an optional description and a type name. The type name picks an icon, which is loaded
 * from resources the first time Image is read. When the entry is chosen, it replaces the typed
 * segment with its text.
 */
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Editing;
using System;
using System.Windows.Media;

namespace QUABERIX.Tool.CodeEditor.QFormula
{
    public class CompletionData : ICompletionData
    {
        readonly Lazy<ImageSource> imageLazy;

        public CompletionData(string text, string description, string type)
        {
            this._text = text;
            // Keyword entries and empty descriptions leave Description null.
            if (type != "keyword" && !string.IsNullOrEmpty(description))
            {
                this._description = description;
            }

            // The lookup is deferred until Image is first read, which is after _type has been set
            // below, so the factory sees the final type.
            imageLazy = new Lazy<ImageSource>(this.Image_Factory2);
            this._type = type;
        }

        public double Priority
        {
            // All entries report the same priority of 0.
            get { return 0; }
        }

        string _text = null;
        public string Text { get { return _text; } }

        object _description = null;
        public object Description { get { return _description; } }
        public object Content
        {
            get { return this.Text; }
        }
        public ImageSource Image
        {
            get { return imageLazy.Value; }
        }
        public void Complete(TextArea textArea, ICSharpCode.AvalonEdit.Document.ISegment completionSegment, EventArgs insertionRequestEventArgs)
        {
            // Overwrites the whole segment the window tracked, e.g. a typed "AB" becomes "ABC"
            // when that entry is picked.
            textArea.Document.Replace(completionSegment, this.Text);
        }

        private object Image_Factory()
        {
            return "";
        }

        private string _type;
        /// <summary>
        /// Maps the type name to an icon path. Any name not listed here, including the empty type
        /// the completion service passes, yields null, so the entry has no icon.
        /// </summary>
        private ImageSource Image_Factory2()
        {
            if (_type == "method")
            {
                return ResourceManager.GetImage("images/icon_method.png");
            }
            else if (_type == "constant")
            {
                return ResourceManager.GetImage("images/icon_constant.png");
            }
            else if (_type == "builtin")
            {
                return ResourceManager.GetImage("images/icon_builtin.png");
            }
            else if (_type == "variable")
            {
                return ResourceManager.GetImage("images/icon_item.png");
            }
            else if (_type == "keyword")
            {
                return ResourceManager.GetImage("images/icon_keyword.png");
            }
            else if (_type == "value")
            {
                return ResourceManager.GetImage("images/icon_value.png");
            }
            else if (_type == "function")
            {
                return ResourceManager.GetImage("images/icon_function.png");
            }

            else if (_type == "class")
            {
                return ResourceManager.GetImage("images/icon_class.png");
            }

            else
            {
                return null;
            }
        }
    }
}
