using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// ViewMode for ETF Trend
    /// </summary>
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
        #region Events
        /// <summary>
        /// 现金替代 选中事件
        /// </summary>
        /// <param name="isAuto"></param>
        private void OnReplaceChecked(bool isAuto)
        {
            ETFComponentCodeReplaceInfo replaceInfo = GetCalculateReplace(ComponentInfo, isAuto);
            var componentInfo = new ETFComponentInfo();
            lock (this.m_ComponentLocker)
            {
                componentInfo = ComponentInfos.FirstOrDefault(p => p.ComponentCode == ComponentInfo.ComponentCode);
            }

            componentInfo.IsReplace = isAuto;
            componentInfo.ReplaceBalance = replaceInfo.ReplaceBalance;
            componentInfo.EntrustAmount = replaceInfo.EntrustAmount;
            EstimateBalance += replaceInfo.DifEstimateBalance;

            if (!isAuto)
            {
                this.Trade(componentInfo, componentInfo.IsPosition);
            }
        }

        /// <summary>
        /// 成分股 交易事件
        /// </summary>
        /// <param name="obj"></param>
        private void OnComponentTrade(bool obj)
        {
            this.Trade(this.ComponentInfo, obj); 
        }

        /// <summary>
        /// 全部撤单
        /// </summary>
        private void WithdrawAll()
        {
            if (MessageBox.Confirm(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(50830), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31310)) != MessageBoxResult.Yes)
            {
                return;
            }
            if (this.TradeNoInfo.TradeNoKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54692) || this.TradeNoInfo.TradeNoKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54718))
            {
                MessageBox.Error(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(50762), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32376));
                return;
            }
            if (EntrustInfos == null || EntrustInfos.Count == 0)
            {
                MessageBox.Error(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(50762), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32376));
                return;
            }
            if (!(from p in EntrustInfos
                  where p.WithdrawFlag == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(17356)
                  select p).Any<EntrustQryResponse>())
            {
                MessageBox.Error(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(50762), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32376));
                return;
            }
            List<EntrustQryResponse> list = new List<EntrustQryResponse>();
            lock (this.m_EntrustLocker)
            {
                list = (from o in EntrustInfos
                        where o.WithdrawFlag == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(17356)
                        select o).ToList<EntrustQryResponse>();
            }
            foreach (EntrustQryResponse local in list)
            {
                WithdrawRequest withdrawRequest = new WithdrawRequest(this.SecuUser)
                {
                    EntrustNo = local.EntrustNo,
                    EntrustProp = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31488),
                    ExchangeType = local.ExchangeType
                };
                int num2 = RequestId.New();
                this.AddWithdrawToTimingQueue(withdrawRequest, num2);
            }
            MessageBox.Info(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(56672) + list.Count, dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
        }

        /// <summary>
        /// 撤单
        /// </summary>
        /// <param name="arg"></param>
        private void Withdraw(EntrustQryResponse arg)
        {
            if (arg == null)
            {
                return;
            }
            if (!arg.CanCancel)
            {
                MessageBox.Error(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(50856), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32376));
                return;
            }
            if (MessageBox.Confirm(string.Format(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(50874), base.GetEntrustNoView(arg.EntrustNo)), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(50904)) != MessageBoxResult.Yes)
            {
                return;
            }
            WithdrawRequest withdrawRequest = new WithdrawRequest(this.SecuUser)
            {
                EntrustNo = arg.EntrustNo,
                EntrustProp = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31488),
                ExchangeType = arg.ExchangeType
            };
            int requestId = RequestId.New();
            this.AddWithdrawToTimingQueue(withdrawRequest, requestId);
            MessageBox.Info(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(56888), dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));                                         
        }
        #endregion

        #region Private
        /// <summary>
        /// 全局初始化控制台的默认值
        /// </summary>
        private void InitTradeControl()
        {
            this.IsTradeControlEnabled = true;
            this.BasketUnit = 1;
            this.StocksOffsetType = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(56920);
            this.StocksOffsetAmount = 0.0;
            this.StockPriceType = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(56934);
            this.ETFPriceType = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(56934);
            this.TradeRatio = 100;
            this.IsPosition = false;
            this.ExceptBuyUpCode = false;
            this.ExceptBuyDownCode = false;
            this.ExceptSellUpCode = false;
            this.ExceptSellDownCode = false;
            this.AutoPurchaseButtonContent = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54656);
            this.AutoRedeemButtonContent = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54644);
            this.BuyBasketAndPurchaseButtonContent = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54668);
            this.BuyETFAndRedeemButtonContent = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54680);
            this.isAutoWithdrawing = false;
            this.StockTimer.Stop();

            this.IsComponentCheckedAll = true;
            this.EstimateBalance = 0.0;
            this.ETFDealAmount = 0;
            this.ETFWaitAmount = 0;
        }

        /// <summary>
        /// 定时刷新表格
        /// </summary>
        private void OnRefreshTimer()
        {
            Execute.OnUIThread(new Action(this.RefreshTable));
        }

        /// <summary>
        /// 用来更新图表的委托返回刷新
        /// </summary>
        private void UpdateEntrustChartData()
        {
            this.ETFTradeNoDict = new ConcurrentDictionary<string, int>();
            foreach (var EtfItem in this.ETFTrendViewModels)
            {
                var tradeRequestNo = EtfItem.Key;
                var EtfTrendInfo = EtfItem.Value;
                if (EtfTrendInfo.ETFProcessInfo.Status != dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(49806))
                {
                    foreach (EntrustQryResponse response in EtfTrendInfo.EntrustInfos)
                    {
                        if (response != null)
                        {
                            /*----根据ENTRUSTNO构建图表数据相关的 委托编号--委托请求编号组字典-----*/
                            if (!this.ETFTradeNoDict.ContainsKey(response.EntrustNo))
                            {
                                ETFTradeNoDict.TryAdd(response.EntrustNo, tradeRequestNo);
                            }

                            /*-----------------监控中部分委托结算 成交逻辑--------------------*/
                            if (response.EntrustStatus == '8')
                            {
                                if (!EtfTrendInfo.ComponentDictionary.ContainsKey(response.StockCode))
                                {
                                    continue;
                                }
                                ETFComponentInfo item = EtfTrendInfo.ComponentDictionary[response.StockCode];
                                if (item.Schedule != 1.0 || (item.EntrustAmount <= 0 && item.WaitAmount <= 0 && item.DealAmount == item.CalculateEntrustAmount))
                                {
                                    continue;
                                }
                                item.EntrustAmount = 0;
                                item.WaitAmount = 0;
                                item.DealAmount = item.CalculateEntrustAmount;
                            }
                            var entrustValue = response.EntrustNo;
                            EntrustQryResponse entrust;
                            if (this.SecuUser.TradeData.EntrustDictionary.ContainsKey(entrustValue))
                            {
                                entrust = this.SecuUser.TradeData.EntrustDictionary[entrustValue];
                                if (response.EntrustStatus != '8' && response.EntrustStatus != entrust.EntrustStatus)
                                {
                                    this.UpdateEntrustStatus(tradeRequestNo, entrust);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 更新ETF份额单位、盘口价格及IOPV
        /// </summary>
        /// <param name="etfCodeInfo"></param>
        private void UpdateETFInfo(ETFCodeQryResponse etfCodeInfo)
        {
            this.ETFUnit = this.etfCodeInfoDict[etfCodeInfo.FundCode].ReportUnit;
            QuoteSnapshot quoteSnapshot = this.GetQuoteSnapshot(etfCodeInfo.FundCode, etfCodeInfo.ExchangeType);
            this.ETFPrice = quoteSnapshot == null ? 0d : this.HandicapCalculator.GetHandicapInfo(quoteSnapshot, this.ETFPriceType, 0).HandicapPrice;
            this.IOPV = quoteSnapshot == null ? 0d : (double)quoteSnapshot.IOPV;
            this.UpdateETFQuote(etfCodeInfo.FundCode, etfCodeInfo.ExchangeType);
        }

        /// <summary>
        /// 根据成分股查询结果和行情快照构造成分股信息
        /// </summary>
        /// <param name="componentResponse"></param>
        /// <param name="quoteSnapshot"></param>
        /// <returns></returns>
        private ETFComponentInfo CreateComponentInfo(ETFComponentQryResponse componentResponse, QuoteSnapshot quoteSnapshot)
        {
            PositionQryResponse position = null;
            lock (((TradeData)this.SecuUser.TradeData).PositionLocker)
            {
                if (this.SecuUser.TradeData.PositionInfos != null && this.SecuUser.TradeData.PositionInfos.Count > 0)
                {
                    position = this.SecuUser.TradeData.PositionInfos.FirstOrDefault(p => p.StockCode == componentResponse.ComponentCode);
                }
            }
            ETFComponentCodeHandicapInfo handicapInfo = this.HandicapCalculator.GetHandicapInfo(quoteSnapshot, this.StockPriceType, 0);
            ETFComponentInfo componentInfo = new ETFComponentInfo();
            componentInfo.IsChecked = true;
            componentInfo.ComponentMarket = componentResponse.ComponentMarket;
            componentInfo.DealAmount = 0;
            componentInfo.WaitAmount = 0;
            componentInfo.ComponentPrice = handicapInfo.HandicapPrice;
            componentInfo.ComponentAmount = handicapInfo.HandicapAmount * 100L;
            componentInfo.ChangePct = quoteSnapshot == null ? decimal.Zero : quoteSnapshot.ChangePct;
            componentInfo.Schedule = 0d;
            componentInfo.ComponentName = componentResponse.ComponentName;
            componentInfo.IsReplace = false;
            componentInfo.IsPosition = false;
            componentInfo.ReplaceRatio = componentResponse.ReplaceRatio;
            componentInfo.EnableAmount = position == null ? 0 : position.EnableAmount;
            componentInfo.HoldAmount = position == null ? 0 : position.CurrentAmount;
            componentInfo.ComponentCode = componentResponse.ComponentCode;
            componentInfo.ComponentUnit = componentResponse.ComponentAmount;
            componentInfo.LastPrice = quoteSnapshot == null ? 0d : ((double)quoteSnapshot.LastPrice == 0d ? (double)quoteSnapshot.PreClose : (double)quoteSnapshot.LastPrice);
            componentInfo.BuyHandicapPrice = this.HandicapCalculator.GetComponentCodeHandicapPrice(componentInfo, quoteSnapshot, '1', this.StockPriceType);
            componentInfo.SellHandicapPrice = this.HandicapCalculator.GetComponentCodeHandicapPrice(componentInfo, quoteSnapshot, '2', this.StockPriceType);
            componentInfo.PreClose = quoteSnapshot == null ? 0d : (double)quoteSnapshot.PreClose;
            componentInfo.ReplaceFlag = componentResponse.ReplaceFlag;
            componentInfo.ReplaceBalance = componentResponse.ReplaceBalance;
            componentInfo.ComponentTradeStatus = quoteSnapshot == null ? dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(56962) : quoteSnapshot.TradeStatus.ToString();
            return componentInfo;
        }

        /// <summary>
        /// 收集监控数据 初始化ProcessInfos添加
        /// </summary>
        /// <param name="tradeRequestNo"></param>
        private void CollectMonitorData(int tradeRequestNo)
        {
            ETFTrendInfo value = new ETFTrendInfo()
            {
                ETFProcesDate = this.SecuUser.InitDate,
                ETFMonitorInfos = this.CopyMonitorInfos(this.MonitorInfos.ToList()),
                ETFProcessInfo = this.CopyProcessInfo((from p in this.ProcessInfos
                                                       where p.TradeNo == tradeRequestNo
                                                       select p).ToList<ETFProcessInfo>())
            };
            foreach (ETFComponentInfo info2 in this.ComponentInfos)
            {
                if (!value.ComponentDictionary.ContainsKey(info2.ComponentCode))
                {
                    value.ComponentDictionary.Add(info2.ComponentCode, info2);
                }
            }
            value.ETFTradeInfo.ETFEntrustAmount = this.ETFUnit;
            value.ETFTradeInfo.ETFCalculateEntrustAmount = this.ETFUnit;
            value.ETFTradeInfo.ETFDealAmount = this.ETFDealAmount;
            value.ETFTradeInfo.ETFWaitAmount = this.ETFWaitAmount;
            value.ETFTradeInfo.ETFHandicapPrice = this.ETFPrice;
            value.ETFTradeInfo.ETFIOPV = this.IOPV;
            value.ETFTradeInfo.ETFEnableAmount = this.ETFEnableAmount;
            value.ETFTradeInfo.ETFRedeemAmount = this.ETFRedeemAmount;
            value.ETFTradeInfo.BasketUnit = this.BasketUnit;
            value.ETFTradeInfo.StockHandicap = this.StockPriceType;
            value.ETFTradeInfo.StocksOffsetType = this.StocksOffsetType;
            value.ETFTradeInfo.StocksOffsetAmount = this.StocksOffsetAmount;
            value.ETFTradeInfo.ETFHandicap = this.ETFPriceType;
            value.ETFTradeInfo.IsPosition = this.IsPosition;
            value.ETFTradeInfo.ExceptBuyUpCode = this.ExceptBuyUpCode;
            value.ETFTradeInfo.ExceptBuyDownCode = this.ExceptBuyDownCode;
            value.ETFTradeInfo.ExceptSellUpCode = this.ExceptSellUpCode;
            value.ETFTradeInfo.ExceptSellDownCode = this.ExceptSellDownCode;
            value.EntrustInfos = new List<EntrustQryResponse>();
            //请求编号对应 整个ETFtrendInfo
            this.ETFTrendViewModels.Add(tradeRequestNo, value);
        }

        /// <summary>
        /// 根据请求编号恢复监控界面
        /// </summary>
        /// <param name="tradeRequestNo"></param>
        private void ShowTrendInfo(int tradeRequestNo)
        {
            this.RefreshTimer.Stop();
            this.IsTradeControlEnabled = false;
            ETFProcessInfo processInfo = this.ETFTrendViewModels[tradeRequestNo].ETFProcessInfo;
            this.ETFCode = processInfo.ETFCode;
            this.LoadETFCodeInfo();
            this.ProcessStatus = processInfo.Status;

            lock (this.m_TradeInfoLocker)
            {
                ETFTradeInfo tradeInfo = this.ETFTrendViewModels[tradeRequestNo].ETFTradeInfo;
                this.ETFUnit = tradeInfo.ETFEntrustAmount;
                this.ETFDealAmount = tradeInfo.ETFDealAmount;
                this.ETFWaitAmount = tradeInfo.ETFWaitAmount;
                this.ETFPrice = tradeInfo.ETFHandicapPrice;
                this.IOPV = tradeInfo.ETFIOPV;
                this.ETFEnableAmount = tradeInfo.ETFEnableAmount;
                this.ETFRedeemAmount = tradeInfo.ETFRedeemAmount;
                this.BasketUnit = tradeInfo.BasketUnit;
                this.StockPriceType = tradeInfo.StockHandicap;
                this.StocksOffsetType = tradeInfo.StocksOffsetType;
                this.StocksOffsetAmount = tradeInfo.StocksOffsetAmount;
                this.ETFPriceType = tradeInfo.ETFHandicap;
                this.IsPosition = tradeInfo.IsPosition;
                this.ExceptBuyUpCode = tradeInfo.ExceptBuyUpCode;
                this.ExceptBuyDownCode = tradeInfo.ExceptBuyDownCode;
                this.ExceptSellUpCode = tradeInfo.ExceptSellUpCode;
                this.ExceptSellDownCode = tradeInfo.ExceptSellDownCode;
            }

            List<ETFMonitorInfo> monitorInfos = this.ETFTrendViewModels[tradeRequestNo].ETFMonitorInfos;
            ETFMonitorInfo monitorInfo = this.GetLastMonitorInfo(monitorInfos);
            this.MonitorInfos = new ObservableCollection<ETFMonitorInfo>() { monitorInfo };
            this.UpdateTradeButtons(this.IsTradeUnFinished);

            lock (this.m_ComponentLocker)
            {
                List<ETFComponentInfo> componentInfos = this.ETFTrendViewModels[tradeRequestNo].ComponentDictionary.Values.ToList();
                List<QuoteCode> componentQuoteCodes = new List<QuoteCode>();
                componentInfos.ForEach(p => componentQuoteCodes.Add(new QuoteCode(p.ComponentCode, p.ComponentMarket)));
                this.FastQuotes = new List<QuoteSnapshot>();
                QuoteHelper.GetSnapshotList(componentQuoteCodes, new Action<List<QuoteSnapshot>>(this.OnComponentSnapshotsReceived), null);
            }

            this.UpdateComponentButtons(this.ComponentUnFinished);
            Task.Run(new Action(this.RefreshChartData));

            List<EntrustQryResponse> entrustInfos = new List<EntrustQryResponse>();
            lock (this.m_EntrustLocker)
            {
                List<EntrustQryResponse> trendEntrustInfos = this.ETFTrendViewModels[tradeRequestNo].EntrustInfos;
                entrustInfos = this.OnlyShowCanCancel ? trendEntrustInfos.Where(p => p.CanCancel).ToList() : trendEntrustInfos.ToList();
                this.EntrustInfos = Ex.GoObservableCollection<EntrustQryResponse>(this.SortEntrustInfos(entrustInfos));
            }

            if (processInfo.HasError)
            {
                this.TipContent = dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(56974);
                this.logBuilder = new StringBuilder(processInfo.ProcessErrorInfo);
            }
            this.RefreshTimer.Start();
        }

        /// <summary>
        /// 判断成分股对应字段是否可编辑
        /// </summary>
        /// <param name="componentInfo"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        private bool IsComponentEditable(ETFComponentInfo componentInfo, string fieldName)
        {
            bool result = false;
            if (fieldName == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(57014))
            {
                if (componentInfo.Status == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(51018))
                {
                    result = false;
                }
                else if (this.TradeNoInfo.TradeNoKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54692))
                {
                    result = componentInfo.ReplaceFlag == '0' || componentInfo.ReplaceFlag == '1';
                }
                else
                {
                    result = componentInfo.ReplaceFlag == '0' || componentInfo.ReplaceFlag == '1' || componentInfo.ReplaceFlag == '2';
                }
            }
            else if (fieldName == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(57046))
            {
                if (this.TradeNoInfo.TradeNoKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54718))
                {
                    result = false;
                }
                else if (this.TradeNoInfo.TradeNoKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54692))
                {
                    result = componentInfo.Status != dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(51018) && componentInfo.ReplaceFlag == '1';
                }
                else
                {
                    result = false;
                }
            }
            else if (fieldName == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(57076))
            {
                if (this.TradeNoInfo.TradeNoKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54718))
                {
                    result = false;
                }
                else if (this.TradeNoInfo.TradeNoKey == dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(54692))
                {
                    result = componentInfo.Status != dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(51018)
                        && (componentInfo.ReplaceFlag == '0' || componentInfo.ReplaceFlag == '1');
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        #endregion
    }
}
