// Stand-in for AvalonEdit's editor control: the text is edited in a WPF TextBox kept in step with the TextDocument.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : Control
    {
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TextEditor),
            new FrameworkPropertyMetadata(false, (d, e) => ((TextEditor)d).TextArea.Box.IsReadOnly = (bool)e.NewValue));

        public static readonly DependencyProperty SyntaxHighlightingProperty = DependencyProperty.Register("SyntaxHighlighting", typeof(IHighlightingDefinition), typeof(TextEditor));

        public TextEditor()
        {
            TextArea = new TextArea();
            AddVisualChild(TextArea);
        }

        public TextArea TextArea { get; }

        public TextDocument Document
        {
            get { return TextArea.Document; }
            set { TextArea.Document = value; }
        }

        public string Text
        {
            get { return Document.Text; }
            set { Document.Text = value; }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>Kept for the document; this stand-in draws the text without colours.</summary>
        public IHighlightingDefinition SyntaxHighlighting
        {
            get { return (IHighlightingDefinition)GetValue(SyntaxHighlightingProperty); }
            set { SetValue(SyntaxHighlightingProperty, value); }
        }

        public void AppendText(string textData) => Document.Insert(Document.TextLength, textData);

        public void Clear() => Text = string.Empty;

        public void ScrollToEnd() => TextArea.Box.ScrollToEnd();

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => TextArea;

        protected override Size MeasureOverride(Size constraint)
        {
            TextArea.Measure(constraint);
            return TextArea.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            TextArea.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }
}

namespace ICSharpCode.AvalonEdit.Editing
{
    /// <summary>Shows the document in a TextBox: edits in either one reach the other.</summary>
    public class TextArea : Decorator
    {
        private TextDocument document;
        private bool syncing;

        public TextArea()
        {
            Box = new TextBox
            {
                AcceptsReturn = true,
                AcceptsTab = true,
                FontFamily = new FontFamily("Consolas"),
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            };
            Box.TextChanged += (s, e) => Sync(() => document.Text = Box.Text);
            Child = Box;
            Document = new TextDocument();
        }

        internal TextBox Box { get; }

        public TextDocument Document
        {
            get { return document; }
            set
            {
                if (document != null)
                    document.TextChanged -= OnDocumentChanged;
                document = value ?? throw new ArgumentNullException(nameof(value));
                document.TextChanged += OnDocumentChanged;
                OnDocumentChanged(document, EventArgs.Empty);
            }
        }

        private void OnDocumentChanged(object sender, EventArgs e)
        {
            Sync(() =>
            {
                string text = document.Text;
                if (text.StartsWith(Box.Text, StringComparison.Ordinal) && Box.Text.Length > 0)
                    Box.AppendText(text.Substring(Box.Text.Length));
                else
                    Box.Text = text;
            });
        }

        private void Sync(Action action)
        {
            if (syncing)
                return;
            syncing = true;
            try
            {
                action();
            }
            finally
            {
                syncing = false;
            }
        }
    }
}

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    public interface ICompletionData
    {
        System.Windows.Media.ImageSource Image { get; }
        string Text { get; }
        object Content { get; }
        object Description { get; }
        double Priority { get; }
        void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs);
    }
}
