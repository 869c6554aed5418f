using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using QUABERIX.Tool.CodeEditor.Controls;

namespace QUABERIX.Tool.CodeEditor
{
    /// <summary>
    /// 代码编辑器：上方 AvalonEdit 文本编辑器，下方输出区（调试输出、调用栈、局部变量、监视与错误列表）。
    /// Ctrl+S 发出 SaveEvent，Ctrl+Shift+S 发出 SaveAsEvent；F9 切换当前行的断点。
    /// 插件配置从 Initialize 给出的文件读入，每行 "插件.键: 值"；插件是编辑器所在目录里
    /// QUABERIX.Tool.CodeEditor.*.dll 中支持 Language 的各插件类：输入时补全，改动后检查，F12 转到定义。
    /// </summary>
    public class CodeEditor : ContentControl
    {
        private readonly Dictionary<string, string> _pluginConfig = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly SortedSet<int> _breakpoints = new SortedSet<int>();
        private readonly List<CodeEditorPlugin> _plugins = new List<CodeEditorPlugin>();
        private readonly Popup _completionPopup;
        private readonly ListBox _completionList;
        private CancellationTokenSource _completionCancel;
        private CancellationTokenSource _diagnosticCancel;
        private int _completionOffset;

        public CodeEditor()
        {
            TextEditor = new TextEditor();
            OutputView = new OutputView();
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            Grid.SetRow(OutputView, 1);
            grid.Children.Add(TextEditor);
            grid.Children.Add(OutputView);
            Content = grid;
            TextEditor.Document.TextChanged += (s, e) => TextChanged?.Invoke(this, e);
            PreviewKeyDown += OnPreviewKeyDown;
            _completionList = new ListBox { DisplayMemberPath = "Text", MaxHeight = 200, MinWidth = 160 };
            _completionList.MouseDoubleClick += (s, e) => CompleteSelected();
            _completionPopup = new Popup { Child = _completionList, StaysOpen = false, Placement = PlacementMode.Relative };
            var box = TextEditor.TextArea.Child as TextBox;
            if (box != null) box.TextChanged += OnBoxTextChanged;
        }

        public event EventHandler TextChanged;
        public event EventHandler SaveEvent;
        public event EventHandler SaveAsEvent;

        public TextEditor TextEditor { get; private set; }

        public OutputView OutputView { get; private set; }

        /// <summary>编辑的语言，Initialize 按它载入插件</summary>
        public string Language { get; set; } = "python";

        /// <summary>已载入并初始化的插件</summary>
        public IList<CodeEditorPlugin> Plugins { get { return _plugins; } }

        public string Text
        {
            get { return TextEditor.Text; }
            set { TextEditor.Text = value; }
        }

        /// <summary>当前执行到的行，-1 表示不在调试中断</summary>
        public int CurrentLine { get; private set; } = -1;

