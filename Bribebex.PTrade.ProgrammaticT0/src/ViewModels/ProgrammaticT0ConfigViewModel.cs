/*
 * Backs a dialog that creates or edits a programmatic day-trade scheme: a strategy, a scheme name,
 * a valid date, a total quota and a grid of stocks with entrust amounts. On open it loads the
 * strategy list from the trade API and selects the first strategy. In new mode that selection
 * loads the strategy's stock pool into SecuCodeInfoDic and the pool grid QryStrategyStockInfos. A
 * toggle command switches between browsing the pool and editing the scheme grid
 * StrategyStockInfos, carrying checked pool rows across. Stocks can also be added by picking a
 * quote or importing a CSV. OK validates the checked rows, then sends either a new-scheme entrust
 * request or an update request built as a diff against the saved scheme.
 */
using QUABERIX.Common.Models;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.ProgrammaticT0.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.ProgrammaticT0.ViewModels
{
    /// <summary>
    /// Mode is held in two flags. IsNew is fixed by the constructor argument, and IsAddOrUpdate
    /// flips with each toggle click. OK submits only while IsAddOrUpdate is true; otherwise it
    /// validates and then does nothing.
    /// </summary>
    public class ProgrammaticT0ConfigViewModel : Plugin
    {
        private bool? dialogResult;
        /// <summary>
        /// Declared with new, so it hides the base member of the same name. Code that holds this
        /// object as its base type reads the base member, not this one. It is set to true only
        /// after a successful submit, just before TryClose.
        /// </summary>
        public new bool? DialogResult
        {
            get { return dialogResult; }
            set { dialogResult = value; }
        }
        /// <summary>
        /// True shows the scheme-editing grid and false shows the pool-browsing grid. Select-all,
        /// the group box titles and the OK dispatch all branch on it.
        /// </summary>
        public bool IsAddOrUpdate { get => GetValue(() => IsAddOrUpdate); set => SetValue(() => IsAddOrUpdate, value); }
        public ObservableCollection<StrategyInfo> StrategyInfos { get => GetValue(() => StrategyInfos); set => SetValue(() => StrategyInfos, value); }
        public StrategyInfo StrategyInfo
        {
            // OnStrategyInfoSelectionChanged is passed to SetValue as the callback. That method
            // reloads the pool only in new mode while browsing, and it always clears the
            // select-all flag.
            get => GetValue(() => StrategyInfo); set => SetValue(() => StrategyInfo, value, () =>
            {
                OnStrategyInfoSelectionChanged();
            });
        }
        /// <summary>
        /// Each read of the property returns a fresh DelegateCommand wrapping the handler, and the
        /// same holds for the other command properties below.
        /// </summary>
        public ICommand AddOrUpdateSchemeCommand
        {
            get { return new DelegateCommand(OnAddOrUpdateScheme); }
        }

        public string ValidDate
        {
            get => GetValue(() => ValidDate);
            // The string is kept for binding, and an int copy is kept in ValidDateInt for the
            // requests. The parse reads the value back through the getter after SetValue. A
            // yyyyMMdd string becomes the same digits as an int, while a non-numeric string leaves
            // ValidDateInt at 0 because TryParse writes 0 on failure.
            set
            {
                SetValue(() => ValidDate, value);
                int.TryParse(ValidDate, out ValidDateInt);
            }
        }
        public double TotalQuota { get => GetValue(() => TotalQuota); set => SetValue(() => TotalQuota, value); }
        public bool OnlyShowPositionStock
        {
            get
            {
                return GetValue(() => OnlyShowPositionStock);
            }
            set
            {
                // Changing this flag rebuilds the pool grid, either with every pool row or with
                // only the rows that have a matching position.
                SetValue(() => OnlyShowPositionStock, value, () =>
                {
                    StrategyStockInfoBindingingForView();
                });
            }
        }
        /// <summary>
        /// The callback writes IsChecked on every row of whichever grid the current mode shows: the
        /// scheme grid when IsAddOrUpdate is true, otherwise the pool grid.
        /// </summary>
        public bool IsSelectedAll { get => GetValue(() => IsSelectedAll); set => SetValue(() => IsSelectedAll, value, () => { QryStrategyStockInfosIsSelectAll(); }); }
        public ICommand DeleteStrategyStockCommand
        {
            get { return new DelegateCommand(OnDeleteStrategyStock); }
        }
        /// <summary>
        /// The scheme grid. Only its checked rows are validated and sent by OK, and in edit mode it
        /// is also compared with the saved details.
        /// </summary>
        public ObservableCollection<StrategyStockInfo> StrategyStockInfos { get => GetValue(() => StrategyStockInfos); set => SetValue(() => StrategyStockInfos, value); }

        /// <summary>
        /// The pool grid. Its rows are the same objects held as SecuCodeInfoDic values, not copies.
        /// A check set here therefore also marks the dictionary entry, and the toggle moves these
        /// very objects into the scheme grid.
        /// </summary>
        public ObservableCollection<StrategyStockInfo> QryStrategyStockInfos { get => GetValue(() => QryStrategyStockInfos); set => SetValue(() => QryStrategyStockInfos, value); }
        public ICommand OKCommand
        {
            get { return new DelegateCommand(OnOK); }
        }
        public ICommand CancelCommand
        {
            get { return new DelegateCommand(OnCancel); }
        }
        public string StrategyStock { get => GetValue(() => StrategyStock); set => SetValue(() => StrategyStock, value); }
        public string SchemeName { get => GetValue(() => SchemeName); set => SetValue(() => SchemeName, value); }
        public bool IsNew { get => GetValue(() => IsNew); set => SetValue(() => IsNew, value); }

        /// <summary>
        /// Read by OnStockSelected through its ProdCode, which is matched against pool stock codes.
        /// </summary>
        public QuoteSnapshot SelectedStock { get => GetValue(() => SelectedStock); set => SetValue(() => SelectedStock, value); }
        public string StrategyGroupBoxTitle { get => GetValue(() => StrategyGroupBoxTitle); set => SetValue(() => StrategyGroupBoxTitle, value); }
        public string StockGroupBoxTitle { get => GetValue(() => StockGroupBoxTitle); set => SetValue(() => StockGroupBoxTitle, value); }
        public DelegateCommand StockCodeTextChangedCommand
        {
            get { return new DelegateCommand(OnStockTextChanged); }
        }
        public DelegateCommand StockCodeSelectedCommand
        {
            get { return new DelegateCommand(OnStockSelected); }
        }
        public DelegateCommand ImportStockCommand
        {
            get { return new DelegateCommand(OnImportStock); }
        }
        public DelegateCommand ExportTemplateCommand
        {
            get { return new DelegateCommand(OnExportTemplate); }
        }
        /// <summary>
        /// Set only by the ValidDate setter, and sent as ValidDate in both the entrust and the
        /// update request.
        /// </summary>
        private int ValidDateInt;
        /// <summary>
        /// Null in new mode. In edit mode it is the saved scheme that fills the fields on open and
        /// serves as the baseline that the update diff is taken against.
        /// </summary>
        private StrategySchemeInfo strategySchemeInfo;
        /// <summary>
        /// The stock pool of the selected strategy, keyed by stock code. Each load swaps in a new
        /// dictionary instead of clearing the old one.
        /// </summary>
        private Dictionary<string, StrategyStockInfo> SecuCodeInfoDic;
        /// <summary>
        /// The strategy number remembered on entering the browsing view. On returning to the
        /// editing view, a different selected strategy clears the scheme grid.
        /// </summary>
        private int StrategyNoTemp = 0;
        /// <summary>
        /// A parity counter for the toggle: an odd value means editing and an even value means
        /// browsing. Edit mode starts at 1, so its first click gives 2 and switches to browsing.
        /// New mode starts at 0, so its first click gives 1 and switches to editing.
        /// </summary>
        private int tempButtonClick = 0;
        /// <summary>
        /// A snapshot of the pool rows that were checked when the view last switched to browsing.
        /// These rows are taken out of the scheme grid on the way back, so rows unchecked in the
        /// meantime do not stay behind.
        /// </summary>
        private List<StrategyStockInfo> LastSelectStrategyStockInfos;
        public ProgrammaticT0ConfigViewModel(StrategySchemeInfo strategySchemeInfo = null)
        {
            LastSelectStrategyStockInfos = new List<StrategyStockInfo>();
            // A null argument means a new scheme, which starts in the browsing view. A non-null
            // argument means an edit, which starts in the editing view with the click counter
            // already odd.
            if (strategySchemeInfo == null) // 新增
            {
                IsNew = true;
                IsAddOrUpdate = false;
            }
            else // 修改
            {
                IsNew = false;
                IsAddOrUpdate = true;
                tempButtonClick = 1;
            }
            this.strategySchemeInfo = strategySchemeInfo;
            this.Title = IsNew ? "程序化方案新增" : "程序化方案修改";
            StrategyGroupBoxTitle = IsAddOrUpdate ? "添加存入日内策略方案的策略" : "日内策略方案的策略";
            StockGroupBoxTitle = IsAddOrUpdate ? "添加存入策略方案的股票" : "策略方案的股票";
            SecuCodeInfoDic = new Dictionary<string, StrategyStockInfo>();
            // Defaults the valid date to today in yyyyMMdd form. Going through the setter also
            // fills ValidDateInt.
            this.ValidDate = DateTime.Now.ToString("yyyyMMdd");
            // Both grids start empty rather than null, so bindings and the Count checks in OK and
            // delete work before any load finishes.
            this.StrategyStockInfos = new ObservableCollection<StrategyStockInfo>();
            this.QryStrategyStockInfos = new ObservableCollection<StrategyStockInfo>();
        }
        public override async void OnOpened()
        {
            // The strategy list is awaited first so that OnStrategySchemeInfoSelected can find the
            // saved scheme's strategy in StrategyInfos. In new mode, selecting the first strategy
            // inside this load is what triggers the pool load. In edit mode that callback skips
            // the load, and the call below loads the pool itself.
            await IniProgrammaticStrategyInfos();
            if (IsAddOrUpdate && !IsNew)
            {
                OnStrategySchemeInfoSelected(this.strategySchemeInfo);
            }
        }

        /// <summary>
        /// 添加/编辑策略方案
        /// </summary>
        private void OnAddOrUpdateScheme()
        {
            // Example: in new mode the clicks give 1, 2, 3 and so on, which means editing,
            // browsing, editing.
            tempButtonClick++;
            if (tempButtonClick % 2 == 0)
            {
                IsAddOrUpdate = false;
                this.Title = "程序化方案新增";
                this.StrategyGroupBoxTitle = "日内策略方案的策略";
                this.StockGroupBoxTitle = "策略方案的股票";
                if (StrategyInfo != null)
                {
                    // Remembers which strategy was shown while browsing, so the return trip can
                    // tell whether the user switched strategies.
                    StrategyNoTemp = StrategyInfo.StrategyNo;
                }
                // Snapshots the currently checked pool rows, for the removal step when the view
                // switches back.
                this.LastSelectStrategyStockInfos = this.QryStrategyStockInfos.ToList().Where(s => s.IsChecked == true).ToList();
            }
            else
            {
                IsAddOrUpdate = true;
                this.Title = "添加/编辑程序化交易方案详细";
                this.StrategyGroupBoxTitle = "添加存入日内策略方案的策略";
                this.StockGroupBoxTitle = "添加存入策略方案的股票";
                // A different strategy means the old scheme rows belong to another pool, so the
                // grid is emptied before the new checked rows are added.
                if (StrategyInfo != null && StrategyNoTemp != StrategyInfo.StrategyNo)
                {
                    StrategyStockInfos.Clear();
                }
                var currentSelectStrategyStockInfo = this.QryStrategyStockInfos.ToList().Where(s => s.IsChecked == true).ToList();
                // First the previous snapshot is removed, then the current checks are added.
                // Example: the snapshot holds A and B, and A and C are now checked. The result is
                // B removed, A re-added and C added. Rows that came from picking or importing are
                // untouched unless they are in the snapshot.
                foreach (var item in this.LastSelectStrategyStockInfos)
                {
                    if (StrategyStockInfos.Contains(item))
                    {
                        StrategyStockInfos.Remove(item);
                    }
                }
                foreach (var item in currentSelectStrategyStockInfo)
                {
                    // Contains keeps a row that is still in the grid from being added a second
                    // time.
                    if (!StrategyStockInfos.Contains(item))
                    {
                        StrategyStockInfos.Add(item);
                    }
                }
            }
        }
        private void OnDeleteStrategyStock()
        {
            // An empty grid returns silently. A grid with no checked rows gets a warning, and
            // every deletion needs a Yes answer to the confirm box.
            if (this.StrategyStockInfos.Count == 0)
            {
                return;
            }
            if (this.StrategyStockInfos.Count(s => s.IsChecked == true) == 0)
            {
                MessageBox.Warn("请先选择要删除的策略方案详细", "提示");
                return;
            }
            if (MessageBox.Confirm("确定要删除吗?", "提示") != MessageBoxResult.Yes)
            {
                return;
            }
            // Codes are collected first because removing from StrategyStockInfos while enumerating
            // the Where query over it would change the collection under the enumerator.
            List<string> StockCodeTemp = new List<string>();
            var Query = this.StrategyStockInfos.Where(s => s.IsChecked == true);
            foreach (var item in Query)
            {
                StockCodeTemp.Add(item.StockCode);
            }
            foreach (var code in StockCodeTemp)
            {
                // Removes one checked row per collected code. An unchecked row with the same code
                // stays in the grid.
                StrategyStockInfo SelectStockCodeInfo = this.StrategyStockInfos.First(s => s.StockCode == code && s.IsChecked == true);
                StrategyStockInfos.Remove(SelectStockCodeInfo);
            }
        }
        /// <summary>
        /// 确定添加/或更新确定
        /// </summary>
        private void OnOK()
        {
            // Checks run in this order: a strategy must be selected, a name must be given, and in
            // new editing mode the grid must hold at least one row and at least one checked row.
            if (StrategyInfo == null)
            {
                MessageBox.Error("请选择策略", "提示");
                return;
            }
            if (string.IsNullOrEmpty(SchemeName))
            {
                MessageBox.Error("方案名称不能为空", "提示");
                return;
            }
            // Edit mode skips the row checks. An empty grid is allowed there and leads the update
            // to mark every saved detail with status 'h'.
            if (IsAddOrUpdate && IsNew)
            {
                if (StrategyStockInfos.Count == 0)
                {
                    MessageBox.Error("请添加存入策略方案的股票", "提示");
                    return;
                }
                if (StrategyStockInfos.Count(s => s.IsChecked == true) == 0)
                {
                    MessageBox.Error("请选择要添加/修改的股票", "提示");
                    return;
                }
            }
            StringBuilder errorMessageBuilder = new StringBuilder();
            // Only checked rows are validated, and each row adds at most one line because of the
            // continue statements.
            var strategyStockInfos = StrategyStockInfos.Where(s => s.IsChecked == true);
            foreach (var schemeCodeInfo in strategyStockInfos)
            {
                if (schemeCodeInfo.EntrustAmount == 0)
                {
                    errorMessageBuilder.AppendLine($"委托数量不能为0,证券代码 : {schemeCodeInfo.StockCode}.");
                    continue;
                }
                // Example: with EnableReportAmount 300, an EntrustAmount of 500 adds a line and
                // 300 passes.
                if (schemeCodeInfo.EntrustAmount > schemeCodeInfo.EnableReportAmount)
                {
                    errorMessageBuilder.AppendLine($"委托数量不能小于可委托数量,证券代码 : {schemeCodeInfo.StockCode}.");
                    continue;
                }
            }
            // All failing rows are reported together in one message box, and nothing is submitted.
            if (!string.IsNullOrEmpty(errorMessageBuilder.ToString()))
            {
                MessageBox.Error(errorMessageBuilder.ToString(), "提示");
                return;
            }
            // With IsAddOrUpdate false neither branch runs, so OK in the browsing view only
            // validates.
            if (IsAddOrUpdate && IsNew)
            {
                OnAddNewStrategySchemeInfo();
            }
            else if (IsAddOrUpdate && !IsNew)
            {
                OnUpdateExistingStrategySchemeInfo();
            }
        }
        private void OnCancel()
        {
            this.TryClose();
        }
        private async Task IniProgrammaticStrategyInfos()
        {
            // On an error response the list stays empty. StrategyInfos is still replaced, and no
            // strategy gets selected.
            List<StrategyInfo> strategyInfos = new List<StrategyInfo>();
            StrategySignalmngQryRequest request = new StrategySignalmngQryRequest(this.SecuUser);
            var response = await StrategySignalmngQry(request);
            if (!response.HasError)
            {
                foreach (var item in response.Result)
                {
                    StrategyInfo item_ = new StrategyInfo()
                    {
                        StrategyNo = item.StrategyNo,
                        StrategyName = item.StrategyName,
                    };
                    strategyInfos.Add(item_);
                }
            }
            else
            {
                MessageBox.Error(response.ErrorInfo, "提示");
            }
            this.StrategyInfos = new ObservableCollection<StrategyInfo>(strategyInfos);
            if (this.StrategyInfos.Count > 0)
            {
                // Selecting the first strategy fires its setter callback. That callback is async
                // void and is not awaited here, so this method returns before any pool load it
                // starts has finished.
                this.StrategyInfo = this.StrategyInfos[0];
                // Seeds the remembered strategy, so the first return to the editing view does not
                // clear the grid.
                this.StrategyNoTemp = this.StrategyInfo.StrategyNo;
            }
        }
        private async Task IniSecuCodeInfo(int StrategyNo)
        {
            // The new dictionary is installed before the await. A later load that starts during
            // this one replaces the field, and the check at the end then detects it.
            var secuCodeInfoDic = new Dictionary<string, StrategyStockInfo>();
            this.SecuCodeInfoDic = secuCodeInfoDic;
            StrategySignalStockQryRequest request = new StrategySignalStockQryRequest(this.SecuUser)
            {
                StrategyNo = StrategyNo
            };
            var response = await StrategySignalStockQry(request);
            if (!response.HasError)
            {
                foreach (var item in response.Result)
                {
                    StrategyStockInfo strategyStockInfo = new StrategyStockInfo()
                    {
                        StockCode = item.StockCode,
                        StockName = item.StockName,
                        ExchangeType = item.ExchangeType,
                        IncomeRatio = item.IncomeRatio,
                    };
                    // EnableAmount comes from the first position matching both code and exchange.
                    // Without a match it keeps the default value of the StrategyStockInfo type.
                    if (this.SecuUser.TradeData.PositionInfos.Any(p => p.StockCode == item.StockCode && p.ExchangeType == item.ExchangeType))
                    {
                        strategyStockInfo.EnableAmount = this.SecuUser.TradeData.PositionInfos.First(p => p.StockCode == item.StockCode && p.ExchangeType == item.ExchangeType).EnableAmount;
                    }
                    // Not clamped here. Example: a position of 1000 with 400 already held by
                    // schemes gives 600, and 200 against 500 gives -300.
                    strategyStockInfo.EnableReportAmount = strategyStockInfo.EnableAmount - T0TradeService.Instance.GetSchemeAmount(strategyStockInfo.StockCode);
                    // The key is the stock code alone, so a code repeated in the response, even on
                    // another exchange, keeps only its first row.
                    if (!secuCodeInfoDic.ContainsKey(strategyStockInfo.StockCode))
                    {
                        secuCodeInfoDic.Add(strategyStockInfo.StockCode, strategyStockInfo);
                    }
                }
            }
            else
            {
                MessageBox.Error(response.ErrorInfo, "提示");
            }
            // On an error response the pool is still replaced, as an empty list. A load that a
            // newer load has superseded leaves the pool to the newer one.
            if (this.SecuCodeInfoDic != secuCodeInfoDic) return;
            // This always shows the whole pool, whatever OnlyShowPositionStock says. The selection
            // handler applies the filter right after awaiting this method.
            this.QryStrategyStockInfos = new ObservableCollection<StrategyStockInfo>(secuCodeInfoDic.Values);
        }
        private async void OnStrategyInfoSelectionChanged()
        {
            // The pool is reloaded only in new mode while browsing. In edit mode, or while
            // editing, changing the strategy only resets select-all.
            if (StrategyInfo == null) return;
            if (!this.IsAddOrUpdate && this.IsNew)
            {
                await IniSecuCodeInfo(StrategyInfo.StrategyNo);
                StrategyStockInfoBindingingForView();
            }
            // Setting the flag back to false fires its callback, which unchecks every row of the
            // grid the current mode shows.
            if (IsSelectedAll)
            {
                IsSelectedAll = false;
            }
        }
        private async void OnStrategySchemeInfoSelected(StrategySchemeInfo strategySchemeSelectInfo)
        {
            // FirstOrDefault leaves StrategyInfo null if the saved strategy is not in the loaded
            // list, and OK then refuses to submit. Because IsNew is false, the setter callback
            // does not load the pool.
            this.StrategyInfo = this.StrategyInfos.FirstOrDefault(s => s.StrategyNo == strategySchemeSelectInfo.StrategyNo);
            // Goes through the setter, so ValidDateInt takes the saved int value again.
            this.ValidDate = strategySchemeSelectInfo.ValidDate.ToString();
            this.TotalQuota = strategySchemeSelectInfo.TotalQuota;
            this.SchemeName = strategySchemeSelectInfo.SchemeName;
            // The pool is awaited so that saved details can be matched against it by stock code.
            await IniSecuCodeInfo(strategySchemeSelectInfo.StrategyNo);
            // An empty pool with no saved details leaves the scheme grid empty. Saved details
            // missing from the pool are still shown below.
            if (SecuCodeInfoDic.Values.Count == 0 && !strategySchemeSelectInfo.StrategySchemeDetailInfos.Any()) return;
            List<StrategyStockInfo> tempList = new List<StrategyStockInfo>();
            foreach (var item in strategySchemeSelectInfo.StrategySchemeDetailInfos)
            {
                StrategyStockInfo StrategyStockInfoTemp;
                // A saved detail is matched to the pool by code only. The exchange is not
                // compared.
                var Query = SecuCodeInfoDic.Values.Where(s => s.StockCode == item.SchemeCode);
                if (Query.Count() > 0)
                {
                    // A copy is made, so scheme rows built here are separate objects from the pool
                    // rows, unlike the rows the toggle moves. The check state is taken from the
                    // pool row, not from the saved detail.
                    StrategyStockInfoTemp = Query.Select(c => new StrategyStockInfo()
                    {
                        IsChecked = c.IsChecked,
                        StockCode = c.StockCode,
                        StockName = c.StockName,
                        EntrustAmount = c.EntrustAmount,
                        EnableAmount = c.EnableAmount,
                        ExchangeType = c.ExchangeType,
                        IncomeRatio = c.IncomeRatio,
                    }).First();
                    // The saved amount replaces the pool default, so the grid opens showing what
                    // the scheme holds.
                    StrategyStockInfoTemp.EntrustAmount = item.ReportAmount;
                    if (this.SecuUser.TradeData.PositionInfos.Any(p => p.StockCode == StrategyStockInfoTemp.StockCode && p.ExchangeType == StrategyStockInfoTemp.ExchangeType))
                    {
                        PositionQryResponse position = this.SecuUser.TradeData.PositionInfos.First(p => p.StockCode == StrategyStockInfoTemp.StockCode && p.ExchangeType == StrategyStockInfoTemp.ExchangeType);
                        StrategyStockInfoTemp.EnableAmount = position.EnableAmount;
                        if (StrategyStockInfoTemp.StockName == null)
                        {
                            StrategyStockInfoTemp.StockName = position.StockName;
                        }
                    }
                    // The row's own saved amount is added on top of the clamped free amount.
                    // Example: a position of 1000 with 400 in schemes and 300 saved gives 600 +
                    // 300 = 900. A position of 1000 with 1200 in schemes gives 0 + 300 = 300.
                    StrategyStockInfoTemp.EnableReportAmount = Math.Max(0, StrategyStockInfoTemp.EnableAmount - T0TradeService.Instance.GetSchemeAmount(StrategyStockInfoTemp.StockCode)) + StrategyStockInfoTemp.EntrustAmount;
                }
                else
                {
                    // A saved detail with no pool row is kept, built from the saved values with
                    // EnableReportAmount 0. If it stays checked, OK rejects it: a positive amount
                    // fails the bound check and zero fails the zero check.
                    StrategyStockInfoTemp = new StrategyStockInfo
                    {
                        IsChecked = item.IsChecked,
                        StockCode = item.SchemeCode,
                        EntrustAmount = item.ReportAmount,
                        EnableAmount = item.EnableAmount,
                        ExchangeType = item.ExchangeType,
                        IncomeRatio = 0,
                        EnableReportAmount = 0
                    };
                    if (this.SecuUser.TradeData.PositionInfos.Any(p => p.StockCode == StrategyStockInfoTemp.StockCode && p.ExchangeType == StrategyStockInfoTemp.ExchangeType))
                    {
                        PositionQryResponse position = this.SecuUser.TradeData.PositionInfos.First(p => p.StockCode == StrategyStockInfoTemp.StockCode && p.ExchangeType == StrategyStockInfoTemp.ExchangeType);
                        // The position's amount overwrites the saved EnableAmount, and the name is
                        // filled from the position only when it is missing.
                        StrategyStockInfoTemp.EnableAmount = position.EnableAmount;
                        if (StrategyStockInfoTemp.StockName == null)
                        {
                            StrategyStockInfoTemp.StockName = position.StockName;
                        }
                    }
                }
                tempList.Add(StrategyStockInfoTemp);
            }
            // Replaces the scheme grid with the saved details, in saved order.
            this.StrategyStockInfos = new ObservableCollection<StrategyStockInfo>(tempList);
        }
        private void OnStockTextChanged()
        {

        }
        private void OnStockSelected()
        {
            // A code already in the scheme grid is refused first, then a code outside the pool is
            // refused.
            if (StrategyStockInfos.Any(s => s.StockCode == this.SelectedStock.ProdCode))
            {
                MessageBox.Warn("该证券代码已加到策略方案详情表中", "提示");
                return;
            }
            if (!SecuCodeInfoDic.ContainsKey(this.SelectedStock.ProdCode))
            {
                MessageBox.Error("证券代码非策略证券代码", "提示");
                return;
            }
            // The copy does not carry IsChecked, so a picked row starts with the default check
            // state. The pool row itself is left unchanged.
            StrategyStockInfo strategyStockInfo = SecuCodeInfoDic.Values.Where(s => s.StockCode == this.SelectedStock.ProdCode).Select(c => new StrategyStockInfo()
            {
                StockCode = c.StockCode,
                StockName = c.StockName,
                EntrustAmount = c.EntrustAmount,
                EnableAmount = c.EnableAmount,
                ExchangeType = c.ExchangeType,
                IncomeRatio = c.IncomeRatio,
            }).First();
            if (this.SecuUser.TradeData.PositionInfos.Any(p => p.StockCode == strategyStockInfo.StockCode && p.ExchangeType == strategyStockInfo.ExchangeType))
            {
                strategyStockInfo.EnableAmount = this.SecuUser.TradeData.PositionInfos.First(p => p.StockCode == strategyStockInfo.StockCode && p.ExchangeType == strategyStockInfo.ExchangeType).EnableAmount;
            }
            // Same unclamped formula as the pool load: the position amount minus the amount
            // already held by schemes.
            strategyStockInfo.EnableReportAmount = strategyStockInfo.EnableAmount - T0TradeService.Instance.GetSchemeAmount(strategyStockInfo.StockCode);
            this.StrategyStockInfos.Add(strategyStockInfo);
        }
        // 当OnlyShowPositionStock 改变的时候 调用此函数. 过滤证券信息表数据
        private void StrategyStockInfoBindingingForView()
        {
            // The filtered list keeps the same pool objects, so check marks survive turning the
            // filter on and off.
            if (!OnlyShowPositionStock)
            {
                QryStrategyStockInfos = new ObservableCollection<StrategyStockInfo>(SecuCodeInfoDic.Values);
                return;
            }
            List<StrategyStockInfo> tempList = new List<StrategyStockInfo>();
            foreach (var item in SecuCodeInfoDic.Values)
            {
                // A pool row counts as held when a position matches both its code and its
                // exchange.
                if (this.SecuUser.TradeData.PositionInfos.Any(p => p.StockCode == item.StockCode && p.ExchangeType == item.ExchangeType))
                {
                    tempList.Add(item);
                }
            }
            QryStrategyStockInfos = new ObservableCollection<StrategyStockInfo>(tempList);
        }
        // 策略方案列表 勾选全选按钮
        private void QryStrategyStockInfosIsSelectAll()
        {
            // Only the grid of the current mode is touched. Rows in the other grid keep their
            // check marks.
            if (IsAddOrUpdate)
            {
                foreach (var item in StrategyStockInfos)
                {
                    item.IsChecked = IsSelectedAll;
                }
            }
            else
            {
                // ToList iterates over a copy, and each row's IsChecked is set to the flag.
                this.QryStrategyStockInfos.ToList().ForEach(c =>
                {
                    c.IsChecked = IsSelectedAll;
                });
            }
        }
        /// <summary>
        /// 导出Excel 策略方案证券详细模板
        /// </summary>
        public void OnExportTemplate()
        {
            // Builds a three-column template of code, direction and amount with one sample row.
            // Type.GetType with these names returns the string and int types.
            DataTable table = new DataTable();
            table.Columns.Add("证券代码", Type.GetType("System.String"));
            table.Columns.Add("策略委托", Type.GetType("System.String"));
            table.Columns.Add("委托数量", Type.GetType("System.Int32"));
            table.Rows.Add(new object[] { "000001", "买", 100 });
            Exception ex = null;
            // On failure a notification appears only if the helper returned an exception. A false
            // result with a null exception shows nothing.
            if (FileHelper.ExportCSVFile(table, "当日策略方案详细导入模板", out ex, false, true))
            {
                Notification.Success("证券导出模板成功");
            }
            else
            {
                if (ex != null)
                {
                    Notification.Error($"证券导出模板失败{ex.Message}");
                }
            }
        }
        /// <summary>
        /// 导入策略方案证券详细信息.
        /// </summary>
        public void OnImportStock()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "csv文件(*.csv)|*.csv";
            ofd.Title = "选择证券导入文件";
            StringBuilder importErrorRows = new StringBuilder();
            importErrorRows.Append(string.Empty);
            StringBuilder standardErrorRows = new StringBuilder();
            standardErrorRows.Append(string.Empty);
            ObservableCollection<StrategyStockInfo> strategyStockInfos = new ObservableCollection<StrategyStockInfo>();
            Exception ex = null;
            DataTable dt = new DataTable();

            // Nothing happens if the dialog is cancelled. A file that fails to load shows the
            // helper's exception message and stops.
            if (ofd.ShowDialog() == true)
            {
                if (!FileHelper.ImportCSVFile(dt, ofd.FileName, out ex))
                {
                    MessageBox.Error(ex.Message, "提示");
                    return;
                }
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    try
                    {
                        string stockCode = dt.Rows[i][0].ToString();
                        dt.Rows[i][1].ToString();
                        // The amount is read from the third column when the file has at least
                        // three columns, and is 0 otherwise. Example: a row of 000001, a direction
                        // and 100 gives an amount of 100. A two-column file gives 0, which OK
                        // later rejects for checked rows.
                        int EntrustAmount = dt.Columns.Count >= 3 ? int.Parse(dt.Rows[i][2].ToString()) : 0;
                        // A code repeated within the file is skipped silently, and the first row
                        // wins.
                        if (strategyStockInfos.Any(s => s.StockCode == stockCode))
                        {
                            continue;
                        }
                        // Codes already in the scheme grid and codes outside the pool are each
                        // collected as a comma-terminated list for the final message.
                        if (this.StrategyStockInfos.Any(s => s.StockCode == stockCode))
                        {
                            importErrorRows.Append($"{stockCode},");
                            continue;
                        }
                        if (!SecuCodeInfoDic.ContainsKey(stockCode))
                        {
                            standardErrorRows.Append($"{stockCode},");
                            continue;
                        }
                        // A copy of the pool row, keeping its check state. The file's amount
                        // replaces the entrust amount a few lines below.
                        var strategyStockInfo = SecuCodeInfoDic.Values.Where(s => s.StockCode == stockCode).Select(c => new StrategyStockInfo()
                        {
                            IsChecked = c.IsChecked,
                            StockCode = c.StockCode,
                            StockName = c.StockName,
                            EntrustAmount = c.EntrustAmount,
                            EnableAmount = c.EnableAmount,
                            ExchangeType = c.ExchangeType,
                            IncomeRatio = c.IncomeRatio,
                        }).First();
                        if (this.SecuUser.TradeData.PositionInfos.Any(p => p.StockCode == strategyStockInfo.StockCode && p.ExchangeType == strategyStockInfo.ExchangeType))
                        {
                            strategyStockInfo.EnableAmount = this.SecuUser.TradeData.PositionInfos.First(p => p.StockCode == strategyStockInfo.StockCode && p.ExchangeType == strategyStockInfo.ExchangeType).EnableAmount;
                        }
                        strategyStockInfo.EnableReportAmount = strategyStockInfo.EnableAmount - T0TradeService.Instance.GetSchemeAmount(strategyStockInfo.StockCode);
                        strategyStockInfo.EntrustAmount = EntrustAmount;
                        strategyStockInfos.Add(strategyStockInfo);
                    }
                    catch
                    {
                        // Any exception in any row, such as an unparsable amount, aborts the whole
                        // import. Rows gathered up to that point are discarded.
                        MessageBox.Error("导入失败，请检查文件格式是否正确.", "提示");
                        return;
                    }
                }
                string errorMessage = string.Empty;
                if (!string.Empty.Equals(importErrorRows.ToString()))
                {
                    // Remove drops the trailing comma that each appended code leaves behind.
                    errorMessage = $"导入文件中以下证券代码在该策略中已存在：{importErrorRows.Remove(importErrorRows.Length - 1, 1)}\r\n";
                }
                if (!string.Empty.Equals(standardErrorRows.ToString()))
                {
                    errorMessage += $"导入文件中以下证券代码非标准证券代码：{standardErrorRows.Remove(standardErrorRows.Length - 1, 1)}\r\n";
                }
                // With no rejected codes, every gathered row is added straight away. Otherwise the
                // rejects are listed, and only a Yes adds the rows that passed.
                if (string.IsNullOrEmpty(errorMessage))
                {
                    strategyStockInfos.ToList().ForEach(c =>
                    {
                        this.StrategyStockInfos.Add(c);
                    });
                    return;
                }
                if (MessageBoxResult.Yes == MessageBox.Confirm($"{errorMessage}不满足条件的证券代码将丢弃？", "提示"))
                {
                    strategyStockInfos.ToList().ForEach(c =>
                    {
                        this.StrategyStockInfos.Add(c);
                    });
                }
            }
        }
        /// <summary>
        /// Each checked row becomes one code entry with its entrust amount as the report amount.
        /// Async void, so OnOK returns before the reply arrives.
        /// </summary>
        private async void OnAddNewStrategySchemeInfo()
        {
            List<DayTradeStrategySchemeCodeInfo> schemeCodeInfos = new List<DayTradeStrategySchemeCodeInfo>();
            foreach (var item in StrategyStockInfos.Where(s => s.IsChecked == true))
            {
                DayTradeStrategySchemeCodeInfo schemeCodeInfo = new DayTradeStrategySchemeCodeInfo()
                {
                    SchemeCode = item.StockCode,
                    StockName = item.StockName,
                    ExchangeType = item.ExchangeType,
                    ReportAmount = item.EntrustAmount,
                    EntrustBS = '2' // 委托买卖类型 （1.买 2.卖)
                };
                schemeCodeInfos.Add(schemeCodeInfo);
            }
            // StrategyNo comes from the current selection, and ValidDate is the int parsed from
            // the ValidDate string.
            var request = new StrategySchemeEntrustRequest(this.SecuUser)
            {
                StrategyNo = this.StrategyInfo.StrategyNo,
                SchemeCodeInfos = schemeCodeInfos,
                InitDate = this.SecuUser.InitDate,
                ValidDate = this.ValidDateInt,
                TotalQuota = this.TotalQuota,
                PtEntrustSrc = this.TradeMenuId,
                SchemeName = this.SchemeName
            };
            var response = await StrategySchemeEntrust(request);
            // On error the dialog stays open with its data, so the user can correct it and press
            // OK again. Only a successful reply sets DialogResult and closes.
            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo, "提示");
            }
            else
            {
                MessageBox.Success($"程序化方案详细新增成功.({GetEntrustNoView(response.Response.SchemeNo)})", "通知");
                this.DialogResult = true;
                this.TryClose();
            }
        }
        /// <summary>
        /// Sends only the differences from the saved scheme. Example: saved A 100 and B 200, with a
        /// grid holding A checked at 150, B unchecked and C checked at 300. The result is A at 150
        /// and C added at 300. B sends nothing because it is still in the grid.
        /// </summary>
        private async void OnUpdateExistingStrategySchemeInfo()
        {
            List<DayTradeStrategySchemeCodeInfo> schemeCodeInfos = new List<DayTradeStrategySchemeCodeInfo>();
            // An empty grid marks every saved detail with status 'h'.
            if (this.StrategyStockInfos.Count() == 0)
            {
                foreach (var item in this.strategySchemeInfo.StrategySchemeDetailInfos)
                {
                    var schemeCodeInfo = new DayTradeStrategySchemeCodeInfo()
                    {
                        SchemeCode = item.SchemeCode,
                        ExchangeType = item.ExchangeType,
                        SchemeDetailStatus = 'h' // 方案详细状态
                    };
                    schemeCodeInfos.Add(schemeCodeInfo);
                }
            }
            else
            {
                foreach (var item in this.strategySchemeInfo.StrategySchemeDetailInfos)
                {
                    // A saved code that is no longer anywhere in the grid, checked or not, gets
                    // status 'h'.
                    if (!this.StrategyStockInfos.Any(s => s.StockCode == item.SchemeCode))
                    {
                        var schemeCodeInfo = new DayTradeStrategySchemeCodeInfo()
                        {
                            SchemeCode = item.SchemeCode,
                            ExchangeType = item.ExchangeType,
                            SchemeDetailStatus = 'h' // 方案详细状态
                        };
                        schemeCodeInfos.Add(schemeCodeInfo);
                    }
                }
                if (this.StrategyStockInfos.Count(s => s.IsChecked == true) > 0)
                {
                    foreach (var item in this.StrategyStockInfos.Where(s => s.IsChecked == true))
                    {
                        // A checked code that is not among the saved details is sent with its
                        // amount and no detail status.
                        if (!this.strategySchemeInfo.StrategySchemeDetailInfos.Any(s => s.SchemeCode == item.StockCode))
                        {
                            var schemeCodeInfo = new DayTradeStrategySchemeCodeInfo()
                            {
                                SchemeCode = item.StockCode,
                                StockName = item.StockName,
                                ExchangeType = item.ExchangeType,
                                ReportAmount = item.EntrustAmount
                            };
                            schemeCodeInfos.Add(schemeCodeInfo);
                        }
                        else // 主要判断两个集合中的委托量是否一致.不一致则进入修改
                        {
                            var temp = this.strategySchemeInfo.StrategySchemeDetailInfos.First(s => s.SchemeCode == item.StockCode);
                            // A checked row whose amount equals the saved amount sends nothing.
                            if (item.EntrustAmount != temp.ReportAmount)
                            {
                                var schemeCodeInfo = new DayTradeStrategySchemeCodeInfo()
                                {
                                    SchemeCode = item.StockCode,
                                    StockName = item.StockName,
                                    ExchangeType = item.ExchangeType,
                                    ReportAmount = item.EntrustAmount
                                };
                                schemeCodeInfos.Add(schemeCodeInfo);
                            }
                        }
                    }
                }
            }
            // SchemeNo and StrategyNo come from the saved scheme, not from the strategy currently
            // selected in the dialog.
            var request = new StrategySchemeUpdateRequest(this.SecuUser)
            {
                SchemeNo = this.strategySchemeInfo.SchemeNo,
                StrategyNo = this.strategySchemeInfo.StrategyNo,
                SchemeCodeInfos = schemeCodeInfos,
                InitDate = this.SecuUser.InitDate,
                ValidDate = this.ValidDateInt,
                TotalQuota = this.TotalQuota,
                PtEntrustSrc = this.TradeMenuId,
                SchemeName = this.SchemeName,
            };
            var response = await StrategySchemeUpdate(request);
            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo, "提示");
            }
            else
            {
                MessageBox.Success("程序化方案详细修改成功.", "通知");
                this.DialogResult = true;
                this.TryClose();
            }
        }
        /// <summary>
        /// 策略方案查询
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<StrategySignalmngQryResponse>> StrategySignalmngQry(StrategySignalmngQryRequest request)
        {
            // Returns the API reply unchanged. Every caller checks HasError before reading the
            // result.
            return await this.SecuUser.Api.StrategySignalMngQry(request);
        }
        /// <summary>
        /// 策略方案证券详细查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private async Task<Reply<StrategySignalStockQryResponse>> StrategySignalStockQry(StrategySignalStockQryRequest request)
        {
            // Returns the API reply unchanged for the pool load, which reads Result only when
            // HasError is false.
            return await this.SecuUser.Api.StrategySignalStockQry(request);
        }
        /// <summary>
        /// 程序化策略方案详细新增
        /// </summary>
        private async Task<Reply<StrategySchemeEntrustResponse>> StrategySchemeEntrust(StrategySchemeEntrustRequest request)
        {
            // Returns the API reply unchanged. On success the caller reads the new scheme number
            // from its Response.
            return await this.SecuUser.Api.StrategySchemeEntrust(request);
        }
        /// <summary>
        /// 程序化策略方案修改
        /// </summary>
        /// <param name="request"></param>
        private async Task<Reply<StrategySchemeUpdateResponse>> StrategySchemeUpdate(StrategySchemeUpdateRequest request)
        {
            // Returns the API reply unchanged. The caller closes the dialog only when HasError is
            // false.
            return await this.SecuUser.Api.StrategySchemeUpdate(request);
        }
    }
}
