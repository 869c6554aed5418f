// Stand-in for AvalonEdit's text model (ICSharpCode.AvalonEdit.Document): an editable text document and caret stops.
using System;
using System.Text;
using System.Windows.Documents;

namespace ICSharpCode.AvalonEdit.Document
{
    public interface ISegment
    {
        int Offset { get; }
        int Length { get; }
        int EndOffset { get; }
    }

    public interface ITextSourceVersion
    {
        bool BelongsToSameDocumentAs(ITextSourceVersion other);
        /// <summary>Negative when this version is older than other, 0 when the same, positive when newer.</summary>
        int CompareAge(ITextSourceVersion other);
    }

    public interface ITextSource
    {
        ITextSourceVersion Version { get; }
        int TextLength { get; }
        string Text { get; }
        char GetCharAt(int offset);
        string GetText(int offset, int length);
        string GetText(ISegment segment);
    }

    /// <summary>Hands out versions of one document; each change makes a newer one.</summary>
    public class TextSourceVersionProvider
    {
        public TextSourceVersionProvider()
        {
            CurrentVersion = new Version(this, 0);
        }

        public ITextSourceVersion CurrentVersion { get; private set; }

        public void AppendChange()
        {
            CurrentVersion = new Version(this, ((Version)CurrentVersion).Number + 1);
        }

        private sealed class Version : ITextSourceVersion
        {
            private readonly TextSourceVersionProvider provider;

            public Version(TextSourceVersionProvider provider, int number)
            {
                this.provider = provider;
                Number = number;
            }

            public int Number { get; }

            public bool BelongsToSameDocumentAs(ITextSourceVersion other) => (other as Version)?.provider == provider;

            public int CompareAge(ITextSourceVersion other)
            {
                if (!BelongsToSameDocumentAs(other))
                    throw new ArgumentException("The versions belong to different documents.");
                return Number.CompareTo(((Version)other).Number);
            }
        }
    }

    public class TextDocument : ITextSource
    {
        private readonly StringBuilder text = new StringBuilder();
        private readonly TextSourceVersionProvider versions = new TextSourceVersionProvider();

        public TextDocument()
        {
        }

        public TextDocument(string initialText)
        {
            text.Append(initialText);
        }

        public event EventHandler TextChanged;

        public ITextSourceVersion Version => versions.CurrentVersion;

        public int TextLength => text.Length;

        public string Text
        {
            get { return text.ToString(); }
            set { Replace(0, text.Length, value); }
        }

        public char GetCharAt(int offset) => text[offset];

        public string GetText(int offset, int length) => text.ToString(offset, length);

        public string GetText(ISegment segment) => GetText(segment.Offset, segment.Length);

        public void Insert(int offset, string newText) => Replace(offset, 0, newText);

        public void Remove(int offset, int length) => Replace(offset, length, string.Empty);

        public void Replace(ISegment segment, string newText) => Replace(segment.Offset, segment.Length, newText);

        public void Replace(int offset, int length, string newText)
        {
            if (offset < 0 || length < 0 || offset + length > text.Length)
                throw new ArgumentOutOfRangeException(nameof(offset), $"[{offset}, {offset + length}) is not inside the document of length {text.Length}.");
            newText = newText ?? string.Empty;
            if (length == 0 && newText.Length == 0)
                return;
            text.Remove(offset, length).Insert(offset, newText);
            versions.AppendChange();
            TextChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public enum CaretPositioningMode
    {
        /// <summary>Every position between two characters.</summary>
        Normal,
        /// <summary>Where a word begins or ends.</summary>
        WordBorder,
        /// <summary>Where a word begins.</summary>
        WordStart,
        /// <summary>Where a word or a symbol begins.</summary>
        WordStartOrSymbol,
        /// <summary>Every position, even inside a surrogate pair.</summary>
        EveryCodepoint,
    }

    public static class TextUtilities
    {
        /// <summary>The next caret stop from offset in the given direction, or -1 when there is none.</summary>
        public static int GetNextCaretPosition(ITextSource textSource, int offset, LogicalDirection direction, CaretPositioningMode mode)
        {
            int step = direction == LogicalDirection.Forward ? 1 : -1;
            int length = textSource.TextLength;
            for (int pos = Math.Max(-1, Math.Min(offset, length + 1)) + step; pos >= 0 && pos <= length; pos += step)
            {
                if (IsStop(textSource, pos, mode))
                    return pos;
            }
            return -1;
        }

        private static bool IsStop(ITextSource text, int pos, CaretPositioningMode mode)
        {
            Kind before = pos > 0 ? KindOf(text.GetCharAt(pos - 1)) : Kind.Space;
            Kind after = pos < text.TextLength ? KindOf(text.GetCharAt(pos)) : Kind.Space;
            switch (mode)
            {
                case CaretPositioningMode.Normal:
                    return pos == 0 || pos == text.TextLength || !(char.IsHighSurrogate(text.GetCharAt(pos - 1)) && char.IsLowSurrogate(text.GetCharAt(pos)));
                case CaretPositioningMode.WordBorder:
                    return (before == Kind.Word) != (after == Kind.Word);
                case CaretPositioningMode.WordStart:
                    return after == Kind.Word && before != Kind.Word;
                case CaretPositioningMode.WordStartOrSymbol:
                    return (after == Kind.Word && before != Kind.Word) || after == Kind.Symbol;
                default:
                    return true;
            }
        }

        private enum Kind
        {
            Space,
            Word,
            Symbol,
        }

        private static Kind KindOf(char c)
        {
            if (char.IsLetterOrDigit(c) || c == '_')
                return Kind.Word;
            return char.IsWhiteSpace(c) ? Kind.Space : Kind.Symbol;
        }
    }
}
