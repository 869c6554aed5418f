/*
 * Lets the user pick one factor from a folder tree inside a dialog, shows its details, and closes
 * the dialog with that choice. On Loaded, LoadData queries the factor list, turns it into
 * AlphaTreeItem roots for the tree and into a flat SearchSource for the search box. Choosing a
 * tree node, or a search result that GetTreeItem resolves, records selectTreeItem and its
 * ApiGeneData and fills the description area. The status text comes from GetStatusName, which
 * loads a config list once and caches it. OK sets DialogResult true on the host window only when a
 * leaf factor node is selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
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
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using QUABERIX.Core;
using MenuItem = System.Windows.Controls.MenuItem;
using TreeViewItem = System.Windows.Controls.TreeViewItem;
using UserControl = System.Windows.Controls.UserControl;
using MessageBox = QUABERIX.Component.Alpha.Common.MessageBox;
using PinYin = QUABERIX.Common.Models.PinYin;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control
{
    /// <summary>
    /// SelectForkUC.xaml 的交互逻辑
    /// </summary>
    public partial class SelectForkUC : UserControl
    {
        #region 属性
        /// <summary>
        /// 树型控件数据源
        /// </summary>
        public ObservableCollection<AlphaTreeItem> ForkTreeSource { get; set; }

        /// <summary>
        /// 搜索数据源
        /// </summary>
        public ObservableCollection<TSearchData> SearchSource { get; set; }

        // 暂存树目录列表
        private List<AlphaTreeItem> alphaTreeItemLst = new List<AlphaTreeItem>();

        /// <summary>
        /// 选中树型结点
        /// </summary>
        private AlphaTreeItem selectTreeItem;

        /// <summary>
        /// 上下文对象
        /// </summary>
        private FactorAnalysisContext _alphaContext;

        /// <summary>
        /// 选择的API对象的基因
        /// </summary>
        private ApiGeneData _selectApiGeneData = null;

        /// <summary>
        /// 选择的API对象的基因
        /// </summary>
        public ApiGeneData SelectApiGeneData { get { return _selectApiGeneData; } }

        /// <summary>
        /// 因子状态定义，暂时存储，不需要每次从接口读取
        /// </summary>
        private List<AlphaConfigItem> _dicFactorsStatus = null;
        #endregion 属性

        /// <summary>
        /// Data loads on Loaded, so the control is in the visual tree when the list arrives.
        /// </summary>
        public SelectForkUC(FactorAnalysisContext context)
        {
            InitializeComponent();
            ForkTreeSource = new ObservableCollection<AlphaTreeItem>();
            SearchSource = new ObservableCollection<TSearchData>();

            _alphaContext = context;
            this.Loaded += (s, e) =>
            {
                LoadData();
            };
        }

        /// <summary>
        /// 加载因子目录列表
        /// </summary>
        public async void LoadData()
        {
            Result<FolderFactorList> factorList = await _alphaContext.FactorAnalysisService.QueryFactorList();

            // On error a message is shown, and the tree and the search list stay empty.
            if (factorList.HasError)
            {
                _alphaContext.MessageBox.Show(MessageBox.AlphaMessageType.Error, "错误", factorList.ErrorInfo);
                return;
            }

            // The converted list is kept in alphaTreeItemLst as the roots that GetTreeItem
            // searches, and its items become the top level of the tree.
            alphaTreeItemLst = AlphaTreeItemHelper.ConvertToList(factorList.Data);
            // Search entries come from the flat FactorList, not from the tree. A null Data gives
            // null here, which ConvertToSearchSource ignores.
            ConvertToSearchSource(factorList.Data?.FactorList);
            if (alphaTreeItemLst == null) return;

            foreach (var item in alphaTreeItemLst)
            {
                ForkTreeSource.Add(item);
            }
        }
        /// <summary>
        ///      将对象TreeItem 转换为List{} 对象，方便搜索
        /// </summary>
        /// <param name="treeItems"></param>
        private void ConvertToSearchSource(List<ApiGeneData> treeItems)
        {
            if (treeItems == null || !(treeItems.Count > 0)) return;
            foreach (var item in treeItems)
            {
                TSearchData tSearch = new TSearchData();
                tSearch.ID = item.FactorId;
                // DataBelong is copied so GetTreeItem can tell apart entries that share an ID and
                // a name but differ in DataBelong.
                tSearch.DataBelong = item.DataBelong;
                tSearch.Name = item.FactorChiName;
                tSearch.PinYinSpelling = PinYin.GetFirstPinyin(tSearch.Name);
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
                // Enter runs the same leaf check as the OK button.
                HsButton_Click(btnOk, null);
            }

            //取消
            if (e.Key == Key.Escape)
            {
                if (btnCancel == null || btnCancel.CommandParameter == null) return;
                // Escape closes with DialogResult false, but only when the cancel button carries
                // its Window.
                ClickCancel(btnCancel);
            }

        }

        /// <summary>
        ///      取消按钮点击关闭窗口
        /// </summary>
        /// <param name="btn"></param>
        private void ClickCancel(HsButton btn)
        {
            // The CommandParameter must be the host Window, opened with ShowDialog, for
            // DialogResult to apply.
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
            if (selectTreeItem == null)
            {
                _alphaContext.MessageBox.Show(MessageBox.AlphaMessageType.Info, "提示", "请选择因子节点");
                return;
            }

            //不是末级结点
            bool isChild = selectTreeItem.Children.Count > 0 || selectTreeItem.IsFolder;
            // Folders and nodes with children get the same prompt as an empty selection, so only a
            // leaf factor can be confirmed.
            if (isChild)
            {
                _alphaContext.MessageBox.Show(MessageBox.AlphaMessageType.Info, "提示", "请选择因子节点");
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
        private async void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var tree = sender as TreeView;
            if (tree == null) return;
            if (tree.SelectedItem == null) return;
            // The node is recorded before any checks, so the OK check sees it even when the
            // details below are cleared.
            selectTreeItem = tree.SelectedItem as AlphaTreeItem;
            // Details are shown only for a non-folder node that carries a Param; otherwise the
            // panels are hidden and the texts cleared. In those branches _selectApiGeneData keeps
            // its previous value, and the OK check uses selectTreeItem instead.
            if (selectTreeItem.Param != null && !selectTreeItem.IsFolder)
            {
                _selectApiGeneData = selectTreeItem.Param as ApiGeneData;
                // If Param is not an ApiGeneData, the handler stops and leaves the panels as they
                // were.
                if (_selectApiGeneData == null) return;

                if (selectTreeItem.Children == null || !(selectTreeItem.Children.Count > 0))
                {
                    recName.Visibility = Visibility.Visible;
                    recTime.Visibility = Visibility.Visible;
                    // The node is captured before the await. If another node is selected while the
                    // status name loads, the comparison after the await drops this result, so
                    // older text does not overwrite the newer selection.
                    var statusItem = selectTreeItem;
                    var statusName = await GetStatusName(_selectApiGeneData.FactorStatus);
                    if (statusItem != selectTreeItem) return;
                    // The name is shown with the status in full-width parentheses. An empty status
                    // still leaves the parentheses.
                    DecName.Text = _selectApiGeneData?.FactorChiName + "（" + statusName + "）";
                    Dec.Text = _selectApiGeneData?.FactorMemo;
                    enableTimeLable.Text = "可用时间段：";

                    // For DataBelong "prd" the range runs from the converted start date, or "--"
                    // when it is missing, to a fixed end label. The start date is formatted as
                    // yyyy-MM-dd.
                    if (_selectApiGeneData.DataBelong == "prd")
                    {
                        enableTime.Text = string.Format("{0}至{1}", string.IsNullOrEmpty(_selectApiGeneData.FactorStartDate) ? "--" : QuaberixCommon.HsDateConvertoDate(_selectApiGeneData.FactorStartDate).ToString("yyyy-MM-dd"), "今");
                        // TryFindResource returns null when the key is missing, and the as cast
                        // also gives null for a brush of another type.
                        DecName.Foreground = Application.Current.TryFindResource("TreeViewItemForeground") as SolidColorBrush;
                    }
                    else
                    {

                        // Any other DataBelong needs both dates. If either date is empty, the
                        // range text becomes the fixed "无" label instead of half a range.
                        if (!string.IsNullOrEmpty(_selectApiGeneData.FactorStartDate) && !string.IsNullOrEmpty(_selectApiGeneData.FactorEndDate))
                            enableTime.Text = string.Format("{0}至{1}", QuaberixCommon.HsDateConvertoDate(_selectApiGeneData.FactorStartDate).ToString("yyyy-MM-dd"), QuaberixCommon.HsDateConvertoDate(_selectApiGeneData.FactorEndDate).ToString("yyyy-MM-dd"));
                        else
                            enableTime.Text = "无";
                        DecName.Foreground = Application.Current.TryFindResource("QuaberixAlphaTestResultTitleForeground") as SolidColorBrush;
                    }
                }
                else
                {
                    recName.Visibility = Visibility.Collapsed;
                    recTime.Visibility = Visibility.Collapsed;

                    DecName.Text = string.Empty;

                    Dec.Text = string.Empty;
                    enableTime.Text = string.Empty;
                    enableTimeLable.Text = string.Empty;
                }
            }
            else
            {
                recName.Visibility = Visibility.Collapsed;
                recTime.Visibility = Visibility.Collapsed;

                DecName.Text = string.Empty;

                Dec.Text = string.Empty;
                enableTime.Text = string.Empty;
                enableTimeLable.Text = string.Empty;
            }
        }

        /// <summary>
        /// 获得因子状态名称
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        private async Task<string> GetStatusName(int status)
        {
            // The lookup runs on a thread-pool thread through Task.Run. _dicFactorsStatus is
            // filled with the "因子状态" config items on first use and reused after that.
            return await Task.Run(async () =>
            {
                // A failed fetch returns an empty string and leaves the cache null, so the next
                // call tries again. An empty Items list is not kept either and is fetched again.
                if (_dicFactorsStatus == null || !(_dicFactorsStatus.Count > 0))
                {
                    Result<AlphaConfigItem> configs = await _alphaContext.FactorAnalysisService.GetConfig("因子状态");
                    if (configs == null || configs.HasError)
                    {
                        _alphaContext.Log.LogError("错误信息：获取【因子状态】配置信息为空！");
                        return string.Empty;
                    }

                    _dicFactorsStatus = configs.Data?.Items;
                }
                // Keys are compared as strings, so status 3 looks for Key "3". No match, or a null
                // cache, gives an empty string, which is logged.
                var result = (_dicFactorsStatus?.FirstOrDefault(c => c.Key == status.ToString()))?.Value ?? "";
                if (string.IsNullOrEmpty(result)) _alphaContext.Log.LogError(string.Format("因子状态为空：因子状态枚举【{0}】", status));
                return result;
            });
        }

        /// <summary>
        ///     获得树型结点对象
        /// </summary>
        /// <param name="alphaTrees"></param>
        /// <param name="searchData"></param>
        /// <returns></returns>
        private AlphaTreeItem GetTreeItem(List<AlphaTreeItem> alphaTrees, TSearchData searchData)
        {
            // Searches depth-first in list order: each item is tested before its children, and the
            // first match wins. A match needs equal ID, TreeItemName and DataBelong and a
            // non-folder item, so folders are never returned.
            if (alphaTrees == null || !(alphaTrees.Count > 0) || searchData == null) return null;
            foreach (var item in alphaTrees)
            {
                if (item.ID == searchData.ID && item.TreeItemName == searchData.Name && !item.IsFolder && item.DataBelong == searchData.DataBelong) return item;
                // A null Children becomes null, and the guard at the top then ends that branch
                // with null.
                var children = item.Children?.ToList();
                var alpha = GetTreeItem(children, searchData);
                if (alpha != null) return alpha;
            }
            return null;
        }

        /// <summary>
        /// 
        ///     搜索自定义控件 SelectionChanged 事件
        /// 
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
                // The search entry is resolved to the tree instance with the same ID, name and
                // DataBelong.
                var sItem = GetTreeItem(alphaTreeItemLst, searchData);
                if (sItem != null)
                {
                    // selectTreeItem is set here directly, so the OK check sees the match. The
                    // detail area gets only the name and memo, without status, dates or panel
                    // visibility changes.
                    selectTreeItem = sItem;
                    AlphaTreeViewHelper.ExpandAndSelectItemEx(this.treeView, sItem);
                    if (selectTreeItem.Param != null)
                    {
                        _selectApiGeneData = selectTreeItem.Param as ApiGeneData;
                        if (selectTreeItem.Children == null || !(selectTreeItem.Children.Count > 0))
                        {
                            DecName.Text = _selectApiGeneData?.FactorChiName;
                            Dec.Text = _selectApiGeneData?.FactorMemo;
                        }
                        else
                        {
                            DecName.Text = string.Empty;
                            Dec.Text = string.Empty;
                        }
                    }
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

            // A press inside the expander ToggleButton is left to the expander itself.
            if (ancestor != null) return;

            TreeViewItem treeViewItem = TreeHelper.TryFindParent<TreeViewItem>(result.VisualHit);
            if (treeViewItem == null) return;
            var _alphaTree = treeViewItem.DataContext as AlphaTreeItem;
            var name = _alphaTree.TreeItemName;
            // A press anywhere else on the row flips IsExpanded. The event is not handled here, so
            // selection still follows.
            treeViewItem.IsExpanded = !treeViewItem.IsExpanded;
        }
    }
}