        /// <summary>
        /// 读入插件配置文件，再载入插件。给出的不是文件时没有配置；它是语言名（如 "Python"，不含 . 与路径）时设为 Language。
        /// </summary>
        public void Initialize(string configPath)
        {
            _pluginConfig.Clear();
            if (!string.IsNullOrEmpty(configPath) && !File.Exists(configPath) && configPath.IndexOfAny(new[] { '.', '/', '\\' }) < 0)
            {
                Language = configPath;
            }
            else if (!string.IsNullOrEmpty(configPath) && File.Exists(configPath))
            {
                foreach (var line in File.ReadAllLines(configPath))
                {
                    int colon = line.IndexOf(':');
                    if (colon <= 0 || line.TrimStart().StartsWith("#")) continue;
                    _pluginConfig[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim().Trim('"');
                }
            }
            LoadPlugins();
        }

        private void LoadPlugins()
        {
            foreach (var plugin in _plugins) plugin.UnInitialize();
            _plugins.Clear();
            string folder = Path.GetDirectoryName(typeof(CodeEditor).Assembly.Location);
            foreach (var file in Directory.GetFiles(folder, "QUABERIX.Tool.CodeEditor.*.dll"))
            {
                Type[] types;
                try { types = Assembly.LoadFrom(file).GetTypes(); }
                catch (Exception) { continue; }
                foreach (var type in types.Where(t => !t.IsAbstract && typeof(CodeEditorPlugin).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null))
                {
                    try
                    {
                        var plugin = (CodeEditorPlugin)Activator.CreateInstance(type);
                        if (!plugin.Supportlanguage(Language)) continue;
                        plugin.Initialize(this);
                        _plugins.Add(plugin);
                    }
                    catch (Exception) { }
                }
            }
        }

        public string GetPluginConfig(string plugin, string key)
        {
            string value;
            return _pluginConfig.TryGetValue(plugin + "." + key, out value) ? value : null;
        }

        /// <summary>切换配色：名称含 Dark 或 Black 时用深色。</summary>
        public void SetThemes(string themeName)
        {
            bool dark = themeName != null && (themeName.IndexOf("Dark", StringComparison.OrdinalIgnoreCase) >= 0 || themeName.IndexOf("Black", StringComparison.OrdinalIgnoreCase) >= 0);
            TextEditor.Background = dark ? Brushes.Black : Brushes.White;
            TextEditor.Foreground = dark ? Brushes.Gainsboro : Brushes.Black;
        }

        /// <summary>恢复上次的选择与滚动位置。</summary>
        public void RestoreTextAreaStatus(int selectionStart, int selectionLength, double horizontalOffset, double verticalOffset, object isFoldedSource)
        {
            var box = TextEditor.TextArea.Child as TextBox;
            if (box == null) return;
            int length = (box.Text ?? string.Empty).Length;
            box.Select(Math.Min(Math.Max(0, selectionStart), length), Math.Max(0, Math.Min(selectionLength, length - Math.Min(Math.Max(0, selectionStart), length))));
            box.ScrollToHorizontalOffset(horizontalOffset);
            box.ScrollToVerticalOffset(verticalOffset);
        }

        public void ToggleBreakpoint(int lineNumber)
        {
            if (!_breakpoints.Remove(lineNumber)) _breakpoints.Add(lineNumber);
        }

        public IEnumerable<Breakpoint> GetBreakpoints()
        {
            return _breakpoints.Select(l => new Breakpoint { LineNumber = l }).ToList();
        }

        public void UpdateCurrentLine(int lineNumber)
        {
            CurrentLine = lineNumber;
            OutputView.CurrentLine = lineNumber;
        }

        public void UpdateCallStack(IEnumerable<string> frames)
        {
            Replace(OutputView.CallStack, frames);
        }

        public void UpdateLocalVariable(IEnumerable<KeyValuePair<string, string>> variables)
        {
            Replace(OutputView.LocalVariables, variables);
        }

        public void DebuggerOutput(string output)
        {
            OutputView.AppendOutput(output);
        }

        private static void Replace<T>(ObservableCollection<T> target, IEnumerable<T> items)
        {
            target.Clear();
            foreach (var item in items ?? Enumerable.Empty<T>()) target.Add(item);
        }

        /// <summary>行从 0 起，column 是 offset 在该行里的偏移。</summary>
        private static int LineOf(string source, int offset, out int column)
        {
            int line = 0, start = 0;
            for (int i = 0; i < offset && i < source.Length; i++)
            {
                if (source[i] == '\n') { line++; start = i + 1; }
            }
            column = offset - start;
            return line;
        }

        private void OnBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            var box = (TextBox)sender;
            RequestDiagnostics(box.Text);
            var change = e.Changes.Count == 1 ? e.Changes.First() : null;
            int offset = change == null ? 0 : change.Offset + change.AddedLength;
            char typed = change != null && change.AddedLength == 1 && offset <= box.Text.Length ? box.Text[offset - 1] : ' ';
            if (box.IsReadOnly || !(char.IsLetterOrDigit(typed) || typed == '_' || typed == '.'))
            {
                _completionPopup.IsOpen = false;
                return;
            }
            RequestCompletion(box, offset);
        }

