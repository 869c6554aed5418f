using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace QUABERIX.Tool.CodeEditor.Controls
{
    /// <summary>一个断点所在的行（从 1 起）。</summary>
    public class Breakpoint
    {
        public int LineNumber { get; set; }
    }

    /// <summary>监视表达式及其求值结果，可展开的结果按需取子项。</summary>
    public class WatchObject
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public string Type { get; set; }
        public bool Expandable { get; set; }
        public Func<IEnumerable<WatchObject>> ChildrenFactory { get; set; }
        public Lazy<IEnumerable<WatchObject>> Children { get; set; }
    }

    /// <summary>编辑器的输出区：调试输出、调用栈、局部变量、监视列表与错误列表。</summary>
    public class OutputView : TabControl
    {
        private readonly TextBox _output = new TextBox { IsReadOnly = true, TextWrapping = System.Windows.TextWrapping.Wrap, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };

        public OutputView()
        {
            CallStack = new ObservableCollection<string>();
            LocalVariables = new ObservableCollection<KeyValuePair<string, string>>();
            WatchList = new ObservableCollection<WatchObject>();
            ErrorList = new ObservableCollection<ErrorListItem>();
            Items.Add(new TabItem { Header = "输出", Content = _output });
            Items.Add(new TabItem { Header = "调用栈", Content = new ListBox { ItemsSource = CallStack } });
            Items.Add(new TabItem { Header = "局部变量", Content = new ListBox { ItemsSource = LocalVariables } });
            Items.Add(new TabItem { Header = "监视", Content = new ListBox { ItemsSource = WatchList, DisplayMemberPath = "Key" } });
            Items.Add(new TabItem { Header = "错误列表", Content = new ListBox { ItemsSource = ErrorList } });
        }

        public ObservableCollection<string> CallStack { get; private set; }
        public ObservableCollection<KeyValuePair<string, string>> LocalVariables { get; private set; }
        public ObservableCollection<WatchObject> WatchList { get; private set; }
        public ObservableCollection<ErrorListItem> ErrorList { get; private set; }
        public int CurrentLine { get; set; } = -1;

        public void AppendOutput(string text)
        {
            _output.AppendText(text);
            _output.ScrollToEnd();
        }
    }

    /// <summary>
    /// 调试服务的基类：各语言的调试器接到编辑器上，附加、断点、单步与停止。
    /// </summary>
    public abstract class IDebugService : CodeEditorPlugin
    {
        public abstract event EventHandler DebugStatusChanged;

        public abstract bool Attached { get; set; }
        public abstract bool Breaked { get; set; }

        public abstract void Attach(Dictionary<string, string> @params);
        public abstract void Attach(string filePath);
        public abstract void Detach();
        public abstract void Break();
        public abstract void Continue();
        public abstract void Stop();
        public abstract void StepOver();
        public abstract void StepInto();
        public abstract void StepOut();
        public abstract void SetBreakpoints();
        public abstract bool CanSetBreakpoints(string source, int lineNumber);
    }
}
