/*
 * Backs a plugin screen where a user browses, opens, creates, renames and deletes Python strategy
 * scripts kept in per-account folders, edits them in tabs, and runs one script at a time through a
 * bundled interpreter while its output streams into a log editor. OnOpened starts a 30-second
 * balance refresh timer, wires the query panels and log highlighting, and starts environment
 * preparation on a background task. That task rebuilds the file tree on the UI thread when it
 * finishes or faults, except when the archive is missing. The file tree, the open tabs in
 * ParamItems and the running process share state: rename and delete refuse to touch the running
 * strategy, and closing a modified tab that is running asks first. _process doubles as the
 * single-run guard, set under _runLock and cleared when the script exits or fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using QUABERIX.Core;
using Microsoft.Win32;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Properties;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using DelegateCommand = Bribebex.WPF.Core.DelegateCommand;
using KnownColor = System.Drawing.KnownColor;
using MessageBox = Bribebex.WPF.Core.MessageBox;
using MessageBoxButton = Bribebex.WPF.Core.MessageBoxButton;
using MessageBoxImage = Bribebex.WPF.Core.MessageBoxImage;
using MessageBoxResult = Bribebex.WPF.Core.MessageBoxResult;
using TabControl = System.Windows.Controls.TabControl;
using Timer = System.Timers.Timer;
using UserControl = System.Windows.Controls.UserControl;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// With the NonShared policy, MEF creates a fresh instance for each import of the
    /// "PythonStrategyViewModel" contract, so every opened screen has its own paths, tabs, timer
    /// and process.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("PythonStrategyViewModel", typeof (IPlugin))]
    public class PythonStrategyViewModel : Plugin
    {

        /// <summary>
        ///     Python 运行环境路径
        /// </summary>
        private readonly string _pythonFilePath;

        /// <summary>
        ///     个人策略工作路径
        /// </summary>
        private readonly string _strategyUserFilePath;

        /// <summary>
        ///     系统策略工作路径
        /// </summary>
        private readonly string _strategyWorkFilePath;

        /// <summary>
        ///     官方策略示例路径
        /// </summary>
        private readonly string _strategyDemoFilePath;

        /// <summary>
        /// Found and bound in InitFileTree, so it stays null until the first tree build; ReName,
        /// DeleteFile and the double-click handler read its SelectedItem.
        /// </summary>
        private TreeView _treeViewFileTree;

        /// <summary>
        /// Located once in OnOpened by the element name "TextEditorOut"; the output handler and
        /// RunPython write to it only through Execute.OnUIThread.
        /// </summary>
        private TextEditor _textEditorLog;

        /// <summary>
        /// The script process; non-null means a run is starting or in progress, and only RunPython
        /// clears it back to null.
        /// </summary>
        private Process _process;

        /// <summary>
        /// Guards only the check-then-create of _process in RunPython; Kill and the cleanup code
        /// read or clear the field without it.
        /// </summary>
        private readonly object _runLock = new object();

        /// <summary>
        /// All paths hang off Environment.CurrentDirectory, so they depend on the working directory
        /// at construction time, not on the executable's location.
        /// </summary>
        public PythonStrategyViewModel()
        {
            ParamItems = new ObservableCollection<ParamCodeEditor>();

            TORREBEX.WPF.Core.UcfContext.EventAggregator.Subscribe(this);

            // For fund account 123 this yields <current dir>\UserData\PScript\Account_123, the
            // root shown in the tree; WorkSpace below it is the only folder where rename and
            // delete are allowed.
            _strategyUserFilePath = string.Format(@"{0}\UserData\PScript\Account_{1}",Environment.CurrentDirectory, SecuUser.FundAccount);
            // No separator is added after WorkSpace; file paths are built from it with Path.Combine.
            _strategyWorkFilePath = string.Format(@"{0}\UserData\PScript\Account_{1}\WorkSpace",Environment.CurrentDirectory, SecuUser.FundAccount);
            // The demo folder has no account segment, so every account sees the same samples;
            // files under it open read-only.
            _strategyDemoFilePath = string.Format(@"{0}\UserData\PScript\Demo", Environment.CurrentDirectory);
            // ExecutePythonInit tests whether this folder exists to decide whether the interpreter
            // must be extracted.
            _pythonFilePath = string.Format(@"{0}\Python-3.6.5", Environment.CurrentDirectory);
        }

        /// <summary>
        /// Created in OnOpened and set back to null in OnClosed; a null value means the screen is
        /// closed.
        /// </summary>
        private Timer timer;

        public override void OnOpened()
        {
            base.OnOpened();
            // 30*1000 ms gives one capital refresh every 30 seconds; AutoReset repeats it, and
            // Elapsed is raised on a thread-pool thread, not the UI thread.
            timer = new Timer(30*1000) {AutoReset = true};
            timer.Elapsed += timer_Elapsed;
            timer.Start();

            IsRuning = false;

            // UpdatePython returns at once; the file tree appears only after its background work
            // ends, so right after opening the tree can still be empty.
            UpdatePython();
            RefreshCapitalInfo();
            InitQuantizationUi();
            _textEditorLog = VisualTreeOper.FindFirstVisualChild<TextEditor>(View, "TextEditorOut");
            if (_textEditorLog != null)
            {
                // The highlighting definition is an embedded resource; if the stream is missing,
                // the log keeps the editor's default plain display.
                var stream =
                    GetType()
                        .
                        Assembly.
                        GetManifestResourceStream(
                            "Bribebex.PTrade.Quantization.Resources.LogHighLight.xshd");

                if (stream != null)
                    _textEditorLog.SyntaxHighlighting =
                        HighlightingLoader.Load(new XmlTextReader(stream), HighlightingManager.Instance);
            }
        }

        public override void OnClosed()
        {
            base.OnClosed();
            // The null check lets a second OnClosed skip the timer teardown; unhooking Elapsed
            // first keeps a tick that is already queued from reaching a disposed timer's handler.
            if (timer != null)
            {
                timer.Stop();
                timer.Elapsed -= timer_Elapsed;
                timer.Dispose();
                timer = null;
            }
            // Killing the process makes the WaitForExit in RunPython return, so that method's own
            // cleanup resets _process and IsRuning.
            Kill();
        }

        /// <summary>
        /// Param 代码编辑器集合
        /// </summary>
        public ObservableCollection<ParamCodeEditor> ParamItems
        {
            get { return GetValue(() => ParamItems); }
            set { SetValue(() => ParamItems, value); }
        }

        /// <summary>
        /// 当前打开的代码编辑器
        /// </summary>
        public ParamCodeEditor CurParamItem
        {
            get { return GetValue(() => CurParamItem); }
            set { SetValue(() => CurParamItem, value); }
        }


        /// <summary>
        /// Filled in InitQuantizationUi with the entrust, deal and position panels.
        /// </summary>
        public IQueryGroupPanel QueryGroupPanel
        {
            get { return GetValue(() => QueryGroupPanel); }
            set { SetValue(() => QueryGroupPanel, value); }
        }

        /// <summary>
        /// Holds the Header of the tab that was run, and is reset to "" when the process exits;
        /// CloseParamTab compares it with the tab's StrategyName, and ReName and DeleteFile compare
        /// it with the tree node Name.
        /// </summary>
        public string RunningStrategy
        {
            get { return GetValue(() => RunningStrategy); }
            set { SetValue(() => RunningStrategy, value); }
        }

        public double AssetBalance
        {
            get { return GetValue(() => AssetBalance); }
            set { SetValue(() => AssetBalance, value); }
        }

        public double EnableBalance
        {
            get { return GetValue(() => EnableBalance); }
            set { SetValue(() => EnableBalance, value); }
        }

        /// <summary>
        /// Becomes true only when ExecutePythonInit sees the quantization data service initialized
        /// with both error numbers at zero; any failure or wait sets it false.
        /// </summary>
        public bool IsInited
        {
            get { return GetValue(() => IsInited); }
            set { SetValue(() => IsInited, value); }
        }

        /// <summary>
        /// Set true while extraction or the service wait is in progress and false on failure; the
        /// success branch leaves it as it was.
        /// </summary>
        public bool IsAction
        {
            get { return GetValue(() => IsAction); }
            set { SetValue(() => IsAction, value); }
        }

        public string InitInfo
        {
            get { return GetValue(() => InitInfo); }
            set { SetValue(() => InitInfo, value); }
        }

        public bool IsRuning
        {
            get { return GetValue(() => IsRuning); }
            set { SetValue(() => IsRuning, value); }
        }

        /// <summary>
        /// Each read of these command properties builds a new DelegateCommand wrapping the same
        /// method.
        /// </summary>
        public ICommand RunCommand
        {
            get { return new DelegateCommand(Run); }
        }

        public ICommand KillCommand
        {
            get { return new DelegateCommand(Kill); }
        }

        /// <summary>
        /// 关闭代码编辑器命令
        /// </summary>
        public ICommand CloseCommand
        {
            get { return new DelegateCommand<ParamCodeEditor>(CloseParamTab); }
        }

        public ICommand CreateCommand
        {
            get { return new DelegateCommand(CreateFile); }
        }

        public ICommand ReNameCommand
        {
            get { return new DelegateCommand(ReName); }
        }

        public ICommand DeleteCommand
        {
            get { return new DelegateCommand(DeleteFile); }
        }

        /// <summary>
        /// Refresh rebuilds only the tree; open tabs keep their text and paths.
        /// </summary>
        public ICommand RefreshCommand
        {
            get { return new DelegateCommand(InitUi); }
        }

        #region 逻辑代码

        /// <summary>
        /// RunPython blocks on WaitForExit, so it is pushed to the thread pool; the command returns
        /// at once and its outcome is reported through IsRuning and the log.
        /// </summary>
        private void Run()
        {
            System.Threading.Tasks.Task.Run(() =>RunPython());
        }

        /// <summary>
        /// 终止执行
        /// </summary>
        private void Kill()
        {
            // Exceptions from Kill, such as a process that has already exited, are swallowed;
            // _process is not cleared here, since RunPython does that after its wait returns.
            try
            {
                if (_process != null)
                {
                    _process.Kill();
                }
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// 实时输出执行的python 日志记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // The Process class raises this once per line on a background thread, with null Data
            // when the stream ends; null and empty lines are dropped.
            if (!string.IsNullOrEmpty(e.Data))
            {
                Execute.OnUIThread
                    (() =>
                    {
                        // Each line gets a local-time prefix in the "[yyyy-MM-dd HH:mm:ss] "
                        // format; the same handler serves stdout and stderr, so both interleave in
                        // arrival order.
                        _textEditorLog.AppendText(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss] ") + e.Data + "\r\n");
                        _textEditorLog.ScrollToEnd();
                    });
            }
        }

        #region

        /// <summary>
        /// 关闭代码编辑器
        /// </summary>
        /// <param name="pyCode"></param>
        private void CloseParamTab(ParamCodeEditor pyCode)
        {
            try
            {
                if (pyCode != null)
                {
                    // Unmodified tabs skip every prompt, even when their strategy is the one
                    // running, so closing them leaves the process alive.
                    if (pyCode.CodeEditorPlugin.IsStrategyChange)
                    {
                        // A modified tab whose strategy is running asks about stopping, then about
                        // saving. Confirming kills the process before the tab is removed.
                        if (IsRuning && RunningStrategy == pyCode.CodeEditorPlugin.StrategyName)
                        {
                            if (
                                MessageBox.Show("策略正在运行，关闭后将终止策略的执行，请确认是否继续关闭？", "关闭策略",
                                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                            {
                                return;
                            }
                            Kill();
                        }
                        // Answering No closes the tab anyway and discards the unsaved edits.
                        if (
                            MessageBox.Show("策略已被修改，关闭前是否保存？", "关闭策略",
                                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            ///保存文件
                            pyCode.CodeEditorPlugin.SaveStrategy();
                        }
                    }

                    // Unmodified tabs close without prompts; any exception in this method is
                    // reported and the tab stays open.
                    ParamItems.Remove(pyCode);
                }
            }
            catch (Exception e)
            {
                MessageBox.Error(e.Message, "错误");
            }
        }

        #endregion

        #region

        /// <summary>
        /// 提供接口，创建文件，创建完成之后，添加到当前文件目录树中。同时加入策略编辑器
        /// </summary>
        private void CreateFile()
        {
            // The same dialog view model serves create and rename; only a true result continues.
            var plugin = IoC.Get<PythonFileDialogViewModel>("PythonFileDialogViewModel");
            plugin.TitleName = "新建文件";
            if (WindowManager.ShowDialog(plugin) == true)
            {
                // The tree is rebuilt before the new file is opened, so it shows the entry even if
                // reading the file fails below.
                InitUi();
                var newItemname = plugin.StrategyName + ".py";
                // The new file is expected at the WorkSpace root; if it is absent, FileStream
                // throws, and this method has no catch.
                string tempName = Path.Combine(_strategyWorkFilePath, newItemname);
                var param = new ParamCodeEditor();
                param.Header = newItemname;
                var fsSource = new FileStream(tempName, FileMode.Open,FileAccess.Read);
                var srSource = new StreamReader(fsSource);
                // The whole file is read into memory as the tab's initial text, and the new tab
                // becomes the selected one.
                var editorTextStr = srSource.ReadToEnd();

                param.CodeEditorPlugin = new PythonCodeEditorViewModel();
                param.CodeEditorPlugin.FullName = tempName;
                param.CodeEditorPlugin.StrategyCodes = editorTextStr;
                param.CodeEditorPlugin.StrategyName = newItemname;
                ParamItems.Add(param);
                CurParamItem = param;
                fsSource.Close();
                srSource.Close();
            }
        }

        /// <summary>
        /// 提供接口 重命名  添加完成后，同步 当前文件目录树
        /// </summary>
        private void ReName()
        {
            try
            {

                // Directory nodes and the placeholder node carry a null FullName, so they fail the
                // second check with the same message.
                var node = _treeViewFileTree.SelectedItem as Node;
                if (node == null)
                {
                    MessageBox.Error("还没有选择文件", "错误");
                    return;
                }
                if (node.FullName == null)
                {
                    MessageBox.Error("还没有选择文件", "错误");
                    return;
                }

                // This is a substring test on the path, so demo files and files in the account
                // folder outside WorkSpace are rejected.
                if (!node.FullName.Contains(_strategyWorkFilePath))
                {
                    MessageBox.Error("只能修改“当前工作区”下的文件,请选择文件", "错误");
                    return;
                }

                // Renaming the running script is refused; the match is by file name, not by full
                // path.
                if (IsRuning && RunningStrategy == node.Name)
                {
                    MessageBox.Error("策略正在运行，无法进行该操作", "错误");
                    return;
                }

                var plugin = IoC.Get<PythonFileDialogViewModel>("PythonFileDialogViewModel");
                plugin.TitleName = "重命名";
                // Drops the last three characters, so "trend.py" becomes "trend"; other extensions
                // are cut the same way, and a name shorter than three characters throws into the
                // catch below.
                plugin.StrategyName = node.Name.Substring(0,node.Name.Length-3);
                // The open tab is looked up before the dialog while its stored path still matches
                // the old name.
                var item = ParamItems.FirstOrDefault(s => s.CodeEditorPlugin.FullName == node.FullName);
                if (WindowManager.ShowDialog(plugin) == true)
                {
                    InitUi();
                    var newItemname = plugin.StrategyName + ".py";
                    // The new path is always built at the WorkSpace root, even when the renamed
                    // file sat in a subfolder.
                    string tempName = Path.Combine(_strategyWorkFilePath, newItemname);
                    // Only the tab's header, name and path are updated; its text is not reloaded.
                    if (item != null)
                    {
                        item.Header = newItemname;
                        item.CodeEditorPlugin.StrategyName = newItemname;
                        item.CodeEditorPlugin.FullName = tempName;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Error(e.Message, "错误");
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void DeleteFile()
        {
            var node = _treeViewFileTree.SelectedItem as Node;
            if (node == null)
            {
                MessageBox.Error("还没有选择文件", "错误");
                return;
            }
            if (node.FullName == null)
            {
                MessageBox.Error("还没有选择文件", "错误");
                return;
            }

            if (!node.FullName.Contains(_strategyWorkFilePath))
            {
                MessageBox.Error("只能删除“当前工作区”下的文件,请选择文件", "错误");
                return;
            }

            if (IsRuning && RunningStrategy == node.Name)
            {
                MessageBox.Error("策略正在运行，无法进行该操作", "错误");
                return;
            }

            // Deletion needs an explicit Yes; any other answer leaves the file alone.
            if (MessageBox.Confirm("是否确认删除策略[" + node.Name + "]？", "确认") != MessageBoxResult.Yes)
            {
                return;
            }

            try
            {
                if (File.Exists(node.FullName))
                {
                    File.Delete(node.FullName);
                    // An open tab for the deleted file is removed without a save prompt, so its
                    // unsaved edits are lost.
                    var item = ParamItems.FirstOrDefault(s => s.CodeEditorPlugin.FullName == node.FullName);
                    if (item != null)
                    {
                        ParamItems.Remove(item);
                    }
                    InitUi();
                }
                else
                {
                    MessageBox.Error("该文件不存在", "错误");
                    // The tree is refreshed here too, so a node for a file that vanished on disk
                    // disappears.
                    InitUi();
                }
            }
            catch (Exception e)
            {
                MessageBox.Error(e.Message, "错误");
            }
        }


        #endregion


        private void InitUi()
        {
            InitFileTree();
        }

        /// <summary>
        /// A plain List, not an observable one; updates happen by replacing the whole list and
        /// re-assigning ItemsSource in InitFileTree.
        /// </summary>
        private List<Node> FileNodes
        {
            get { return GetValue(() => FileNodes); }
            set { SetValue(() => FileNodes, value); }
        }

        #region

        #region 文件目录树结构体

        /// <summary>
        /// 文件目录数结构
        /// </summary>
        private class Node
        {
            /// <summary>
            /// Name is the display text; FullName is set only for file nodes, which is how the
            /// handlers tell files from folders.
            /// </summary>
            public string Name { get; set; }

            public string FullName { get; set; }

            public List<Node> Children { get; set; }

            public Node()
            {
                Children = new List<Node>();
            }
        }

        #endregion


        /// <summary>
        /// 加载文件目录树
        /// </summary>
        private void InitFileTree()
        {
            try
            {
                // CreateDirectory also creates missing parents, so the account folder exists after
                // this step as well.
                if (!Directory.Exists(_strategyWorkFilePath))
                {
                    Directory.CreateDirectory(_strategyWorkFilePath);
                }

                // Demo root comes first and the account root second; WorkSpace shows up as a child
                // of the account root through recursion.
                FileNodes = new List<Node>();
                if (Directory.Exists(_strategyDemoFilePath))
                {
                    var directoryDemo = new DirectoryInfo(_strategyDemoFilePath);
                    if (directoryDemo.Exists)
                    {
                        FileNodes.Add(CreateTreeViewNode(directoryDemo));
                    }
                }

                var directoryWork = new DirectoryInfo(_strategyUserFilePath);
                if (directoryWork.Exists)
                {
                    FileNodes.Add(CreateTreeViewNode(directoryWork));
                }
                if (FileNodes.Count==0)
                {
                    // The placeholder has no FullName, so double-click, rename and delete all
                    // ignore it.
                    FileNodes.Add(new Node() { Name = "当前工作组后台未初始化..." });
                }
            }
            catch
            {
                
            }

            // Runs outside the try; a missing tree control throws here. The double-click handler
            // is detached before it is attached again, so one double-click runs it once.
            _treeViewFileTree = VisualTreeOper.FindFirstVisualChild<TreeView>(View, "TreeViewFileTree");
            // Runs outside the try; if building the nodes threw, the exception was swallowed and
            // the tree shows whatever roots were added before the failure.
            _treeViewFileTree.ItemsSource = FileNodes;
            _treeViewFileTree.MouseDoubleClick -= TreeViewFileTreeOnMouseDoubleClick;
            _treeViewFileTree.MouseDoubleClick += TreeViewFileTreeOnMouseDoubleClick;
        }

        /// <summary>
        /// 双击打开文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewFileTreeOnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking a folder or the placeholder does nothing, because their FullName is
            // null.
            var curNode = _treeViewFileTree.SelectedItem as Node;
            if (curNode != null && curNode.FullName != null)
            {
                // Contains matches anywhere in the name, so "a.py.bak" is accepted as well as
                // plain .py and .sgdwh files.
                if (!curNode.Name.Contains(".py") && !curNode.Name.Contains(".sgdwh"))
                {
                    MessageBox.Error("暂时只支持打开.py或.sgdwh文件", "错误");
                    return;
                }
                // Tabs are matched by full path, so a file opens in one tab at most; a second
                // double-click just selects the existing tab.
                var item = ParamItems.FirstOrDefault(s => s.CodeEditorPlugin.FullName == curNode.FullName);
                if (item == null)
                {
                    var param = new ParamCodeEditor();
                    param.Header = curNode.Name;
                    var fsSource = new FileStream(curNode.FullName, FileMode.Open, FileAccess.Read);
                    var srSource = new StreamReader(fsSource);
                    var editorTextStr = srSource.ReadToEnd();
                    param.CodeEditorPlugin = new PythonCodeEditorViewModel();
                    param.CodeEditorPlugin.FullName = curNode.FullName;
                    param.CodeEditorPlugin.StrategyCodes = editorTextStr;
                    param.CodeEditorPlugin.StrategyName = curNode.Name;
                    // Files whose path contains the demo folder open read-only; everything else is
                    // editable.
                    if (curNode.FullName.Contains(_strategyDemoFilePath))
                    {
                        param.CodeEditorPlugin.IsReadOnly = true;
                    }
                    else
                    {
                        param.CodeEditorPlugin.IsReadOnly = false;
                    }
                    ParamItems.Add(param);
                    CurParamItem = param;
                    fsSource.Close();
                    srSource.Close();
                    
                }
                else
                {
                    CurParamItem = item;
                }
            }
        }

        /// <summary>
        /// 加载策略文件项
        /// </summary>
        /// <param name="directoryInfo"></param>
        /// <returns></returns>
        private Node CreateTreeViewNode(DirectoryInfo directoryInfo)
        {
            // For Demo holding a.py and folder X with b.py, the result is Demo{a.py, X{b.py}};
            // childNode is the same object as item.
            var item = new Node { Name = directoryInfo.Name };
            var childNode = item;
            // Files are added before subfolders, each in the order the file system returns them.
            var files = directoryInfo.GetFiles();
            if (files.Length != 0)
            {
                foreach (var fi in files)
                {
                    var temp = new Node { Name = fi.Name, FullName = fi.FullName };
                    var itemTemp = temp;
                    childNode.Children.Add(itemTemp);
                }
            }
            var subDirectories = directoryInfo.GetDirectories();
            if (subDirectories.Length != 0)
            {
                // Recursion has no depth limit; an error while reading any folder aborts the whole
                // build in InitFileTree.
                foreach (var subinfo in subDirectories)
                    item.Children.Add(CreateTreeViewNode(subinfo));
            }
            return item;
        }

        #endregion


        /// <summary>
        /// 更新python 环境
        /// </summary>
        private void UpdatePython()
        {
            try
            {
                // Task.Run returns at once, so this catch only sees failures to schedule;
                // exceptions inside ExecutePythonInit are handled by the continuation.
                Task.Run(() => ExecutePythonInit()).ContinueWith(t =>
                {
                    // This continuation runs only when ExecutePythonInit throws, on a pool thread;
                    // it logs the error, marks the environment failed, and still builds the file
                    // tree on the UI thread.
                    LogHelper.LogException(t.Exception, null);
                    IsInited = false;
                    IsAction = false;
                    InitInfo = "环境初始化失败，请重新打开文件PTrade.exe尝试初始化。";
                    Execute.OnUIThread(() => InitUi());
                }, TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception e)
            {
                // Reached only if the task cannot be scheduled; the tree is not built on this
                // path.
                LogHelper.LogException(e, null);
                IsInited = false;
            }
        }

        /// <summary>
        /// 查询资金信息
        /// </summary>
        private async void RefreshCapitalInfo()
        {
            // async void: the caller, including the timer tick, does not wait, and every exception
            // is swallowed.
            try
            {
                await SecuUser.TradeData.QueryCapitalInfo();
                // Only the first capital entry is used; an empty collection throws into the empty
                // catch and the previous balances stay.
                AssetBalance = SecuUser.TradeData.CapitalInfos[0].AssetBalance;
                EnableBalance = SecuUser.TradeData.CapitalInfos[0].EnableBalance;
            }
            catch
            {
            }
        }

        /// <summary>
        /// 初始化查询面板
        /// </summary>
        private void InitQuantizationUi()
        {
            // The panels come from the IoC container by contract name; a missing registration
            // throws out of OnOpened.
            QueryGroupPanel =
                (IQueryGroupPanel) IoC.Get<IPlugin>("QueryGroupPanelViewModel");

            var querCancelEnEntrustViewModel =
                (IQueryPlugin) IoC.Get<IPlugin>("Bribebex.PTrade.Quantization.PythonStrategyEntrustQueryViewModel");
            querCancelEnEntrustViewModel.Title = "委托信息";
            querCancelEnEntrustViewModel.ShowRefresh = false;
            // Rows whose ExchangeType is "HK" or "HKC" are hidden; every other exchange type is
            // shown, and the deal and position panels use the same rule.
            querCancelEnEntrustViewModel.Filter = obj =>
            {
                var temp = obj as EntrustQryResponse;
                return temp.ExchangeType != "HK" && temp.ExchangeType != "HKC";
            };
            QueryGroupPanel.Panels.Add(querCancelEnEntrustViewModel);

            var querDealViewModel =
                (IQueryPlugin) IoC.Get<IPlugin>("Bribebex.PTrade.Quantization.PythonStrategyDealQueryViewModel");
            querDealViewModel.Title = "成交信息";
            querDealViewModel.ShowRefresh = false;
            querDealViewModel.Filter = obj =>
            {
                var temp = obj as DealQryResponse;
                return temp.ExchangeType != "HK" && temp.ExchangeType != "HKC";
            };
            QueryGroupPanel.Panels.Add(querDealViewModel);


            var querPositionViewModel =
                (IQueryPlugin)IoC.Get<IPlugin>("Bribebex.PTrade.Quantization.PythonStrategyPositionQueryViewModel");
            querPositionViewModel.Title = "持仓信息";
            // Of the three panels, only the position panel shows a refresh button.
            querPositionViewModel.ShowRefresh = true;
            querPositionViewModel.Filter = obj =>
            {
                var temp = obj as PositionQryResponse;
                return temp.ExchangeType != "HK" && temp.ExchangeType != "HKC";
            };
            QueryGroupPanel.Panels.Add(querPositionViewModel);

            // The entrust panel is the one selected when the screen opens.
            QueryGroupPanel.Select(querCancelEnEntrustViewModel);
        }

        /// <summary>
        /// Runs on a thread-pool thread every 30 seconds until OnClosed stops the timer.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            RefreshCapitalInfo();
        }

        /// <summary>
        /// 执行python
        /// </summary>
        private void RunPython()
        {
            // One script at a time: _process stays non-null for the whole run and is cleared only
            // after exit or failure. The check and the assignment below are made under one lock,
            // so two quick Run calls on separate pool threads cannot both pass.
            lock (_runLock)
            {
                if (_process != null)
                {
                    MessageBox.Info("已有运行中的python脚本，不能运行其他脚本。", "提示");
                    return;
                }
                if (CurParamItem == null)
                {
                    MessageBox.Info("选择要执行的python脚本！", "提示");
                    return;
                }
                _process = new Process();
            }
            try
            {
                // IsRuning turns true before the process starts, so a failed start also passes
                // through the catch that resets it.
                IsRuning = true;

                // A relative path resolved against the working directory, pointing into the
                // bundled interpreter that ExecutePythonInit extracts.
                _process.StartInfo.FileName = @"Python-3.6.5\python";
                // The script path is quoted, so "...\WorkSpace\my strategy.py" reaches the agent
                // module as one argument.
                _process.StartInfo.Arguments = @"-m PTrade.bin.quant_agent " + "\"" + CurParamItem.CodeEditorPlugin.FullName + "\"";
                _process.StartInfo.UseShellExecute = false;
                _process.StartInfo.RedirectStandardOutput = true;
                // Input is redirected but nothing is written to it.
                _process.StartInfo.RedirectStandardInput = true;
                _process.StartInfo.RedirectStandardError = true;
                _process.StartInfo.CreateNoWindow = true;
                // Handlers are attached before the process starts, so early lines are logged.
                // Standard error is read too and shown in the same log.
                _process.OutputDataReceived += OutputDataReceived;
                _process.ErrorDataReceived += OutputDataReceived;
                _process.Start();
                // Asynchronous reads can begin only after Start; from here on, lines arrive
                // through OutputDataReceived.
                _process.BeginOutputReadLine();
                _process.BeginErrorReadLine();

                // The header is read on the UI thread; the static copy shares the running name
                // outside this instance, and the log is cleared at the start of each run.
                Execute.OnUIThread(() =>
                {
                    RunningStrategy = CurParamItem.Header;
                    PythonStrategyStatic.RunningPythonStrategy = RunningStrategy;
                    _textEditorLog.Clear();
                    _textEditorLog.AppendText(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss] ") + CurParamItem.Header +
                                              " 开始运行 ->" + "\r\n");
                });

                // Blocks this pool thread until the script ends on its own or through Kill.
                _process.WaitForExit();
                Execute.OnUIThread(() =>
                {
                    // Clearing the names removes the running-strategy guard used by rename, delete
                    // and close.
                    RunningStrategy = "";
                    PythonStrategyStatic.RunningPythonStrategy = "";
                    _textEditorLog.AppendText(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss] ") + " 执行完成  <-" + "\r\n");
                    _textEditorLog.ScrollToEnd();
                });
                // Detaching the handlers and closing the process before nulling the field releases
                // it, and the null field lets the next Run start.
                _process.OutputDataReceived -= OutputDataReceived;
                _process.ErrorDataReceived -= OutputDataReceived;
                _process.Close();
                _process = null;

                IsRuning = false;
            }
            catch (Exception e)
            {
                // On any failure, the error is shown and both run flags are reset, so a new run
                // can be started.
                MessageBox.Error(e.Message, "错误");
                _process = null;
                IsRuning = false;
            }
        }


        /// <summary>
        /// 获取python 环境
        /// </summary>
        private void ExecutePythonInit()
        {
            // Resolved against the current directory, like the interpreter folder.
            var fileInfo = new FileInfo("Python-3.6.5.zip");
            // A missing archive marks initialization failed and returns before the tree refresh at
            // the end, so the tree stays unbuilt.
            if (!File.Exists("Python-3.6.5.zip"))
            {
                IsInited = false;
                IsAction = false;
                InitInfo = "环境初始化失败，请重新打开文件PTrade.exe尝试初始化。";
                return;
            }
            // The archive's last-write time serves as a fingerprint; if it differs from the stored
            // value, the interpreter folder is rebuilt.
            var str = fileInfo.LastWriteTime.ToString("yyyyMMddHHmmssss");

            var strLast = SettingService.Read<string>(Settings.Default.PythonZipCrcCode);


            // First run: the archive is started through the shell, this task waits for it when a
            // process handle comes back, and the fingerprint is then stored.
            if (!Directory.Exists(_pythonFilePath))
            {
                IsInited = false;
                IsAction = true;
                InitInfo = "正在初始化环境，请稍等，初始化完成之前不能进行脚本执行。";
                var p = Process.Start("Python-3.6.5.zip");
                if (p != null) p.WaitForExit();
                Global.UserConfig.SetItem(Settings.Default.PythonZipCrcCode, str);
            }
            else if (str != strLast)
            {
                // The archive changed since the last extraction, so the old interpreter folder is
                // deleted recursively and extracted again.
                IsInited = false;
                IsAction = true;
                InitInfo = "正在初始化环境，请稍等，初始化完成之前不能进行脚本执行。";
                Directory.Delete(_pythonFilePath,true);
                var p = Process.Start("Python-3.6.5.zip");
                if (p != null) p.WaitForExit();
                Global.UserConfig.SetItem(Settings.Default.PythonZipCrcCode, str);
            }


            // Polls once per second until the data service reports initialized; the loop has no
            // upper bound on the wait.
            while (true)
            {
                if (Global.QuantizationDataServiceResult.IsInited)
                {
                    // Any non-zero error number fails initialization; the message prefers the
                    // request-mode info, then the publish-mode info, then a generic text.
                    if (Global.QuantizationDataServiceResult.RequestModeErrorNo != 0 || Global.QuantizationDataServiceResult.PublishModeErrorNo != 0)
                    {
                        IsInited = false;
                        IsAction = false;

                        if (!string.IsNullOrEmpty(Global.QuantizationDataServiceResult.RequestModeErrorInfo))
                        {
                            InitInfo = string.Format("量化系统初始化失败,{0}。",Global.QuantizationDataServiceResult.RequestModeErrorInfo);
                            break;
                        }
                        if (!string.IsNullOrEmpty(Global.QuantizationDataServiceResult.PublishModeErrorInfo))
                        {
                            InitInfo = string.Format("量化系统初始化失败,{0}。", Global.QuantizationDataServiceResult.PublishModeErrorInfo);
                            break;
                        }
                        InitInfo = "量化系统初始化失败,通信服务不正常。";
                        break;
                    }
                    // Success sets only IsInited; InitInfo keeps its last message.
                    IsInited = true;
                    break;
                }
                else
                {
                    IsInited = false;
                    IsAction = true;
                    InitInfo = "量化系统初始化中，请稍等，初始化完成之前不能进行脚本执行。";
                    System.Threading.Thread.Sleep(1000);
                    
                }
            }

            // The file tree is first built here, on the UI thread, once the environment and
            // service checks are done.
            Execute.OnUIThread(()=>InitUi());
        }
        #endregion
    }
}
