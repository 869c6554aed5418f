/*
 * Loads and prepares the data of the algorithmic entrust view when it opens, and keeps the
 * authorized-balance strategy parameter in step with the stock list. OnOpened gets the service for
 * the group and sets the code filter from the exchange type. It then awaits strategy loading and
 * auth-balance setup before applying the white list and stock grades and starting the background
 * refresh. UpdateAuthBalance runs GetAuthBalance on a worker task, guarded by IsRefreshing and a
 * rerun flag so that overlapping requests end in one follow-up run. StockInfos, StrategyParameters
 * and Service are shared state that these steps read and replace in a fixed order.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Controls;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class AlgoEntrustViewModel : Plugin
    {
        /// <summary>
        /// Maps the exchange type to a market code and returns the snapshot's name; returns an
        /// empty string when there is no snapshot or the lookup throws, in which case the exception
        /// is logged, not rethrown.
        /// </summary>
        private string GetStockName(string code, string exchangeType)
        {
            var name = "";
            try
            {
                var marketCode= MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType); 
                var quote =QuoteHelper.GetSnapshot(code, marketCode);
                if (quote != null)
                {
                    name = quote.Name;
                }
            }
            catch (Exception ex)
            {
                TORREBEX.WPF.Core.UcfContext.LogException(ex);
            }
            return name;
        }

        /// <summary>
        /// Does nothing unless EnableAuthBalance is set. While a calculation runs, a call only
        /// marks a rerun, and the continuation calls this method again once the task ends.
        /// Otherwise the stocks with a positive Ratio are copied into a list first, so the
        /// background run is not affected by later replacement of StockInfos.
        /// </summary>
        private void UpdateAuthBalance()
        {
            if (EnableAuthBalance)
            {
                // Looked up on the calling thread and may be null, in which case GetAuthBalance
                // only updates AuthorMarketValue.
                var adviceSchemeAuthBalance = StrategyParameters.FirstOrDefault(t => t.ParamName.Equals("AdviceSchemeAuthBalance"));
                if (IsRefreshing)
                {
                    _authBalanceRerun = true;
                    return;
                }
                IsRefreshing = true;
                _authBalanceChanged = true;
                var infos = this.StockInfos.Where(t => t.Ratio > 0).ToList();
                Task.Run(() => GetAuthBalance(infos, adviceSchemeAuthBalance)).ContinueWith(t =>
                {
                    // Cleared before the rerun check, so the repeated call starts a real
                    // calculation instead of just setting the rerun flag again.
                    IsRefreshing = false;

                    if (_authBalanceRerun)
                    {
                        UpdateAuthBalance();
                        _authBalanceRerun = false;
                    }
                });
            }
        }

        /// <summary>
        /// The authorized value is the ratio sum times AuthBalancePercent, capped by the available
        /// CNY balance. Example: ratios 300000 and 200000 with percent 0.8 give 400000; with
        /// EnableBalance 350000 the parameter becomes "350000", while AuthorMarketValue gets the
        /// uncapped sum 500000.
        /// </summary>
        private void GetAuthBalance(List<AlgoStockInfo> stockInfos,QueryStrategyParameterResponse adviceSchemeAuthBalance)
        {
            double totalMarketValue = stockInfos.Sum(x => x.Ratio) * Service.AlgoConfigInfo.AuthBalancePercent;
            AuthorMarketValue = stockInfos.Sum(x => x.Ratio);//授权市值
            double enableBalance = 0d;
            // With an exchange type, the balance comes from that exchange's CNY capital entry,
            // else from the overall capital info; missing data counts as 0, which caps the value
            // at 0.
            if (!string.IsNullOrEmpty(Service.ExchangeType))
            {
                enableBalance = this.SecuUser.TradeData.CapitalInfos.FirstOrDefault(x => x.ExchangeType == Service.ExchangeType && x.MoneyType == "CNY")?.EnableBalance ?? 0;
            }
            else
            {
                enableBalance = this.SecuUser.TradeData.CapitalInfo?.EnableBalance ?? 0;
            }

            if (adviceSchemeAuthBalance != null)
            {
                adviceSchemeAuthBalance.Value = Math.Min(totalMarketValue, enableBalance).ToString();
                // Only the first parameter whose name is in AuthBalanceMirrorParams receives a
                // copy of the value.
                var param = StrategyParameters.FirstOrDefault(t => AuthBalanceMirrorParams.Contains(t.ParamName));
                if (param != null)
                {
                    param.Value = adviceSchemeAuthBalance.Value;
                }
            }
        }

        /// <summary>
        /// Both collections are replaced together from the converted query result; this must finish
        /// before InitAuthBalance removes entries from StrategyParameters.
        /// </summary>
        private async Task InitData()
        {
            var dataCollections = await QueryAlgoStrategy();
            (StrategyParameters, _cbcAlgoStrategyInfoList) = ConvertToStrategyData(dataCollections);
        }

        #region 初始化界面数据

        public override async void OnOpened()
        {
            base.OnOpened();
            IsIdle = false;
            Service = AlgoBarService.GetAlgoBarServiceInstance(this.GroupId);
            _isEnableExclude = Bribebex.Core.ObjectHelper.CastTo<bool>(this.Global.SystemConfig.GetItem(SystemConfig.STOCK_ISSHOWEXCLUDE).Value, false);
            //底部表格列表 ST 和 港股通过滤
            if (Service.ExchangeType == ExchangeTypes.STOCK)
            {
                CodeFilterType = "STOCK";
            }
            else if (Service.ExchangeType == ExchangeTypes.HONGKONG)
            {
                CodeFilterType = "HONGKONG";
            }
            else
            {
                CodeFilterType = "BOTH";
            }
            // The order matters: InitData fills StrategyParameters before InitAuthBalance edits
            // them, and _whiteListMode is read before InitCombinationFromPosition uses it.
            InitAlgoConfig();
            await InitData();
            await InitAuthBalance();
            _whiteListMode = Service.AlgoConfigInfo.WhiteListMode;
            InitCombinationFromPosition();
            RunBackgroundRefresh();
            IsIdle = true;
            IsExcludeST = Service.AlgoConfigInfo.IsExcludeST;
            IsExistWhiteList = false;
            // A new item takes the first provider; H5 mode takes the first one or null; otherwise
            // the provider matching the saved scheme's id is chosen, null if none matches.
            if (IsAdd)
            {
                if (StrategyProviders.Count > 0)
                {
                    SelectedStrategyProvider = StrategyProviders[0];
                }
            }
            else if (Service.IsH5Mode)
            {
                SelectedStrategyProvider = StrategyProviders.FirstOrDefault();
            }
            else
            {
                SelectedStrategyProvider = StrategyProviders.FirstOrDefault(i => i.StrategyProviderId == selectschemeresponse.StrategyProviderId);
            }
            StockInfosIsIdle = true;


        }

        /// <summary>
        /// Every stock's Ratio and Status are reset to 0 and blank, then copied from
        /// default-strategy entries matched by exchange type and code. Stocks not on the white list
        /// keep 0, and entries without a matching stock are ignored.
        /// </summary>
        private void FilterWhiteList()
        {
            if (StockInfos == null || StockInfos.Count < 1) return;
            foreach (var stockInfo in StockInfos)
            {
                if (stockInfo == null) continue;
                stockInfo.Ratio = 0;
                stockInfo.Status = ' ';
            }
            if (_defaultStrategyStockCodes == null || _defaultStrategyStockCodes.Count <1) return;
            foreach (var whiteInfo in _defaultStrategyStockCodes)
            {
                var stockInfo = StockInfos.FirstOrDefault(t => t.ExchangeType == whiteInfo.ExchangeType && t.StockCode == whiteInfo.StockCode);
                if (stockInfo != null)
                {
                    stockInfo.Ratio = whiteInfo.Ratio;
                    stockInfo.Status = whiteInfo.Status;
                }
            }
        }

  
        private void InitCombinationFromPosition()
        {
            FilterWhiteList();
            // In mode 1, stocks left at ratio 0 are dropped by replacing the collection with a new
            // one.
            if (_whiteListMode == 1)
            {
                var list = StockInfos.Where(t => t.Ratio > 0).ToList();
                StockInfos = new ObservableCollection<AlgoStockInfo>(list);
            }
            UpdateStockGrade(StockInfos);
        }

        private async Task InitAuthBalance()
        {
            // The removal happens even for external-tool use, where EnableAuthBalance is then left
            // unchanged.
            StrategyParameters.Where(t => t.ParamName.Contains("AdviceSchemeAuthBalance")).ToList().ForEach(t => StrategyParameters.Remove(t));
            if (this.Service.IsFromExternalTool) return;
            if (Service.AlgoConfigInfo.EnableAdviceSchemeAuthBalance == 1)//1表示开启
            {
                EnableAuthBalance = true;
            }
        }

        private void UpdateStockGrade(IEnumerable<AlgoStockInfo> stockInfos)
        {
            if (stockInfos == null) return;
            foreach (var stockInfo in stockInfos)
            {
                if (stockInfo == null || Service == null) continue;
                // Grades are keyed as code_market, as AlgoBarService stores them; stocks without a grade show "/".
                if (Service.StockGradeInfos != null && Service.StockGradeInfos.TryGetValue($"{stockInfo.StockCode}_{stockInfo.ExchangeType}", out var queryStockGradeResponse))
                {
                    stockInfo.GradeType = queryStockGradeResponse.GradeType.ToString();
                }
                else stockInfo.GradeType = "/";
            }
        }
        #endregion
    }
}
