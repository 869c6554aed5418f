/*
 * Lets the user pick a stock pool category from a tree inside a dialog and close the dialog with
 * that choice. When the control is loaded, LoadData fetches the flat category list from the
 * context's FactorAnalysisService and fills SearchSource for the search box. It then links the
 * items into a tree with GenerateTree, matching each ParentCategory to an ID. Selecting a node in
 * the tree or in the search box leads to _selectStockPoolData, which the OK path checks before
 * setting the host window's DialogResult to true. The buttons' CommandParameter must be that host
 * Window, because both closing paths go through it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using TORREBEX.WPF.Controls;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Control;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using QUABERIX.Core;
using MenuItem = System.Windows.Controls.MenuItem;
using TreeViewItem = System.Windows.Controls.TreeViewItem;
using UserControl = System.Windows.Controls.UserControl;
using MessageBox = QUABERIX.Component.Alpha.Common.MessageBox;
using PinYin = QUABERIX.Common.Models.PinYin;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control
{
    /// <summary>
    /// FactorAnalysisSelectPool.xaml 的交互逻辑
    /// </summary>
    public partial class FactorAnalysisSelectPool : UserControl
    {
        /// <summary>
        /// 树型控件数据源
        /// </summary>
        public ObservableCollection<StockPoolCategoryModel> StockPoolTreeSource { get; set; }
        /// <summary>
        /// 搜索数据源
        /// </summary>
        public ObservableCollection<TSearchData> SearchSource { get; set; }

        /// <summary>
        /// 上下文对象
        /// </summary>
        private FactorAnalysisContext _alphaContext;
        /// <summary>
        /// 数据源
        /// </summary>
        private List<StockPoolCategoryModel> _sourceList;
        
        /// <summary>
        /// 选择的股票属性数据
        /// </summary>
        private StockPoolCategoryModel _selectStockPoolData = null;
        /// <summary>
        /// Read by the host after the dialog closes; it holds the last non-null tree selection, or
        /// null if nothing was ever selected.
        /// </summary>
        public StockPoolCategoryModel SelectStockPoolData { get { return _selectStockPoolData; } }

        /// <summary>
        /// 构造函数
        /// </summary>
        public FactorAnalysisSelectPool(FactorAnalysisContext context)
        {
            InitializeComponent();
            StockPoolTreeSource = new ObservableCollection<StockPoolCategoryModel>();
            SearchSource = new ObservableCollection<TSearchData>();
            _alphaContext = context;
            // Loading waits for Loaded rather than running in the constructor, so the control is
            // already in the visual tree when the data arrives.
            this.Loaded += (s, e) =>
            {
                LoadData();
            };
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        public async void LoadData()
        {
            var result = await _alphaContext.FactorAnalysisService.GetStockPoolCategoryList();
            // On a service error the message is shown and nothing is added, so the tree and the
            // search list stay empty.
            if (result.HasError)
            {
                _alphaContext.MessageBox.Show(MessageBox.AlphaMessageType.Error, "错误", result.ErrorInfo);
                return;
            }
            _sourceList = result.Data;
            // The search list gets every item, roots and nested nodes alike, before the tree is
            // built.
            ConvertToSearchSource(_sourceList);
            // Roots are the items whose ParentCategory equals the empty string. Example: A (ID
            // "1", parent ""), B (ID "2", parent "1") and C (ID "3", parent "2") give the single
            // root A. GenerateTree then hangs B under A and C under B.
            var root = _sourceList.FindAll(c => c.ParentCategory.ToLower() == "".ToLower());
            if (root == null || !(root.Count > 0)) return;
            root.ForEach(c =>
            {
                // The same model objects are placed in the tree, so the tree nodes and _sourceList
                // share instances.
                StockPoolTreeSource.Add(c);
                GenerateTree(c.ID, _sourceList, c);
            });
        }

        /// <summary>
        /// 树型递归方法
        /// </summary>
        /// <param name="nodeID">家父节点ID</param>
        /// <param name="source">数据源</param>
        /// <param name="node">父节点</param>
        public void GenerateTree(string nodeID, List<StockPoolCategoryModel> source, StockPoolCategoryModel node)
        {
            // Scans the whole source for each node, so n items take about n squared comparisons.
            // For a leaf, FindAll yields an empty list, which ends the recursion. Children is
            // filled in place on the passed node, so it must already exist.
            var list = source.FindAll(c => c.ParentCategory == nodeID);
            if (list == null) return;
            list.ForEach(c =>
            {
                node.Children.Add(c);
                GenerateTree(c.ID, source, c);
            });
        }

        /// <summary>
        /// 
        ///     将对象TreeItem 转换为List{} 对象，方便搜索
        /// 
        /// </summary>
        /// <param name="treeItems"></param>
        private void ConvertToSearchSource(List<StockPoolCategoryModel> treeItems)
        {
            if (treeItems == null || !(treeItems.Count > 0)) return;
            foreach (var item in treeItems)
            {
                TSearchData tSearch = new TSearchData();
                tSearch.ID = item.ID;
                tSearch.Name = item.Name;
                // PinYinSpelling is computed only for a non-empty name; otherwise it keeps its
                // default value.
                if (!String.IsNullOrEmpty(item.Name))
                {
                    tSearch.PinYinSpelling = PinYin.GetFirstPinyin(item.Name);
                }

                SearchSource.Add(tSearch);
            }
        }

        /// <summary>
        ///  KeyDown 处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlphaWindows_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            //确定
            if (e.Key == Key.Enter)
            {
                // Enter runs the same validation as clicking OK. HsButton_Click returns early when
                // btnOk has no CommandParameter.
                HsButton_Click(btnOk, null);
            }

            //取消
            if (e.Key == Key.Escape)
            {
                // Escape closes with DialogResult false, but only when the cancel button carries a
                // CommandParameter.
                if (btnCancel == null || btnCancel.CommandParameter == null) return;
                ClickCancel(btnCancel);
            }

        }

        /// <summary>
        ///      取消按钮点击关闭窗口
        /// </summary>
        /// <param name="btn"></param>
        private void ClickCancel(HsButton btn)
        {
            // CommandParameter is expected to be the host Window. DialogResult only applies when
            // that window was opened with ShowDialog.
            var window = btn.CommandParameter as Window;
            window.DialogResult = false;
            window.Close();
        }

        /// <summary>
        ///      确定按钮点击关闭窗口
        /// </summary>
        /// <param name="btn"></param>
        private void ClickOk(HsButton btn)
        {
            var window = btn.CommandParameter as Window;
            window.DialogResult = true;
            window.Close();
        }


        /// <summary>
        ///     确定，取消按钮点击处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HsButton_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as HsButton;
            if (btn == null || btn.CommandParameter == null) return;
            // The three checks show the same prompt. A node must be selected, it must not be a
            // root (empty ParentCategory), and it must have a CategorySubType.
            if (SelectStockPoolData == null)
            {
                _alphaContext.MessageBox.Show(MessageBox.AlphaMessageType.Info, "提示", "请选择股票池节点");
                return;
            }

            if (String.IsNullOrEmpty(SelectStockPoolData.ParentCategory))
            {
                _alphaContext.MessageBox.Show(MessageBox.AlphaMessageType.Info, "提示", "请选择股票池节点");
                return;
            }

            if (String.IsNullOrEmpty(SelectStockPoolData.CategorySubType))
            {
                _alphaContext.MessageBox.Show(MessageBox.AlphaMessageType.Info, "提示", "请选择股票池节点");
                return;
            }

            ClickOk(btn);


        }

        /// <summary>
        ///     确定，取消按钮点击处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HsButton_Click_1(object sender, RoutedEventArgs e)
        {
            var btn = sender as HsButton;
            if (btn == null || btn.CommandParameter == null) return;
            ClickCancel(btn);
        }

        /// <summary>
        ///     树型SelectedItemChanged事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var tree = sender as TreeView;
            if (tree == null) return;
            // A null SelectedItem is ignored, so the previous node stays selected instead of being
            // cleared. An item of another type sets the selection to null.
            if (tree.SelectedItem == null) return;
            _selectStockPoolData = tree.SelectedItem as StockPoolCategoryModel;
        }

        /// <summary>
        ///     搜索自定义控件 SelectionChanged 事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoSearchUC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tSearch = sender as AutoSearchUC;
            if (tSearch == null) return;
            var searchData = tSearch.SelectedItem;
            if (searchData != null)
            {
                // The search entry carries only an ID and a name. The ID is therefore mapped back
                // to the model in _sourceList, the same instance that sits in the tree, before
                // AlphaTreeViewHelper.SelectItem is called.
                var sItem = _sourceList.Find(p => p.ID == searchData.ID);
                if (sItem != null)
                {
                    AlphaTreeViewHelper.SelectItem(this.treeView, sItem);
                }
            }
        }

        private void TreeView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e == null || e.Source == null) return;
            TreeView _treeView = e.Source as TreeView;
            if (_treeView == null) return;
            System.Windows.Point p = e.GetPosition(_treeView);
            HitTestResult result = VisualTreeHelper.HitTest(_treeView, p);
            if (result == null) return;
            ToggleButton ancestor = TreeHelper.TryFindParent<ToggleButton>(result.VisualHit);

            // A press inside a ToggleButton, the item's expander, is left to its own toggle so the
            // node is not flipped twice.
            if (ancestor != null) return;

            TreeViewItem treeViewItem = TreeHelper.TryFindParent<TreeViewItem>(result.VisualHit);
            if (treeViewItem == null) return;
            var name = (treeViewItem.DataContext as StockPoolCategoryModel).Name;
            // A press anywhere else on the row flips IsExpanded. The event is not marked handled,
            // so normal selection still happens.
            treeViewItem.IsExpanded = !treeViewItem.IsExpanded;
        }
    }
}
