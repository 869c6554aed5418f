/*
 * Keeps a live, bindable day-trade profit summary for one stock, measured against its
 * base-position quota. CreateIncomeInfo builds the object and seeds it from a quote snapshot.
 * After that, HandleSnapshot feeds prices, HandleDealInfos feeds fills, and HandleEntrustInfos,
 * FrozenEntrusting and UnfrozenEntrusting feed order counts. Fills are matched into
 * DayTradeIncomeDetailInfo rows held in DetailInfos, and the private Update methods rebuild traded
 * lots, balances, fares, open-position figures and profit counts from those rows. Remaining buy
 * and sell lots come from the quota minus traded and frozen lots, so they are refreshed after
 * anything that changes those inputs.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 实时更新的日内交易收益信息
    /// </summary>
    public class DayTradeIncomeInfo : Bribebex.WPF.Core.BindableBase
    {
        /// <summary>
        /// 创建日内交易收益信息对象
        /// </summary>
        /// <param name="stockCode">股票代码</param>
        /// <param name="exchangeType">交易市场</param>
        /// <returns></returns>
        public static DayTradeIncomeInfo CreateIncomeInfo(string stockCode, string exchangeType)
        {
            // Code and exchange type are set before the lookup, so the object still identifies its
            // stock when the lookup below fails.
            DayTradeIncomeInfo info = new DayTradeIncomeInfo()
            {
                StockCode = stockCode,
                ExchangeType = exchangeType
            };

            // A failure in the conversion, snapshot lookup or snapshot handling is logged and
            // swallowed. Fields set before the failure stay, and the rest keep their defaults,
            // e.g. LastPrice 0.
            try
            {
                // The snapshot lookup takes a market code, so the exchange type is converted
                // first.
                string marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType);
                QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(stockCode, marketCode);

                info.StockName = snapshot.Name;
                // The stock type comes from the snapshot's own market code, not from the converted
                // exchangeType.
                info.StockType = MarketExchangeTypeHelper.MarketCodeToStockType(snapshot.MarketCode);

                // DetailInfos is still empty here, so this only sets LastPrice, UpDownPercent and
                // MarketValue. HodiernalQuota is still 0, so MarketValue starts at 0.
                info.HandleSnapshot(snapshot);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }

            return info;
        }

        private DayTradeIncomeInfo()
        {
            // The collection is created once here; the methods below add to, clear and read it but
            // never replace it.
            this.DetailInfos = new ObservableCollection<DayTradeIncomeDetailInfo>();
            // A rate of 1 matches the default argument of UpdateHodiernalQuota, so both paths
            // start from the same ratio.
            this.BuyOpenRate = 1;
        }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => this.StockCode); }
            set { SetValue(() => this.StockCode, value); }
        }

        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => this.ExchangeType); }
            set { SetValue(() => this.ExchangeType, value); }
        }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => this.StockName); }
            set { SetValue(() => this.StockName, value); }
        }

        /// <summary>
        /// 股票类别
        /// </summary>
        public string StockType
        {
            get { return GetValue(() => this.StockType); }
            set { SetValue(() => this.StockType, value); }
        }

        /// <summary>
        /// 最新价
        /// </summary>
        public double LastPrice
        {
            get { return GetValue(() => this.LastPrice); }
            set { SetValue(() => this.LastPrice, value); }
        }

        /// <summary>
        /// 涨跌幅%（带正负符号）
        /// </summary>
        public double UpDownPercent
        {
            get { return GetValue(() => this.UpDownPercent); }
            set { SetValue(() => this.UpDownPercent, value); }
        }

        /// <summary>
        /// 当日底仓配额
        /// </summary>
        public int HodiernalQuota
        {
            // Base of the remaining-lots calculation: remaining buy and sell lots are each this
            // quota minus the traded and frozen lots on that side.
            get { return GetValue(() => this.HodiernalQuota); }
            set { SetValue(() => this.HodiernalQuota, value); }
        }

        /// <summary>
        /// 当日底仓买入开仓比（非底仓可买入开仓最大手数比例，0-1）
        /// </summary>
        public double BuyOpenRate
        {
            get { return GetValue(() => this.BuyOpenRate); }
            set { SetValue(() => this.BuyOpenRate, value); }
        }

        /// <summary>
        /// 总买入成交手数
        /// </summary>
        public int BuyAmount
        {
            // Written both by HandleEntrustInfos, from filled entrust amounts, and by
            // UpdateBusinessData, from the matched detail rows; whichever ran last holds.
            get { return GetValue(() => this.BuyAmount); }
            set { SetValue(() => this.BuyAmount, value, () => { }); }
        }

        /// <summary>
        /// 总卖出成交手数
        /// </summary>
        public int SellAmount
        {
            get { return GetValue(() => this.SellAmount); }
            set { SetValue(() => this.SellAmount, value, () => { }); }
        }

        /// <summary>
        /// 买入冻结手数
        /// </summary>
        public int FrozenBuyAmount
        {
            get { return GetValue(() => this.FrozenBuyAmount); }
            set { SetValue(() => this.FrozenBuyAmount, value, () => { }); }
        }

        /// <summary>
        /// 卖出冻结手数（当日底仓）
        /// </summary>
        public int FrozenSellAmount
        {
            get { return GetValue(() => this.FrozenSellAmount); }
            set { SetValue(() => this.FrozenSellAmount, value, () => { }); }
        }

        /// <summary>
        /// 当日底仓可买入手数
        /// </summary>
        public int HodiernalEnableBuyAmount
        {
            get { return GetValue(() => this.HodiernalEnableBuyAmount); }
            set { SetValue(() => this.HodiernalEnableBuyAmount, value, () => { }); }
        }

        /// <summary>
        /// 当日底仓可卖出手数
        /// </summary>
        public int HodiernalEnableSellAmount
        {
            get { return GetValue(() => this.HodiernalEnableSellAmount); }
            set { SetValue(() => this.HodiernalEnableSellAmount, value, () => { }); }
        }

        /// <summary>
        /// 持仓手数
        /// </summary>
        public int PositionAmount
        {
            // Signed value, BuyAmount minus SellAmount, so a net short position is negative.
            get { return GetValue(() => this.PositionAmount); }
            set { SetValue(() => this.PositionAmount, value); }
        }

        /// <summary>
        /// 买入总成交金额
        /// </summary>
        public double BuyBalance
        {
            get { return GetValue(() => this.BuyBalance); }
            set { SetValue(() => this.BuyBalance, value); }
        }

        /// <summary>
        /// 卖出总成交金额
        /// </summary>
        public double SellBalance
        {
            get { return GetValue(() => this.SellBalance); }
            set { SetValue(() => this.SellBalance, value); }
        }

        /// <summary>
        /// 总业务金额
        /// </summary>
        public double BusinessBalance
        {
            get { return GetValue(() => this.BusinessBalance); }
            set { SetValue(() => this.BusinessBalance, value); }
        }

        /// <summary>
        /// 买入费用
        /// </summary>
        public double BuyFare
        {
            get { return GetValue(() => this.BuyFare); }
            set { SetValue(() => this.BuyFare, value); }
        }

        /// <summary>
        /// 卖出费用
        /// </summary>
        public double SellFare
        {
            get { return GetValue(() => this.SellFare); }
            set { SetValue(() => this.SellFare, value); }
        }

        /// <summary>
        /// 全部费用
        /// </summary>
        public double BusinessFare
        {
            get { return GetValue(() => this.BusinessFare); }
            set { SetValue(() => this.BusinessFare, value); }
        }

        /// <summary>
        /// 持仓成本
        /// </summary>
        public double PositionBalance
        {
            get { return GetValue(() => this.PositionBalance); }
            set { SetValue(() => this.PositionBalance, value); }
        }

        /// <summary>
        /// 持仓费用
        /// </summary>
        public double PositionFare
        {
            get { return GetValue(() => this.PositionFare); }
            set { SetValue(() => this.PositionFare, value); }
        }

        /// <summary>
        /// 持仓成本价
        /// </summary>
        public double PositionPrice
        {
            get { return GetValue(() => this.PositionPrice); }
            set { SetValue(() => this.PositionPrice, value); }
        }

        /// <summary>
        /// 持仓市价
        /// </summary>
        public double PositionMarketValue
        {
            get { return GetValue(() => this.PositionMarketValue); }
            set { SetValue(() => this.PositionMarketValue, value); }
        }

        /// <summary>
        /// 持仓预计市场平仓费用
        /// </summary>
        public double PositionMarketFare
        {
            get { return GetValue(() => this.PositionMarketFare); }
            set { SetValue(() => this.PositionMarketFare, value); }
        }

        /// <summary>
        /// 持仓预计损益
        /// </summary>
        public double PositionIncome
        {
            get { return GetValue(() => this.PositionIncome); }
            set { SetValue(() => this.PositionIncome, value); }
        }

        /// <summary>
        /// 持仓预计损益率
        /// </summary>
        public double PositionIncomeRate
        {
            get { return GetValue(() => this.PositionIncomeRate); }
            set { SetValue(() => this.PositionIncomeRate, value); }
        }

        /// <summary>
        /// 交易损益（当日底仓）
        /// </summary>
        public double HodiernalIncome
        {
            get { return GetValue(() => this.HodiernalIncome); }
            set { SetValue(() => this.HodiernalIncome, value); }
        }

        /// <summary>
        /// 当日底仓市场总值
        /// </summary>
        public double MarketValue
        {
            // Quota times LastPrice, recomputed on each price and quota update; e.g. 1000 lots at
            // 12.5 give 12500.
            get { return GetValue(() => this.MarketValue); }
            set { SetValue(() => this.MarketValue, value); }
        }

        /// <summary>
        /// 底仓交易总损益（含预计的持仓损益）
        /// </summary>
        public double Income
        {
            get { return GetValue(() => this.Income); }
            set { SetValue(() => this.Income, value); }
        }

        /// <summary>
        /// 日内交易明细
        /// </summary>
        public ObservableCollection<DayTradeIncomeDetailInfo> DetailInfos
        {
            get { return GetValue(() => this.DetailInfos); }
            set { SetValue(() => this.DetailInfos, value); }
        }

        /// <summary>
        /// 总笔数
        /// </summary>
        public int DetailCount
        {
            get { return GetValue(() => this.DetailCount); }
            set { SetValue(() => this.DetailCount, value); }
        }

        /// <summary>
        /// 获利笔数
        /// </summary>
        public int SuccessCount
        {
            get { return GetValue(() => this.SuccessCount); }
            set { SetValue(() => this.SuccessCount, value); }
        }

        /// <summary>
        /// 获利占比
        /// </summary>
        public double SuccessRate
        {
            get { return GetValue(() => this.SuccessRate); }
            set { SetValue(() => this.SuccessRate, value); }
        }

        /// <summary>
        /// 清空明细数据
        /// </summary>
        public void ClearData()
        {
            // Only the detail rows and the summary counts are reset. Position, balance, fare and
            // amount fields keep their last values until HandleDealInfos rebuilds them.
            this.DetailInfos.Clear();
            UpdateSummaryInfo();
        }

        /// <summary>
        /// 更新当日底仓配额信息
        /// </summary>
        /// <param name="hodiernalQuota">当日底仓配额信息</param>
        /// <param name="buyOpenRate">当日底仓买入开仓比</param>
        public void UpdateHodiernalQuota(int hodiernalQuota, double buyOpenRate = 1)
        {
            this.HodiernalQuota = hodiernalQuota;
            // Uses the current LastPrice, so calling this before any snapshot gives 0 until
            // HandleSnapshot recomputes it.
            this.MarketValue = this.HodiernalQuota * this.LastPrice;
            this.BuyOpenRate = buyOpenRate;
            // A new quota changes the remaining buy and sell lots at once.
            UpdateHodiernalEnableAmount();
        }

        /// <summary>
        /// 处理快照信息
        /// </summary>
        /// <param name="snapshot">快照</param>
        public void HandleSnapshot(QuoteSnapshot snapshot)
        {
            this.LastPrice = (double)snapshot.LastPrice;
            // ChangePct is divided by 100, so a snapshot value of 2.5 is stored as 0.025.
            this.UpDownPercent = (double)snapshot.ChangePct / 100;
            this.MarketValue = this.HodiernalQuota * this.LastPrice;

            // Only rows not yet completed carry a live position, so only they are repriced. When
            // none are open, position and summary figures are left as they were.
            List<DayTradeIncomeDetailInfo> infos = this.DetailInfos.Where(d => !d.Completed).ToList();
            if (infos.Count > 0)
            {
                foreach (DayTradeIncomeDetailInfo info in infos)
                {
                    info.UpdateLastPrice(this.LastPrice);
                }

                // Repricing the rows changes their unrealized figures, so position totals and the
                // summary are rebuilt from them.
                UpdatePositionData();
                UpdateSummaryInfo();
            }
        }

        /// <summary>
        /// 处理成交信息
        /// </summary>
        /// <param name="dealInfos">成交信息</param>
        public void HandleDealInfos(List<IDealQryResponse> dealInfos)
        {
            // Each fill is matched into the detail rows one at a time, in list order, before any
            // totals are rebuilt.
            foreach (IDealQryResponse item in dealInfos)
            {
                // 进行成交数据的合并计算
                DealQryResponse dealInfo = new DealQryResponse();
                // A fresh DealQryResponse is filled field by field, so whatever the matching
                // changes on it stays off the caller's item.
                dealInfo.BusinessId = item.BusinessId;
                dealInfo.EntrustNo = item.EntrustNo;
                dealInfo.EntrustBS = item.EntrustBS;
                dealInfo.StockCode = item.StockCode;
                dealInfo.StockName = item.StockName;
                dealInfo.BusinessAmount = item.BusinessAmount;
                dealInfo.BusinessPrice = item.BusinessPrice;
                dealInfo.BusinessBalance = item.BusinessBalance;
                dealInfo.BusinessFare = item.BusinessFare;
                HandleDealInfo(dealInfo);
            }

            // Order matters: UpdateBusinessData sets BuyAmount, SellAmount and PositionAmount,
            // which the remaining-lots and position updates then read.
            UpdateBusinessData();
            UpdateHodiernalEnableAmount();
            UpdatePositionData();
            UpdateSummaryInfo();
        }

        /// <summary>
        /// 处理委托信息（为了准确统计冻结手数）
        /// </summary>
        /// <param name="entrustInfos">委托信息</param>
        /// <param name="frozenBuy">锁定买入手数</param>
        /// <param name="frozenSell">锁定卖出手数</param>
        public void HandleEntrustInfos(List<IEntrustQryResponse> entrustInfos, int frozenBuy, int frozenSell)
        {
            // Frozen buy lots are the passed-in base plus the unfilled remainder of buy entrusts
            // whose status is among the listed characters. E.g. base 2 and one entrust of 10 with
            // 3 filled gives 2 + 7 = 9.
            this.FrozenBuyAmount = frozenBuy + entrustInfos.Where(e => "012347".Contains(e.EntrustStatus) && e.EntrustBS == '1').Sum(s => s.EntrustAmount - s.BusinessAmount);
            this.FrozenSellAmount = frozenSell + entrustInfos.Where(e => "012347".Contains(e.EntrustStatus) && e.EntrustBS == '2').Sum(s => s.EntrustAmount - s.BusinessAmount);
            // Filled lots use a second status set. Status 4 is in both sets, so for such an
            // entrust the filled part counts here and the unfilled part counts as frozen above.
            this.BuyAmount = entrustInfos.Where(e => "4578".Contains(e.EntrustStatus) && e.EntrustBS == '1').Sum(s => s.BusinessAmount);
            this.SellAmount = entrustInfos.Where(e => "4578".Contains(e.EntrustStatus) && e.EntrustBS == '2').Sum(s => s.BusinessAmount);

            // Only the remaining lots are refreshed, since position and summary figures read
            // nothing set here.
            UpdateHodiernalEnableAmount();
        }

        /// <summary>
        /// 冻结手数
        /// </summary>
        /// <param name="entrustBS">买卖类型</param>
        /// <param name="entrustAmount">冻结手数</param>
        public void FrozenEntrusting(char entrustBS, int entrustAmount)
        {
            // Only '1' counts as buy; any other side character is added to the sell count.
            if (entrustBS == '1')
            {
                this.FrozenBuyAmount += entrustAmount;
            }
            else
            {
                this.FrozenSellAmount += entrustAmount;
            }

            UpdateHodiernalEnableAmount();
        }

        /// <summary>
        /// 解冻手数
        /// </summary>
        /// <param name="entrustBS">买卖类型</param>
        /// <param name="amount">解冻手数</param>
        public void UnfrozenEntrusting(char entrustBS, int amount)
        {
            // Same side rule as FrozenEntrusting. The amount is subtracted as given, and only the
            // derived remaining lots are floored at zero.
            if (entrustBS == '1')
            {
                this.FrozenBuyAmount -= amount;
            }
            else
            {
                this.FrozenSellAmount -= amount;
            }

            UpdateHodiernalEnableAmount();
        }

        /// <summary>
        /// 处理成交详细信息
        /// </summary>
        /// <param name="info"></param>
        private void HandleDealInfo(IDealQryResponse info)
        {
            // The loop ends only at the break or once info.BusinessAmount reaches zero, so each
            // Hedge call has to consume part of the fill.
            while (info.BusinessAmount > 0)
            {
                // 优先平仓处理
                DayTradeIncomeDetailInfo detail = this.DetailInfos.FirstOrDefault(d => !d.Completed && d.EntrustBS != info.EntrustBS);
                // The row found is the earliest open one on the opposite side, so fills close
                // older positions first. When none exists, the remaining lots open or extend a
                // position instead.
                if (detail == null)
                {
                    // 没有未完全平仓的数据，进行补单处理（对冲交易或主动平仓）
                    detail = this.DetailInfos.FirstOrDefault(d => d.EntrustNo == info.EntrustNo);

                    // A row with the same entrust number takes the rest of the fill whether or not
                    // it is completed, so several fills of one order stay one row.
                    if (detail != null)
                    {
                        detail.Merge(info);
                    }
                    else
                    {
                        detail = DayTradeIncomeDetailInfo.CreateDayTradeIncomeDetailInfo(info);
                        // A new row is priced at the current LastPrice at once, so its unrealized
                        // figures hold before the next snapshot.
                        detail.UpdateLastPrice(this.LastPrice);
                        this.DetailInfos.Add(detail);
                    }

                    // All remaining lots went into a single row, so nothing is left to hedge.
                    break;
                }

                // 存在未完全平仓的数据，进行平仓处理
                detail.Hedge(info);
            }
        }

        /// <summary>
        /// 更新成交数据
        /// </summary>
        private void UpdateBusinessData()
        {
            // '1' rows are positions opened by buying and '2' rows by selling. Closing a row
            // trades on the other side, so its subtracted part counts toward the opposite total.
            var buyInfos = this.DetailInfos.Where(i => i.EntrustBS == '1');
            var sellInfos = this.DetailInfos.Where(i => i.EntrustBS == '2');

            // Example: one '1' row that opened 10 lots with 6 closed, and no '2' rows, gives
            // BuyAmount 10, SellAmount 6 and PositionAmount 4.
            this.BuyAmount = buyInfos.Sum(i => i.OpenAmount) + sellInfos.Sum(i => i.SubtractAmount);
            this.SellAmount = sellInfos.Sum(i => i.OpenAmount) + buyInfos.Sum(i => i.SubtractAmount);

            this.PositionAmount = this.BuyAmount - this.SellAmount;

            this.BuyBalance = buyInfos.Sum(i => i.OpenBalance) + sellInfos.Sum(i => i.SubtractBalance);
            this.SellBalance = sellInfos.Sum(i => i.OpenBalance) + buyInfos.Sum(i => i.SubtractBalance);
            // BusinessBalance and BusinessFare add both sides, so they measure turnover and total
            // cost, not net flow.
            this.BusinessBalance = this.BuyBalance + this.SellBalance;

            this.BuyFare = buyInfos.Sum(i => i.OpenFare) + sellInfos.Sum(i => i.SubtractFare);
            this.SellFare = sellInfos.Sum(i => i.OpenFare) + buyInfos.Sum(i => i.SubtractFare);
            this.BusinessFare = this.BuyFare + this.SellFare;
        }

        /// <summary>
        /// 更新可操作手数
        /// </summary>
        private void UpdateHodiernalEnableAmount()
        {
            try
            {
                // Example: quota 100, with 30 bought and 20 frozen, leaves 50. Going past the
                // quota yields 0 instead of a negative count.
                this.HodiernalEnableBuyAmount = Math.Max(this.HodiernalQuota - this.BuyAmount - this.FrozenBuyAmount, 0);
                this.HodiernalEnableSellAmount = Math.Max(this.HodiernalQuota - this.SellAmount - this.FrozenSellAmount, 0);
            }
            catch (Exception ex)
            {
                // On any error both remaining counts drop to 0, so no remaining lots are shown.
                UcfContext.LogException(ex);
                this.HodiernalEnableBuyAmount = this.HodiernalEnableSellAmount = 0;
            }
        }

        /// <summary>
        /// 更新持仓信息
        /// </summary>
        private void UpdatePositionData()
        {
            // The query is lazy and is evaluated again for each Sum and for the FirstOrDefault
            // below.
            var unCompletedInfos = this.DetailInfos.Where(i => !i.Completed);

            this.PositionBalance = unCompletedInfos.Sum(i => i.PositionBalance);
            this.PositionFare = unCompletedInfos.Sum(i => i.PositionFare);
            this.PositionMarketValue = unCompletedInfos.Sum(i => i.PositionMarketValue);

            // Zero net lots clears every derived position figure, which also keeps the division
            // below from running with a zero divisor.
            if (this.PositionAmount == 0)
            {
                this.PositionPrice = 0;
                this.PositionMarketFare = 0;
                this.PositionIncome = 0;
                this.PositionIncomeRate = 0;
            }
            else
            {
                // The absolute value keeps the price positive for short positions; e.g. cost 1000
                // over −100 lots gives 10.
                this.PositionPrice = this.PositionBalance / Math.Abs(this.PositionAmount);
                // The side is read from the first open row only, and closing it means trading on
                // the opposite side, which sets the fare basis.
                char entrustBS = unCompletedInfos.FirstOrDefault().EntrustBS;
                char marketEntrustBS = entrustBS == '1' ? '2' : '1';
                // For a '1' position the multiplier turns cost minus value into value minus cost.
                // For a short one, cost 1000 and value 980 give 20 before fares.
                int multiplier = entrustBS == '1' ? -1 : 1;
                // Estimated fare of closing the whole open position at its current market value on
                // the opposite side.
                this.PositionMarketFare = DayTradeHelper.CalculBusinessFare(this.StockCode, this.ExchangeType, marketEntrustBS, this.PositionMarketValue);
                this.PositionIncome = (this.PositionBalance - this.PositionMarketValue) * multiplier - this.PositionMarketFare - this.PositionFare;
                // Example: income 20, market value 1050, cost 1000 gives 20 / (2050 / 2), about
                // 0.0195.
                this.PositionIncomeRate = this.PositionIncome / ((this.PositionMarketValue + this.PositionBalance) / 2);
            }
        }

        /// <summary>
        /// 更新汇总信息
        /// </summary>
        private void UpdateSummaryInfo()
        {
            // HodiernalIncome sums only each row's closed-part income, while Income sums each
            // row's total income.
            this.HodiernalIncome = this.DetailInfos.Sum(i => i.SubtractIncome);
            this.Income = this.DetailInfos.Sum(i => i.Income);

            this.DetailCount = this.DetailInfos.Count;
            this.SuccessCount = this.DetailInfos.Count(i => i.Income > 0);
            // Zero rows yield 0 instead of dividing by zero; e.g. 3 profitable rows out of 4 give
            // 0.75.
            this.SuccessRate = this.DetailCount == 0 ? 0 : (double)this.SuccessCount / this.DetailCount;
        }
    }
}
