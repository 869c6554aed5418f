/*
 * Holds the page-state logic of the ETF trend view model: manual cancel of one entrust, quote
 * snapshot loading for the ETF and its components, select-all toggles, recalculation of entrust
 * amounts and resetting page defaults. Most methods read or write two shared stores.
 * ETFComponentCodesDictionary holds the components of the trade being built.
 * TradeNoInfosDictionary, keyed by SelectProcessTradeNo, holds trades already in progress.
 * IsNewTrade chooses which store a method works on. SetPageDefaultInfo and SetDefaultTradePramInfo
 * create those stores and SelectedETFCodeInfo, so they must run before any method that
 * dereferences them.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class NewETFTrendViewModel : NewETFTrendSingleEntrustModel
    {
        #region 消息处理方法
        /// <summary>
        /// 手工撤单操作
        /// </summary>
        /// <param name="result"></param>
        private void DisposeHandCancelEntrustNo(EntrustQryResponse result)
        {
            // 撤单操作
            // 首先判断是否在自动撤单
            if (result == null)
            {
                // A null selection is ignored without any message to the user.
                return;
            }

            // The auto-withdraw check comes before the CanCancel check, so while auto withdrawal
            // runs the user gets this message even for records that could not be cancelled anyway.
            if (this.IsAutoWithdrawing)
            {
                MessageBox.Error("当前设置为执行自动撤单，无法进行 手动撤单 操作", "提示");
                return;
            }

            // 然后是是否可以撤单
            if (!result.CanCancel)
            {
                MessageBox.Error("选中的委托记录不允许 手动撤单，请更换选择项", "提示");
                return;
            }

            // The prompt shows the entrust number through GetEntrustNoView, and any answer other
            // than Yes aborts without sending anything.
            if (MessageBox.Confirm(string.Format("确认合同序号：【{0}】，进行撤单操作吗？", this.GetEntrustNoView(result.EntrustNo)), "提问") !=
                MessageBoxResult.Yes)
            {
                return;
            }

            // The single record is wrapped in a list because EntrustHangupWithdraw takes a list of
            // entrusts.
            var entrustList = new List<EntrustQryResponse>();
            entrustList.Add(result);
            this.EntrustHangupWithdraw(entrustList);
            // The info message follows the call directly and checks no result from it, so it
            // reports submission only.
            MessageBox.Info("已提交报撤单请求。", "提示");

        }

        /// <summary>
        /// Loads snapshots for the component codes only, and only while building a new trade; it
        /// then derives each component's buy and sell prices from the chosen price types.
        /// </summary>
        private void GetComponentCodeSnapshot()
        {
            if (string.IsNullOrEmpty(this.SelectedETFCodeInfo.FundCode))
            {
                return;
            }

            if (!this.IsNewTrade)
            {
                return;
            }

            ///只查询成分代码的行情深度数据
            var codeInfos = new List<ETFTrendCodeInfo>();
            // Keys are copied to an array so the request loop and the fill loop walk the same key
            // list.
            var keys = this.ETFComponentCodesDictionary.Keys.ToArray();
            for (var i = 0; i < keys.Length; i++)
            {
                var tmpCodeInfo = new ETFTrendCodeInfo
                {
                    StockCode = this.ETFComponentCodesDictionary[keys[i]].ComponentCode,
                    ExchangeType = this.ETFComponentCodesDictionary[keys[i]].ComponentMarket
                };
                codeInfos.Add(tmpCodeInfo);
            }
            // The returned dictionary is looked up with the same ETFTrendCodeKey values that key
            // ETFComponentCodesDictionary, so it must be keyed the same way.
            var result = this.GetETFComponentQuoteSnapshots(codeInfos);

            for (var i = 0; i < keys.Length; i++)
            {
                var tmpComponentInfo = this.ETFComponentCodesDictionary[keys[i]];
                QuoteSnapshot levelTimes;
                // A component with no snapshot keeps its earlier snapshot and prices.
                if (result.TryGetValue(keys[i], out levelTimes))
                {
                    tmpComponentInfo.Snapshot = levelTimes;
                    tmpComponentInfo.ComponentBuyPrice =
                        this.GetCodeHandicap(levelTimes, this.BuyComponentPriceType).HandicapPrice;
                    tmpComponentInfo.ComponentSellPrice =
                        this.GetCodeHandicap(levelTimes, this.SellComponentPriceType).HandicapPrice;
                    // Side '1' goes with the buy price type and side '2' with the sell price type.
                    tmpComponentInfo.BuyHandicapPrice = this.GetComponentCodeHandicapPrice(tmpComponentInfo, '1', this.BuyComponentPriceType);
                    tmpComponentInfo.SellHandicapPrice = this.GetComponentCodeHandicapPrice(tmpComponentInfo, '2', this.SellComponentPriceType);
                }
            }
        }

        /// <summary>
        /// Does for the selected ETF itself what GetComponentCodeSnapshot does for the components,
        /// but without the IsNewTrade guard, so it also runs for in-progress trades.
        /// </summary>
        private void GetAndFillETFCodeLevelTimes()
        {
            if (string.IsNullOrEmpty(this.SelectedETFCodeInfo.FundCode))
            {
                return;
            }

            var codeInfos = new List<ETFTrendCodeInfo>();
            codeInfos.Add(new ETFTrendCodeInfo
            {
                StockCode = this.SelectedETFCodeInfo.FundCode,
                ExchangeType = this.SelectedETFCodeInfo.ExchangeType
            });

            var result = this.GetETFComponentQuoteSnapshots(codeInfos);

            // The lookup key is built from the same fund code and exchange type that were sent in
            // the request.
            var tmpKey = new ETFTrendCodeKey(this.SelectedETFCodeInfo.FundCode,
                this.SelectedETFCodeInfo.ExchangeType);

            QuoteSnapshot tmpValue;

            // When no snapshot comes back, ETFBuyPrice and ETFSellPrice keep their previous
            // values.
            if (result.TryGetValue(tmpKey, out tmpValue))
            {
                this.ETFBuyPrice =
                    this.GetCodeHandicap(tmpValue, this.BuyETFPriceType).HandicapPrice;

                this.ETFSellPrice = this.GetCodeHandicap(tmpValue, this.SellETFPriceType)
                    .HandicapPrice;
            }
        }

        /// <summary>
        /// 全选方法，仅限成分代码使用
        /// </summary>
        private void IsComponentCheckedAllProcess()
        {
            /// 对成份数据进行 全选
            var keys = this.ETFComponentCodesDictionary.Keys.ToArray();
            // The new-trade component dictionary is always updated, whatever mode the page is in.
            for (var i = 0; i < keys.Length; i++)
            {
                this.ETFComponentCodesDictionary[keys[i]].IsChecked = this.IsComponentCheckedAll;
            }
            
            // For an in-progress trade, the check state is also copied into that trade's own
            // component dictionary.
            if (this.IsNewTrade)
            {
                return;
            }

            /// 进行中的也需要进行批量设定
            var processKeys = this.TradeNoInfosDictionary[this.SelectProcessTradeNo].ComponentCodesDictionary.Keys.ToArray();
            // The indexer is used here, so SelectProcessTradeNo must be a key in
            // TradeNoInfosDictionary or a KeyNotFoundException is thrown.
            for (var i = 0; i < processKeys.Length; i++)
            {
                this.TradeNoInfosDictionary[this.SelectProcessTradeNo].ComponentCodesDictionary[processKeys[i]].IsChecked = this.IsComponentCheckedAll;
            }
        }

        /// <summary>
        /// 全选方法，仅限委托记录使用
        /// </summary>
        private void IsEntrustCheckedAllProcess()
        {
            // Walks EntrustNoInfos by index and gives each record the select-all state.
            for (var i = 0; i < this.EntrustNoInfos.Count; i++)
            {
                this.EntrustNoInfos[i].IsChecked = this.IsEntrustInfosCheckedAll;
            }
        }

        /// <summary>
        /// Recomputes the new-trade amounts after a settings change. It returns early when no fund
        /// is selected or an in-progress trade is shown.
        /// </summary>
        private void DisposeCanCreateModelChanged()
        {
            if (string.IsNullOrEmpty(this.SelectedETFCodeInfo.FundCode))
            {
                return;
            }

            if (!this.IsNewTrade)
            {
                return;
            }
            /// 重新计算SelectedETFCodeInfo委托量
            this.ETFEntrustAmount = this.CalculateETFEntrustAmount(this.SelectedETFCodeInfo);

            var keys = this.ETFComponentCodesDictionary.Keys.ToArray();
            for (var i = 0; i < keys.Length; i++)
            {
                var tmpInfo = this.ETFComponentCodesDictionary[keys[i]];
                //重算委托数量
                tmpInfo.IsPosition = this.IsPosition;
                // Every component gets the current IsPosition flag. Components with status "停牌"
                // keep their old EntrustAmount, and replace components get 0.
                if (tmpInfo.Status != "停牌")
                {
                    tmpInfo.EntrustAmount = tmpInfo.IsReplace ? 0 : this.CalculateComponentCodeEntrustAmount(tmpInfo);
                }
            }
        }

        /// <summary>
        /// 全选方法
        /// </summary>
        private void IsSelectAllProcess()
        {
            // Each visible process row is checked, and the matching ProcessInfo in
            // TradeNoInfosDictionary is checked too so both copies agree. Rows whose trade number
            // is not in the dictionary are skipped there.
            for (int i = 0; i < this.ETFProcessInfos.Count; i++)
            {
                this.ETFProcessInfos[i].IsChecked = this.IsSelectedAllProcess;
                ETFTrendTradeInfo tmpInfo;
                if (this.TradeNoInfosDictionary.TryGetValue(this.ETFProcessInfos[i].TradeNo, out tmpInfo))
                {
                    tmpInfo.ProcessInfo.IsChecked = this.IsSelectedAllProcess;
                }
            }
        }

        /// <summary>
        /// 重新计算成分委托数据
        /// </summary>
        private void RecalculateComponentEntrustAmount()
        {
            // Unlike DisposeCanCreateModelChanged, this has no IsNewTrade guard and does not copy
            // IsPosition. It also calls SetComponentCodeReplace(true, key) for each replace
            // component.
            if (string.IsNullOrEmpty(this.SelectedETFCodeInfo.FundCode))
            {
                return;
            }

            /// 计算新增单据数据
            this.ETFEntrustAmount = this.CalculateETFEntrustAmount(this.SelectedETFCodeInfo);

            var keys = this.ETFComponentCodesDictionary.Keys.ToArray();
            for (var i = 0; i < keys.Length; i++)
            {
                var componentInfo = this.ETFComponentCodesDictionary[keys[i]];

                // Components with status "停牌" keep their current amount.
                if (componentInfo.Status == "停牌")
                {
                    continue;
                }

                if (componentInfo.IsReplace)
                {
                    var k = new ETFTrendCodeKey(componentInfo.ComponentCode, componentInfo.ComponentMarket);
                    this.SetComponentCodeReplace(true, k);
                    componentInfo.EntrustAmount = 0;
                }
                else
                {
                    componentInfo.EntrustAmount = this.CalculateComponentCodeEntrustAmount(componentInfo);
                }
            }
        }

        /// <summary>
        /// 点击成分委托数据计算
        /// </summary>
        private void OnComponentEntrustAmountChange()
        {
            // In new-trade mode the amounts come from the basket definition. Otherwise they come
            // from what remains of the selected in-progress trade.
            if (this.IsNewTrade)
            {
                if (!string.IsNullOrEmpty(this.SelectedETFCodeInfo.FundCode))
                {
                    /// 计算新增单据数据
                    this.ETFEntrustAmount = this.CalculateETFEntrustAmount(this.SelectedETFCodeInfo);
                }

                var keys = this.ETFComponentCodesDictionary.Keys.ToArray();
                for (var i = 0; i < keys.Length; i++)
                {
                    var componentInfo = this.ETFComponentCodesDictionary[keys[i]];

                    // Only components whose ReplaceFlag is '0' or '1' are recomputed; others keep
                    // their amount.
                    if (componentInfo.ReplaceFlag != '1' && componentInfo.ReplaceFlag != '0')
                    {
                        continue;
                    }

                    if (componentInfo.Status == "停牌" || componentInfo.IsReplace)
                    {
                        continue;
                    }

                    // Base amount is ComponentUnit × ETFComponentEntrustUnit × EntrustRatio / 100.
                    // For example, 300 × 2 × 50 / 100 = 300, which is then rounded with Round on
                    // the AmountInterval step using RoundType.Down.
                    var calculateAmount =
                        (((componentInfo.ComponentUnit*this.ETFComponentEntrustUnit)*this.EntrustRatio)/100).Round(
                            componentInfo.AmountInterval, RoundType.Down);
                    var minAmount = this.GetEntrustAmountMin(componentInfo);
                    // An amount under the component minimum becomes 0; it is not raised to the
                    // minimum.
                    var entrustAmount = calculateAmount < minAmount ? 0 : calculateAmount;
                    // With IsPosition set, held shares are subtracted. For example, 300 −
                    // HoldAmount 100 = 200; with HoldAmount 500 the result is −200, which the next
                    // line clamps to 0.
                    if (componentInfo.IsPosition)
                    {
                        entrustAmount -= componentInfo.HoldAmount;
                    }

                    entrustAmount = entrustAmount <= 0 ? 0 : entrustAmount;
                    // When the trade type key is "无" the amount is used as is. Any other trade
                    // type caps it at EnableAmount, so 200 with EnableAmount 150 gives 150.
                    componentInfo.EntrustAmount = this.TradeTypeSelected.TradeNoKey == "无"
                        ? entrustAmount
                        : (componentInfo.EnableAmount < entrustAmount ? componentInfo.EnableAmount : entrustAmount);
                }

                // The return keeps the in-progress branch below from running.
                return;
            }

            ETFTrendTradeInfo tmpSelectInfo;
            // If the selected trade number is not in TradeNoInfosDictionary, nothing is
            // recalculated.
            if (this.TradeNoInfosDictionary.TryGetValue(this.SelectProcessTradeNo, out tmpSelectInfo))
            {
                var selectEntrustRatio = this.EntrustRatio;

                var tmpStatus = tmpSelectInfo.ProcessInfo.Status;
                // Only these six statuses allow recalculation. For any other status, EntrustRatio
                // is not stored on the trade.
                if (tmpStatus != "监控" && tmpStatus != "固定" && tmpStatus != "单步" &&
                    tmpStatus != "监控部分成交" && tmpStatus != "固定部分成交" && tmpStatus != "单步部分成交")
                {
                    return;
                }

                // The ratio is saved on the trade's parameters before the amounts are recomputed.
                tmpSelectInfo.TradePramInfo.EntrustRatio = selectEntrustRatio;

                /// 重新计算SelectedETFCodeInfo委托量
                if (tmpStatus == "单步" || tmpStatus == "固定部分成交" || tmpStatus == "监控部分成交")
                {
                    // The remaining ETF amount is (ETFCalculateEntrustAmount − wait − deal) ×
                    // ratio / 100, rounded down on a step of 100. For example, (10000 − 2000 −
                    // 3000) × 50 / 100 = 2500.
                    var etfEntrustWaitAmount = tmpSelectInfo.TradePramInfo.ETFWaitAmount;
                    var etfEntrustDealAmount = tmpSelectInfo.TradePramInfo.ETFDealAmount;
                    var etfEntrustAmount = ((tmpSelectInfo.TradePramInfo.ETFCalculateEntrustAmount - etfEntrustWaitAmount -
                                      etfEntrustDealAmount)*selectEntrustRatio/100)
                        .Round(100, RoundType.Down);

                    etfEntrustAmount = etfEntrustAmount <= 0 ? 0 : etfEntrustAmount;
                    // For the two partial-deal statuses, the amount is capped by the ETF's
                    // position EnableAmount. If the ETF is not in ETF_OptionDictionary or has no
                    // position, that cap is 0, so the amount becomes 0.
                    if (tmpStatus == "监控部分成交" || tmpStatus == "固定部分成交")
                    {
                        var etfEnableAmount = 0;
                        var tmpComponent = new ETFTrendCodeKey(tmpSelectInfo.ProcessInfo.ETFCode, tmpSelectInfo.ProcessInfo.ExchangeType);
                        if (this.ETF_OptionDictionary.ContainsKey(tmpComponent))
                        {
                            PositionQryResponse tmpValue;
                            if (this.GetETFComponentPosition().TryGetValue(tmpComponent, out tmpValue))
                            {
                                etfEnableAmount = tmpValue.EnableAmount;
                            }
                        }
                        etfEntrustAmount = etfEnableAmount < etfEntrustAmount ? etfEnableAmount : etfEntrustAmount;
                    }

                    // The same value goes to the page field and to the trade's parameters.
                    this.ETFEntrustAmount = etfEntrustAmount;
                    tmpSelectInfo.TradePramInfo.ETFEntrustAmount = etfEntrustAmount;
                }


                // Components are recomputed for "监控", "单步部分成交" and "固定". "单步" only updates the ETF
                // amount above, and "监控部分成交" and "固定部分成交" do both.
                if (tmpStatus == "监控" || tmpStatus == "单步部分成交" || tmpStatus == "固定")
                {
                    // Positions are fetched once, before the loop, and reused for every component.
                    var tmpPositionDictionary = this.GetETFComponentPosition();
                    var tmpKeys = tmpSelectInfo.ComponentCodesDictionary.Keys.ToArray();
                    for (var i = 0; i < tmpKeys.Length; i++)
                    {
                        var componentInfo = tmpSelectInfo.ComponentCodesDictionary[tmpKeys[i]];
                        if (componentInfo.ReplaceFlag == '1' || componentInfo.ReplaceFlag == '0')
                        {
                            if (componentInfo.Status == "停牌")
                            {
                                continue;
                            }

                            if (componentInfo.IsReplace)
                            {
                                continue;
                            }

                            // Besides suspended and replace components, completed components are
                            // left unchanged.
                            if (componentInfo.IsComplete)
                            {
                                continue;
                            }

                            // The unfinished part (CalculateEntrustAmount − WaitAmount −
                            // DealAmount) is scaled by the ratio and rounded on AmountInterval, as
                            // in the new-trade path.
                            var tmpEntrustAmount = (
                                (componentInfo.CalculateEntrustAmount - componentInfo.WaitAmount -
                                 componentInfo.DealAmount)*selectEntrustRatio/100)
                                .Round(componentInfo.AmountInterval, RoundType.Down);

                            /// 先进行 最小委托 100 	约定赎回的成份股不足100股(份)时，按实际数量委托
                            var minEntrustAmount = this.GetEntrustAmountMin(componentInfo);
                            // Below the minimum the amount becomes 0, as in the new-trade path.
                            var rtEntrustAmount = tmpEntrustAmount < minEntrustAmount
                                ? 0
                                : tmpEntrustAmount;

                            // For "固定" and "单步部分成交", EnableAmount is refreshed from positions when
                            // a position exists, and otherwise the stored value is kept. The
                            // amount is then capped by it.
                            if (tmpStatus == "固定" || tmpStatus == "单步部分成交")
                            {
                                var tmpComponent = new ETFTrendCodeKey(componentInfo.ComponentCode,
                                    componentInfo.ComponentMarket);

                                PositionQryResponse tmpValue;
                                if (tmpPositionDictionary.TryGetValue(tmpComponent, out tmpValue))
                                {
                                    componentInfo.EnableAmount = tmpValue.EnableAmount;
                                }
                               
                                /// 重新计算过成分代码委托数据后，需要考虑与可用数据的大小比较
                                rtEntrustAmount = componentInfo.EnableAmount < rtEntrustAmount
                                    ? componentInfo.EnableAmount
                                    : rtEntrustAmount;
                            }

                            componentInfo.EntrustAmount = rtEntrustAmount;

                            ETFTrendComponentCodeInfo tmp;
                            // The result is mirrored into the page's component dictionary when it
                            // holds the same key, so both dictionaries show the same amount.
                            if (this.ETFComponentCodesDictionary.TryGetValue(tmpKeys[i], out tmp))
                            {
                                tmp.EntrustAmount = rtEntrustAmount;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 设置页面的初始变量
        /// </summary>
        private void SetPageDefaultInfo()
        {
            // Every collection and dictionary the other methods index is created here, so this
            // must run before them. Calling it again drops all loaded trades and components.
            EntrustNoInfos = new ObservableCollection<EntrustQryResponse>();
            this.ETFComponentCodeInfo = new ETFTrendComponentCodeInfo();
            this.ETFComponentCodesDictionary = new Dictionary<ETFTrendCodeKey, ETFTrendComponentCodeInfo>();
            this.ETFOptionSelectItem = new ETFTrendETFCodeInfo();
            this.ETFOptionDictionary = new Dictionary<ETFTrendCodeKey, ETFTrendETFCodeInfo>();
            this.ETFProcessInfo = new ETFTrendProcessInfo();
            this.ETFProcessInfos = new ObservableCollection<ETFTrendProcessInfo>();
            this.TradeNoETFProcessInfosDictionary = new Dictionary<int, ETFTrendMonitorInfo>();
            this.ETF_CodeEntrustDictionary = new ConcurrentDictionary<ETFTrendEntrustKey, int>();
            this.BATCH_EntrustDictionary = new ConcurrentDictionary<int, ETFBatchEntrustInfo>();
            this.ALL_TradeNoCodes_Dictionary = new Dictionary<ETFTrendCodeKey, QuoteCode>();
            this.TradeNoInfosDictionary = new Dictionary<int, ETFTrendTradeInfo>();
            this.CodeSourceDictionary = new Dictionary<ETFTrendCodeKey, ETFTrendCodeSourceInfo>();
            this.ETF_OptionDictionary = new Dictionary<ETFTrendCodeKey, ETFTrendETFCodeInfo>();
            this.ETF_TradeSettingInfo = new ETFTrendTradeSettingInfo()
            {
                IsCheckETFTradeDay = true,
                AutoWithdrawTime = 3,
                BeginTime = DEFAULT_WITHDRAW_BEGIN_TIME,
                EndTime = DEFAULT_WITHDRAW_END_TIME
            };
        }

        /// <summary>
        /// 页面初始话
        /// </summary>
        private void DisPlayInit()
        {
            /// 根据权限进行 是否可交易进行控制
            this.menuEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, this.SecuUser);
            this.opStationWithEntrustExtra = TradeHelper.GetOpStationWithEntrustExtra(this.ToolMenuId, this.SecuUser);
            // IsNewTrade starts true, which puts the page in the new-trade mode that the
            // recalculation methods branch on.
            this.isPageLoaded = false;
            this.initDate = this.SecuUser.InitDate;
            this.isPageBusy = false;
            this.IsNewTrade = true;
        }

        /// <summary>
        /// 设置页面进程信息表的初始和重置变量
        /// </summary>
        private void SetTradeProcessInfo()
        {
            // Resets the process-list filter, the select-all state, the tip text and ProcessStatus
            // to "无".
            this.OnlyShowUnCompleteProcess = false;
            this.IsSelectedAllProcess = false;
            this.ProcessTipInfo = string.Empty;
            this.ProcessStatus = "无";
        }

        /// <summary>
        /// 设置页面初始委托参数信息
        /// </summary>
        private void SetDefaultTradePramInfo()
        {
            // A fresh, non-null SelectedETFCodeInfo lets the FundCode guards in the other methods
            // run without a null check on the object itself.
            this.SelectedETFCodeInfo = new ETFTrendETFCodeInfo();
            this.SelectProcessTradeNo = 0;
            this.ETFComponentEntrustUnit = 1;
            // EntrustRatio 100 makes the ratio / 100 factor in the amount formulas equal 1, and a
            // unit of 1 leaves ComponentUnit unscaled.
            this.EntrustRatio = 100;
            this.IsPosition = false;
        }

        /// <summary>
        /// 设置页面友情提示信息
        /// </summary>
        private void SetTipInfo()
        {
            ///价格偏移方式
            this.BuyComponentPriceType = "成交价";
            // The buy side pairs the component buy price type with the ETF sell price type.
            // setSellTipInfo sets the opposite pairing.
            this.SellETFPriceType = "最新";
            this.BuyPriceOffsetType = "";
            this.BuyPriceOffsetValue = 0;
            this.ExceptBuyUpCode = false;
            this.ExceptBuyDownCode = false;
            this.BuyComponentEstimateBalance = 0;
            this.AutoPurchaseButtonContent = "加入自动申购";
            this.BuyBasketAndPurchaseButtonContent = "加入买篮申购";
        }
        /// <summary>
        /// 设置页面ETF基本信息提示
        /// </summary>
        private void setETFBaseInfo()
        {
            // Clears every ETF figure shown on the page, including the buy and sell prices that
            // GetAndFillETFCodeLevelTimes fills.
            this.TradeDate = 0;
            this.ReportUnit = 0;
            this.ETFIOPV = 0;
            this.MaxCashRatio = 0;
            this.ETFEnableAmount = 0;
            this.ETFRedeemAmount = 0;
            this.ETFEntrustAmount = 0;
            this.ETFWaitAmount = 0;
            this.ETFDealAmount = 0;
            this.ETFSchedule = 0;
            this.IsETFComplete = false;
            this.ETFBuyPrice = 0;
            this.ETFSellPrice = 0;
        }

        /// <summary>
        /// 设置友情提示信息
        /// </summary>
        private void setSellTipInfo()
        {
            ///价格偏移方式
            this.SellComponentPriceType = "最新";
            // Mirror of SetTipInfo for the sell side: it resets the component sell price type, the
            // ETF buy price type, the offsets, the exclusions, the estimate and the button
            // captions.
            this.BuyETFPriceType = "成交价";
            this.SellPriceOffsetType = "";
            this.SellPriceOffsetValue = 0;
            this.ExceptSellUpCode = false;
            this.ExceptSellDownCode = false;
            this.SellComponentEstimateBalance = 0;
            this.BuyETFAndRedeemButtonContent = "加入卖篮赎回";
            this.AutoRedeemButtonContent = "加入自动赎回";
        }

        /// <summary>
        /// 设置默认的委托状态
        /// </summary>
        private void SetDefaultEntrustStatus()
        {
            // The entrust status filter is reset to an empty string.
            this.SelectedEntrustStatus = "";
        }

        /// <summary>
        /// 清空当前行情代码和委托信息
        /// </summary>
        private void ClearQuoteCodeInfo()
        {
            // The code is cleared before PublistQuoteCodeMessage, so the published value is null.
            this.QuoteCode = null;
            this.StockCode = null;
            this.PublistQuoteCodeMessage(this.QuoteCode);
            this.EntrustPrice = null;
            this.EntrustAmount = null;
            this.EnableAmount = null;
        }

        /// <summary>
        /// 设置交易类型选项
        /// </summary>
        private void SetTradeTypeInfos()
        {
            // Builds two options. The first, keyed "无", is selected by default and leaves
            // OnComponentEntrustAmountChange uncapped; choosing the second, with an empty key,
            // applies the EnableAmount cap.
            var tradeTypeInfos = new List<ETFTradeNoInfo>();
            var firstTradeType = new ETFTradeNoInfo
            {
                TradeNoKey = "无",
                TradeNoValue = ""
            };
            var secondTradeType = new ETFTradeNoInfo
            {
                TradeNoKey = "",
                TradeNoValue = ""
            };
            tradeTypeInfos.Add(firstTradeType);
            tradeTypeInfos.Add(secondTradeType);
            this.TradeTypeInfos = new ObservableCollection<ETFTradeNoInfo>(tradeTypeInfos);
            this.TradeTypeSelected = this.TradeTypeInfos[0];
        }
        #endregion
    }
}