        private void RequestCompletion(TextBox box, int offset)
        {
            _completionCancel?.Cancel();
            var services = _plugins.OfType<ICompletionService>().Where(p => p.IsEnabled).ToList();
            if (services.Count == 0) return;
            var cancel = _completionCancel = new CancellationTokenSource();
            string source = box.Text;
            int column;
            int line = LineOf(source, offset, out column);
            Task.Run(() => services.SelectMany(s => s.GetCompletions(source, line, column, cancel.Token) ?? Enumerable.Empty<ICompletionData>()).ToList())
                .ContinueWith(t =>
                {
                    if (cancel.IsCancellationRequested || t.Status != TaskStatus.RanToCompletion || t.Result.Count == 0)
                    {
                        _completionPopup.IsOpen = false;
                        return;
                    }
                    _completionOffset = offset;
                    _completionList.ItemsSource = t.Result;
                    _completionList.SelectedIndex = 0;
                    var rect = box.GetRectFromCharacterIndex(Math.Min(offset, box.Text.Length));
                    _completionPopup.PlacementTarget = box;
                    _completionPopup.HorizontalOffset = rect.Left;
                    _completionPopup.VerticalOffset = rect.Bottom;
                    _completionPopup.IsOpen = true;
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>用选中的补全项替换光标前正在输入的词。</summary>
        private void CompleteSelected()
        {
            var data = _completionList.SelectedItem as ICompletionData;
            var box = TextEditor.TextArea.Child as TextBox;
            _completionPopup.IsOpen = false;
            if (data == null || box == null) return;
            int end = Math.Min(_completionOffset, Text.Length), start = end;
            while (start > 0 && (char.IsLetterOrDigit(Text[start - 1]) || Text[start - 1] == '_')) start--;
            data.Complete(TextEditor.TextArea, new Segment(start, end - start), EventArgs.Empty);
            box.CaretIndex = Math.Min(start + data.Text.Length, box.Text.Length);
        }

        private void RequestDiagnostics(string source)
        {
            _diagnosticCancel?.Cancel();
            var services = _plugins.OfType<IDiagnosticService>().Where(p => p.IsEnabled).ToList();
            if (services.Count == 0) return;
            var cancel = _diagnosticCancel = new CancellationTokenSource();
            Task.Run(() => services.SelectMany(s => s.GetDiagnostics(source, cancel.Token) ?? Enumerable.Empty<ErrorListItem>()).ToList())
                .ContinueWith(t =>
                {
                    if (!cancel.IsCancellationRequested && t.Status == TaskStatus.RanToCompletion) Replace(OutputView.ErrorList, t.Result);
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>把光标移到光标处名称的定义。</summary>
        private void GoToAssignment(TextBox box)
        {
            var service = _plugins.OfType<IAssignmentService>().FirstOrDefault(p => p.IsEnabled);
            if (service == null) return;
            string source = box.Text;
            int column;
            int line = LineOf(source, box.CaretIndex, out column);
            Task.Run(() => service.GetAssignmentPosition(source, line, column + 1))
                .ContinueWith(t =>
                {
                    var position = t.Status == TaskStatus.RanToCompletion ? t.Result : null;
                    if (position == null || position.Line < 0 || position.Line >= box.LineCount || box.Text != source) return;
                    box.CaretIndex = Math.Min(box.GetCharacterIndexFromLineIndex(position.Line) + Math.Max(0, position.Column - 1), box.Text.Length);
                    box.Focus();
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private class Segment : ISegment
        {
            public Segment(int offset, int length)
            {
                Offset = offset;
                Length = length;
            }

            public int Offset { get; private set; }
            public int Length { get; private set; }
            public int EndOffset { get { return Offset + Length; } }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_completionPopup.IsOpen && (e.Key == Key.Up || e.Key == Key.Down))
            {
                int count = _completionList.Items.Count;
                _completionList.SelectedIndex = (_completionList.SelectedIndex + (e.Key == Key.Down ? 1 : count - 1)) % count;
                _completionList.ScrollIntoView(_completionList.SelectedItem);
                e.Handled = true;
            }
            else if (_completionPopup.IsOpen && (e.Key == Key.Enter || e.Key == Key.Tab))
            {
                CompleteSelected();
                e.Handled = true;
            }
            else if (_completionPopup.IsOpen && e.Key == Key.Escape)
            {
                _completionPopup.IsOpen = false;
                e.Handled = true;
            }
            else if (e.Key == Key.F12 && TextEditor.TextArea.Child is TextBox)
            {
                GoToAssignment((TextBox)TextEditor.TextArea.Child);
                e.Handled = true;
            }
            else if (e.Key == Key.S && Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift))
            {
                SaveAsEvent?.Invoke(this, EventArgs.Empty);
                e.Handled = true;
            }
            else if (e.Key == Key.S && Keyboard.Modifiers == ModifierKeys.Control)
            {
                SaveEvent?.Invoke(this, EventArgs.Empty);
                e.Handled = true;
            }
            else if (e.Key == Key.F9)
            {
                var box = TextEditor.TextArea.Child as TextBox;
                if (box == null) return;
                int lineNumber = box.GetLineIndexFromCharacterIndex(box.CaretIndex) + 1;
                var debuggers = _plugins.OfType<IDebugService>().Where(p => p.IsEnabled).ToList();
                // 调试插件认为该行不能下断点时不加；已有的断点总能去掉。
                if (_breakpoints.Contains(lineNumber) || debuggers.All(d => d.CanSetBreakpoints(box.Text, lineNumber)))
                {
                    ToggleBreakpoint(lineNumber);
                    debuggers.ForEach(d => d.SetBreakpoints());
                }
                e.Handled = true;
            }
        }
    }
}
