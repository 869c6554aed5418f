/*
 * Backs a stock-pool editing dialog with three parts: a tree of preset market blocks on the left,
 * a candidate list filled from the quote service for the chosen block, and a selected list that is
 * written back as the pool's underlying securities. Construction reads the full product list once,
 * which serves as a lookup cache and as the source for search. LoadData must run first with a pool
 * id and the dialog control. It builds the tree, queries the pool, fills SelectedStocks and keeps
 * the ApiStockPool that SaveData later rewrites. Clicking a tree node runs LoadProducts, while the
 * insert, search and import commands add to SelectedStocks, treating market code plus stock code
 * as the identity of a stock.
 */
using TORREBEX.Log;
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Control;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using QUABERIX.Core;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.TextFormatting;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.ViewModel
{
    public class SelectStockUCViewModel : ViewModelBase
    {
        #region 静态变量
        /// <summary>
        /// Lazily created shared instance; volatile makes a reference published under the lock
        /// visible to threads that read it without locking.
        /// </summary>
        static volatile SelectStockUCViewModel instance = null;
        private static readonly object obj = new object();
        #endregion

        #region 私有变量
        /// <summary>
        /// 股票池Id
        /// </summary>
        string _stockId;
        /// <summary>
        /// 股票池名称
        /// </summary>
        string _stockName;
        /// <summary>
        /// 界面控件
        /// </summary>
        SelectStockUC _addUc;
        /// <summary>
        /// 选择左侧树节点
        /// </summary>
        AlphaTreeItem _selecttreeItem;
        /// <summary>
        /// 上下文对象
        /// </summary>
        AlphaContext _alphaContext;

        /// <summary>
        /// Rows gathered by upload clicks during one import dialog; they are merged into
        /// SelectedStocks only on confirmation and cleared after every dialog.
        /// </summary>
        List<AlphaStockPoolModel> _upLoadSource;

        /// <summary>
        /// 策略依赖股票池数据
        /// </summary>
        private ApiStockPool currentApiStockPool;

        /// <summary>
        /// 缓存行情API获取字典数据
        /// </summary>
        List<ProductInfo> _cacheQuoteCodes;

        /// <summary>
        /// 最近一次候选加载请求序号
        /// </summary>
        private int _loadProductsVersion;
        #endregion

        #region 属性
        public static SelectStockUCViewModel Instance
        {
            get
            {
                // The outer check skips the lock on every read once the instance exists; the inner
                // check stops two threads that both passed the outer check from each creating an
                // instance.
                if (instance == null)
                {
                    lock (obj)
                    {
                        if (instance == null)
                        {
                            instance = new SelectStockUCViewModel();
                        }
                    }
                }
                return instance;
            }
        }


        /// <summary>
        /// 左侧股票池树
        /// </summary>
        public ObservableCollection<AlphaTreeItem> AlphaModelTVSource { get; set; }


        /// <summary>
        /// 左侧树节点选中事件
        /// </summary>
        public ICommand LeftButtonDownCommand
        {
            get
            {
                // A new stateless command is built on every get, so any of these instances behaves
                // the same.
                return new RelayCommand<object>((obj) => ButtonDown(obj));
            }
        }
        /// <summary>
        /// 批量导入
        /// </summary>
        public ICommand AllImport
        {
            get
            {
                return new RelayCommand<object>(OnAllImport);
            }
        }
        /// <summary>
        /// 导出下拉框
        /// </summary>
        public ICommand CmbClickCommand
        {
            get { return new RelayCommand<object>(OnClickCommand); }
        }
        /// <summary>
        /// 选中候选股票池添加到选中列表命令
        /// </summary>
        public ICommand InsertCommand
        {
            get { return new RelayCommand<object>(OnInsertCommand); }
        }

        public ICommand AllInsertCommand
        {
            get
            {
                return new RelayCommand<object>(OnAllInsertCommand);
            }
        }
        /// <summary>
        /// 搜索股票池
        /// </summary>
        public ICommand SearchCommand
        {
            get { return new RelayCommand<object>((obj) =>
            {
                // Expects the selection-changed args of the search box; only the first added item
                // is used.
                if (obj == null) return;
                SelectionChangedEventArgs eventArgs = obj as SelectionChangedEventArgs;
                if (eventArgs.AddedItems == null || eventArgs.AddedItems.Count <= 0) return;
                TSearchData search = eventArgs.AddedItems[0] as TSearchData;
                if (search == null) return;
                // Duplicates are detected here by market code plus stock code, as in import and
                // insert.
                if (SelectedStocks.Any(c => c.StockCode == search.ID && c.MarketCode == search.MarketCode)) return;
                // Searched stocks go to the top of the list, while insert and import append at the
                // end.
                SelectedStocks.Insert(0, new AlphaStockPoolModel()
                {
                    StockId = _stockId,
                    IsSelected = false,
                    Name = search.Name,
                    ID = _stockId,
                    StockCode = search.ID,
                    MarketCode = _cacheQuoteCodes.FirstOrDefault(c => c.ProdCode == search.ID && c.MarketCode == search.MarketCode)?.MarketCode
                });
                // SelectedCount is a separate notifying property rather than a view of the
                // collection, so every change to SelectedStocks must reset it.
                SelectedCount = SelectedStocks.Count;
            }
            ); }
        }

        /// <summary>
        /// 从选中列表移除选中的股票池
        /// </summary>
        public ICommand RemoveCommand
        {
            get { return new RelayCommand<object>(OnRemoveCommand); }
        }
        /// <summary>
        /// 全部移除选中的股票池
        /// </summary>
        public ICommand AllRemoveCommand
        {
            get { return new RelayCommand<object>(OnAllRemoveCommand); }
        }
        /// <summary>
        /// +
        /// </summary>
        public ICommand AddCommand
        {
            get { return new RelayCommand<object>(OnAddCommand); }
        }
        /// <summary>
        /// *
        /// </summary>
        public ICommand MulCommand
        {
            get { return new RelayCommand<object>(OnMulCommand); }
        }
        /// <summary>
        /// -
        /// </summary>
        public ICommand SubCommand
        {
            get { return new RelayCommand<object>(OnSubCommand); }
        }

        /// <summary>
        /// 确定添加股票池
        /// </summary>
        public ICommand BtnSure
        {
            get
            {
                return new RelayCommand(() =>
                {
                    Sure();
                }
                );
            }
        }


        /// <summary>
        /// 导出下来框数据
        /// </summary>
        public ObservableCollection<string> ExportMethod
        {
            get
            {
                // A fresh list is built on each get; OnClickCommand treats the first entry as
                // export-all by looking for a substring it contains.
                ObservableCollection<string> collection = new ObservableCollection<string>();
                collection.Add("全部导出");
                collection.Add("导出选中");
                return collection;
            }
        }


        /// <summary>
        /// 股票池搜索源
        /// </summary>
        public ObservableCollection<TSearchData> SearchSource { get; set; }


        /// <summary>
        /// 候选股票池数据
        /// </summary>
        public ObservableCollection<AlphaStockPoolModel> CandidateStocks { get; set; }

        /// <summary>
        /// 候选股票池数量
        /// </summary>
        public int CandidateCount
        {
            get
            {
                return GetValue(() => CandidateCount);
            }
            set
            {
                SetValue(() => CandidateCount, value);
            }
        }


        /// <summary>
        /// 选中股票池数据
        /// </summary>
        public ObservableCollection<AlphaStockPoolModel> SelectedStocks { get; set; }



        /// <summary>
        /// 选中股票池数量
        /// </summary>
        public int SelectedCount
        {
            get
            {
                return GetValue(() => SelectedCount);
            }
            set
            {
                SetValue(() => SelectedCount, value);
            }
        }

        #endregion

        #region 构造函数
        public SelectStockUCViewModel()
        {
            Initialize();
        }


        private void Initialize()
        {
            _alphaContext = new AlphaContext();
            AlphaModelTVSource = new ObservableCollection<AlphaTreeItem>();

            CandidateStocks = new ObservableCollection<AlphaStockPoolModel>();

            SelectedStocks = new ObservableCollection<AlphaStockPoolModel>();

            if (_cacheQuoteCodes == null)
            {
                _cacheQuoteCodes = new List<ProductInfo>();
                // Synchronous quote-service call during construction, so the first Instance read
                // waits until the whole product list has arrived.
                List<ProductInfo> productInfo = _alphaContext.QuoteService.GetAllProductList();
                _cacheQuoteCodes.AddRange(productInfo);
            }
            // Grouping on code, name and market collapses repeated product rows: two identical
            // rows give one search item, but the same code in two markets gives two.
            // PinYinSpelling is filled by PinYin.GetFirstPinyin from the name.
            SearchSource = new ObservableCollection<TSearchData>(new List<TSearchData>(_cacheQuoteCodes.GroupBy(a => new { a.ProdCode, a.Name, a.MarketCode}).Select(b => new TSearchData()
            {
                ID = b.Key.ProdCode,
                Name = b.Key.Name,
                PinYinSpelling=PinYin.GetFirstPinyin(b.Key.Name),
                MarketCode=b.Key.MarketCode
            })));

            _upLoadSource = new List<AlphaStockPoolModel>();
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// True while an upload click is being processed; OnAllImport returns at once while it is
        /// set.
        /// </summary>
        private bool isImport = false;
        /// <summary>
        /// 批量导入
        /// </summary>
        /// <param name="obj"></param>
        private void OnAllImport(object obj)
        {
            if (isImport) return;

            // A new import control is created per call, so the handlers attached below belong to
            // this dialog only.
            ImportStockUC addUc = new ImportStockUC();


            addUc.btnDownload.Click += (ss, ee) =>
            {
                using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    dialog.Description = "请选择文件路径";
                    dialog.ShowNewFolderButton = true;
                    dialog.RootFolder = Environment.SpecialFolder.Desktop;
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // The template is looked for beside the executing assembly: everything up
                        // to and including the last backslash of its location is the folder, e.g.
                        // C:\app\x.dll gives C:\app\.
                        string tempFilePath = Assembly.GetExecutingAssembly().Location;
                        string modelPath = System.IO.Path.Combine(tempFilePath.Substring(0, tempFilePath.LastIndexOf("\\") + 1), "模板.xls");
                        string _path = System.IO.Path.Combine(dialog.SelectedPath, "模板.xls");
                        // If no template file sits there, nothing is copied and no message is
                        // shown.
                        if (System.IO.File.Exists(modelPath))
                        {
                            // Overwrite is true, so an existing template in the chosen folder is
                            // replaced.
                            System.IO.File.Copy(modelPath, _path, true);
                            _alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Success, "下载成功", "导入模板下载成功");
                        }
                    }
                }

            };
            addUc.btnUpload.Click += (ss, ee) =>
            {
                try
                {
                    isImport = true;
                    OpenFileDialog dlg = new OpenFileDialog();
                    dlg.Filter = "Excel文件(*.xls)|*.xls";
                    dlg.FilterIndex = 1;
                    dlg.RestoreDirectory = true;
                    dlg.Multiselect = false;
                    if (dlg.ShowDialog() == true)
                    {
                        List<AlphaStockPoolModel> tempModels = new List<AlphaStockPoolModel>();
                        var fileName1 = dlg.FileName.ToString();
                        var fileName = fileName1.Substring(fileName1.LastIndexOf("\\") + 1);
                        // NPOIHelper reads the workbook's rows into pool models; a read error
                        // lands in the catch below and is shown as a message.
                        tempModels = Common.Helper.NPOIHelper.ImportExceltoList<AlphaStockPoolModel>(fileName1);
                        foreach (var item in tempModels)
                        {
                            // Rows are deduplicated by stock code plus market code against
                            // everything uploaded earlier in this dialog, so uploading the same
                            // file twice adds nothing the second time.
                            if (!_upLoadSource.Exists((AlphaStockPoolModel p) => p.StockCode == item.StockCode && p.MarketCode == item.MarketCode))
                            {
                                // Each newly accepted code is appended with a trailing comma to
                                // the text box as a preview.
                                addUc.rtboximportstock.AppendText(string.Format("{0},", item.StockCode));
                                _upLoadSource.Add(item);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", ex.Message);
                }
                finally
                {
                    // Cleared in finally so a failed upload does not block later imports.
                    isImport = false;
                }


            };
            // Modal call that returns when the dialog closes; only a true result counts as
            // confirmation.
            bool? flag = WindowHelper.ShowDialog(_alphaContext.Window, addUc, "批量导入股票", "", Visibility.Collapsed);

            if (flag == true)
            {
                foreach (var item in _upLoadSource)
                {
                    // A second deduplication against the current selection. Merged rows are
                    // unticked and stamped with the current pool id.
                    if (!SelectedStocks.Any(p => p.MarketCode == item.MarketCode && p.StockCode == item.StockCode))
                    {
                        item.IsSelected = false;
                        item.StockId = _stockId;
                        SelectedStocks.Add(item);
                    }
                }
                SelectedCount = SelectedStocks.Count;

            }
            // Cleared whether confirmed or cancelled, so a cancelled import leaves nothing behind
            // for the next one.
            _upLoadSource.Clear();

        }
        /// <summary>
        /// 导出候选股票池/选中股票池
        /// </summary>
        /// <param name="obj"></param>
        private void OnClickCommand(object obj)
        {
            try
            {
                // obj is the chosen ExportMethod string.
                string selectStr = obj.ToString();
                if (string.IsNullOrEmpty(selectStr)) return;
                // Exporting only the ticked rows needs at least one ticked row in SelectedStocks;
                // otherwise a notice is shown, owned by the dialog window.
                if (!selectStr.Contains("全部"))
                {
                    var tempSelectedStock = SelectedStocks.Where(p => p.IsSelected);
                    if (tempSelectedStock == null || tempSelectedStock.Count() <= 0)
                    {
                        _alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Info, "请选中导出项", "选中导出项，才能导出选中数据", Window.GetWindow(_addUc));
                        return;
                    }
                }

                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "Excel文件(*.xls)|*.xls";
                dlg.FilterIndex = 1;
                dlg.RestoreDirectory = true;
                if (dlg.ShowDialog() == true)
                {
                    var fileName1 = dlg.FileName.ToString();
                    var fileName = fileName1.Substring(fileName1.LastIndexOf("\\") + 1);


                    if (selectStr.Contains("全部"))
                    {
                        // Both branches write only the Name, StockCode and MarketCode properties,
                        // with a sheet title that includes the pool name from LoadData.
                        NPOIHelper.ExportListToExcel(SelectedStocks.ToList(), string.Format("股票池{0}全部导出数据", _stockName), fileName1, new List<string>
                        {
                            "Name",
                            "StockCode",
                            "MarketCode"
                        });
                    }
                    else
                    {
                        var lstSelectedStocks = SelectedStocks.Where(p => p.IsSelected);
                        NPOIHelper.ExportListToExcel(lstSelectedStocks.ToList(), string.Format("股票池{0}导出选中数据", _stockName), fileName1, new List<string>
                        {
                            "Name",
                            "StockCode",
                            "MarketCode"
                        });
                    }

                    _alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Info, "导出成功", Window.GetWindow(_addUc));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 树形点击
        /// </summary>
        /// <param name="obj"></param>
        private void ButtonDown(object obj)
        {
            // Anything other than tree selection-changed args, or a new value that is not an
            // AlphaTreeItem, is ignored.
            RoutedPropertyChangedEventArgs<object> eventArgs = obj as RoutedPropertyChangedEventArgs<object>;
            if (eventArgs != null)
            {
                AlphaTreeItem selectModel = eventArgs.NewValue as AlphaTreeItem;
                if (selectModel != null)
                {
                    // Stored so LoadProducts knows which block to query.
                    _selecttreeItem = selectModel;
                    LoadProducts();
                }
            }
        }

        private async void LoadProducts()
        {
            if (_selecttreeItem == null) return;
            // Param is a comma-separated list of block keys, each written as "a|b" or just "b".
            // For example "X|Y,Z" becomes QuoteCode("X","Y") and QuoteCode("","Z"). The root
            // folder's empty Param yields a single QuoteCode("","").
            var codes = _selecttreeItem.Param.ToString().Split(new char[] { ',' });

            List<QuoteCode> blockKeyList = new List<QuoteCode>();
            foreach (var hqTypeCode in codes)
            {
                if (hqTypeCode.Contains('|'))
                    blockKeyList.Add(new QuoteCode(hqTypeCode.Split(new char[] { '|' })[0], hqTypeCode.Split(new char[] { '|' })[1]));
                else
                    blockKeyList.Add(new QuoteCode("", hqTypeCode));
            }
            // Each call takes a new number. After the await, a result is dropped if another call
            // started in the meantime. For example, clicking block A (1) and then block B (2)
            // means A's late result is discarded because 1 ≠ 2, so it cannot overwrite B's
            // candidates.
            int version = ++_loadProductsVersion;
            // The query runs on a worker thread; the continuation after await returns to the
            // calling context, where the version check and the collection updates happen.
            IList<ProductInfo> lsQuote = await Task.Run(() =>
            {
                IList<ProductInfo> result = null;
                try
                {
                    result = _alphaContext.QuoteService.GetProductList(blockKeyList);

                }
                catch (Exception ex)
                {
                    // A failed query is logged and yields null, which clears the candidate list
                    // below.
                    AlphaStatic.Logger.LogError(ex.Message);
                }
                return result;
            }
            );
            if (version != _loadProductsVersion) return;

            if (lsQuote == null || lsQuote.Count <= 0)
            {
                CandidateStocks.Clear();
                CandidateCount = 0;
                return;
            }
            // Surplus rows are trimmed from the end, then existing models are updated in place by
            // index and new ones are added only past the old count. For example, 5 rows and 3
            // results: indices 4 and 3 are removed, and 0 to 2 are overwritten.
            if (CandidateStocks.Count > lsQuote.Count)
            {
                int n = CandidateStocks.Count;
                for (int i = n - 1; i >= lsQuote.Count; i--)
                {
                    CandidateStocks.RemoveAt(i);
                }
            }
            for (int i = 0; i < lsQuote.Count; i++)
            {
                var item = lsQuote[i];
                if (i >= CandidateStocks.Count)
                {
                    AlphaStockPoolModel model = new AlphaStockPoolModel();
                    model.Name = item.Name;
                    model.StockCode = item.ProdCode;
                    model.MarketCode = item.MarketCode;
                    // A candidate's tick mirrors whether the same market and stock code is already
                    // in SelectedStocks.
                    model.IsSelected = SelectedStocks.Any(p => p.MarketCode == model.MarketCode && p.StockCode == model.StockCode);
                    CandidateStocks.Add(model);
                }
                else
                {
                    CandidateStocks[i].Name = item.Name;
                    CandidateStocks[i].StockCode = item.ProdCode;
                    CandidateStocks[i].MarketCode = item.MarketCode;
                    CandidateStocks[i].IsSelected = SelectedStocks.Any(p => p.MarketCode == item.MarketCode && p.StockCode == item.ProdCode);
                }
            }
            // Set once after the loop, because CandidateCount does not track the collection on its
            // own.
            CandidateCount = CandidateStocks.Count;
        }


        /// <summary>
        /// 初始化加载数据
        /// </summary>
        internal async Task<bool> LoadData(string stockId, SelectStockUC addUc)
        {
            // Returns true only when the pool query succeeds and returns a pool.
            bool hasSuccess = false;
            // With an empty id or a null control, the tree is not rebuilt, but the query below
            // still runs with the previously stored _stockId.
            if (!string.IsNullOrEmpty(stockId) && addUc != null)
            {

                _stockId = stockId;
                _addUc = addUc;
                #region 获取并设置左侧树信息


                AlphaTreeItem treeItem = new AlphaTreeItem();
                treeItem.TreeItemName = "股票市场类";
                treeItem.IsFolder = true;
                treeItem.ParentId = "-1";
                treeItem.ID = System.Guid.NewGuid().ToString();
                treeItem.IsExpanded = true;
                treeItem.Param = string.Empty;//默认没有块
                //加载快捷选项板块
                var chlId = System.Guid.NewGuid().ToString();
                // Children come from the fields of StockPoolConstType. Each takes the field's
                // description as its label and the field's value as Param, which LoadProducts
                // later splits into block keys.
                foreach (var item in typeof(Common.Enums.StockPoolConstType).GetFields())
                {
                    AlphaTreeItem chlTree = new AlphaTreeItem();
                    chlTree.TreeItemName = EnumHelper.GetDescription(item);
                    chlTree.IsFolder = false;
                    chlTree.ParentId = treeItem.ID;
                    chlTree.Param = item.GetValue(item);
                    chlTree.ID = chlId;

                    // A fresh GUID is generated for the next child, so every node gets its own id.
                    chlId = System.Guid.NewGuid().ToString();

                    treeItem.Children.Add(chlTree);
                }
                // Cleared first so repeated LoadData calls replace the tree instead of stacking
                // roots.
                AlphaModelTVSource.Clear();
                AlphaModelTVSource.Add(treeItem);


                #endregion
            }

            #region 策略依赖数据
            Result<string> message;
            //查询当前股票池
            var resultStockAsync = await _alphaContext.ApiService.QueryAsync(new ApiStockPool() { Id = _stockId }, new ApiStockPool(), out message);
            if (resultStockAsync.Item1)
            {
                var result = resultStockAsync.Item2;
                if (result != null)
                {
                    _stockName = result.Name;
                    // The selection is replaced by the pool's stored underlying securities.
                    SelectedStocks.Clear();

                    foreach (var item in result.Underlying)
                    {
                        AlphaStockPoolModel temp = new AlphaStockPoolModel();
                        temp.ID = result.Id;
                        temp.StockId = result.Id;
                        temp.StockCode = item.StockCode;
                        // The name is looked up synchronously per stock from the quote service;
                        // unknown codes get an empty name.
                        temp.Name = GetStockNameByStockCode(item.StockCode, item.MarketCode);
                        temp.MarketCode = item.MarketCode;
                        SelectedStocks.Add(temp);
                    }
                    SelectedCount = SelectedStocks.Count;

                    // Kept so SaveData updates this same pool object.
                    currentApiStockPool = result;
                    hasSuccess = true;
                }
            }
            else
            {
                _alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", $"{"查询股票池"}{message.ErrorInfo}");
            }
            #endregion
            return hasSuccess;
        }


        /// <summary>
        /// 保存数据
        /// </summary>
        private void Sure()
        {
            // SaveData is async void and is not awaited, so the window closes while the update may
            // still be running; a failure message appears later through the dispatcher.
            SaveData();
            Window.GetWindow(_addUc).Close();
        }

        private async void SaveData()
        {
            // Nothing is saved unless LoadData obtained a pool.
            if (currentApiStockPool != null)
            {
                Result<string> messages;
                // Underlying is rebuilt from the whole selected list, so removed stocks drop out
                // and the order follows SelectedStocks.
                currentApiStockPool.Underlying.Clear();
                foreach (var item in SelectedStocks)
                {
                    ApiSecu apiSecu = new ApiSecu();
                    apiSecu.MarketCode = item.MarketCode;
                    apiSecu.StockCode = item.StockCode;
                    currentApiStockPool.Underlying.Add(apiSecu);
                }
                var resultUpdateStrategyAsync = await _alphaContext.ApiService.UpdateAsync(currentApiStockPool, new ApiStockPool(), out messages);
                if (!resultUpdateStrategyAsync.Item1)
                {
                    // The error message is queued onto the UI thread; with no dispatcher it is
                    // skipped.
                    Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
                    {
                        _alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", $"{"修改股票池失败"}({messages.ErrorInfo})");
                    }));
                }
            }
        }

        /// <summary>
        /// 根据股票代码获取当前股票名称
        /// </summary>
        /// <param name="stockCode"></param>
        /// <returns></returns>
        private string GetStockNameByStockCode(string stockCode,string marketCode)
        {
            // Returns an empty string when the quote service has no product for this code and
            // market.
            var code = _alphaContext.QuoteService.GetProInfoByProCode(stockCode, marketCode);
            if (code != null)
            {
                return code.Name;
            }
            return string.Empty;
        }

        private AlphaStockPoolModel DeepCopy(AlphaStockPoolModel item)
        {
            // Builds a separate model so the candidate and selected lists never share objects;
            // ticking a row in one list does not change the other. ID is not copied, and StockId
            // is set to the current pool.
            AlphaStockPoolModel model = new AlphaStockPoolModel();
            model.Description = item.Description;
            model.StockId = _stockId;
            model.IsSelected = false;
            model.Name = item.Name;
            model.StockCode = item.StockCode;
            model.MarketCode = item.MarketCode;
            return model;
        }
        /// <summary>
        /// 选中的候选股票池添加到选中列表
        /// </summary>
        /// <param name="obj"></param>
        private void OnInsertCommand(object obj)
        {
            var tempStocks = CandidateStocks.Where(p => p.IsSelected);
            if (tempStocks != null)
            {
                foreach (var item in tempStocks)
                {
                    // Only ticked candidates that are not already selected, by market plus stock
                    // code, are appended.
                    if (!SelectedStocks.Any(p => p.MarketCode == item.MarketCode && p.StockCode == item.StockCode))
                    {
                        SelectedStocks.Add(DeepCopy(item));
                    }
                }
                SelectedCount = SelectedStocks.Count;
            }
        }
        /// <summary>
        /// 全部将本地的股票池 添加到选中列表
        /// </summary>
        /// <param name="obj"></param>
        private void OnAllInsertCommand(object obj)
        {
            foreach (var item in CandidateStocks)
            {
                // Also ticks every candidate, so each candidate shows as selected afterwards.
                item.IsSelected = true;
                if (!SelectedStocks.Any(p => p.MarketCode == item.MarketCode && p.StockCode == item.StockCode))
                {
                    SelectedStocks.Add(DeepCopy(item));
                }
            }
            SelectedCount = SelectedStocks.Count;
        }

        /// <summary>
        /// 选中股票池移除
        /// </summary>
        /// <param name="obj"></param>
        private void OnRemoveCommand(object obj)
        {
            var tempStocks = SelectedStocks.Where(p => p.IsSelected).ToList();
            if (tempStocks != null && tempStocks.Count > 0)
            {
                // Rows are collected first and removed afterwards, because removing while indexing
                // forward would skip the entry after each removal.
                List<AlphaStockPoolModel> removeItems = new List<AlphaStockPoolModel>();
                for (int i = 0; i < SelectedStocks.Count; i++)
                {
                    if (SelectedStocks[i].IsSelected)
                    {
                        // The matching candidate is unticked so its box stays in step with the
                        // selection.
                        var item = CandidateStocks.FirstOrDefault(p => p.MarketCode == SelectedStocks[i].MarketCode && p.StockCode == SelectedStocks[i].StockCode);
                        if (item != null)
                        {
                            item.IsSelected = false;
                        }
                        removeItems.Add(SelectedStocks[i]);

                    }
                }
                foreach (var item in removeItems)
                {
                    SelectedStocks.Remove(item);
                }
                SelectedCount = SelectedStocks.Count;
            }
        }
        /// <summary>
        /// 全部移除选中股票池
        /// </summary>
        /// <param name="obj"></param>
        private void OnAllRemoveCommand(object obj)
        {
            // Empties the selection and unticks every candidate to match.
            SelectedStocks.Clear();
            SelectedCount = SelectedStocks.Count;
            foreach (var item in CandidateStocks)
            {
                item.IsSelected = false;
            }
        }

        private void OnAddCommand(object obj)
        {
        }

        private void OnMulCommand(object obj)
        {
        }

        private void OnSubCommand(object obj)
        {
        }
        #endregion
    }
}
