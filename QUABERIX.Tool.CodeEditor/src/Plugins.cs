using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ICSharpCode.AvalonEdit.CodeCompletion;

namespace QUABERIX.Tool.CodeEditor
{
    /// <summary>
    /// 编辑器插件的基类：编辑器载入支持其语言的插件，Initialize 时把自己交给插件，卸载时 UnInitialize。
    /// </summary>
    public abstract class CodeEditorPlugin
    {
        public bool IsEnabled { get; set; }

        public abstract bool Supportlanguage(string language);
        public abstract void Initialize(CodeEditor owner);
        public abstract void UnInitialize();
    }

    /// <summary>代码补全：line 从 0 起，column 是光标在该行的偏移。</summary>
    public abstract class ICompletionService : CodeEditorPlugin
    {
        public abstract IEnumerable<ICompletionData> GetCompletions(string source, int line, int column, CancellationToken token);
    }

    /// <summary>代码检查：给出错误列表。</summary>
    public abstract class IDiagnosticService : CodeEditorPlugin
    {
        public abstract IEnumerable<ErrorListItem> GetDiagnostics(string source, CancellationToken token);
    }

    /// <summary>转到定义：line 从 0 起，column 从 1 起；找不到时为 null。</summary>
    public abstract class IAssignmentService : CodeEditorPlugin
    {
        public abstract AssignmentPosition GetAssignmentPosition(string source, int line, int column);
    }

    /// <summary>定义所在的位置：Line 从 0 起，Column 从 1 起。</summary>
    public class AssignmentPosition
    {
        public int Line { get; set; }
        public int Column { get; set; }
    }

    public enum ErrorSeverity
    {
        Warning,
        Erroe,
        Fatal
    }

    /// <summary>错误列表的一项：Line 是显示用的行号（从 1 起），LineIndex 是从 0 起的行。</summary>
    public class ErrorListItem
    {
        public ErrorListItem(ErrorSeverity severity, string description, int line, int column, int lineIndex, int columnIndex)
        {
            Severity = severity;
            Description = description;
            Line = line;
            Column = column;
            LineIndex = lineIndex;
            ColumnIndex = columnIndex;
        }

        public ErrorSeverity Severity { get; private set; }
        public string Description { get; private set; }
        public int Line { get; private set; }
        public int Column { get; private set; }
        public int LineIndex { get; private set; }
        public int ColumnIndex { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} 第{1}行: {2}", Severity, Line, Description);
        }
    }

    /// <summary>编辑器自带的图片（images/ 下），找不到时为 null。</summary>
    public static class ResourceManager
    {
        public static ImageSource GetImage(string path)
        {
            try
            {
                return new BitmapImage(new Uri("pack://application:,,,/QUABERIX.Tool.CodeEditor;component/" + path, UriKind.Absolute));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
