// Stand-in for ScintillaNET: a WinForms multi-line text box that edits text, keeps the style, keyword and margin settings,
// applies the default style's font and colours, raises CharAdded and shows a completion list; it does no lexing or colouring.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ScintillaNET
{
    public enum WrapMode
    {
        None,
        Word,
    }

    public enum Order
    {
        Presorted,
        PerformSort,
        Custom,
    }

    public enum Lexer
    {
        Null,
        Cpp,
    }

    public enum StyleCase
    {
        Mixed,
        Upper,
        Lower,
    }

    public enum MarginType
    {
        Symbol,
        Number,
    }

    public class CharAddedEventArgs : EventArgs
    {
        public CharAddedEventArgs(int ch)
        {
            Char = ch;
        }

        public int Char { get; }
    }

    public class Style
    {
        public const int Default = 32;
        public const int LineNumber = 33;

        public static class Cpp
        {
            public const int Default = 0;
            public const int Number = 4;
            public const int Word = 5;
            public const int String = 6;
            public const int Preprocessor = 9;
            public const int Operator = 10;
            public const int Identifier = 11;
            public const int Word2 = 16;
        }

        public string Font { get; set; } = "Verdana";
        public float Size { get; set; } = 8;
        public Color BackColor { get; set; } = Color.White;
        public Color ForeColor { get; set; } = Color.Black;
        public StyleCase Case { get; set; }

        internal void CopyFrom(Style other)
        {
            Font = other.Font;
            Size = other.Size;
            BackColor = other.BackColor;
            ForeColor = other.ForeColor;
            Case = other.Case;
        }
    }

    public class Margin
    {
        public int Width { get; set; }
        public MarginType Type { get; set; }
        public bool Sensitive { get; set; }
        public uint Mask { get; set; }
    }

    public class Scintilla : TextBox
    {
        private readonly Style[] styles = Enumerable.Range(0, 256).Select(i => new Style()).ToArray();
        private readonly Margin[] margins = Enumerable.Range(0, 5).Select(i => new Margin()).ToArray();
        private readonly Dictionary<int, string> keywords = new Dictionary<int, string>();
        private ContextMenuStrip completion;
        private char? typed;

        public Scintilla()
        {
            Multiline = true;
            AcceptsTab = true;
            ScrollBars = ScrollBars.Both;
            WordWrap = false;
        }

        public event EventHandler<CharAddedEventArgs> CharAdded;

        public IList<Style> Styles => styles;

        public IList<Margin> Margins => margins;

        public Lexer Lexer { get; set; }

        public WrapMode WrapMode
        {
            get { return WordWrap ? WrapMode.Word : WrapMode.None; }
            set { WordWrap = value != WrapMode.None; }
        }

        public bool HScrollBar
        {
            get { return ScrollBars == ScrollBars.Both || ScrollBars == ScrollBars.Horizontal; }
            set { ScrollBars = value ? ScrollBars.Both : ScrollBars.Vertical; }
        }

        public bool AutoCIgnoreCase { get; set; }

        public bool AutoCAutoHide { get; set; } = true;

        public Order AutoCOrder { get; set; }

        public bool AutoCActive => completion != null && completion.Visible;

        /// <summary>The caret position.</summary>
        public int CurrentPosition
        {
            get { return SelectionStart; }
            set { Select(value, 0); }
        }

        public void SetKeywords(int set, string keywordList) => keywords[set] = keywordList ?? string.Empty;

        /// <summary>Kept for callers: a text box draws its selection in the system colour.</summary>
        public void SetSelectionBackColor(bool use, Color color)
        {
        }

        /// <summary>Sets the default style back to its first values.</summary>
        public void StyleResetDefault()
        {
            styles[Style.Default] = new Style();
            ApplyDefaultStyle();
        }

        /// <summary>Copies the default style to every style.</summary>
        public void StyleClearAll()
        {
            for (int i = 0; i < styles.Length; i++)
            {
                if (i != Style.Default)
                    styles[i].CopyFrom(styles[Style.Default]);
            }
            ApplyDefaultStyle();
        }

        /// <summary>The start of the word that ends at position: word characters only, or else characters of the same kind.</summary>
        public int WordStartPosition(int position, bool onlyWordCharacters)
        {
            string text = Text;
            position = Math.Max(0, Math.Min(position, text.Length));
            if (position == 0)
                return 0;
            int kind = Kind(text[position - 1]);
            if (onlyWordCharacters && kind != 0)
                return position;
            while (position > 0 && Kind(text[position - 1]) == kind)
                position--;
            return position;
        }

        public void InsertText(int position, string text)
        {
            int caret = SelectionStart;
            position = position < 0 ? caret : position;
            Text = Text.Insert(position, text ?? string.Empty);
            Select(caret >= position ? caret + (text ?? string.Empty).Length : caret, 0);
        }

        public void EmptyUndoBuffer() => ClearUndo();

        /// <summary>Shows the words of itemList (space separated) under the caret; choosing one replaces the lengthEntered characters typed before it.</summary>
        public void AutoCShow(int lengthEntered, string itemList)
        {
            IEnumerable<string> words = (itemList ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Distinct();
            if (AutoCOrder == Order.PerformSort)
                words = words.OrderBy(w => w, AutoCIgnoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
            List<string> list = words.ToList();
            if (list.Count == 0 && AutoCAutoHide)
                return;
            completion?.Dispose();
            completion = new ContextMenuStrip();
            int start = Math.Max(0, SelectionStart - lengthEntered);
            foreach (string w in list)
            {
                completion.Items.Add(w, null, (s, e) =>
                {
                    Select(start, SelectionStart - start);
                    SelectedText = w;
                });
            }
            completion.Show(this, GetPositionFromCharIndex(Math.Max(0, SelectionStart - 1)) + new Size(0, Font.Height));
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            typed = !e.Handled && !char.IsControl(e.KeyChar) ? e.KeyChar : null;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (typed.HasValue)
            {
                char ch = typed.Value;
                typed = null;
                CharAdded?.Invoke(this, new CharAddedEventArgs(ch));
            }
        }

        private void ApplyDefaultStyle()
        {
            Style style = styles[Style.Default];
            Font = new Font(style.Font, style.Size);
            BackColor = style.BackColor;
            ForeColor = style.ForeColor;
        }

        private static int Kind(char c) => char.IsLetterOrDigit(c) || c == '_' ? 0 : char.IsWhiteSpace(c) ? 1 : 2;
    }
}
