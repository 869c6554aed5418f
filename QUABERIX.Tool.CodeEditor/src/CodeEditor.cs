using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit;
using QUABERIX.Tool.CodeEditor.Controls;

namespace QUABERIX.Tool.CodeEditor
{
    /// <summary>
    /// 代码编辑器：上方 AvalonEdit 文本编辑器，下方输出区（调试输出、调用栈、局部变量与监视）。
    /// Ctrl+S 发出 SaveEvent，Ctrl+Shift+S 发出 SaveAsEvent；F9 切换当前行的断点。
    /// 插件配置从 Initialize 给出的文件读入，每行 "插件.键: 值"。
    /// </summary>
    public class CodeEditor : ContentControl
    {
        private readonly Dictionary<string, string> _pluginConfig = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly SortedSet<int> _breakpoints = new SortedSet<int>();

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
        }

        public event EventHandler TextChanged;
        public event EventHandler SaveEvent;
        public event EventHandler SaveAsEvent;

        public TextEditor TextEditor { get; private set; }

        public OutputView OutputView { get; private set; }

        public string Text
        {
            get { return TextEditor.Text; }
            set { TextEditor.Text = value; }
        }

        /// <summary>当前执行到的行，-1 表示不在调试中断</summary>
        public int CurrentLine { get; private set; } = -1;

        /// <summary>读入插件配置文件；文件不在时没有配置。</summary>
        public void Initialize(string configPath)
        {
            _pluginConfig.Clear();
            if (string.IsNullOrEmpty(configPath) || !File.Exists(configPath)) return;
            foreach (var line in File.ReadAllLines(configPath))
            {
                int colon = line.IndexOf(':');
                if (colon <= 0 || line.TrimStart().StartsWith("#")) continue;
                _pluginConfig[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim().Trim('"');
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

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.S && Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift))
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
                ToggleBreakpoint(box.GetLineIndexFromCharacterIndex(box.CaretIndex) + 1);
                e.Handled = true;
            }
        }
    }
}
