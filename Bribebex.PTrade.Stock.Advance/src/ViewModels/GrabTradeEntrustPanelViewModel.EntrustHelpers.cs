/*
 * Helpers for the grab-trade panel's buy and sell sides. Most take a side character, where '1'
 * selects buy and any other value selects sell. Entrust updates from the securities and margin
 * channels are added to entrustQueue, with margin ones converted first. GrabEntrust drains that
 * queue: it starts refreshTimer when an update concerns a panel stock, and it copies a matching
 * fill quantity into the opposite side's amount field. The remaining methods clear per-side
 * fields, read the credit entrust type from config, publish optional-stock and quote-linkage
 * messages, and load the entrust-property lists.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Timers;
using IJingueApi = Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.Core;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 抢盘交易面板视图模型
    /// </summary>
    public partial class GrabTradeEntrustPanelViewModel : ToolPlugin
    {
        /// <summary>
        /// 获取委托价格
        /// </summary>
        private double GetEntrustPrice(char bs, string stockCode, string exchangeType, string entrustProp)
        {
            // The result depends only on bs and the two price properties, and a null price falls
            // back to 100. For example, bs '2' with EntrustPriceSell null returns 100.
            double price = bs == '1' ? EntrustPriceBuy ?? 100 : EntrustPriceSell ?? 100;
            return price;
        }

        /// <summary>
        /// 清空委托价格和数量
        /// </summary>
        private void ClearEntrustInfo(char entrustBS)
        {
            // Any character other than '1' clears the sell side, so both price and amount are
            // reset together for the chosen side only.
            if (entrustBS == '1')
            {
                EntrustPriceBuy = null;
                EntrustAmountBuy = null;
            }
            else
            {
                EntrustPriceSell = null;
                EntrustAmountSell = null;
            }
        }

        /// <summary>
        /// 清除InputConfirmResponse
        /// </summary>
        private void ClearInputConfirmResponse(char a)
        {
            // Drops the stored confirm response for one side; '1' is buy and any other value is
            // sell.
            if (a == '1')
            {
                this.buyConfirmResponse = null;
            }
            else
            {
                this.sellConfirmResponse = null;
            }
        }

        /// <summary>
        /// 清除SecuCode
        /// </summary>
        private void ClearSecuCode(char bs)
        {
            // Only the code for the chosen side is cleared; the other side's code is left
            // unchanged.
            if (bs == '1')
            {
                StockCodeBuy = null;
            }
            else
            {
                StockCodeSell = null;
            }
        }

        /// <summary>
        /// 增加自选股票
        /// </summary>
        protected virtual void AddOptional(char entrustBS)
        {
            // The quote code comes from the side given by entrustBS and is broadcast through the
            // event aggregator as an add request.
            this.EventAggregator.GetEvent<PubSubEvent<OptionalStockMessage>>().Publish(new OptionalStockMessage()
            {
                QuoteCode = entrustBS == '1' ? this.QuoteCodeBuy : this.QuoteCodeSell,
                EventType = EventType.Add//类型是增加
            });
        }

        /// <summary>
        /// 跳转行情
        /// </summary>
        private void LinkageQuote(QuoteCode quoteCode)
        {
            // The message carries this panel's GroupId together with the code.
            var gotoMessage = new H5QuoteCodeMessage() { QuoteCode = quoteCode, GroupId = this.GroupId };

            this.EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(gotoMessage);
        }

        /// <summary>
        /// 提取担保比例
        /// </summary>
        private char GetCollateralRatio(char bs)
        {
            // Without credit trading the result stays '0'; with credit, each side reads its own
            // config key and defaults to '6' when the key is absent.
            char collateralRatio = '0';
            if (this.UseCredit)
            {
                var collateralRatioQuery1 = ConfigHelper.Read<char>(Constant.CONFIG_TOOL_GRABTRADE,
                    "CrdtBuyEntrustType", '6', true);
                var collateralRatioQuery2 = ConfigHelper.Read<char>(Constant.CONFIG_TOOL_GRABTRADE,
                    "CrdtSellEntrustType", '6', true);

                collateralRatio = bs == '1' ? collateralRatioQuery1 : collateralRatioQuery2;
            }
            return collateralRatio;
        }

        /// <summary>
        /// 将MarginEntrustQryResponse类型转换为EntrustQryResponse
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        private EntrustQryResponse MarginEntrustQryResponseToEntrustQryResponse(MarginEntrustQryResponse m)
        {
            // A property-by-property copy, so a margin update can travel through the same queue
            // and matching code as a securities update; m must not be null.
            return new EntrustQryResponse
            {
                RequestId = m.RequestId,
                ExchangeType = m.ExchangeType,
                FundAccount = m.FundAccount,
                StockAccount = m.StockAccount,
                StockCode = m.StockCode,
                EntrustBS = m.EntrustBS,
                BusinessPrice = m.BusinessPrice,
                BusinessAmount = m.BusinessAmount,
                EntrustNo = m.EntrustNo,
                StockName = m.StockName,
                ReportNo = m.ReportNo,
                EntrustProp = m.EntrustProp,
                OrderId = m.OrderId,
                OrigOrderId = m.OrigOrderId,
                BatchNo = m.BatchNo,
                CancelInfo = m.CancelInfo,
                EntrustAmount = m.EntrustAmount,
                EntrustDate = m.EntrustDate,
                EntrustPrice = m.EntrustPrice,
                EntrustStatus = m.EntrustStatus,
                EntrustTime = m.EntrustTime,
                EntrustType = m.EntrustType,
                InitDate = m.InitDate,
                ReportTime = m.ReportTime,
                WithdrawAmount = m.WithdrawAmount,
                BusinessBalance = m.BusinessBalance,
                StockType = m.StockType,
                ClientName = m.ClientName,
                CancelFlag = m.CancelFlag,
                AccountCode = m.AccountCode,
                AssetNo = m.AssetNo
            };
        }

        /// <summary>
        /// 判断查询的可用数量
        /// </summary>
        private void GetEntrustAmountBS()
        {
            // With no current operation there is no order to look up, so the amount fields are
            // left unchanged.
            if (string.IsNullOrEmpty(this.currentOperation))
            {
                return;
            }

            // A nonzero flag uses the credit user's entrust table and also requires the order's
            // EntrustType to equal the flag; flag '0' uses the securities user's table and skips
            // that type check.
            if (this.currentOperationFlag != '0')
            {
                if (this.CreUser.TradeData.EntrustDictionary.TryGetValue(this.currentOperation, out var entrust))
                {
                    if (this.currentOperationFlag == entrust.EntrustType && entrust.BusinessAmount > 0)
                    {
                        // A filled buy ('1') of the sell-side stock pre-fills the sell amount, and
                        // a filled sell ('2') of the buy-side stock pre-fills the buy amount. Each
                        // is gated by its relation switch, and only filled quantities above zero
                        // are copied.
                        if (IsSellRelation && entrust.StockCode == this.StockCodeSell && entrust.EntrustBS == '1')
                        {
                            this.EntrustAmountSell = entrust.BusinessAmount;
                            return;
                        }
                        else if (IsBuyRelation && entrust.StockCode == this.StockCodeBuy && entrust.EntrustBS == '2')
                        {
                            this.EntrustAmountBuy = entrust.BusinessAmount;
                            return;
                        }
                    }
                }
            }
            else
            {
                if (this.SecuUser.TradeData.EntrustDictionary.TryGetValue(this.currentOperation, out var entrust))
                {
                    if (entrust.BusinessAmount > 0)
                    {
                        if (IsSellRelation && entrust.StockCode == this.StockCodeSell && entrust.EntrustBS == '1')
                        {
                            this.EntrustAmountSell = entrust.BusinessAmount;
                            return;
                        }
                        else if (IsBuyRelation && entrust.StockCode == this.StockCodeBuy && entrust.EntrustBS == '2')
                        {
                            this.EntrustAmountBuy = entrust.BusinessAmount;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Variant for a single pushed update. It matches by comparing EntrustNo with
        /// currentOperation and EntrustType with currentOperationFlag instead of using a table
        /// lookup. For example, with currentOperation "123", flag '0', and an update with EntrustNo
        /// "123", type '0', EntrustBS '2' and BusinessAmount 300 for StockCodeBuy, with
        /// IsBuyRelation set, EntrustAmountBuy becomes 300.
        /// </summary>
        private void GetEntrustAmountBS(EntrustQryResponse entrust)
        {
            if (string.IsNullOrEmpty(this.currentOperation))
            {
                return;
            }

            if (this.currentOperation == entrust.EntrustNo && this.currentOperationFlag == entrust.EntrustType && entrust.BusinessAmount > 0)
            {
                if (IsSellRelation && entrust.StockCode == this.StockCodeSell && entrust.EntrustBS == '1')
                {
                    this.EntrustAmountSell = entrust.BusinessAmount;
                    return;
                }
                else if (IsBuyRelation && entrust.StockCode == this.StockCodeBuy && entrust.EntrustBS == '2')
                {
                    this.EntrustAmountBuy = entrust.BusinessAmount;
                    return;
                }
            }
        }

        /// <summary>
        /// 买入委托属性不为空时设置买入委托属性
        /// </summary>
        private void SetEntrustPropBuyIfEntrustPropsBuyNotEmpty()
        {
            // Re-applies the buy property only when one is already selected.
            if (!string.IsNullOrEmpty(this.EntrustPropBuy))
            {
                SetEntrustProp('1');
            }
        }

        /// <summary>
        /// 卖出委托属性不为空时设置卖出委托属性
        /// </summary>
        private void SetEntrustPropSellIfEntrustPropsSellNotEmpty()
        {
            // Re-applies the sell property only when one is already selected.
            if (!string.IsNullOrEmpty(this.EntrustPropSell))
            {
                SetEntrustProp('2');
            }
        }

        private void HandleSecuEntrustUpdateMessage(SecuEntrustUpdateMessage message)
        {
            // Only enqueues; all matching work happens later when GrabEntrust consumes the queue.
            entrustQueue.Add(message.EntrustInfo);
        }

        private void HandleMarginEntrustUpdateMessage(MarginEntrustUpdateMessage message)
        {
            // 转换为 原融资融券提示联动耗时的方法
            var entrust = this.MarginEntrustQryResponseToEntrustQryResponse(message.EntrustInfo);

            // Margin updates enter the same queue as securities updates after conversion, so
            // GrabEntrust handles both the same way.
            entrustQueue.Add(entrust);
        }

        /// <summary>
        /// 自动抢盘
        /// </summary>
        private void GrabEntrust()
        {
            // GetConsumingEnumerable blocks until items arrive and ends only once the queue is
            // marked complete for adding, so the calling thread stays here for as long as the
            // queue is open.
            foreach (var entrust in entrustQueue.GetConsumingEnumerable())
            {
                try
                {
                    // The timer is started at most once per stopped period. Both stock code and
                    // exchange type must match one side; && binds tighter than ||, so each pair is
                    // checked as a unit.
                    if (!refreshTimer.Enabled)
                    {
                        if (entrust.StockCode == StockCodeBuy && entrust.ExchangeType == ExchangeTypeBuy ||
                            entrust.StockCode == StockCodeSell && entrust.ExchangeType == ExchangeTypeSell)
                        {
                            refreshTimer.Start();
                        }
                    }
                    // The amount pre-fill runs for every update, whether or not the timer was
                    // started.
                    this.GetEntrustAmountBS(entrust);
                }
                catch (Exception ex)
                {
                    // Each item's exception is logged and swallowed, so one bad update does not
                    // end the consuming loop.
                    LogHelper.LogError(string.Format("GrabEntrust：{0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// 初始化委托属性
        /// </summary>
        private void GetEntrustPropsBuy()
        {
            // The first entry becomes the default selection, so GetEntrustProps must return at
            // least one entry for the buy exchange and stock type.
            this.EntrustPropsBuy = GetEntrustProps(this.ExchangeTypeBuy, this.StockTypeBuy).GoObservableCollection();

            this.EntrustPropBuy = this.EntrustPropsBuy[0].Key;
        }
        
        /// <summary>
        /// 初始化委托属性
        /// </summary>
        private void GetEntrustPropsSell()
        {
            // Same as the buy side: the first sell entry is selected and the list must not be
            // empty.
            this.EntrustPropsSell = GetEntrustProps(this.ExchangeTypeSell, this.StockTypeSell).GoObservableCollection();

            this.EntrustPropSell = this.EntrustPropsSell[0].Key;
        }
    }
}
