/*
 * Implements AvalonEdit's ITextSource over a fixed string, so editor text utilities can read text
 * that is not in a live document. The completion service uses it for its word-start search. Every
 * read delegates to the string, and because the text never changes, a full snapshot reuses the
 * same text and version. A version comes from a new provider unless one is passed in.
 */
using System;
using System.IO;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

namespace QUABERIX.Tool.CodeEditor.QFormula
{
    public class  StaticTextSource : ITextSource
    {
        /// <summary>
        /// Guards only the two reader factories. Other members read the string without it.
        /// </summary>
        readonly object lockObj = new object();

        /// <inheritdoc />
        public ITextSourceVersion Version { get; }

        /// <inheritdoc />
        public int TextLength { get { return Text.Length; } }

        public string Text { get; }

        public StaticTextSource(string text)
        {
            Text = text;
            // Each instance built this way gets its own provider, so its version belongs to no
            // other source.
            Version = new TextSourceVersionProvider().CurrentVersion;
        }

        public StaticTextSource(string text, ITextSourceVersion version)
        {
            Text = text;
            Version = version;
        }

        /// <inheritdoc />
        public TextReader CreateReader()
        {
            lock (lockObj)
            {
                return new StringReader(Text);
            }
        }

        /// <inheritdoc />
        public TextReader CreateReader(int offset, int length)
        {
            lock (lockObj)
            {
                // Substring throws ArgumentOutOfRangeException when offset plus length passes the
                // end of the text.
                return new StringReader(Text.Substring(offset, length));
            }
        }

        /// <inheritdoc />
        public ITextSource CreateSnapshot()
        {
            // Keeps the same text and version, so the snapshot stands for the same state of this
            // source.
            return new StaticTextSource(Text, Version);
        }

        /// <inheritdoc />
        public ITextSource CreateSnapshot(int offset, int length)
        {
            // The sub-snapshot gets a fresh version, since its text and offsets differ.
            return new StaticTextSource(Text.Substring(offset, length));
        }

        /// <inheritdoc />
        public char GetCharAt(int offset)
        {
            // Throws IndexOutOfRangeException for offsets outside the text.
            return Text[offset];
        }

        /// <inheritdoc />
        public string GetText(int offset, int length)
        {
            return Text.Substring(offset, length);
        }

        /// <inheritdoc />
        public string GetText(ISegment segment)
        {
            return Text.Substring(segment.Offset, segment.Length);
        }

        /// <inheritdoc />
        public int IndexOf(char c, int startIndex, int count)
        {
            return Text.IndexOf(c, startIndex, count);
        }

        /// <inheritdoc />
        public int IndexOf(string searchText, int startIndex, int count, StringComparison comparisonType)
        {
            return Text.IndexOf(searchText, startIndex, count, comparisonType);
        }

        /// <inheritdoc />
        public int IndexOfAny(char[] anyOf, int startIndex, int count)
        {
            return Text.IndexOfAny(anyOf, startIndex, count);
        }

        /// <inheritdoc />
        public int LastIndexOf(char c, int startIndex, int count)
        {
            // String.LastIndexOf takes the position to search backward from, so the last index of
            // the forward range is passed. For example, startIndex 2 and count 3 search back from
            // 4 over positions 2 to 4.
            return Text.LastIndexOf(c, startIndex + count - 1, count);
        }

        /// <inheritdoc />
        public int LastIndexOf(string searchText, int startIndex, int count, StringComparison comparisonType)
        {
            // Converts a forward range to a backward start, the same way as the char overload.
            return Text.LastIndexOf(searchText, startIndex + count - 1, count, comparisonType);
        }

        /// <inheritdoc />
        public void WriteTextTo(TextWriter writer)
        {
            writer.Write(Text);
        }

        /// <inheritdoc />
        public void WriteTextTo(TextWriter writer, int offset, int length)
        {
            writer.Write(Text.Substring(offset, length));
        }
    }
}
