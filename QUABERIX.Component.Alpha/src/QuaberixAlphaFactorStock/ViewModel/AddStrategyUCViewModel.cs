/*
 * Backs a dialog where the user builds a list of strategy entries from a factor tree or a search
 * box, sets a compare symbol, values, sort and weight for each, and saves them to a strategy
 * model. LoadData must run first: it fetches the factor tree into _genes and ForksSource, fills
 * SearchSource, keeps the owning control in _addUc, and turns the model's stored factors into
 * StrategysSource. Double-clicking a leaf or picking a search result goes through AddStrategy,
 * which skips duplicates. Sure clears fields that do not fit each symbol, checks weights and
 * values, rescales weights to 100, starts SaveData and closes the window.
 */
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Controls;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.EventAggregatorService.Event;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.Common.MessageBox;
using QUABERIX.Component.Alpha.Common.Enums;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Control;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PinYin = QUABERIX.Common.Models.PinYin;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.ViewModel
{
    /// <summary>
    /// Holds the entries in StrategysSource; both paths that create entries wire their
    /// WeightChanged event to NormalizationWeight, which keeps RealWeight as each entry's
    /// percentage share of the total weight.
    /// </summary>
    public class AddStrategyUCViewModel : ViewModelBase
    {
        /// <summary>
        /// Id of the strategy model being edited, set by LoadData; SaveData does nothing while it
        /// is empty.
        /// </summary>
        private string _modelId = string.Empty;
        /// <summary>
        /// Factor data returned by the factor tree query; Search, AddStrategy, LoadData and
        /// SaveData look factors up in it, and those lookups only search its top level.
        /// </summary>
        private List<ApiGeneData> _genes;
        /// <summary>
        /// Tree item behind the most recent entry that AddStrategy actually added.
        /// </summary>
        private AlphaTreeItem _selecttreeItem;
        /// 上下文
        private AlphaContext _alphaContext;
        private IEnumerable<StrategyModel> _strategyModels;
        private QuaberixAlphaQuantModel _quaberixAlphaQuantModel;

        /// <summary>
        /// 选中因子集合
        /// </summary>
        public ObservableCollection<StrategyModel> StrategysSource { get; set; }

        /// <summary>
        /// 因子集合
        /// </summary>
        public ObservableCollection<AlphaTreeItem> ForksSource { get; set; }

        /// <summary>
        /// 搜索因子集合
        /// </summary>
        public ObservableCollection<TSearchData> SearchSource { get; set; }

        /// <summary>
        /// 比较符号集合
        /// </summary>
        public Dictionary<int, string> SymbolSources
        {
            get
            {
                // Builds a new dictionary on every read; FilterDictionaryForEnum fills it for
                // CompareSymbolType using the configured CompareSouce, so the offered symbols
                // depend on that config.
                Dictionary<int, string> _symbolSources = new Dictionary<int, string>();
                _alphaContext.ConfigService.FilterDictionaryForEnum<CompareSymbolType>(_symbolSources, _alphaContext.ConfigService.ApiImpConfig.CompareSouce);
                return _symbolSources;
            }
        }
        /// <summary>
        /// 区间集合
        /// </summary>
        public Dictionary<int, string> RangeSources
        {
            get
            {
                // Lists every RangeType value, keyed by its int value, with its description text;
                // the dictionary is rebuilt on each read.
                Dictionary<int, string> _rangeSources = new Dictionary<int, string>();
                foreach (RangeType item in Enum.GetValues(typeof(RangeType)))
                {
                    _rangeSources.Add((int)item, EnumHelper.GetDescription(item));
                }
                return _rangeSources;
            }
        }

        /// <summary>
        /// 排序集合
        /// </summary>
        public Dictionary<int, string> SortSources
        {
            get
            {
                // Same shape as RangeSources, for SortType, also rebuilt on each read.
                Dictionary<int, string> _sortSources = new Dictionary<int, string>();
                foreach (SortType item in Enum.GetValues(typeof(SortType)))
                {
                    _sortSources.Add((int)item, EnumHelper.GetDescription(item));
                }
                return _sortSources;
            }
        }
        /// <summary>
        /// 选中因子的描述
        /// </summary>
        public String SelectedDescription
        {
            get { return GetValue(() => SelectedDescription); }
            set { SetValue(() => SelectedDescription, value); }
        }

        /// <summary>
        /// 确定
        /// </summary>
        public ICommand BtnSure => new RelayCommand(() => { Sure(); });
        /// <summary>
        /// 重置
        /// </summary>
        public ICommand BtnReView => new RelayCommand(() => { ReView(); });

        /// <summary>
        /// 单击命令
        /// </summary>
        public ICommand LeftButtonDownCommand => new RelayCommand<object>(
            (obj) =>
            {
                // Each command property here creates a new RelayCommand on every read and hands
                // the raw event object to the private handler.
                LeftButtonDown(obj);
            });

        /// <summary>
        /// 展开命令
        /// </summary>
        public ICommand AccordionSelectionChangedCommand => new RelayCommand<object>(
            (obj) =>
            {
                AccordionSelectionChanged(obj);
            });

        /// <summary>
        /// 选中项改变命令
        /// </summary>
        /// <param name="obj"></param>
        private void AccordionSelectionChanged(object obj)
        {
            if (obj == null) return;

            SelectionChangedEventArgs e = obj as SelectionChangedEventArgs;
            // Only the first added item is read; the search looks at its children's children, two
            // levels down, and stops at the first child group holding a selected item.
            if (e != null && e.AddedItems != null && e.AddedItems.Count > 0)
            {
                AlphaTreeItem treeItem = e.AddedItems[0] as AlphaTreeItem;

                // Set once a selected item's description has been shown; if it stays false, the
                // description is cleared so the previous section's text does not remain.
                bool isEmptyDescription = false;

                foreach (AlphaTreeItem item in treeItem.Children)
                {
                    var tempItem = item.Children.FirstOrDefault(p =>  p.IsSelected == true);

                    if (tempItem != null)
                    {
                        SelectedDescription = tempItem.Description;
                        isEmptyDescription = true;
                        break;
                    }
                }

                if (!isEmptyDescription)
                {
                    SelectedDescription = string.Empty;
                }
            }
        }

        /// <summary>
        /// 双击命令
        /// </summary>
        public ICommand MouseDoubleCommand => new RelayCommand<object>(
            (obj) =>
            {
                ButtonDown(obj);
            });

        /// <summary>
        /// 选择策略删除命令
        /// </summary>
        public ICommand StrategyDeleteCommand => new RelayCommand<object>(
            (obj) =>
            {
                // Receives the row's delete button, whose DataContext is the entry to remove.
                StrategyDelete(obj);
            });

        public ICommand SearchCommand => new RelayCommand<object>(
            (obj) =>
            {
                // Receives the search combo's SelectionChangedEventArgs.
                Search(obj);
            });

        public AddStrategyUCViewModel()
        {
            Initialize();
        }

        private void Initialize()
        {
            // The collections are created once here; LoadData and AddStrategy only append to them,
            // without clearing.
            StrategysSource = new ObservableCollection<StrategyModel>();
            ForksSource = new ObservableCollection<AlphaTreeItem>();
            SearchSource = new ObservableCollection<TSearchData>();

            // Supplies the services used throughout: message boxes, back-test and API calls,
            // logging, config and the event aggregator.
            _alphaContext = new AlphaContext();
        }


        private void ReView()
        {
            // _addUc must already be set by LoadData, since the message box is owned by its
            // window; only OK clears the list, Cancel keeps every entry.
            var isYes = _alphaContext.MessageBox.Show(AlphaMessageType.Warn, "请确认重置", "重置后选中的因子策略会全部删除", Window.GetWindow(_addUc), MessageBoxButton.OKCancel);
            if (isYes == true)
            {
                StrategysSource.Clear();
            }
        }

        /// <summary>
        /// 确定
        /// </summary>
        private void Sure()
        {
            // Runs first so that every entry with a symbol other than Noselect has weight 0 before
            // the weight checks below.
            SetCompareSymbol();
            // Weights must be all zero or all non-zero. Example: a Noselect entry weighted 50 next
            // to a Between entry, whose weight was just set to 0, is rejected and the dialog stays
            // open.
            if (StrategysSource.Any(p => p.Weight == 0d) && StrategysSource.Any(p => p.Weight != 0d))
            {
                _alphaContext.MessageBox.Show(AlphaMessageType.Info, "策略权重值不能是0,请重新输入", Window.GetWindow(_addUc));
                return;
            }
            // If any entry has a number, start or end value, every entry must have at least one of
            // them; otherwise a message is shown and nothing is saved.
            if (StrategysSource.Any(p => !string.IsNullOrEmpty(p.Num) || !string.IsNullOrEmpty(p.StartNum) || !string.IsNullOrEmpty(p.EndNum)))
            {
            
                if (!(StrategysSource.All(p => !string.IsNullOrEmpty(p.Num) || !string.IsNullOrEmpty(p.StartNum) || !string.IsNullOrEmpty(p.EndNum))))
                {
                    _alphaContext.MessageBox.Show(AlphaMessageType.Info, "策略值需要填写完全或者都不填", Window.GetWindow(_addUc));
                    return;
                }
            }


            // Rescales to a total of 100 only when every weight is non-zero. Example: 30, 30 and
            // 60 sum to 120 and become 25, 25 and 50 before DoubleToDouble. An empty list passes
            // All, sums to 0 and is skipped.
            if (StrategysSource.All(p => p.Weight != 0d))
            {
                var sum = StrategysSource.ToList().Sum(p => p.Weight);
                if (sum != 100)
                {
                    // Non-zero weights can still sum to 0, e.g. 10 and -10; then the weights are
                    // left unchanged.
                    if (sum != 0)
                    {
                        foreach (var item in StrategysSource)
                        {
                            item.Weight = (item.Weight * 100 / sum).DoubleToDouble();
                        }

                        var sum1 = StrategysSource.ToList().Sum(p => p.Weight);
                        // Any gap left after DoubleToDouble is added to the last entry so the
                        // weights total exactly 100.
                        if (sum1 != 100)
                            StrategysSource.Last().Weight += (100 - sum1);
                    }
                }
            }
            // SaveData is async void, so the window closes without waiting for the query and
            // update to finish.
            SaveData();
            Window.GetWindow(_addUc).Close();
        }

        /// <summary>
        /// 归一化权重值
        /// </summary>
        private void NormalizationWeight()
        {
            // Triggered by any entry's WeightChanged. Writes RealWeight only and leaves Weight
            // untouched. Example: weights 1 and 3 give 25 and 75 before DoubleToDouble. If any
            // weight is zero, RealWeight values stay as they were.
            if (StrategysSource == null)
                return;
            if (StrategysSource.All(p => p.Weight != 0d))
            {
                var sum = StrategysSource.ToList().Sum(p => p.Weight);

                foreach (var item in StrategysSource)
                {
                    item.RealWeight = (item.Weight * 100 / sum).DoubleToDouble();
                }
                // Any gap left after DoubleToDouble goes to the last entry so RealWeight totals
                // 100.
                var sum1 = StrategysSource.ToList().Sum(p => p.RealWeight);
                if (sum1 != 100)
                    StrategysSource.Last().RealWeight += (100 - sum1);
                
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void StrategyDelete(object obj)
        {
            QuaberixSvgButton btn = obj as QuaberixSvgButton;

            if (btn != null)
            {
                StrategyModel item = btn.DataContext as StrategyModel;
                if (item != null)
                {
                    // Matches on Id, the factor id, alone and removes the first such entry;
                    // anything other than a QuaberixSvgButton with a StrategyModel DataContext is
                    // ignored.
                    var tempItem = StrategysSource.FirstOrDefault(p => p.Id == item.Id);
                    if (tempItem != null)
                    {
                        StrategysSource.Remove(tempItem);
                    }
                }
            }
        }

        /// <summary>
        /// 单击
        /// </summary>
        private void LeftButtonDown(object obj)
        {
            if (obj == null) return;

            MouseButtonEventArgs e = obj as MouseButtonEventArgs;

            if (e == null || e.Source == null) return;

            TreeView view = e.Source as TreeView;

            if (view == null) return;

            Point currentMousePoint = e.GetPosition(view);
            // The click point is hit-tested against the TreeView, and the nearest TreeViewItem
            // above the element hit gives the clicked node, which may differ from the tree's
            // SelectedItem.
            HitTestResult result = VisualTreeHelper.HitTest(view, currentMousePoint);
            if (result == null) return;

            TreeViewItem foundNode = TreeHelper.TryFindParent<TreeViewItem>(result.VisualHit);
            if (foundNode == null) return;
            AlphaTreeItem alphaTreeItem = foundNode.DataContext as AlphaTreeItem;
            //判断是箭头图表
            if (result.VisualHit.GetType().Name != "Path")
            {
                alphaTreeItem.IsExpanded = !alphaTreeItem.IsExpanded;

            }
            if (alphaTreeItem == null) return;
            // Only leaves update the description; clicking a group node leaves the previous
            // description in place.
            if (alphaTreeItem.Children.Count == 0)
            {
                this.SelectedDescription = alphaTreeItem.Description;

            }
        }

        /// <summary>
        /// 双击
        /// </summary>
        private void ButtonDown(object obj)
        {
            if (obj == null) return;

            MouseButtonEventArgs e = obj as MouseButtonEventArgs;

            if (e == null || e.Source == null) return;

            TreeView view = e.Source as TreeView;

            // Uses SelectedItem rather than hit testing, so the entry added is whatever the tree
            // has selected when the double-click arrives.
            if (view == null || view.SelectedItem == null) return;
            AlphaTreeItem treeItem = view.SelectedItem as AlphaTreeItem;

            if (treeItem != null)
            {
                // Group nodes and items flagged IsFolder are never added; only leaves reach
                // AddStrategy.
                if (treeItem.Children.Count > 0)
                    return;
                if (treeItem.IsFolder)
                    return;
                AddStrategy(treeItem);
            }
        }

        /// <summary>
        /// 设置比较符号
        /// 1.无区间选择，去掉区间值的结果
        /// 2.区间选择，去掉数值的结果
        /// </summary>
        private void SetCompareSymbol()
        {
            // Each branch keeps only the fields its symbol uses. Noselect clears all values.
            // Between and Custom keep the start and end values. Every other symbol keeps the single number.
            // Only the Noselect branch keeps the weight.
            foreach (var item in StrategysSource)
            {
                if (item.SelectedSymbol == (int)CompareSymbolType.Noselect)
                {
                    item.StartNum = string.Empty;
                    item.EndNum = string.Empty;
                    item.Num = string.Empty;
                }
                else if (item.SelectedSymbol == (int)CompareSymbolType.Between || item.SelectedSymbol == (int)CompareSymbolType.Custom)
                {
                    item.Num = string.Empty;
                    item.Weight = 0;
                }
                else
                {
                    item.StartNum = string.Empty;
                    item.EndNum = string.Empty;
                    item.Weight = 0;
                }
            }
        }

        private AddStrategyUC _addUc;

        /// <summary>
        /// 数据加载
        /// </summary>
        /// <param name="modelId"></param>
        public async Task<bool> LoadData(string modelId, AddStrategyUC addUc, QuaberixAlphaQuantModel quaberixAlphaQuantModel)
        {
            bool hasSuccess = false;

            // A failed tree query shows its error and returns false before any field is set, so
            // _genes, _modelId and _addUc stay unset.
            var factorList = await _alphaContext.BackTestService.GetFactorListTree();

            if (factorList.HasError)
            {
                _alphaContext.MessageBox.Show(AlphaMessageType.Error, "错误", factorList.ErrorInfo);

                return false;
            }

            _genes = factorList.Data?.FactorList;

            _modelId = modelId;

            _addUc = addUc;

            _quaberixAlphaQuantModel = quaberixAlphaQuantModel;


            // The tree comes from the whole response via AlphaTreeItemHelper, while _genes and
            // SearchSource use only its FactorList.
            List<AlphaTreeItem> alphaTreeItems = AlphaTreeItemHelper.ConvertToList(factorList.Data);
            ConvertToSearchSource(_genes);
            if (alphaTreeItems != null)
            {
                foreach (AlphaTreeItem item in alphaTreeItems)
                {
                    ForksSource.Add(item);
                }
            }

            // Counts stored factors with no match in _genes; each is logged and skipped, and one
            // warning reports the total at the end.
            int missGeneCount = 0;

            Result<string> messages;
            // Reads the saved strategy model; the method returns true only when this query
            // succeeds, even if some factors were skipped.
            var resultStrategyAsync = await _alphaContext.ApiService.QueryAsync(new ApiStrategyModel() { ModelId = modelId }, new ApiStrategyModel(), out messages);
            if (resultStrategyAsync.Item1)
            {
                ApiStrategyModel temp = resultStrategyAsync.Item2;

                foreach (ApiFactor item in temp.FactorSource)
                {
                    StrategyModel modeItem = new StrategyModel();
                    // Matched on factor id, company id and Chinese name together, so a stored
                    // factor whose name differs from the list counts as missing.
                    ApiGeneData genetemp = GetGeneDataByFactorId(_genes, item.FactorId,item.CompanyID,item.FactorChiName);

                    if (genetemp == null)
                    {
                        _alphaContext.Log.LogError(string.Format("因子列表中找不到策略模型下的因子({0})", item.FactorId));
                        missGeneCount++;
                        continue;
                    }

                    modeItem.Description = "";
                    modeItem.FactorId = item.FactorId;
                    // Id is the factor id; AddStrategy's duplicate check and StrategyDelete both
                    // compare against it.
                    modeItem.Id = item.FactorId;
                    modeItem.ModelId = temp.ModelId;
                    modeItem.SelectedSymbol = item.FactorOper;
                    modeItem.SortMethod = item.FactorOrder;
                    modeItem.StrategyName = genetemp.FactorChiName;
                    // The stored weight is a fraction shown as a percentage: 0.25 becomes 25 via
                    // DoubleToDouble, and 0 maps straight to 0; SaveData divides by 100 again.
                    modeItem.Weight = item.FactorWeight == 0f ? 0d : CommonEx.DoubleToDouble(item.FactorWeight * 100d);
                    modeItem.RealWeight = modeItem.Weight;
                    // Any later change to this entry's weight recomputes RealWeight for every
                    // entry.
                    modeItem.WeightChanged += (s, e) => { NormalizationWeight(); };

                    modeItem.Description = genetemp.FactorMemo;
                    //数值,起始值,结束值
                    if (item.FactorOper == (int)CompareSymbolType.Between || item.FactorOper ==  (int)CompareSymbolType.Custom)
                    {
                        // Between and Custom load FactorMinValue and FactorMaxValue as start and
                        // end; other symbols load FactorMinValue as Num. Null values become empty
                        // text.
                        modeItem.StartNum = FloatDBNullToString(item.FactorMinValue);
                        modeItem.EndNum = FloatDBNullToString(item.FactorMaxValue);
                    }
                    else
                    {
                        modeItem.Num = FloatDBNullToString(item.FactorMinValue);
                    }
                    modeItem.FactorSource = genetemp.FactorDataSource;
                    modeItem.Unit = item.FactorUnit;
                    modeItem.DataBelong = item.DataBelong;
                    modeItem.CompanyID = item.CompanyID;
                    modeItem.AreasSource.Add(genetemp.FactorChiName, genetemp.FactorChiName);

                    StrategysSource.Add(modeItem);
                }
                hasSuccess = true;
            }
            else
            {
                _alphaContext.MessageBox.Show(AlphaMessageType.Error, "错误", string.Format("{0}({1})", "查询策略模型失败", messages.ErrorInfo));
            }

            if (missGeneCount > 0)
            {
                _alphaContext.MessageBox.Show(AlphaMessageType.Warn, "警告", string.Format("[{0}]个因子不存在", missGeneCount));
            }

            return hasSuccess;
        }

        /// <summary>
        /// Depth-first search through each node's Item children for the first node matching both
        /// factor id and company id; returns null for a null or empty list or when nothing matches.
        /// </summary>
        private QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity.GeneData GetGeneDataByFactorId(List<GeneData> genes, string factorId,string companyId)
        {
            if (genes != null && genes.Count > 0)
            {
                foreach (var item in genes)
                {
                    if (item.FactorId == factorId && item.CompanyID == companyId)
                    {
                        return item;
                    }
                    if (item.Item.Count > 0)
                    {
                        GeneData gene = this.GetGeneDataByFactorId(item.Item, factorId, companyId);
                        if (gene != null)
                            return gene;
                    }
                }
                return null;
            }
            else
            {
                return null;
            }
        }
        private QUABERIX.Component.Alpha.Common.ApiGeneData GetGeneDataByFactorId(List<ApiGeneData> genes, string factorId, string companyId,string factorName)
        {
            // Searches only the top level of genes, needing all three keys to match, and returns
            // null when none do; genes must not be null, since Find is called on it directly.
            return genes.Find(p => p.FactorId == factorId && p.CompanyID == companyId && p.FactorChiName == factorName);
        }
        /// <summary>
        /// GeneData 转AlphaTreeItem
        /// </summary>
        /// <param name="treeItems"></param>
        /// <returns></returns>
        private List<AlphaTreeItem> ConvertToList(List<GeneData> treeItems)
        {
            // Returns null rather than an empty list for no input; the recursive caller checks for
            // null before adding children.
            if (treeItems == null || treeItems.Count == 0)
                return null;

            List<AlphaTreeItem> children = new List<AlphaTreeItem>();

            foreach (var item in treeItems)
            {
                AlphaTreeItem tempChild = new AlphaTreeItem();

                tempChild.ID = item.FactorId;
                tempChild.ParentId = item.PFactorId;
                tempChild.TreeItemName = item.FactorName;
                tempChild.Description = item.Desc;
                tempChild.Param = item;

                // Nodes with Flag "3" are kept, but their Item children are not converted, so they
                // appear as leaves.
                if (item.Item.Count > 0 && item.Item != null && item.Flag != "3")
                {
                    List<AlphaTreeItem> subChildren = ConvertToList(item.Item);

                    if (subChildren != null && subChildren.Count > 0)
                    {
                        foreach (AlphaTreeItem subChildItem in subChildren)
                        {
                            tempChild.Children.Add(subChildItem);
                        }
                    }
                }

                children.Add(tempChild);
            }

            return children;
        }

        /// <summary>
        /// QUABERIX.Component.Alpha.Common.ApiGeneData 转搜索数据
        /// </summary>
        /// <param name="treeItems"></param>
        private void ConvertToSearchSource(List<ApiGeneData> treeItems)
        {
            // Flat: only the top level becomes search entries, each with id, data source, Chinese
            // name and the PinYin.GetFirstPinyin result for the name; Search later resolves a pick
            // by id, name and data source.
            if (treeItems == null || treeItems.Count == 0)
                return;

            foreach (var item in treeItems)
            {
                TSearchData searchData = new TSearchData();

                searchData.ID = item.FactorId;
                searchData.DataBelong = item.DataBelong;
                searchData.Name = item.FactorChiName;
                searchData.PinYinSpelling = PinYin.GetFirstPinyin(item.FactorChiName);

                SearchSource.Add(searchData);
            }
        }

        private async void SaveData()
        {
            // With no model id nothing is saved and no message is shown.
            if (!string.IsNullOrEmpty(_modelId))
            {
                Result<string> message;
                // The model is read again and its factor list replaced wholesale by the current
                // entries, so factors removed in the dialog are dropped while the model's other
                // fields keep their stored values.
                var resultStrategyAsync = await _alphaContext.ApiService.QueryAsync(new ApiStrategyModel() { ModelId = _modelId }, new ApiStrategyModel(), out message);

                if (resultStrategyAsync.Item1)
                {
                    ApiStrategyModel data = resultStrategyAsync.Item2;
                    data.FactorSource.Clear();
                    //数值,起始值,结束值
                    foreach (StrategyModel item in StrategysSource)
                    {
                        ApiFactor model = new ApiFactor();
                        // Looked up by StrategyName, which both creation paths set from the
                        // factor's Chinese name; genetemp has to be found, as its fields are read
                        // below.
                        ApiGeneData genetemp = GetGeneDataByFactorId(_genes, item.FactorId, item.CompanyID, item.StrategyName);
                        model.FactorChiName = item.StrategyName;
                        model.FactorId = item.FactorId;
                        if (item.SelectedSymbol == (int)CompareSymbolType.Between || item.SelectedSymbol == (int)CompareSymbolType.Custom)
                        {
                            model.FactorMinValue = StringToFloatDBNull(item.StartNum);
                            model.FactorMaxValue = StringToFloatDBNull(item.EndNum);
                        }
                        else
                        {
                            // For symbols other than Between and Custom, FactorMaxValue is not set
                            // on the new ApiFactor.
                            model.FactorMinValue = StringToFloatDBNull(item.Num);
                        }
                        model.FactorName = genetemp.FactorName;
                        model.FactorOper = item.SelectedSymbol;
                        model.FactorOrder = item.SortMethod;
                        model.FactorScale = genetemp.FactorScale;
                        model.DataBelong = genetemp.DataBelong;
                        model.CompanyID = genetemp.CompanyID;
                        model.FactorStatus = genetemp.FactorStatus;
                        model.FactorUnit = item.Unit;
                        // Converts the percentage back to a fraction: 25 becomes 0.25.
                        model.FactorWeight = (float)item.Weight / 100f;
                        data.FactorSource.Add(model);
                    }
                    Result<string> messages;
                    var resultUpdateStrategyAsync = await _alphaContext.ApiService.UpdateAsync(data, new ApiStrategyModel(), out messages);

                    if (resultUpdateStrategyAsync.Item1)
                    {
                        // Publishes FactorsUpdate to event aggregator subscribers; nothing is
                        // published when the update fails.
                        _alphaContext.EventAggregatorService.GetEvent<ProviderEvent<EventAggregateUpdateType>>().Publish(EventAggregateUpdateType.FactorsUpdate);
                    }
                    else
                    {
                        _alphaContext.MessageBox.Show(AlphaMessageType.Error, "错误", string.Format("{0}({1})", "修改策略模型失败", messages.ErrorInfo));
                    }
                }
                else
                {
                    _alphaContext.MessageBox.Show(AlphaMessageType.Error, "错误", string.Format("{0}({1})", "查询策略模型失败", message.ErrorInfo));
                }
            }
        }

        //float? 转 String
        private String FloatDBNullToString(float? num)
        {
            // Null becomes empty text, which the value check in Sure counts as not filled.
            if (!num.HasValue)
            {
                return "";
            }
            // Formats with the current culture, as float.ToString does.
            return num.ToString();
        }

        //String 转 float?
        private float? StringToFloatDBNull(string str)
        {
            if (string.IsNullOrEmpty(str))
                return null;
            // Convert.ToSingle parses with the current culture and throws FormatException for text
            // that is not a number.
            return Convert.ToSingle(str);
        }

        /// <summary>
        /// 搜索下拉框
        /// </summary>
        /// <param name="param"></param>
        private void Search(object param)
        {
            if (param == null) return;
            SelectionChangedEventArgs comboData = param as SelectionChangedEventArgs;

            if (comboData.AddedItems == null || comboData.AddedItems.Count == 0) return;

            //搜索的内容
            TSearchData search = comboData.AddedItems[0] as TSearchData;

            if (search == null) return;

            // Builds a temporary tree item whose Param is the first gene matching id, name and
            // data source; if none matches, Param is null and AddStrategy adds nothing.
            AddStrategy(new AlphaTreeItem() { Param = _genes.FirstOrDefault(c=>c.FactorId==search.ID && c.FactorChiName == search.Name && c.DataBelong == search.DataBelong), ID = search.ID, TreeItemName = search.Name});
        }

        /// <summary>
        /// 添加策略
        /// </summary>
        /// <param name="treeItem"></param>
        private void AddStrategy(AlphaTreeItem treeItem)
        {
            // Entries come only from ApiGeneData stored in Param; a factor already listed with the
            // same id and company is skipped without a message.
            if (treeItem != null && treeItem.Param != null)
            {
                QUABERIX.Component.Alpha.Common.ApiGeneData geneData = treeItem.Param as QUABERIX.Component.Alpha.Common.ApiGeneData;
                ApiGeneData gene = GetGeneDataByFactorId(_genes, geneData.FactorId,geneData.CompanyID,geneData.FactorChiName);
                if (geneData == null) return;
                string key = geneData.FactorId;
                if (StrategysSource.Any(p => p.Id == geneData.FactorId && p.CompanyID == geneData.CompanyID))
                {
                    return;
                }

                _selecttreeItem = treeItem;
                StrategyModel model = new StrategyModel();
                model.Id = key;
                model.ModelId = _modelId;

                model.WeightChanged += (s, e) => { NormalizationWeight(); };
                model.FactorId = geneData.FactorId;
                model.DataBelong = geneData.DataBelong;
                model.StrategyName = geneData.FactorChiName;
                model.Description = geneData.FactorMemo;
                model.FactorSource = geneData.FactorDataSource;
                model.Unit = geneData.FactorUnit;
                model.CompanyID = geneData.CompanyID;
                // New entries start with sort 0 and symbol 0; weight and values are not set here.
                model.SortMethod = 0;
                model.SelectedSymbol = 0;


                model.AreasSource.Add(geneData.FactorChiName, geneData.FactorChiName);
                // Appended at the end, so a new entry becomes the one that absorbs the leftover
                // gap in Sure and NormalizationWeight.
                StrategysSource.Insert(StrategysSource.Count, model);
            }
        }
    }
}
