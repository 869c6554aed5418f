/*
 * Handles two actions of the ETF trend view: the button that places basket or ETF orders after a
 * chain of guards, and switching the view to another recorded trade path. Init runs
 * LoadETFTrendData on a pool thread. The click handler checks the selection, trading hours,
 * running automatic tasks, path completion, input and optional limits, then calls AutoBasket or
 * AutoETF depending on what StockCode is. The path switch deep-copies the stored records, stops
 * both query timers, loads the fields on a pool thread and sets IsReady back to true in a finally
 * block.
 */
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;

using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class NewETFTrendViewModel : Models.ETFTrend.NewETFTrendSingleEntrustModel
    {
        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <returns></returns>
        private async Task Init()
        {
            // The Func<Task> overload of Task.Run unwraps the inner task, so awaiting waits until
            // LoadETFTrendData completes, not merely until it starts.
            await Task.Run(new Func<Task>(this.LoadETFTrendData));
        }

        
        /// <summary>
        /// ETF轨迹-买篮买ETF或者卖ETF赎篮
        /// </summary>
        /// <returns></returns>
        private async Task BuyBasketAndSellBasketETFClick()
        {
            if (string.IsNullOrEmpty(SelectedETFCodeInfo.FundCode))
            {
                MessageBox.Error("请先选择标的!");
                return;
            }

            if (!IsTradeTime())
            {
                MessageBox.Error("非交易时段 无法交易!");
                return;
            }

            // A button showing "停止" means its automatic task is running; placing orders then is
            // refused, and the same check guards the path switch below.
            if (IsAutoWithdrawing || BuyBasketAndPurchaseButtonContent == "停止" ||
                BuyETFAndRedeemButtonContent == "停止" || AutoPurchaseButtonContent == "停止" ||
                AutoRedeemButtonContent == "停止")
            {
                MessageBox.Warn("请先停止交易!");
                return;
            }
            // On an existing path, a process status of "4" is treated as completed and blocks
            // further orders.
            if (!IsNewTrade)
            {
                var tradeNo = SelectProcessTradeNo;
                if (ETFTrendTradeInfos[tradeNo].ProcessInfo.Status == "4")
                {
                    MessageBox.Info("该笔交易路径已完成，不可进行操作");
                    return;
                }
            
            }
            // Each check returns false to abort; the price and amount limit checks run only when
            // their Need flag is set, so a disabled limit never blocks.
            if (!CheckInput())
            {
                return;
            }
            if(NeedLimitPrice && !CheckPriceLimit())
            {
                return;
            }
            if(NeedLimitAmount && !CheckAmountLimit())
            {
                return;
            }
            // Routing depends on StockCode: a key in the component dictionary (code plus exchange)
            // goes the basket way, otherwise equality with the selected fund code goes the ETF
            // way. Example: fund 510300 selected and StockCode 510300 not among the components, so
            // AutoETF runs.
            ETFTrendCodeKey etfCodeKey = new ETFTrendCodeKey(StockCode, ExchangeType);
            if (ETFComponentCodesDictionary.ContainsKey(etfCodeKey))
            {
                if (NeedConfirmEntrust)
                {
                    if (!ConfirmEntrust())
                    {
                        return;
                    }
                }

                // With confirmation enabled, the user must accept before AutoBasket runs.
                AutoBasket();
            }
            else if (StockCode == SelectedETFCodeInfo.FundCode)
            {
                if (NeedConfirmEntrust)
                {
                    if (!ConfirmEntrust())
                    {
                        return;
                    }
                }

                AutoETF();
            }
            else
            {
                MessageBox.Error("当前标的不是主推标的, 请先重置需篮!");
            }
            // This is the method's only await, so every check and dispatch above runs on the
            // caller's thread.
            await Task.Delay(1);
        }

        /// <summary>
        /// 查询最新轨迹事件之后生成成分股下单持仓字段
        /// 添加过滤功能
        /// </summary>
        public async void QureyNewestTradeDetailInfo(bool calculate = false)
        {
            // Nothing happens without a selected process, or when the selected trade is already
            // loaded and not a new trade.
            if (ETFProcessInfo != null)
            {
                if (IsNewTrade || ETFProcessInfo.TradeNo != SelectProcessTradeNo)
                {
                    if (IsAutoWithdrawing || BuyBasketAndPurchaseButtonContent == "停止" ||
                            BuyETFAndRedeemButtonContent == "停止" || AutoPurchaseButtonContent == "停止" ||
                            AutoRedeemButtonContent == "停止")
                    {
                        MessageBox.Warn("请先停止交易再切换交易路径");
                        return ;
                    }
                    var newTradeNo = ETFProcessInfo.TradeNo;
                    if (ETFTrendTradeInfos.TryGetValue(newTradeNo, out var etfTrendTradeInfo))
                    {
                        // Working on a deep copy keeps the stored process record unchanged by
                        // later edits in the view.
                        var processInfo = DataHelper.DeepCopy(etfTrendTradeInfo.ProcessInfo);//不影响原始数据

                        var etfCodeKey = new ETFTrendCodeKey(processInfo.ETFCode, processInfo.ExchangeType);
                        // An ETF missing from ETFCodeInfos stops the switch before any state
                        // changes, so the current view stays as it was.
                        if (!ETFCodeInfos.ContainsKey(etfCodeKey))
                        {
                            MessageBox.Warn(string.Format("交易记录中的ETF{0}已经退市，无法进行查询", etfTrendTradeInfo.ProcessInfo.ETFCode));
                            return;
                        }
                        var etfCodeInfo = ETFCodeInfos[etfCodeKey];
                        // The view is marked busy before the background work; the finally block
                        // below restores it.
                        IsReady = false;
                        ETFTrendTipInfo = "正在查询ETF进程信息...";

                        // Both timers are stopped so no query for the previous path runs while the
                        // new one loads.
                        querySubOrderTimer.Stop();


                        IsAutoWithdrawing = false;
                        queryOrderTimer.Stop();//同时间只允许一支ETF进行查询
                        

                        // These are set before the background work, so a repeated call with the
                        // same trade number returns at the check above.
                        IsNewTrade = false;
                        SelectProcessTradeNo = newTradeNo;

                        var basketTradePramInfo = DataHelper.DeepCopy(etfTrendTradeInfo.TradePramInfo);

                        // The redeemable amount is fetched at the start of the background task and
                        // assigned inside it together with the other fields.
                        await Task.Run(async () =>
                        {
                            try
                            {
                                // The redeemable amount is queried first; if it throws, none of
                                // the fields below are assigned and the catch only logs.
                                var etfRedeemAmount = await CompanyService.Instance.GetCompany(this.SecuUser).GetETFRedeemAmount(etfCodeInfo.StockCode, etfCodeInfo.ExchangeType);
                                var etfComponentCodesDictionary = new Dictionary<ETFTrendCodeKey, ETFTrendComponentCodeInfo>();//成分股字典

                                // Each component record is deep-copied into a new dictionary, and
                                // the whole dictionary replaces the old one in a single
                                // assignment.
                                var keysOfCodes = etfTrendTradeInfo.ComponentCodesDictionary.Keys.ToArray();
                                for (int i = 0; i < keysOfCodes.Length; i++)
                                {
                                    var codesInfo = DataHelper.DeepCopy(etfTrendTradeInfo.ComponentCodesDictionary[keysOfCodes[i]]);
                                    etfComponentCodesDictionary.Add(keysOfCodes[i], codesInfo);//重新赋值 防止修改原始字典 
                                }
                                ETFComponentCodesDictionary = etfComponentCodesDictionary;
                                ProcessStatus = processInfo.Status;
                                BuyComponentEstimateBalance = processInfo.BuyBalance;

                                SellComponentEstimateBalance = processInfo.SellBalance;
                                // A process flagged with errors gets a tip that its results may be
                                // off; otherwise the tip is cleared.
                                ProcessTipInfo = processInfo.HasError ? "对应交易路径的成分股或ETF已经退市，无法进行查询结果有所偏差" : String.Empty;

                             
                                // A fresh selection object is built with only the fund code, name
                                // and exchange type.
                                SelectedETFCodeInfo = new ETFTrendETFCodeInfo()
                                {
                                    FundCode = etfCodeInfo.FundCode,
                                    CodeName = etfCodeInfo.CodeName,
                                    ExchangeType = etfCodeInfo.ExchangeType
                                };
                                TradeDate = etfCodeInfo.TradingDay;
                                ReportUnit = etfCodeInfo.ReportUnit;
                                ETFIOPV = etfCodeInfo.IOPV;
                                MaxCashRatio = etfCodeInfo.MaxCashRatio;
                                ETFBuyPrice = etfCodeInfo.ETFBuyPrice;
                                ETFSellPrice = etfCodeInfo.ETFSellPrice;
                                // ETFEnableAmount is updated only when a position exists for the
                                // ETF; otherwise it keeps its previous value.
                                if (GetETFPositionInfoDictionary().TryGetValue(etfCodeKey, out var posResp))
                                {
                                    ETFEnableAmount = posResp.EnableAmount;
                                }
                                ETFRedeemAmount = etfRedeemAmount;
                                
                                // Entrust, wait and deal amounts, schedule and completion come
                                // from the copied parameters, restoring the path's progress.
                                ETFEntrustAmount = basketTradePramInfo.ETFEntrustAmount;
                                ETFWaitAmount = basketTradePramInfo.ETFWaitAmount;
                                ETFDealAmount = basketTradePramInfo.ETFDealAmount;
                                ETFSchedule = basketTradePramInfo.ETFSchedule;
                                IsETFComplete = basketTradePramInfo.IsETFComplete;

                                ETFComponentEntrustUnit = basketTradePramInfo.BasketUnit;
                                EntrustRatio = basketTradePramInfo.EntrustRatio;
                                ExceptBuyUpCode = basketTradePramInfo.ExceptBuyUpCode;
                                ExceptBuyDownCode = basketTradePramInfo.ExceptBuyDownCode;
                                ExceptSellUpCode = basketTradePramInfo.ExceptSellUpCode;
                                ExceptSellDownCode = basketTradePramInfo.ExceptSellDownCode;
                                IsPosition = basketTradePramInfo.IsPosition;

                                // Positions are recalculated for the new trade number with
                                // filtering on, using the fields just assigned.
                                CalcETFPosition(tradeNo: newTradeNo, filter: true); //刷新一次数据
                            }
                            catch (System.Exception ex)
                            {
                                // Exceptions are logged and not rethrown; as the method is async
                                // void, a caller could not observe them anyway.
                                LogHelper.LogException(ex);
                            }
                            finally
                            {
                                // Runs on success and failure alike, so the busy tip is cleared
                                // and the buttons are re-enabled in both cases.
                                ETFTrendTipInfo = string.Empty;
                                IsReady = true;
                                RefreshETFOperateTableButtonStatus();
                            }

                        });
                    }
                }
            }
        }
    }


}
