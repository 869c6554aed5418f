/*
 * Supplies Python word completions for the code editor from one list built once per process and
 * shared by all instances. The static constructor tries to read text and description pairs from an
 * XML file beside the assembly. If the file is missing, cannot be read, or does not deserialize to
 * a list, it falls back to a built-in list of keywords and wx names. GetCompletions turns a line
 * and column into a character offset, takes the word just before the caret, and returns entries
 * that start with or contain it.
 */
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;

using QUABERIX.Tool.CodeEditor.QFormula;
using System.IO;
using System.Reflection;
using System.Windows.Documents;
using System.Runtime.CompilerServices;

namespace QUABERIX.Tool.CodeEditor.Python
{
    public class PythonStaticCompletionService : ICompletionService
    {
        /// <summary>
        /// Assigned only in the static constructor's finally block, so it is set even when reading
        /// the file throws; GetCompletions reads it and never changes it.
        /// </summary>
        static List<CompletionEntry> completions;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static PythonStaticCompletionService()
        {
            // Full path of PythonCompletion.xml in the directory of this assembly.
            string csvDirectory = Path.Combine(Path.GetDirectoryName(typeof(PythonStaticCompletionService).Assembly.Location), "PythonCompletion.xml");
            // Stays null unless deserialization succeeds, and null selects the built-in list
            // below.
            List<CustomCompletion> completion = null;
            // Any exception here, such as malformed XML or an I/O error, is swallowed by the empty
            // catch, which leaves completion null.
            try
            {
                if (File.Exists(csvDirectory))
                {
                    using (FileStream fs = File.OpenRead(csvDirectory))
                    {
                        XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<CustomCompletion>));
                        // The as cast yields null if the deserialized object is not a
                        // List<CustomCompletion>, which also leads to the fallback.
                        completion = xmlSerializer.Deserialize(fs) as List<CustomCompletion>;
                    }
                }
            }
            catch
            {

            }
            finally {
                // Running in finally means completions is assigned whether or not the try block
                // threw.
                if (completion == null)
                {
                    // The built-in list holds the Python keywords plus "coding" and a set of
                    // wx-prefixed names, each with the description string given here.
                    completions = new List<CompletionEntry>()
             {
                 new CompletionEntry("and", "PythonPython"),
                 new CompletionEntry("as", "PythonPython"),
                 new CompletionEntry("assert", "PythonPython"),
                 new CompletionEntry("break", "PythonPython"),
                 new CompletionEntry("class", "PythonPython"),
                 new CompletionEntry("continue", "PythonPython"),
                 new CompletionEntry("def", "PythonPython"),
                 new CompletionEntry("elif", "PythonPython"),
                 new CompletionEntry("else", "PythonPython"),
                 new CompletionEntry("except", "PythonPython"),
                 new CompletionEntry("finally", "PythonPython"),
                 new CompletionEntry("for", "PythonPython"),
                 new CompletionEntry("from", "PythonPython"),
                 new CompletionEntry("global", "PythonPython"),
                 new CompletionEntry("if", "PythonPython"),
                 new CompletionEntry("import", "PythonPython"),
                 new CompletionEntry("in", "PythonPython"),
                 new CompletionEntry("is", "PythonPython"),
                 new CompletionEntry("lambda", "PythonPython"),
                 new CompletionEntry("nonlocal", "PythonPython"),
                 new CompletionEntry("not", "PythonPython"),
                 new CompletionEntry("or", "PythonPython"),
                 new CompletionEntry("pass", "PythonPython"),
                 new CompletionEntry("raise", "PythonPython"),
                 new CompletionEntry("return", "PythonPython"),
                 new CompletionEntry("try", "PythonPython"),
                 new CompletionEntry("while", "PythonPython"),
                 new CompletionEntry("with", "PythonPython"),
                 new CompletionEntry("yield", "PythonPython"),
                 new CompletionEntry("coding", "PythonPython"),
                 new CompletionEntry("wx", "wxpython"),
                 new CompletionEntry("wx.BK_DEFAULT", "PythonPython"),
                 new CompletionEntry("wx.BK_TOP", "PythonPython"),
                 new CompletionEntry("wx.BK_BOTTOM", "PythonPython"),
                 new CompletionEntry("wx.BK_LEFT", "PythonPython"),
                 new CompletionEntry("wx.BK_RIGHT", "PythonPython"),
                 new CompletionEntry("wx.BK_HITTEST_NOWHERE", "PythonPython"),
                 new CompletionEntry("wx.BK_HITTEST_ONICON", "PythonPython"),
                 new CompletionEntry("wx.BK_HITTEST_ONLABEL", "PythonPython"),
                 new CompletionEntry("wx.BK_HITTEST_ONITEM", "PythonPython"),
                 new CompletionEntry("wx.BK_HITTEST_ONPAGE", "PythonPython"),
                 new CompletionEntry("wx.NB_LEFT", "PythonPython"),
                 new CompletionEntry("wx.NB_RIGHT", "PythonPython"),
                 new CompletionEntry("wx.NB_TOP", "PythonPython"),
                 new CompletionEntry("wx.NB_BOTTOM", "PythonPython"),
                 new CompletionEntry("wx.NB_FIXEDWIDTH", "PythonPython"),
                 new CompletionEntry("wx.NB_MULTILINE", "PythonPython"),
                 new CompletionEntry("wx.NB_NOPAGETHEME", "PythonPython"),
                 new CompletionEntry("wx.NB_HITTEST_ONICON", "PythonPython"),
                 new CompletionEntry("wx.NB_HITTEST_ONITEM", "PythonPython"),
                 new CompletionEntry("wx.NB_HITTEST_ONLABEL", "PythonPython"),
                 new CompletionEntry("wx.NB_HITTEST_ONPAGE", "PythonPython"),
                 new CompletionEntry("wx.NB_HITTEST_NOWHERE", "PythonPython"),
                 new CompletionEntry("wx.ID_ANY", "PythonPython"),
                 new CompletionEntry("wx.ID_ABORT", "PythonPython"),
                 new CompletionEntry("wx.ID_APPLY", "PythonPython"),
                 new CompletionEntry("wx.ID_BACKWARD", "PythonPython"),
                 new CompletionEntry("wx.ID_CANCEL", "PythonPython"),
                 new CompletionEntry("wx.ID_CLOSE", "PythonPython"),
                 new CompletionEntry("wx.ID_COPY", "PythonPython"),
                 new CompletionEntry("wx.ID_CUT", "PythonPython"),
                 new CompletionEntry("wx.ID_DELETE", "PythonPython"),
                 new CompletionEntry("wx.ID_DEFAULT", "PythonPython"),
                 new CompletionEntry("wx.ID_DOWN", "PythonPython"),
                 new CompletionEntry("wx.ID_EDIT", "PythonPython"),
                 new CompletionEntry("wx.ID_ESC", "PythonPython"),
                 new CompletionEntry("wx.ID_FIND", "PythonPython"),
                 new CompletionEntry("wx.ID_FILE", "PythonPython"),
                 new CompletionEntry("wx.ID_FILE1", "PythonPython"),
                 new CompletionEntry("wx.ID_FILE2", "PythonPython"),
                 new CompletionEntry("wx.ID_FILE3", "PythonPython"),
                 new CompletionEntry("wx.ID_FILE4", "PythonPython"),
                 new CompletionEntry("wx.ID_FILE5", "PythonPython"),
                 new CompletionEntry("wx.ID_FILE6", "PythonPython"),
                 new CompletionEntry("wx.ID_FILE7", "PythonPython"),
                 new CompletionEntry("wx.ID_FILE8", "PythonPython"),
                 new CompletionEntry("wx.ID_FILE9", "PythonPython"),
                 new CompletionEntry("wx.ID_FILEDLGG", "PythonPython"),
                 new CompletionEntry("wx.ID_FILL", "PythonPython"),
                 new CompletionEntry("wx.ID_FIRST", "PythonPython"),
                 new CompletionEntry("wx.ID_FLOPPY", "PythonPython"),
                 new CompletionEntry("wx.ID_FLOPPYA", "PythonPython"),
             };

                }
                else
                {
                    // A file that deserializes to an empty list gives an empty completions list,
                    // not the built-in one, so no entries are ever offered in that case.
                    completions = new List<CompletionEntry>();

                    foreach (var item in completion)
                    {
                        // Only Text and Description are carried over from each deserialized item.
                        completions.Add(new CompletionEntry(item.Text, item.Description));
                    }
                }
            }
        }
        
        /// <summary>
        /// 获取当前编辑状态的补全列表
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<ICompletionData> GetCompletions(string source, int line, int column, CancellationToken token)
        {
            // Returns at once if the request was already cancelled, before the delay.
            if (token.IsCancellationRequested)
                return Enumerable.Empty<ICompletionData>();

            // Blocks the calling thread for half a second; the check after it makes a request
            // cancelled during the pause return empty without searching.
            Thread.Sleep(500);
            if (token.IsCancellationRequested)
                return Enumerable.Empty<ICompletionData>();

            // Wraps the source so TextUtilities can scan it for word boundaries.
            var textSource = new StaticTextSource(source);

            string[] temp = source.Split(new string[] { "\n" }, StringSplitOptions.None);

            // temp.Length is the number of lines. Since line is zero-based, line equal to
            // temp.Length passes this test and is rejected by the check after the loop.
            if (line > temp.Length)
            {
                return Enumerable.Empty<ICompletionData>();
            }

            List<int> lineIndex = new List<int>();

            lineIndex.Add(0);

            // Stops once lineIndex has line + 1 entries, so only the text up to the requested line
            // is scanned; each entry is the offset just after a newline.
            for (int i = 0; i < source.Length && lineIndex.Count <= line; ++i)
                if (source[i] == '\n')
                    lineIndex.Add(i + 1);

            // Covers a line number past the last newline. For "ab\ncd", lineIndex ends as [0, 3],
            // so any line of 2 or more returns empty here.
            if (line >= lineIndex.Count)
                return Enumerable.Empty<ICompletionData>();

            int caretOffset = lineIndex[line] + column;

            // Moves backward from the caret to the nearest word start; it returns -1 when none is
            // found.
            var wordStart = TextUtilities.GetNextCaretPosition(textSource, caretOffset, LogicalDirection.Backward,
                CaretPositioningMode.WordStart);

            if (wordStart == -1 || wordStart > caretOffset)
                return Enumerable.Empty<ICompletionData>();

            // The partial word from its start up to the caret; for "x = ret" with the caret at the
            // end it is "ret".
            string word = source.Substring(wordStart, caretOffset - wordStart);

            // Prefix matches come first, then entries that only contain the word. Union keeps the
            // first occurrence and drops repeats, so prefix matches keep their place. Example:
            // "as" gives "as" and "assert", then "class" and "pass". Both tests are
            // case-sensitive. ToList builds the result before the final cancellation check.
            var result = completions.Where(c => c.Text.StartsWith(word))
                .Union(completions.Where(c => c.Text.Contains(word)), EqualityComparer<CompletionEntry>.Default).Select(c => new CompletionData(c.Text, c.Description, "Python"))
                .ToList();

            // A cancellation that arrives during the search discards the computed list.
            if (token.IsCancellationRequested)
                return Enumerable.Empty<ICompletionData>();
            return result;
        }

        /// <summary>
        /// 编辑器插件初始化
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Initialize(CodeEditor owner)
        {
            // Enabling is the whole initialization; the owner editor is not stored.
            IsEnabled = true;
        }

        /// <summary>
        /// 编辑器插件卸载
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void UnInitialize()
        {
            // Only clears the flag that Initialize set.
            IsEnabled = false;
        }

        /// <summary>
        /// 指示插件是否支持当前编程语言
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Supportlanguage(string language)
        {
            // Exact, case-sensitive comparison, so "Python" or "PYTHON" returns false.
            return language == "python";
        }
    }
}
