/*
 * Shows an account's funds as a list of name and value rows. For quantization accounts, a one-shot
 * timer queries the account picked by the current business type. It writes the first result row
 * whose money type is "0" or empty into fixed row positions. Other accounts get two values through
 * a published message instead. InitCapitalData builds the rows for the current business type and
 * node type, and every writer after it depends on that row order and count. A selection message
 * switches the business type, rebuilds the rows and asks for a quick re-query, while the IsIdle
 * flag stops timer passes from overlapping.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 策略交易资金视图
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QuantizationTradeFundViewModel", typeof(Bribebex.PBOXFAST.Infrastructure.IPlugin))]
    public class QuantizationTradeFundViewModel : Bribebex.PTrade.Core.Plugin
    {
        #region Fields

        /// <summary>
        /// 资金查询计时器
        /// </summary>
        private Timer _QueryCapitalTimer;

        /// <summary>
        /// 业务品种
        /// </summary>
        private string _BusinessType;

        #endregion

        #region Constructors

        /// <summary>
        /// 构造函数
        /// </summary>
        public QuantizationTradeFundViewModel()
        {
            // Starts on STOCKTRADE, so the first layout built on opening is the two-row asset and
            // available funds layout. Accounts that never receive a selection message keep it, and
            // QuantizationTradePositionFundHandler writes into it.
            _BusinessType = RuleConst.STOCKTRADE;

            // Created empty here so InitCapitalData can clear and refill this same collection on
            // every layout change.
            StockCapital = new ObservableCollection<CapitalData>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// 打开视图时,显示资金
        /// </summary>
        public override void OnOpened()
        {
            // Rows are built before the timer or any subscription is set up, so the first query
            // result or pushed message finds the indexes it writes to.
            InitCapitalData();

            // Only quantization accounts poll for funds themselves; any other account type waits
            // for values pushed in QuantizationTradePositionFundMessage.
            if (QuantizationStatic.AccountType == RuleConst.ACCOUNTTYPE_QUANTIZATION)
            {
                // The null check means that opening the view again reuses the existing timer
                // instead of creating a second polling loop.
                if (_QueryCapitalTimer == null)
                {
                    // Created with infinite due time and period, so it does not fire until
                    // StartTimer sets a one-shot due time. The handler reschedules itself after
                    // each pass instead of relying on a period.
                    _QueryCapitalTimer = new Timer(QueryCapitalTimerHandler, null, Timeout.Infinite, Timeout.Infinite);
                    // A due time of 0 runs the first query at once on a thread-pool thread.
                    StartTimer(0);
                }
                // Selection messages drive ChangeBusinessType, which decides which account the
                // next pass queries.
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeSelectedMessage>>().Subscribe(x => ChangeBusinessType(x));
            }
            else
            {
                // Non-quantization accounts keep the two STOCKTRADE rows and take total value and
                // cash from this message instead of querying.
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradePositionFundMessage>>().Subscribe(x => QuantizationTradePositionFundHandler(x));
            }
            
        }

        /// <summary>
        /// 资金数据集合
        /// </summary>
        public ObservableCollection<CapitalData> StockCapital
        {
            get { return GetValue(() => StockCapital); }
            set { SetValue(() => StockCapital, value); }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// 资金查询定时器
        /// </summary>
        /// <param name="state">参数</param>
        private async void QueryCapitalTimerHandler(object state)
        {
            // While IsIdle is false this pass does not run and is retried after 100 ms. This also
            // handles the 100 ms request from ChangeBusinessType when it arrives during a query.
            if (IsIdle == false)
            {
                StartTimer(100);
                return;
            }

            // The flag is cleared before the first await, so another callback that arrives during
            // the query takes the retry path above.
            IsIdle = false;
            try
            {
                // Captured before awaiting because ChangeBusinessType can replace _BusinessType
                // and rebuild the rows while a query is in flight.
                var queriedType = _BusinessType;

                ObservableCollection<CapitalQryResponse> stockCapitals = null;

                ObservableCollection<FutuQryBalanceResponse> futuBalances = null;

                ObservableCollection<OptionQryAssetResponse> optionAssets = null;

                // Only the CreditStockTrade branch sets this. It stays 0.0 when the QueryHKCapital
                // reply has an error or no rows, and the available funds row then shows zero.
                var enableBalance = 0.0;

                // Each branch fills exactly one of the three result collections, and the write-out
                // below picks its layout by whichever one is not null.
                if (_BusinessType == RuleConst.STOCKTRADE)
                {
                    // QueryCapitalInfo refreshes the shared trade data, and the rows are then read
                    // from CapitalInfos rather than from the awaited call.
                    await SecuUser.TradeData.QueryCapitalInfo();

                    stockCapitals = SecuUser.TradeData.CapitalInfos;
                }
                else if (_BusinessType == RuleConst.CreditStockTrade)
                {
                    // CreditStockTrade takes total assets from the regular capital query but
                    // available funds from the first row of the QueryHKCapital reply.
                    await SecuUser.TradeData.QueryCapitalInfo();

                    stockCapitals = SecuUser.TradeData.CapitalInfos;

                    Reply<CapitalQryResponse> hkCapitalReply = await CompanyService.Instance.GetCompany(SecuUser).QueryHKCapital();
                    if (!hkCapitalReply.HasError && hkCapitalReply.Result.Count > 0)
                    {
                        enableBalance = hkCapitalReply.Result[0].EnableBalance;
                    }
                }
                else if (_BusinessType == RuleConst.HKStockTrade)
                {
                    await SecuUser.TradeData.QueryCapitalInfo();

                    stockCapitals = SecuUser.TradeData.CapitalInfos;
                }
                else if (_BusinessType == RuleConst.FutuTrade)
                {
                    await FutuUser.TradeData.QueryBalanceInfo();

                    futuBalances = FutuUser.TradeData.BalanceInfos;
                }
                else if (_BusinessType == RuleConst.OptionTrade)
                {
                    await OptionUser.TradeData.QueryAsset();

                    optionAssets = OptionUser.TradeData.Asset;
                }
                else
                {
                    // An unknown business type has no rows to fill, so the pass frees the flag and
                    // returns without scheduling another run. Polling resumes only when StartTimer
                    // is called again, as ChangeBusinessType does.
                    IsIdle = true;
                    return;
                }

                // The business type changed while the query ran; its rows no longer match, so
                // query again for the new type.
                if (queriedType != _BusinessType)
                {
                    // The flag is freed before rescheduling so the 100 ms retry can run the query
                    // for the new type.
                    IsIdle = true;
                    StartTimer(100);
                    return;
                }

                // STOCKTRADE, CreditStockTrade and HKStockTrade results share this path. The
                // indexes written below must match the rows InitCapitalData added for the same
                // business type and node type.
                if(stockCapitals != null)
                {
                    CapitalQryResponse capital = null;

                    // The first row whose money type is "0" or empty is used and later rows are
                    // ignored. If none matches, every row keeps its previous value.
                    foreach (var stockCapital in stockCapitals)
                    {
                        if (stockCapital.MoneyType == "0" || stockCapital.MoneyType == "")
                        {
                            capital = stockCapital;
                            break;
                        }
                    }

                    if (capital != null)
                    {
                        // The live _BusinessType equals queriedType here, because the check above
                        // passed and no await comes between them.
                        if (_BusinessType == RuleConst.STOCKTRADE)
                        {
                            StockCapital[0].CapitalValue = capital.AssetBalance.ToString(QuantizationStatic.NumericFormatTwo);
                            StockCapital[1].CapitalValue = capital.EnableBalance.ToString(QuantizationStatic.NumericFormatTwo);
                        }
                        else if (_BusinessType == RuleConst.CreditStockTrade)
                        {
                            StockCapital[0].CapitalValue = capital.AssetBalance.ToString(QuantizationStatic.NumericFormatTwo);
                            StockCapital[1].CapitalValue = enableBalance.ToString(QuantizationStatic.NumericFormatTwo);
                        }
                        else if (_BusinessType == RuleConst.HKStockTrade)
                        {
                            // The 港股 node shows currency, available funds, market value and assets
                            // in that order. Only money type "0" or empty reaches this point, so
                            // GetCapitalBalanceType gives 人民币 for "0" and null for an empty value.
                            if (SecuUser.NodeType == NodeType.港股)
                            {
                                StockCapital[0].CapitalValue = GetCapitalBalanceType(capital.MoneyType);
                                StockCapital[1].CapitalValue = capital.EnableBalance.ToString(QuantizationStatic.NumericFormatTwo);
                                StockCapital[2].CapitalValue = capital.MarketValue.ToString(QuantizationStatic.NumericFormatTwo);
                                StockCapital[3].CapitalValue = capital.AssetBalance.ToString(QuantizationStatic.NumericFormatTwo);
                            }
                            else
                            {
                                // Other HKStockTrade nodes show available, current, frozen and
                                // unfrozen balances in rows 0 to 3.
                                StockCapital[0].CapitalValue = capital.EnableBalance.ToString(QuantizationStatic.NumericFormatTwo);
                                StockCapital[1].CapitalValue = capital.CurrentBalance.ToString(QuantizationStatic.NumericFormatTwo);
                                StockCapital[2].CapitalValue = capital.FrozenBalance.ToString(QuantizationStatic.NumericFormatTwo);
                                StockCapital[3].CapitalValue = capital.UnFrozenBalance.ToString(QuantizationStatic.NumericFormatTwo);

                                //创新人员(5) 不显示　已买入金额　已卖出金额
                                if (SecuUser.NodeType != NodeType.ProductInnovation)
                                {
                                    // The ProductInnovation node has only four rows. Indexes 4 and
                                    // 5 are written only when InitCapitalData added the bought and
                                    // sold rows under the same condition.
                                    StockCapital[4].CapitalValue = capital.RealBuyBalance.ToString(QuantizationStatic.NumericFormatTwo);
                                    StockCapital[5].CapitalValue = capital.RealSellBalance.ToString(QuantizationStatic.NumericFormatTwo);
                                }
                            }
                        }
                    }
                }
                else if (futuBalances != null)
                {
                    FutuQryBalanceResponse futuBalance = null;

                    foreach (var balance in futuBalances)
                    {
                        // Uses the same rule as the stock rows: the first balance whose money type
                        // is "0" or empty.
                        if (balance.MoneyType == "0" || balance.MoneyType == "")
                        {
                            futuBalance = balance;
                            break;
                        }
                    }

                    if (futuBalance != null)
                    {
                        // The row named total asset shows TotalAsset and the row named available
                        // funds shows TotalBalance; the pairing follows the order below.
                        StockCapital[0].CapitalValue = futuBalance.TotalAsset.ToString(QuantizationStatic.NumericFormatTwo);                     
                        StockCapital[1].CapitalValue = futuBalance.TotalBalance.ToString(QuantizationStatic.NumericFormatTwo);
                        // Rows 2 to 6 of the FutuTrade layout take the occupied amount, deposits,
                        // withdrawals and the two profit estimates, in the order InitCapitalData
                        // added them.
                        StockCapital[2].CapitalValue = futuBalance.HoldBanlance.ToString(QuantizationStatic.NumericFormatTwo);
                        StockCapital[3].CapitalValue = futuBalance.FundIn.ToString(QuantizationStatic.NumericFormatTwo);
                        StockCapital[4].CapitalValue = futuBalance.FundOut.ToString(QuantizationStatic.NumericFormatTwo);
                        StockCapital[5].CapitalValue = futuBalance.HoldProfit.ToString(QuantizationStatic.NumericFormatTwo);
                        StockCapital[6].CapitalValue = futuBalance.DropProfit.ToString(QuantizationStatic.NumericFormatTwo);
                    }
                }
                else if (optionAssets != null)
                {
                    OptionQryAssetResponse optionAsset = null;

                    foreach (var asset in optionAssets)
                    {
                        // Unlike the stock and FutuTrade loops, IsNullOrEmpty here also accepts a
                        // null money type.
                        if (asset.MoneyType == "0" || string.IsNullOrEmpty(asset.MoneyType))
                        {
                            optionAsset = asset;
                            break;
                        }
                    }

                    if (optionAsset != null)
                    {
                        StockCapital[0].CapitalValue = optionAsset.TotalAsset.ToString(QuantizationStatic.NumericFormatTwo);
                        StockCapital[1].CapitalValue = optionAsset.EnableBalance.ToString(QuantizationStatic.NumericFormatTwo);
                        StockCapital[2].CapitalValue = optionAsset.FundAsset.ToString(QuantizationStatic.NumericFormatTwo);
                        StockCapital[3].CapitalValue = optionAsset.FetchBalance.ToString(QuantizationStatic.NumericFormatTwo);
                        StockCapital[4].CapitalValue = optionAsset.EnableBailBalance.ToString(QuantizationStatic.NumericFormatTwo);
                        StockCapital[5].CapitalValue = optionAsset.UsedBailBalance.ToString(QuantizationStatic.NumericFormatTwo);
                        StockCapital[6].CapitalValue = optionAsset.IncomeBalance.ToString(QuantizationStatic.NumericFormatTwo);
                        // P2 formats the ratio as a percentage with two decimals, so a RiskDegree
                        // of 0.1234 shows as 12.34 with the current culture's percent sign.
                        StockCapital[7].CapitalValue = optionAsset.RiskDegree.ToString("P2");
                        StockCapital[8].CapitalValue = optionAsset.RealRiskDegree.ToString("P2");
                        StockCapital[9].CapitalValue = optionAsset.RealUsedBail.ToString(QuantizationStatic.NumericFormatTwo);
                    }
                }

                stockCapitals = null;
                futuBalances = null;
                optionAssets = null;
            }
            catch (Exception ex)
            {

            }

            // Reached after a normal pass or a caught exception, so a failed query still frees the
            // flag and polling goes on, with the next pass 30 seconds later.
            IsIdle = true;
            StartTimer(30000);
        }

        /// <summary>
        /// 启动定时器
        /// </summary>
        /// <param name="dueTime">初始延迟时间</param>
        private void StartTimer(int dueTime = 30000)
        {
            // Does nothing until OnOpened has created the timer.
            if (_QueryCapitalTimer != null)
            {
                // A period of -1 makes each call a single shot. Change replaces any pending due
                // time, so a 100 ms request overrides a waiting 30-second one.
                _QueryCapitalTimer.Change(dueTime, -1);
            }
        }

        /// <summary>
        /// 初始化资金数据
        /// </summary>
        private void InitCapitalData()
        {
            // Clearing and refilling in place fixes both the count and order of rows, and all
            // values restart at "0". The timer handler and QuantizationTradePositionFundHandler
            // write by index, so any row added, removed or reordered here must be mirrored there.
            // An unknown business type leaves the list empty.
            StockCapital.Clear();
            CapitalData tmpCapital = null;
            //股票账户
            if (_BusinessType == RuleConst.STOCKTRADE || _BusinessType == RuleConst.CreditStockTrade)
            {
                tmpCapital = null;
                tmpCapital = new CapitalData();
                tmpCapital.CapitalName = "资产";
                tmpCapital.CapitalValue = "0";
                StockCapital.Add(tmpCapital);

                tmpCapital = new CapitalData();
                tmpCapital.CapitalName = "可用资金";
                tmpCapital.CapitalValue = "0";
                StockCapital.Add(tmpCapital);
            }
            //港股通账户
            else if (_BusinessType == RuleConst.HKStockTrade)
            {
                // The HKStockTrade layout depends on the session node type: four rows for the 港股
                // node, otherwise four rows plus bought and sold unless the node is
                // ProductInnovation.
                if (SecuUser.NodeType == NodeType.港股)
                {
                    tmpCapital = new CapitalData();
                    tmpCapital.CapitalName = "币种";
                    tmpCapital.CapitalValue = "0";
                    StockCapital.Add(tmpCapital);

                    tmpCapital = new CapitalData();
                    tmpCapital.CapitalName = "可用资金";
                    tmpCapital.CapitalValue = "0";
                    StockCapital.Add(tmpCapital);

                    tmpCapital = new CapitalData();
                    tmpCapital.CapitalName = "市值";
                    tmpCapital.CapitalValue = "0";
                    StockCapital.Add(tmpCapital);

                    tmpCapital = new CapitalData();
                    tmpCapital.CapitalName = "资产";
                    tmpCapital.CapitalValue = "0";
                    StockCapital.Add(tmpCapital);
                }
                else
                {
                    tmpCapital = new CapitalData();
                    tmpCapital.CapitalName = "可用资金";
                    tmpCapital.CapitalValue = "0";
                    StockCapital.Add(tmpCapital);

                    tmpCapital = new CapitalData();
                    tmpCapital.CapitalName = "当前余额";
                    tmpCapital.CapitalValue = "0";
                    StockCapital.Add(tmpCapital);

                    tmpCapital = new CapitalData();
                    tmpCapital.CapitalName = "冻结金额";
                    tmpCapital.CapitalValue = "0";
                    StockCapital.Add(tmpCapital);

                    tmpCapital = new CapitalData();
                    tmpCapital.CapitalName = "可取金额";
                    tmpCapital.CapitalValue = "0";
                    StockCapital.Add(tmpCapital);

                    //创新人员(5) 不显示已买入金额 已卖出金额
                    if (SecuUser.NodeType != NodeType.ProductInnovation)
                    {
                        tmpCapital = new CapitalData();
                        tmpCapital.CapitalName = "已买入";
                        tmpCapital.CapitalValue = "0";
                        StockCapital.Add(tmpCapital);


                        tmpCapital = new CapitalData();
                        tmpCapital.CapitalName = "已卖出";
                        tmpCapital.CapitalValue = "0";
                        StockCapital.Add(tmpCapital);
                    }
                }
            }
            else if (_BusinessType == RuleConst.FutuTrade)
            {
                // Seven rows, filled by indexes 0 to 6 in the FutuTrade branch of the timer
                // handler.
                CapitalData capitalData = null;

                capitalData = new CapitalData();
                capitalData.CapitalName = "总资产";
                capitalData.CapitalValue = "0";
                StockCapital.Add(capitalData);

                capitalData = new CapitalData();
                capitalData.CapitalName = "可用资金";
                capitalData.CapitalValue = "0";
                StockCapital.Add(capitalData);

                capitalData = new CapitalData();
                capitalData.CapitalName = "占用金额";
                capitalData.CapitalValue = "0";
                StockCapital.Add(capitalData);

                capitalData = new CapitalData();
                capitalData.CapitalName = "入金金额";
                capitalData.CapitalValue = "0";
                StockCapital.Add(capitalData);

                capitalData = new CapitalData();
                capitalData.CapitalName = "出金金额";
                capitalData.CapitalValue = "0";
                StockCapital.Add(capitalData);

                capitalData = new CapitalData();
                capitalData.CapitalName = "持仓估算";
                capitalData.CapitalValue = "0";
                StockCapital.Add(capitalData);

                capitalData = new CapitalData();
                capitalData.CapitalName = "已平估算";
                capitalData.CapitalValue = "0";
                StockCapital.Add(capitalData);
            }
            else if (_BusinessType == RuleConst.OptionTrade)
            {
                // Ten rows, filled by indexes 0 to 9 in the OptionTrade branch; rows 7 and 8
                // receive percentages.
                CapitalData capitalData = null;

                capitalData = new CapitalData();
                capitalData.CapitalName = "资产";
                capitalData.CapitalValue = "0";
                StockCapital.Add(capitalData);

                capitalData = new CapitalData();
                capitalData.CapitalName = "可用资金";
                capitalData.CapitalValue = "0";
                StockCapital.Add(capitalData);

                capitalData = new CapitalData();
                capitalData.CapitalName = "资金资产";
                capitalData.CapitalValue = "0";
                StockCapital.Add(capitalData);

                capitalData = new CapitalData();
                capitalData.CapitalName = "可提金额";
                capitalData.CapitalValue = "0";
                StockCapital.Add(capitalData);

                capitalData = new CapitalData();
                capitalData.CapitalName = "可用保证金";
                capitalData.CapitalValue = "0";
                StockCapital.Add(capitalData);

                capitalData = new CapitalData();
                capitalData.CapitalName = "已用保证金";
                capitalData.CapitalValue = "0";
                StockCapital.Add(capitalData);

                capitalData = new CapitalData();
                capitalData.CapitalName = "收益资金";
                capitalData.CapitalValue = "0";
                StockCapital.Add(capitalData);

                capitalData = new CapitalData();
                capitalData.CapitalName = "信用度";
                capitalData.CapitalValue = "0";
                StockCapital.Add(capitalData);

                capitalData = new CapitalData();
                capitalData.CapitalName = "真实信用度";
                capitalData.CapitalValue = "0";
                StockCapital.Add(capitalData);

                capitalData = new CapitalData();
                capitalData.CapitalName = "真实已用保证金";
                capitalData.CapitalValue = "0";
                StockCapital.Add(capitalData);
             }
        }

        /// <summary>
        /// 获取资金币种
        /// </summary>
        /// <param name="balanceType">币种</param>
        private string GetCapitalBalanceType(string balanceType)
        {
            // Codes other than "0", "1" and "2", including an empty string or null, fall to
            // default and return null.
            string capitalBalanceType = null;

            switch (balanceType)
            {
                case "0":
                    //人民币
                    capitalBalanceType = "人民币";
                    break;
                case "1":
                    //美元
                    capitalBalanceType = "美元";
                    break;
                case "2":
                    //港币
                    capitalBalanceType = "港币";
                    break;
                default:
                    break;
            }

            return capitalBalanceType;
        }
        
        /// <summary>
        /// 改变查询账户业务类型
        /// </summary>
        /// <param name="quantizationTradeSelectedMessage"></param>
        private void ChangeBusinessType(QuantizationTradeSelectedMessage quantizationTradeSelectedMessage)
        {
            // A repeat of the current type is ignored, because rebuilding would reset every value
            // to "0" until the next query finished.
            if (quantizationTradeSelectedMessage.BusinessType != _BusinessType)
            {
                _BusinessType = quantizationTradeSelectedMessage.BusinessType;
                
                // Rows are rebuilt before the query is requested so the next pass writes into the
                // new layout. A pass already awaiting for the old type sees the changed type and
                // retries.
                InitCapitalData();

                // 100 ms brings the refresh forward from any pending 30-second wait, or retries
                // until a running pass frees IsIdle.
                StartTimer(100);
            }
        }

        /// <summary>
        /// 持仓交易定时获取资金数据处理
        /// </summary>
        /// <param name="capitalData">持仓交易资金数据</param>
        private void QuantizationTradePositionFundHandler(QuantizationTradePositionFundMessage capitalData)
        {
            // Writes only rows 0 and 1, the asset and available funds rows of the STOCKTRADE
            // layout. A null TotalValue or Cash sets that row's value to null instead of a number.
            StockCapital[0].CapitalValue = capitalData.TotalValue?.ToString(QuantizationStatic.NumericFormatTwo);
            StockCapital[1].CapitalValue = capitalData.Cash?.ToString(QuantizationStatic.NumericFormatTwo);
        }
        #endregion
    }
}
