#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using DevExpress.Xpf.Charts;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

#endregion Using Directives

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
        #region 属性变更

        /// <summary>
        /// 替代标记位置更该
        /// </summary>
        /// <param name="switchOn"></param>
        private void ReplaceFlagChanged(bool switchOn)
        {
            if (EdxuOugysG == null)
            {
                return;
            }
            if (switchOn)
            {
                var positionAmount = 0;
                lock (SecuUser.TradeData.PositionLocker)
                {
                    if (SecuUser.TradeData.PositionInfos.Any(n => n.CostPrice == 0 && n.SecurityCode == EdxuOugysG.FundCode))
                    {
                        positionAmount = SecuUser.TradeData.PositionInfos.First(n => n.CostPrice == 0 && n.SecurityCode == EdxuOugysG.FundCode).CurrentAmount;
                    }
                }
                this.ETFUnit = positionAmount > this.ETFUnit ? 0 : this.ETFUnit - positionAmount;   //当前篮子ETF 份数
            }
            else
            {
                this.ETFUnit = etfCodeInfoDict[EdxuOugysG.FundCode].ReportUnit;
            }
            foreach (var item in this.ComponentInfos)
            {
                this.ReplaceComFlagChanged(item, switchOn);
            }
        }

        /// <summary>
        /// 成分股份数位置更改联动
        /// </summary>
        private void BasketUnitChanged()
        {
            if (EdxuOugysG == null)
            {
                return;
            }
            var position = (double)this.BasketUnit / this.vUdumQKSXK;
            var etfCodeInfo = etfCodeInfoDict[EdxuOugysG.FundCode];
            var reportUnit = etfCodeInfo.ReportUnit;
            this.ETFUnit = (int)Math.Floor(Convert.ToDouble(reportUnit * this.BasketUnit * this.TradeRatio / 100 / 100)) * 100;   //当前篮子ETF 份数
            double estimateBalance = 0;

            lock (keySyncAdd)
            {
                foreach (var item in this.ComponentInfos)
                {
                    item.EntrustAmount = this.AdjustTrendEntrustAmount(item);
                    item.ReplaceBalance = item.ReplaceBalance == 0 ? 0 : item.ReplaceBalance * position;
                    estimateBalance += this.ItemEstimateBalance(item);  //卖出不足部分预估资金
                }
            }

            //篮子信息
            this.EstimateBalance = estimateBalance;    //预估资金
        }

        /// <summary>
        /// 交易比例变更，重新计算篮子份数与委托数量
        /// </summary>
        /// <param name="tradeRatio"></param>
        private void TradeRatioChanged(int tradeRatio)
        {
            if (EdxuOugysG == null || this.ComponentInfos == null || this.TradeNoInfo == null)
            {
                return;
            }
            double estimateBalance = 0;
            if (TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectNew || TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectHistory)
            {
                var reportUnit = etfCodeInfoDict[EdxuOugysG.FundCode].ReportUnit;
                this.ETFUnit = (int)Math.Floor(Convert.ToDouble(reportUnit * this.BasketUnit * this.TradeRatio / 100 / 100)) * 100;   //当前篮子ETF 份数
                foreach (var item in this.ComponentInfos)
                {
                    if (item.ReplaceFlag == '1' || item.ReplaceFlag == '0')
                    {
                        if (item.IsReplace)
                        {
                            continue;
                        }
                        var entrustAmount = (int)Math.Floor(Convert.ToDouble(item.ComponentUnit * this.BasketUnit * this.TradeRatio / 100 / 100)) * 100 - item.WaitAmount - item.DealAmount;
                        if (item.IsPosition)
                        {
                            entrustAmount -= item.HoldAmount;
                        }
                        entrustAmount = entrustAmount <= 0 ? 0 : entrustAmount;
                        item.EntrustAmount = TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectNew ? entrustAmount : (item.EnableAmount < entrustAmount ? item.EnableAmount : entrustAmount);
                    }
                    estimateBalance += this.ItemEstimateBalance(item);  //卖出不足部分预估资金
                }
            }
            else
            {
                var intTradeNoKey = int.Parse(TradeNoInfo.TradeNoKey);
                var reportUnit = etfCodeInfoDict[EdxuOugysG.FundCode].ReportUnit;
                ETFTrendViewModels[intTradeNoKey].ETFTradeInfo.StockHandicap = StockPriceType;
                lock (keySync1)
                {
                    var tradeInfo = ETFTrendViewModels[intTradeNoKey].ETFTradeInfo;
                    this.ETFUnit = (int)Math.Floor(Convert.ToDouble((reportUnit - tradeInfo.ETFWaitAmount - tradeInfo.ETFDealAmount) * this.BasketUnit * this.TradeRatio / 100 / 100)) * 100;   //当前篮子ETF 份数
                }
                foreach (var item in ETFTrendViewModels[intTradeNoKey].ComponentDictionary.Values)
                {
                    if (item.ReplaceFlag == '1' || item.ReplaceFlag == '0')
                    {
                        if (item.IsReplace)
                        {
                            continue;
                        }
                        var entrustAmount = (int)Math.Floor(Convert.ToDouble(item.ComponentUnit * this.BasketUnit * this.TradeRatio / 100 / 100)) * 100 - item.WaitAmount - item.DealAmount;
                        if (item.IsPosition)
                        {
                            entrustAmount -= item.HoldAmount;
                        }
                        entrustAmount = entrustAmount <= 0 ? 0 : entrustAmount;
                        var tradeType = ETFTrendViewModels[intTradeNoKey].ETFProcessInfo.TradeType;
                        item.EntrustAmount = tradeType == ETFArbitrageEnum.ETF_TO_COMPONENT.ToDescription() ? (item.EnableAmount < entrustAmount ? item.EnableAmount : entrustAmount) : entrustAmount;
                    }
                    estimateBalance += this.ItemEstimateBalance(item);  //卖出不足部分预估资金
                }
                var componentList = ETFTrendViewModels[intTradeNoKey].ComponentDictionary.Values.ToList();
                this.ComponentInfos = this.ConvertList(componentList).GoObservableCollection();
            }
            this.EstimateBalance = estimateBalance;    //预估资金
        }

        /// <summary>
        /// 申赎篮子点价方式联动监控变动
        /// </summary>
        private void StockPriceTypeChanged()
        {
            if (TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectNew || TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectHistory)
            {


            }
            else
            {
                var intTradeNoKey = int.Parse(TradeNoInfo.TradeNoKey);

                ETFTrendViewModels[intTradeNoKey].ETFTradeInfo.StockHandicap = StockPriceType;
            }
        }

        /// <summary>
        /// 委托数量调整方式
        /// </summary>
        private void StocksOffsetTypeChanged()
        {
            if (TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectNew || TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectHistory)
            {

            }
            else
            {
                int intTradeNoKey = int.Parse(this.TradeNoInfo.TradeNoKey);
                this.ETFTrendViewModels[intTradeNoKey].ETFTradeInfo.StocksOffsetType = this.StocksOffsetType;
            }
        }

        /// <summary>
        /// 固定份数 or 金额
        /// </summary>
        private void StocksOffsetAmountChanged()
        {
            if (TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectNew || TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectHistory)
            {
            }
            else
            {
                int intTradeNoKey = int.Parse(this.TradeNoInfo.TradeNoKey);
                this.ETFTrendViewModels[intTradeNoKey].ETFTradeInfo.StocksOffsetAmount = this.StocksOffsetAmount;
            }
        }

        /// <summary>
        /// etf点价方式
        /// </summary>
        private void ETFPriceTypeChanged()
        {
            if (TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectNew || TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectHistory)
            {
            }
            else
            {
                var intTradeNoKey = int.Parse(this.TradeNoInfo.TradeNoKey);
                this.ETFTrendViewModels[intTradeNoKey].ETFTradeInfo.ETFHandicap = this.ETFPriceType;
            }
        }

        #endregion 属性变更

        #region 定时刷新

        //刷新页面,股票价格需刷新，需要获取买卖点价格
        // 篮子 列表
        private void RefreshByTimer(object sender, EventArgs e)
        {
#if !TestEve
            var curTime = int.Parse(DateTime.Now.ToString("Hmmss"));
            if (curTime < 85959 || curTime > 155959)
            {
                dispatcherTimer.Stop();
                return;
            }
#endif
            Task.Run(() =>
            {
                this.ReloadSelectedData();
            });
        }

        #endregion 定时刷新

        /// <summary>
        /// 加载数据
        /// </summary>
        private void ReloadSelectedData()
        {
            if (EdxuOugysG == null)
            {
                return;
            }
            dispatcherTimer.Stop();
            this.monitorInfo = new ETFMonitorInfo();
            double estimateBalance = 0;
            var reportUnit = 0;
            if (EdxuOugysG != null && etfCodeInfoDict.ContainsKey(EdxuOugysG.FundCode))
            {
                reportUnit = etfCodeInfoDict[EdxuOugysG.FundCode].ReportUnit;
            }

            #region 篮子成分股
            var componentQuoteCodes = new List<QuoteCode>();
            ComponentInfos.ToList().ForEach(x =>
            {
                var quoteCode = x.ComponentCode.Trim();
                if (!String.IsNullOrEmpty(quoteCode))
                {
                    QuoteCode tempCode = new QuoteCode()
                    {
                        Code = x.ComponentCode.Trim(),
                        ExchangeType = x.ComponentMarket,
                        SecurityType = x.IsBoxComponent == "1" ? SecurityTypeEx.STOCK : x.ComponentCategoryId
                    };
                    if (CommonHelper.IsZZBond(tempCode.Code, tempCode.ExchangeType))
                    {
                        tempCode.SecurityType = SecurityType.Bond;
                    }
                    componentQuoteCodes.Add(tempCode);
                }
            });

            //获取组合成分股信息
            this.FastQuotes = new List<QuoteSnapshot>();
            QuoteHelper.GetSnapshotList(componentQuoteCodes, (qs) =>
            {
                this.FastQuotes = qs;
            });

            foreach (var componentInfo in ComponentInfos)
            {
                if (FastQuotes.Any(n => n.Code == componentInfo.ComponentCode && n.ExchangeType == componentInfo.ComponentMarket))
                {
                    var quote = FastQuotes.FirstOrDefault(n => n.Code == componentInfo.ComponentCode && n.ExchangeType == componentInfo.ComponentMarket);
                    componentInfo.ComponentTradeStatus = quote == null ? "-" : quote.TradeStatus.ToString();

                    if (componentInfo.Status != "已执行")
                    {
                        var status = this.GetStatus(quote);
                        componentInfo.Status = status;

                        //买卖价
                        var handicapInfo = this.FwD9gd7KGY.GetHandicapInfo(quote, StockPriceType);
                        componentInfo.ComponentPrice = handicapInfo.HandicapPrice;
                        componentInfo.ComponentAmount = handicapInfo.HandicapAmount * 100;

                        //补差额
                        componentInfo.ChangePct = quote == null ? 0 : quote.ChangePct;

                        //市值占比
                        componentInfo.MarketValue = this.IOPV == 0 ? 0 : (componentInfo.ComponentUnit * componentInfo.ComponentPrice) / (this.IOPV * reportUnit) * 100;
                        componentInfo.LastPrice = quote == null ? 0 : (quote.LastPrice == 0 ? quote.PreClose : quote.LastPrice);

                        componentInfo.BuyHandicapPrice = this.FwD9gd7KGY.GetComponentCodeHandicapPrice(componentInfo, quote, '1', StockPriceType);
                        componentInfo.SellHandicapPrice = this.FwD9gd7KGY.GetComponentCodeHandicapPrice(componentInfo, quote, '2', StockPriceType);

                        if (TradeNoInfo.TradeNoKey != AlgorithmContext.PTGlobalInfo.SelectNew && TradeNoInfo.TradeNoKey != AlgorithmContext.PTGlobalInfo.SelectHistory)
                        {
                            //页面数据由刷股数据+From页面初始化需要设置的数据（从后台设置取）组成
                            var responseTradeNo = int.Parse(TradeNoInfo.TradeNoKey);
                            lock (keySyncAdd)
                            {
                                if (this.ETFTrendViewModels[responseTradeNo].ComponentDictionary.ContainsKey(componentInfo.ComponentCode))
                                {
                                    var itemInfo = this.ETFTrendViewModels[responseTradeNo].ComponentDictionary[componentInfo.ComponentCode];

                                    //全量股票数据
                                    itemInfo.Status = componentInfo.Status;
                                    itemInfo.ComponentTradeStatus = componentInfo.ComponentTradeStatus;
                                    itemInfo.ComponentPrice = componentInfo.ComponentPrice;
                                    itemInfo.ChangePct = componentInfo.ChangePct;
                                    itemInfo.MarketValue = componentInfo.MarketValue;
                                    itemInfo.LastPrice = componentInfo.LastPrice;
                                    itemInfo.BuyHandicapPrice = componentInfo.BuyHandicapPrice;
                                    itemInfo.SellHandicapPrice = componentInfo.SellHandicapPrice;
                                }
                            }
                        }
                    }

                    estimateBalance += this.ItemEstimateBalance(componentInfo);  //卖出不足部分预估资金
                }
            }

            #endregion 篮子成分股

            #region 篮子信息

            var monitorInfo = this.FwD9gd7KGY.GetETFCodeMonitorInfo(EdxuOugysG, ComponentInfos.ToList());
            MonitorInfos = new ObservableCollection<ETFMonitorInfo>
            {
                monitorInfo
            };
            this.EstimateBalance = estimateBalance;    //预估资金

            var etfQuotes = this.GetSnapshots(EdxuOugysG.FundCode, EdxuOugysG.ExchangeType);
            //计算预估冲减金额
            this.ETFPrice = etfQuotes == null ? 0 : Convert.ToDouble(this.FwD9gd7KGY.GetHandicapInfo(etfQuotes, ETFPriceType).HandicapPrice);
            this.IOPV = etfQuotes == null ? 0 : Convert.ToDouble(etfQuotes.IOPV);

            #endregion 篮子信息

            dispatcherTimer.Start();
        }



        private List<ETFMonitorInfo> ConvertMonitorList(List<ETFMonitorInfo> x)
        {
            var modelList = new List<ETFMonitorInfo>();
            return x.Select(x1 => new ETFMonitorInfo
            {
                IOPV = x1.IOPV,
            }).ToList();
        }

        /// <summary>
        /// 加载申赎流程数据
        /// </summary>
        private List<ETFProcessInfo> ProcessList(List<ETFProcessInfo> x)
        {
            var processList = new List<ETFProcessInfo>();
            return x.Select(x1 => new ETFProcessInfo
            {
                TradeNo = x1.TradeNo
            }).ToList();

        }

        private List<ETFComponentInfo> ConvertList(List<ETFComponentInfo> x)
        {
            List<ETFComponentInfo> list;
            lock (keySyncAdd)
            {
                list = x.Select(x1 => new ETFComponentInfo
                {
                    Status = x1.Status
                    , ComponentTradeStatus = x1.ComponentTradeStatus
                    , ComponentPrice = x1.ComponentPrice
                }).ToList();
            }

            return list;
        }

        private List<EntrustQryResponse> ConvertList1(List<EntrustQryResponse> x)
        {
            var list = new List<EntrustQryResponse>();
            lock (keySync)
            {
                list = x.Select(x1 => new EntrustQryResponse
                {
                    EntrustNo = x1.EntrustNo
                }).ToList();
            }

            return list;
        }

        private ETFProcessInfo ProcessModel(List<ETFProcessInfo> items)
        {
            var model = new ETFProcessInfo();
            return items.Select(x => new ETFProcessInfo
            {
                TradeNo = x.TradeNo
            }).FirstOrDefault();
        }

        private ETFMonitorInfo MonitorInfosModel(List<ETFMonitorInfo> items)
        {
            var model = new ETFMonitorInfo();
            return items.Select(x => new ETFMonitorInfo
            {
                IOPV = x.IOPV
            }).FirstOrDefault();
        }

        /// <summary>
        /// 申报成功，查询委托，刷新后拿到的价格 => 委托价格
        /// </summary>
        /// <param name="responseTradeNo"></param>
        private void UpdateTradeEntrustEntrustPrice(int responseTradeNo)
        {
            Task.Run(() =>
            {
                if (QueryHelper.EntrustAccountInfo != null)
                {
                    var sd = this.ETFTrendViewModels[responseTradeNo];

                    var com = SecuUser.TradeData.QueryEntrust(SecuUser.BrokerKey, SecuUser.FundAccount);
                    lock (keySync)
                    {
                        this.ETFTrendViewModels[responseTradeNo].EntrustInfos = com;
                        SetEntrustAmount(this.ETFTrendViewModels[responseTradeNo].EntrustInfos.Where(x =>
                            x.SecurityCode == this.TradeNoInfo.ETFCode ||
                            x.SecurityName == this.TradeNoInfo.ETFAbbrName).ToList(), this.ETFTrendViewModels[responseTradeNo]);
                    }
                }
            });
        }

        /// <summary>
        /// 获取当前申赎状态
        /// </summary>
        private string GetCurrentTradeNoStatus()
        {
            var itemStatus = string.Empty;
            if (TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectNew)
            {
                itemStatus = AlgorithmContext.PTGlobalInfo.ETFWaitExecute;
            }
            else
            {
                var status = this.ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status;
                if (status == AlgorithmContext.PTGlobalInfo.ETFWaitExecute)
                {
                    // 待执行
                    itemStatus = AlgorithmContext.PTGlobalInfo.ETFWaitExecute;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.ETFWaitTrade)
                {
                    // 待成交
                    itemStatus = AlgorithmContext.PTGlobalInfo.ETFWaiting;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.ETFWaiting)
                {
                    // 交易中
                    itemStatus = AlgorithmContext.PTGlobalInfo.ETFWaiting;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.ETFPause)
                {
                    // 交易暂停
                    itemStatus = AlgorithmContext.PTGlobalInfo.ETFEndPause;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.ETFEndPause)
                {
                    // 交易暂停完成
                    itemStatus = AlgorithmContext.PTGlobalInfo.ETFEndPause;
                }
            }
            return itemStatus;
        }

        /// <summary>
        /// 获取当前申赎状态
        /// </summary>
        private string GetAllMonitorStatus()
        {
            var itemStatus = string.Empty;
            if (TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectNew)
            {
                itemStatus = AlgorithmContext.PTGlobalInfo.MonitorWaitExecute;
            }
            else
            {
                var status = this.ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status;
                if (status == AlgorithmContext.PTGlobalInfo.MonitorWaitExecute)
                {
                    // 待执行
                    itemStatus = AlgorithmContext.PTGlobalInfo.MonitorWaitExecute;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.MonitorWaitTrade)
                {
                    // 待成交
                    itemStatus = AlgorithmContext.PTGlobalInfo.MonitorWaiting;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.MonitorWaiting)
                {
                    // 交易中
                    itemStatus = AlgorithmContext.PTGlobalInfo.MonitorWaiting;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.MonitorPause)
                {
                    // 交易暂停
                    itemStatus = AlgorithmContext.PTGlobalInfo.MonitorEndPause;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.MonitorEndPause)
                {
                    // 交易暂停完成
                    itemStatus = AlgorithmContext.PTGlobalInfo.MonitorEndPause;
                }
            }
            return itemStatus;
        }
        /// <summary>
        /// 获取当前申赎状态
        /// </summary>
        private string GetChildListTradeNoStatus()
        {
            var itemStatus = string.Empty;
            if (TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectNew || TradeNoInfo.TradeNoKey == AlgorithmContext.PTGlobalInfo.SelectHistory)
            {
                itemStatus = AlgorithmContext.PTGlobalInfo.ETFWaitExecute;
            }
            else
            {
                var status = this.ETFTrendViewModels[int.Parse(TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status;
                if (status == AlgorithmContext.PTGlobalInfo.ETFWaitExecute)
                {
                    // 待执行
                    itemStatus = AlgorithmContext.PTGlobalInfo.ETFWaitExecute;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.ETFWaitTrade)
                {
                    // 待成交
                    itemStatus = AlgorithmContext.PTGlobalInfo.ETFWaiting;
                }
                else if (status == AlgorithmContext.PTGlobalInfo.ETFWaiting)
                {
                    // 交易中
                    itemStatus = AlgorithmContext.PTGlobalInfo.ETFWaiting;
                }
            }
            return itemStatus;
        }
    }
}
