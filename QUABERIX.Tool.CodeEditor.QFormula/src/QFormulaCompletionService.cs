/*
 * Offers function-name completions for the "qformula" language. It turns the zero-based line and
 * column into an offset and walks back to the start of the word before that offset. It then
 * returns every engine function whose name begins with that prefix. The function list is fetched
 * from the formula engine on the first call that finds a prefix, and it is cached for later calls.
 * Any exception thrown along the way yields an empty result.
 */
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using QUABERIX.Engine.QFormula;
using QUABERIX.Component.Quote;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Documents;

namespace QUABERIX.Tool.CodeEditor.QFormula
{
    public class QFormulaCompletionService : ICompletionService
    {
        /// <summary>
        /// Filled lazily in GetCompletions, and fetched again while it is null or empty.
        /// </summary>
        List<FormulaFunctionItem> allFcuntions;
        public QFormulaCompletionService()
        {
        }

        public override IEnumerable<ICompletionData> GetCompletions(string source, int line, int column, CancellationToken token)
        {
            try
            {
                StaticTextSource textSource = new StaticTextSource(source);
                // Counts '\n' breaks, so LF and CRLF both count; it serves only the early bound check, while offsets
                // below are found from '\n'.
                string[] sourceLines = source.Split(new string[] { "\n" }, StringSplitOptions.None);

                int offset = 0;
                if (line > sourceLines.Length)
                {
                    return Enumerable.Empty<ICompletionData>();
                }
                List<int> lineOffsets = new List<int>();
                lineOffsets.Add(0);
                for (int i = 0; i < source.Length && lineOffsets.Count <= line; i++)
                {
                    if (source[i] == '\n')
                    {
                        lineOffsets.Add(i + 1);
                    }
                }
                // Reached when the text has fewer line breaks than line, so the requested line
                // does not exist.
                if (line >= lineOffsets.Count)
                {
                    return Enumerable.Empty<ICompletionData>();
                }
                offset = lineOffsets[line] + (column );

                var index = TextUtilities.GetNextCaretPosition(textSource, offset, LogicalDirection.Backward,
                    CaretPositioningMode.WordStart);

                // A result of -1 means there is no word start before offset. Otherwise the prefix
                // runs from that word start up to the caret.
                if (index == -1 || index > offset) { return Enumerable.Empty<ICompletionData>(); }

                var text = source.Substring(index, offset - index);

                if (string.IsNullOrEmpty(text))
                {
                    return Enumerable.Empty<ICompletionData>();
                }

                if (allFcuntions == null || allFcuntions.Count == 0)
                {
                    // Flattens the functions of every function type into one list.
                    allFcuntions = StockChartHelper.QFormulaEngine.GetFormulaFunctionRoot().FunctionTypes.SelectMany(t => t.Functions.Select(c => c.Item)).ToList();
                }

                List<CompletionData> FunctionDatas = new List<CompletionData>();

                //获取函数
                foreach (var fn in allFcuntions)
                {
                    // Uses StartsWith without a comparison argument, which is case-sensitive and
                    // uses the current culture.
                    if (fn.Name.StartsWith(text))
                    {
                        FunctionDatas.Add(new CompletionData(fn.Name, fn.Description, ""));
                    }
                }
                return FunctionDatas;
            }
            catch (Exception)
            {
            }
            return Enumerable.Empty<ICompletionData>();
        }


        public override void Initialize(CodeEditor owner)
        {
            base.IsEnabled = true;
        }

        public override void UnInitialize()
        {
            base.IsEnabled = false;
        }

        public override bool Supportlanguage(string language)
        {
            return language == "qformula";
        }

    }
}
