/*
 * Hosts a WPF window that edits named formulas in a Scintilla editor, checks them through the
 * QFormula parser and hands saved results to subscribers of SaveFormulaEvent. A caller must load
 * the index tree and the function tree through the Init methods before the window loads; the
 * Loaded handler binds both to lists and selects the first formula. Choosing a formula opens or
 * focuses a tab keyed by its name, and the first visit to a tab copies the formula into
 * OpenIndexRoot so edits touch only that copy. Saving tests the copy with a compiler, replaces the
 * stored entry by name and raises the event; closing a tab compares the two serialised forms to
 * decide whether to prompt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Color = System.Drawing.Color;

using TORREBEX.WPF.Controls;
using ScintillaNET;
using QFormula;

namespace QFormulaTool
{
    /// <summary>
    /// FormulaTool.xaml 的交互逻辑
    /// </summary>
    public partial class FormulaTool : HsWindow
    {
        #region 公有成员变量

        /// <summary>
        /// 已打开编辑的公式
        /// </summary>
        internal FormulaIndexRoot OpenIndexRoot = new FormulaIndexRoot();

        /// <summary>
        /// Api Index.xml树
        /// </summary>
        public FormulaIndexRoot FormulaIndexRoot;
        /// <summary>
        /// Api Function.xml树
        /// </summary>
        public FormulaFunctionRoot FormulaFunctionRoot;

        #endregion

        #region 私有成员变量

        /// <summary>
        /// 公式解析库实例
        /// </summary>
        private QFormulaApi formulaApi = new QFormulaApi();

        /// <summary>
        /// 公式解析主接口
        /// </summary>
        private FormulaCore formulaCore;
        /// <summary>
        /// 当前公式
        /// </summary>
        private IndexItem currentItem;

        /// <summary>
        /// 代码编辑器
        /// </summary>
        private Scintilla editor;
        /// <summary>
        /// 搜索结果源
        /// </summary>
        private ObservableCollection<FormulaFunction> searchResults = new ObservableCollection<FormulaFunction>();

        /// <summary>
        /// 代码编辑器风格颜色
        /// </summary>
        private System.Windows.Media.Color editorBackColor;
        /// <summary>
        /// 可读API函数名列表
        /// </summary>
        private IEnumerable<string> functionNames;

        #endregion
    
        #region 构造函数

        /// <summary>
        /// The open list starts empty but not null, since tab selection and CloseTab search it and
        /// add to it. The parser core is obtained once here and released in OnClosed.
        /// </summary>
        public FormulaTool()
        {
            InitializeComponent();
            OpenIndexRoot.Index = new Index();
            OpenIndexRoot.Index.Items = new List<IndexItem>();
            formulaCore = formulaApi.GetFormulaCore();

            // Editor setup and data binding wait for Loaded, so the Init methods can still be
            // called between construction and showing the window.
            Loaded += OnWindowLoaded;
            LocationChanged += OnWindowLocationChanged;

        }

        #endregion

        #region 公有方法

        /// <summary>
        /// Api Index.xml 路径
        /// </summary>
        public void InitFormulaIndexFromFile(string configPath)
        {
            // The file is parsed here for the tree the window shows, and the same path is handed
            // to the parser core, which reads the file itself; a null tree or a nonzero core
            // result raises ArgumentException naming configPath.
            FormulaIndexRoot = XmlSerializerHelper.Deserialize<FormulaIndexRoot>(File.ReadAllText(configPath));
            if (FormulaIndexRoot == null)
            {
                throw new ArgumentException("服务器响应解析后的公式数据源为空", "configPath");
            }
            int result = formulaCore.InitFormula(configPath);
            if (result != 0)
            {
                throw new ArgumentException("解析库返回设置初始化失败:" + result, "configPath");
            }
        }

        /// <summary>
        /// Api Function.xml 路径
        /// </summary>
        public void InitFormulaFunctionFromFile(string configPath)
        {
            // Reading and deserialising are shared with the XML overload, so the same null check
            // applies.
            InitFormulaFunctionFromXml(File.ReadAllText(configPath));
        }

        /// <summary>
        /// Api Index.xml 文件内容
        /// </summary>
        public void InitFormulaIndexFromXml(string xml)
        {
            // The core takes a file path, so the parsed tree goes through
            // InitFormulaIndexFromObject, which writes it back out to a temporary file.
            FormulaIndexRoot = XmlSerializerHelper.Deserialize<FormulaIndexRoot>(xml);
            if (FormulaIndexRoot == null)
            {
                throw new ArgumentException("服务器响应解析后的公式解析器函数列表为空", "xml");
            }
            InitFormulaIndexFromObject(FormulaIndexRoot);
        }

        /// <summary>
        /// Api Function.xml 文件内容
        /// </summary>
        public void InitFormulaFunctionFromXml(string xml)
        {
            FormulaFunctionRoot = XmlSerializerHelper.Deserialize<FormulaFunctionRoot>(xml);
            if (FormulaFunctionRoot == null)
            {
                throw new ArgumentException("服务器响应解析后的公式解析器函数列表为空", "xml");
            }
        }

        /// <summary>
        /// Api Index.xml 接口实例
        /// </summary>
        public void InitFormulaIndexFromObject(FormulaIndexRoot formulaIndexRoot)
        {
            // The field is assigned before the null check, so a null argument leaves
            // FormulaIndexRoot null as well as throwing.
            FormulaIndexRoot = formulaIndexRoot;
            if (FormulaIndexRoot == null)
            {
                throw new ArgumentNullException("formulaIndexRoot");
            }
            // GetTempFileName creates an empty file under a unique name; the XML is written beside
            // it with an added .xml extension, and both files are deleted in the finally block
            // even if serialising or InitFormula throws. File.Delete does not throw for a missing
            // file.
            string tempBase = Path.GetTempFileName();
            string tempFile = tempBase + ".xml";
            int result;
            try
            {
                File.WriteAllText(tempFile, XmlSerializerHelper.Serialize(formulaIndexRoot), Encoding.UTF8);
                result = formulaCore.InitFormula(tempFile);
            }
            finally
            {
                File.Delete(tempFile);
                File.Delete(tempBase);
            }
            // The result is checked only after cleanup, so the temporary files are gone whether or
            // not the core accepted them; zero means success.
            if (result != 0)
            {
                throw new ArgumentException("解析库返回设置初始化失败:" + result, "formulaIndexRoot");
            }
        }

        /// <summary>
        /// Api Function.xml 接口实例
        /// </summary>
        public void InitFormulaFunctionFromObject(FormulaFunctionRoot formulaFunctionRoot)
        {
            // Nothing else is prepared here; the function tree is read when the window loads.
            FormulaFunctionRoot = formulaFunctionRoot;
            // A null function root is rejected here, at the call.
            if (FormulaFunctionRoot == null)
            {
                throw new ArgumentNullException("公式解析函数数据源数据为空");
            }
        }

        #endregion

        #region 过程事件

        /// <summary>
        /// 加载公式编辑器
        /// </summary>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // The editor reference is taken before the data check, so it is set even on the early
            // return; without both trees no handler is wired and the lists stay unbound.
            editor = EditorHost.Scintilla;
            if (FormulaIndexRoot == null || FormulaFunctionRoot == null)
            {
                HsMessageBox.Show(this, "公式解析库不可用");
                return;
            }
            // The query is deferred: it runs again on every enumeration, once per typed character
            // in OnEditorCharAdded, over the FunctionTypes collection read at this point.
            functionNames = FormulaFunctionRoot.FunctionTypes.SelectMany(t=>t.Functions.Select(a => a.Name));
            editor.TextChanged += OnEditorTextChanged;
            Scintilla editorControl = editor;
            editorControl.WrapMode = WrapMode.None;
            editorControl.HScrollBar = false;
            editorControl.CharAdded += OnEditorCharAdded;
            // Autocomplete matches without regard to case, hides when nothing matches and lets
            // Scintilla sort the space-separated list passed to AutoCShow.
            editorControl.AutoCIgnoreCase = true;
            editorControl.AutoCAutoHide = true;
            editorControl.AutoCOrder = Order.PerformSort;
            // Styles must come before margins because InitEditorMargins reuses editorBackColor,
            // which InitEditorStyles reads.
            InitEditorStyles();
            InitEditorMargins();
            FormulaIndexList.ItemsSource = FormulaIndexRoot.Index.Items;
            // Function types with no functions are left out of the reference list.
            FormulaFunctionList.ItemsSource = FormulaFunctionRoot.FunctionTypes.Where(t => t.Functions.Count() > 0);
            // Selecting the first formula raises OnFormulaIndexSelectionChanged, which opens its
            // tab and, through OnTabSelectionChanged, loads it into the editor.
            FormulaIndexList.SelectedIndex = 0;
        }

        /// <summary>
        /// 代码编辑器提示
        /// </summary>
        private void OnEditorCharAdded(object sender, CharAddedEventArgs e)
        {
            // Trace: with text X=MA and the caret at 4, WordStartPosition over word characters
            // returns 2, so the length is 2 and the word is MA; AutoCShow(2, ...) then replaces
            // those two typed characters with the chosen name. After a non-word character the
            // length is 0 and no list opens.
            int currentPos = editor.CurrentPosition;
            int wordStart = editor.WordStartPosition(currentPos, true);
            int wordLength = currentPos - wordStart;
            if (wordLength > 0)
            {
                string word = editor.Text.Substring(wordStart, wordLength);
                // The prefix filter ignores case, like AutoCIgnoreCase does inside the list. A
                // list is not opened again while one is already showing.
                if (!editor.AutoCActive) editor.AutoCShow(wordLength, string.Join(" ", functionNames.Where(w => w.StartsWith(word, StringComparison.OrdinalIgnoreCase))));
            }
        }
        /// <summary>
        /// 窗口移动时关闭搜索结果弹出框
        /// </summary>
        private void OnWindowLocationChanged(object sender, EventArgs e)
        {
            SearchPopup.IsOpen = false;
        }
        /// <summary>
        /// 设置代码编辑器样式
        /// </summary>
        private void InitEditorStyles()
        {
            // Integer colours go through ToDrawingColor; the background copies the RGB of the WPF
            // brush resource pu75G with full opacity.
            editor.SetSelectionBackColor(true, ToDrawingColor(1133980));
            editorBackColor = (FindResource("pu75G") as SolidColorBrush).Color;
            // StyleClearAll copies the default style to every style, so the default must be set
            // before it and the per-token colours after it, or they would be overwritten.
            editor.StyleResetDefault();
            editor.Styles[ScintillaNET.Style.Default].Font = "Consolas";
            editor.Styles[ScintillaNET.Style.Default].Size = 12;
            editor.Styles[ScintillaNET.Style.Default].BackColor = Color.FromArgb(editorBackColor.R, editorBackColor.G, editorBackColor.B);
            editor.Styles[ScintillaNET.Style.Default].ForeColor = ToDrawingColor(1546982);
            // This affects display only; the stored text keeps the case it was typed in.
            editor.Styles[ScintillaNET.Style.Default].Case = StyleCase.Upper;
            // The C++ lexer supplies the token classes coloured below; keyword set 0 takes the
            // Word colour and set 1 the Word2 colour.
            editor.Lexer = Lexer.Cpp;
            editor.StyleClearAll();
            editor.Styles[ScintillaNET.Style.Cpp.Default].ForeColor = Color.IndianRed;
            editor.Styles[ScintillaNET.Style.Cpp.Number].ForeColor = Color.FromArgb(32, 198, 148);
            editor.Styles[ScintillaNET.Style.Cpp.Word].ForeColor = Color.FromArgb(223, 104, 54);
            editor.Styles[ScintillaNET.Style.Cpp.String].ForeColor = Color.Navy;
            editor.Styles[ScintillaNET.Style.Cpp.Preprocessor].ForeColor = Color.RosyBrown;
            editor.Styles[ScintillaNET.Style.Cpp.Operator].ForeColor = Color.Gray;
            editor.Styles[ScintillaNET.Style.Cpp.Identifier].ForeColor = Color.FromArgb(23, 154, 230);
            editor.Styles[ScintillaNET.Style.Cpp.Word2].ForeColor = Color.FromArgb(230, 177, 64);
            editor.SetKeywords(0, "ABS ACOS ASIN ATAN20 ATAN2 C_INT COS EXP IINF INT LOG2 LOG10 LOG_N MAX MIN MOD POW SIGN SIN STEP SQRT SQUARE TAN TRUNC UINF");
            // This list is built once at load from the names in the index tree.
            editor.SetKeywords(1, string.Join(" ", FormulaIndexRoot.Index.Items.Select(a => a.Name)));
        }
        /// <summary>
        /// 设置行号边距样式
        /// </summary>
        private void InitEditorMargins()
        {
            editor.Styles[ScintillaNET.Style.LineNumber].BackColor = Color.FromArgb(editorBackColor.R, editorBackColor.G, editorBackColor.B);
            editor.Styles[ScintillaNET.Style.LineNumber].ForeColor = ToDrawingColor(9088713);
            // Margin 2 becomes a 30-pixel line-number margin; Mask 0 keeps markers out of it and
            // Sensitive lets it receive clicks.
            Margin margin = editor.Margins[2];
            margin.Width = 30;
            margin.Type = MarginType.Number;
            margin.Sensitive = true;
            margin.Mask = 0;
        }

        /// <summary>
        /// RGB颜色值输出Drawing.Color
        /// </summary>
        private static Color ToDrawingColor(int rgb)
        {
            // Takes 0xRRGGBB: for 0x123456, >>16 gives red 0x12, >>8 cast to byte keeps green
            // 0x34, and the byte cast of the value keeps blue 0x56; alpha is fixed at 255 and bits
            // above 24 are dropped by the casts.
            return Color.FromArgb(255, (byte)((rgb) >> 16), (byte)((rgb) >> 8), (byte)rgb);
        }

        /// <summary>
        /// 接口方法调用安全
        /// </summary>
        public void InvokeIfNeeded(Action action)
        {
            // Off the UI thread the action is queued with BeginInvoke and this returns before it
            // runs; on the UI thread it runs at once, so callers cannot count on it having
            // finished.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(action, null);
            }
            else
            {
                action.Invoke();
            }
        }
        /// <summary>
        /// 代码编辑器改变触发
        /// </summary>
        private void OnEditorTextChanged(object sender, EventArgs e)
        {
            // currentItem is null until the first tab is selected. Text changes before that are
            // not stored.
            if (currentItem != null)
            {
                // This also fires when OnTabSelectionChanged assigns editor.Text after switching
                // currentItem, so the copy receives its own content back.
                currentItem.Content = editor.Text;
            }
        }

        /// <summary>
        /// 公式选择事件
        /// </summary>
        private void OnFormulaIndexSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no added item nothing new was selected; the event is marked handled and no tab
            // opens.
            if (e.AddedItems.Count == 0)
            {
                e.Handled = true;
                return;
            }
            IndexItem selectedItem = e.AddedItems[0] as IndexItem;
            if (null == selectedItem)
            {
                return;
            }
            int tabIndex = -1;
            // Tab headers are formula names and act as the key; the first tab whose header text
            // equals the name wins.
            foreach (TabItem item in TabControl.Items)
            {
                if (item.Header.ToString() == selectedItem.Name)
                {
                    tabIndex = TabControl.Items.IndexOf(item);
                    break;
                }
            }
            if (-1 != tabIndex)
            {
                TabControl.SelectedIndex = tabIndex;
            }
            else
            {
                // Adding and selecting the new tab raises OnTabSelectionChanged, which creates the
                // working copy and loads the editor.
                TabItem item = new TabItem { Header = selectedItem.Name };
                int index = TabControl.Items.Add(item);
                TabControl.SelectedIndex = index;
            }
        }

        /// <summary>
        /// 创建公式对象，Compiler
        /// </summary>
        private FormulaCompiler CreateCompiler()
        {
            // Builds a compiler for currentItem from its name, description, parameters and
            // content; any nonzero core result becomes an ApplicationException carrying the code
            // and the core's error text. The caller owns the returned compiler and must call
            // Release on it.
            FormulaCompiler compiler = new FormulaCompiler();
            FormulaIndex index = new FormulaIndex();
            int result = formulaCore.CreateFormulaCompiler(compiler);
            if (0 != result)
            {
                throw new ApplicationException(string.Format("解析库返回[CreateFormulaCompiler]失败:{0} {1}", result, formulaCore.GetErrorInfo(result)));
            }

            compiler.CreateFormulaIndex(currentItem.Name, currentItem.Description, index);
            // Parameters are cleared before adding, so the compiler sees exactly the current list,
            // each with its default value.
            compiler.RemoveAllFormulaParam();
            foreach (Param param in currentItem.Params)
            {
                compiler.AddFormulaParam(param.Name, param.Default);
            }
            result = compiler.SetFormulaContent(currentItem.Content);
            if (0 != result)
            {
                throw new ApplicationException(string.Format("解析库返回[SetFormulaContent]失败:{0} {1}", result, formulaCore.GetErrorInfo(result)));
            }
            return compiler;
        }

        /// <summary>
        /// 编译验证
        /// </summary>
        private void OnCompileClick(object sender, RoutedEventArgs e)
        {
            FormulaCompiler compiler = null;
            try
            {
                // A failure here is shown in the result text instead of propagating; no compiler
                // exists then, so nothing is released.
                compiler = CreateCompiler();
            }
            catch (ApplicationException ex)
            {
                TbCompileResult.Text = ex.Message;
                return;
            }
            // Zero means the syntax check passed; otherwise the compiler's error text is shown and
            // the compiler is released before returning.
            int result = compiler.TestFormula();
            if (0 != result)
            {
                string info = compiler.GetErrorInfo();
                TbCompileResult.Text = string.Format("语法验证未通过！{0}", info);
                compiler.Release();
                return;
            }
            TbCompileResult.Text = "语法验证通过。";

            // Release is reached when the test passes; the failed-test path releases the
            // compiler before it returns.
            compiler.Release();
        }

        /// <summary>
        /// 保存公式对象
        /// </summary>
        private bool SaveFormula()
        {
            // Same build and test as OnCompileClick, but it returns false on any failure so
            // CloseTab can refuse to close the tab.
            FormulaCompiler compiler = null;
            try
            {
                compiler = CreateCompiler();
            }
            catch (ApplicationException ex)
            {
                TbCompileResult.Text = "公式保存失败，" + ex.Message;
                return false;
            }
            int result = compiler.TestFormula();
            if (0 != result)
            {
                string info = compiler.GetErrorInfo();
                TbCompileResult.Text = string.Format("设置未通过语法验证！{0}", info);
                compiler.Release();
                return false;
            }
            // The compiler is released before the tree is touched, since only the test result is
            // needed.
            compiler.Release();

            // A copy is stored so later edits to the open working item do not change the saved
            // entry; after this both serialise alike and CloseTab closes the tab without a prompt.
            IndexItem savedItem = currentItem.Copy();
            // The entry is replaced in place, by name, so it keeps its position in the list.
            FormulaIndexRoot.Index.Items[FormulaIndexRoot.Index.Items.FindIndex(a => a.Name == currentItem.Name)] = savedItem;

            // Subscribers receive the whole index tree and the saved item.
            OnSaveFormulaEvent(new SaveFormulaEventArgs(FormulaIndexRoot, savedItem));
            return true;
        }

        /// <summary>
        /// 保存事件
        /// </summary>
        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            if (SaveFormula())
            {
                TbCompileResult.Text = "公式保存成功。";
            }
        }

        #endregion

        #region 重写

        /// <summary>
        /// Tabs close from the last one back, each selected first so that a Yes answer in CloseTab
        /// saves the right formula; a Cancel or a failed save cancels the whole close and leaves
        /// the remaining tabs open.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            while (TabControl.Items.Count > 0)
            {
                TabItem item = (TabControl.Items[TabControl.Items.Count - 1]) as TabItem;
                TabControl.SelectedItem = item;
                if (!CloseTab(item))
                {
                    e.Cancel = true;
                    break;
                }
            }
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // The parser core taken in the constructor is released only once the window has
            // closed.
            formulaCore.Release();
            base.OnClosed(e);
        }

        #endregion
    
        /// <summary>
        /// TabItem改变时的事件
        /// </summary>
        private void OnTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection is read from the control, not from the event arguments; it is null
            // once no tab is selected.
            TabItem item = TabControl.SelectedItem as TabItem;
            if (null == item)
            {
                return;
            }
            string header = item.Header.ToString();
            // A tab opened before reuses its working copy in OpenIndexRoot, so unsaved edits
            // survive switching between tabs.
            IndexItem openItem = OpenIndexRoot.Index.Items.FirstOrDefault(a => a.Name == header);

            if (null == openItem)
            {
                // On the first visit a copy of the stored entry becomes the working item, leaving
                // FormulaIndexRoot unchanged until SaveFormula.
                openItem = FormulaIndexRoot.Index.Items.FirstOrDefault(a => a.Name == header).Copy();
                OpenIndexRoot.Index.Items.Add(openItem);
            }
            currentItem = openItem;
            editor.Text = openItem.Content;
            // Clearing the undo history stops Undo from bringing back the previous tab's text.
            editor.EmptyUndoBuffer();
            TbShortName.Text = openItem.Name;
            TbDescription.Text = openItem.Description;
            // The grid binds straight to the working item's parameter list, so cell edits change
            // the copy.
            DgParamTable.ItemsSource = openItem.Params;
        }

        /// <summary>
        /// 公式函数列表事件
        /// </summary>
        private void OnFunctionListDoubleClick(object sender, MouseButtonEventArgs e)
        {
            HsListBox hsListBox = sender as HsListBox;
            if (null == hsListBox)
            {
                return;
            }
            FormulaFunction FormulaFunction = hsListBox.SelectedItem as FormulaFunction;
            if (FormulaFunction == null)
            {
                return;
            }
            // Only a left-button double-click inserts the function name, at the caret.
            if (e.ChangedButton == MouseButton.Left)
            {
                editor.InsertText(editor.CurrentPosition,FormulaFunction.Name);
            }
        }

        /// <summary>
        /// 切换搜索框显示
        /// </summary>
        private void OnSearchButtonClick(object sender, RoutedEventArgs e)
        {
            SearchBox.Visibility = (SearchBox.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible);
        }

        /// <summary>
        /// 搜索框内容发生变化
        /// </summary>
        private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            // Search is case-insensitive: both the query and each function's Item text are
            // lower-cased before the substring test. Clearing the box empties the results and
            // hides the popup.
            string searchText = SearchBox.Text.ToLower();
            if (string.IsNullOrEmpty(searchText))
            {
                searchResults.Clear();
                SearchPopup.IsOpen = false;
                return;
            }
            // The same collection is refilled each time, so one result source stays bound to the
            // list.
            searchResults.Clear();
            foreach (FormulaFunctionType x in FormulaFunctionRoot.FunctionTypes)
            {
                foreach (FormulaFunction t in x.Functions)
                {
                    if (t.Item.ToString().ToLower().Contains(searchText))
                    {
                        searchResults.Add(t);
                    }
                }
            }
            SearchResultList.ItemsSource = searchResults;
            SearchPopup.IsOpen = true;
        }

        /// <summary>
        /// 点击中搜索结果列表的项目
        /// </summary>
        private void OnSearchResultMouseUp(object sender, MouseButtonEventArgs e)
        {
            FormulaFunction selected = SearchResultList.SelectedItem as FormulaFunction;
            if (selected == null)
            {
                return;
            }
            // The name goes in at the caret and the popup closes; the search text itself is kept.
            editor.InsertText(editor.CurrentPosition, selected.Name);
            
            SearchPopup.IsOpen = false;
        }
    
        /// <summary>
        /// 搜索框失去焦点
        /// </summary>
        private void OnSearchLostFocus(object sender, RoutedEventArgs e)
        {
            // The popup stays open while the pointer is over the results, so a click on a result
            // still lands after the box loses focus.
            if (!SearchResultList.IsMouseOver)
            {
                SearchPopup.IsOpen = false;
            }
        }
    
        #region TabItem

        /// <summary>
        /// TabItem关闭事件处理
        /// </summary>
        private void OnTabCloseClick(object sender, RoutedEventArgs e)
        {
            HsButton btn = sender as HsButton;
            if (null == btn)
            {
                return;
            }
            // The close button sits inside the tab, so its TabItem is found by walking up the tree
            // from the button.
            TabItem tabItem = TORREBEX.WPF.Controls.TreeHelper.TryFindParent<TabItem>(btn);
            if (null == tabItem)
            {
                return;
            }
            if (!TabControl.Items.Contains(tabItem))
            {
                return;
            }
            // The last remaining tab cannot be closed with its button; OnClosing closes it when
            // the window closes.
            if (TabControl.Items.Count == 1)
            {
                return;
            }
            CloseTab(tabItem);
        }

        /// <summary>
        /// 关闭TabItem的时候处理
        /// </summary>
        private bool CloseTab(TabItem tabItem, bool discard = false)
        {
            // Returns true when the tab was removed and false when it stays open. A tab with
            // unsaved changes is dropped silently when discard is true; otherwise the user chooses
            // Yes to save, No to drop the changes or Cancel to keep the tab.
            string header = tabItem.Header.ToString();
            IndexItem originalItem = FormulaIndexRoot.Index.Items.FirstOrDefault(o => o.Name == header);
            IndexItem existsItem = OpenIndexRoot.Index.Items.FirstOrDefault(o => o.Name == header);

            // A tab whose OpenIndexRoot entry has the same serialised content as the
            // FormulaIndexRoot entry is treated as saved and closes without a prompt.
            if (existsItem == null || existsItem == originalItem || originalItem == null
                || XmlSerializerHelper.Serialize(existsItem) == XmlSerializerHelper.Serialize(originalItem))
            {
                // In this branch the working copy stays in OpenIndexRoot, so reopening the formula
                // reuses it.
                TabControl.Items.Remove(tabItem);
                return true;
            }
            else
            {
                if (discard)
                {
                    OpenIndexRoot.Index.Items.Remove(existsItem);
                    TabControl.Items.Remove(tabItem);
                    return true;
                }
                MessageBoxResult answer = HsMessageBox.Show(this, string.Format("公式{0}未保存，关闭前保存吗?", header), "提示", MessageBoxButton.YesNoCancel);
                if (answer == MessageBoxResult.Yes)
                {
                    // Selecting the tab makes its item current through OnTabSelectionChanged,
                    // because SaveFormula saves currentItem.
                    TabControl.SelectedItem = tabItem;
                    if (!SaveFormula())
                    {
                        HsMessageBox.Show(this, "公式保存失败", "提示", MessageBoxButton.OK);
                        return false;
                    }
                    // Removing the working copy means a later reopen starts again from the stored
                    // entry.
                    OpenIndexRoot.Index.Items.Remove(existsItem);
                    TabControl.Items.Remove(tabItem);
                    return true;
                }
                else if (answer == MessageBoxResult.No)
                {
                    OpenIndexRoot.Index.Items.Remove(existsItem);
                    TabControl.Items.Remove(tabItem);
                    return true;
                }
                else
                {
                    // Cancel keeps both the tab and its working copy.
                    return false;
                }
            }
        }

        #endregion

        #region Editor

        #region Delegate

        /// <summary>
        /// 修改/保存公式事件
        /// </summary>
        public event EventHandler<SaveFormulaEventArgs> SaveFormulaEvent;

        /// <summary>
        /// 修改公式事件
        /// </summary>
        public void OnSaveFormulaEvent(SaveFormulaEventArgs e)
        {
            // The handler is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot leave a null delegate.
            EventHandler<SaveFormulaEventArgs> handler = this.SaveFormulaEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        /// <summary>
        /// 更新字段 简介
        /// </summary>
        private void OnDescriptionChanged(object sender, TextChangedEventArgs e)
        {
            // Writes the description into the working copy only; the stored entry changes on save.
            currentItem.Description = TbDescription.Text;
        }

        /// <summary>
        /// 更新字段 变量数据
        /// </summary>
        private void OnParamCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // The edited row's parameter is looked up again by name in currentItem; with duplicate
            // names the first match is edited.
            Param row = e.Row.DataContext as Param;
            if (row == null)
            {
                return;
            }
            Param param = currentItem.Params.FirstOrDefault(a => a.Name == row.Name);
            if (param == null)
            {
                return;
            }
            if (e.Column.Header.ToString() == "变量名称")
            {
                TextBox editElm = e.EditingElement as TextBox;
                if (editElm == null)
                {
                    return;
                }
                string newName = editElm.Text;
                // Names are stored upper-cased and the edit box is updated to match, so typing
                // rate stores RATE.
                param.Name = newName.ToUpper();
                editElm.Text = param.Name;
            }
            else if (e.Column.Header.ToString() == "默认值")
            {
                TextBox editElm = e.EditingElement as TextBox;
                if (editElm == null)
                {
                    return;
                }
                // Parsing uses the current culture; on failure the box reverts to the old default,
                // so abc keeps the previous value while 2.5 replaces it.
                double defaultValue = -1;
                if (!double.TryParse(editElm.Text, out defaultValue))
                {
                    editElm.Text = param.Default.ToString();
                    return;
                }
                param.Default = defaultValue;
            }
        }

        /// <summary>
        /// 变量删除
        /// </summary>
        private void OnRemoveParamClick(object sender, RoutedEventArgs e)
        {
            int i = DgParamTable.SelectedIndex;
            if (-1 == i)
            {
                return;
            }
            Param param = DgParamTable.SelectedItem as Param;
            if (param == null)
            {
                return;
            }
            // Removes the first parameter with the selected name; the grid's source is a plain
            // list, so Items.Refresh is what redraws it.
            Param row = currentItem.Params.FirstOrDefault(r => r.Name == param.Name);
            if (row == null)
            {
                return;
            }
            currentItem.Params.Remove(row);
            DgParamTable.Items.Refresh();
        }

        /// <summary>
        /// 变量增加
        /// </summary>
        private void OnAddParamClick(object sender, RoutedEventArgs e)
        {
            // Every new parameter starts as NEW_PARAM with default 0, so adding twice gives two
            // rows with that name.
            currentItem.Params.Add(new Param { Name = "NEW_PARAM", Default = 0 });
            DgParamTable.Items.Refresh();
        }

        /// <summary>
        /// 公式引用选择事件处理
        /// </summary>
        private void OnFunctionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This assumes sender is a list. With no function selected, nothing is shown.
            FormulaFunction function = (sender as HsListBox).SelectedItem as FormulaFunction;
            if (function == null)
            {
                return;
            }
            TbFunctionDesc.Visibility = Visibility.Visible;
            // Shows the description and the Suchas text on two lines.
            TbFunctionDesc.Text = string.Format("{0}\r\n{1}", function.Item.Description, function.Item.Suchas);
        }

        /// <summary>
        /// 公式引用悬停事件处理
        /// </summary>
        private void OnFunctionNameMouseMove(object sender, MouseEventArgs e)
        {
            TextBlock tbName = sender as TextBlock;
            if (tbName == null)
            {
                return;
            }
            // The hovered name's ListBoxItem carries the function as its DataContext; the panel
            // then shows the same text as on selection.
            ListBoxItem funcItem = TORREBEX.WPF.Controls.TreeHelper.TryFindParent<ListBoxItem>(tbName);
            if (null == funcItem)
            {
                return;
            }
            FormulaFunction function = funcItem.DataContext as FormulaFunction;
            if (function == null)
            {
                return;
            }
            TbFunctionDesc.Visibility = Visibility.Visible;
            TbFunctionDesc.Text = string.Format("{0}\r\n{1}", function.Item.Description, function.Item.Suchas);
        }

        #endregion

        #region Index

        /// <summary>
        /// 添加新公式
        /// </summary>
        private void OnAddFormulaClick(object sender, RoutedEventArgs e)
        {
            // The dialog is given the existing names; on OK a formula with an empty parameter list
            // and no content set is appended, and selecting it opens its tab.
            InputWindow inputWindow = new InputWindow(FormulaIndexRoot.Index.Items.Select(i => i.Name).ToList());
            inputWindow.Owner = this;
            bool? result = inputWindow.ShowDialog();
            if (!result.GetValueOrDefault(false)) return;
            IndexItem newParam = new IndexItem
            {
                Name = inputWindow.Name,
                Description = inputWindow.Description,
                Params = new List<Param>()
            };
            FormulaIndexRoot.Index.Items.Add(newParam);
            // Refresh is needed because the list source is a plain List that raises no change
            // notices.
            FormulaIndexList.Items.Refresh();
            FormulaIndexList.SelectedItem = newParam;
        }

        /// <summary>
        /// 删除公式
        /// </summary>
        private void OnDeleteFormulaClick(object sender, RoutedEventArgs e)
        {
            // The only remaining formula cannot be deleted.
            if (FormulaIndexRoot.Index.Items.Count == 1)
            {
                return;
            }
            IndexItem user = FormulaIndexList.SelectedItem as IndexItem;
            if (null == user)
            {
                return;
            }
            if (HsMessageBox.Show(this, string.Format("确认要删除【{0}】嘛?", user.Name), "提示", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }
            // An open tab for the formula closes with discard true, so unsaved edits are dropped
            // without a prompt; only the first matching tab is closed.
            for (int i = 0; i < TabControl.Items.Count; i++)
            {
                TabItem item = (TabControl.Items[i] as TabItem);
                if (item.Header.ToString() == user.Name)
                {
                    CloseTab(item, true);
                    break;
                }
            }
            FormulaIndexRoot.Index.Items.Remove(user);
            FormulaIndexList.Items.Refresh();
            // Subscribers get the tree without the deleted entry, plus whatever item is current at
            // this point.
            OnSaveFormulaEvent(new SaveFormulaEventArgs(FormulaIndexRoot,currentItem));
            // If that left no tabs, selecting the first formula opens one again.
            if (TabControl.Items.Count == 0)
            {
                FormulaIndexList.SelectedIndex = 0;
            }
        }

        #endregion
    }
}
