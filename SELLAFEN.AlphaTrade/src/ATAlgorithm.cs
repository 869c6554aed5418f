/*
 * Works out one time-sliced portion of a portfolio trade for each call. TWAPOrder first rebuilds
 * all state through InitializeTWAP, which reads the trigger window and the buy-side or sell-side
 * settings and then counts how many slices fit in that window. If the current slice's time has
 * passed, the traded count is rebuilt from the elapsed time and the remaining amount is split
 * evenly by GetRestSplitCount. The slice size is then clamped between the configured minimum and
 * maximum, priced by ComputeEntrustPrice and turned into an entrust request by ExecuteOrder.
 */
using SELLAFEN.AlgoTrade;
using SELLAFEN.DataCenter;
using System;

namespace SELLAFEN.AlphaTrade
{
    public class ATAlgorithm
    {
        private DateTime m_currentDate;
        private bool m_thisTWAPTaskIsGoing = false;
        private DateTime m_triggerBeginDate;
        /// <summary>
        /// Number of slices the trigger window is divided into; InitializeTWAP keeps it at 1 or
        /// more.
        /// </summary>
        private int m_amountSplitCount;
        /// <summary>
        /// Slices counted as traded; InitializeTWAP resets it to 0, and TWAPOrder can rebuild it
        /// from elapsed time.
        /// </summary>
        private int m_alreadyTradeCount;
        private DateTime m_startDate;
        private DateTime m_triggerEndDate;
        /// <summary>
        /// Length of one slice, used to split the window and as the seconds offset between slice
        /// start times.
        /// </summary>
        private int m_tradeStep;
        /// <summary>
        /// A null bound makes the lifted comparisons in TWAPOrder evaluate to false, so that bound
        /// is simply not applied.
        /// </summary>
        private int? m_amountMaximum;
        private int? m_amountMinimum;
        private int? m_entrustInterval;
        private RoundType m_roundType;
        private bool m_radical;
        private int? m_withdrawTime;
        private int m_alreadyComputeCount;
        private ATPortfolioTradeStatus m_tradeStatus;
        private Handicap m_handicap;
        private ATPortfolioAlgorithmSetting m_algoSetting;
        private ATPortfolioAmountSetting m_amountSetting;
        private ATPortfolioTriggerSetting m_triggerSetting;
        private ATPortfolioPriceSetting m_priceSetting;

        public void TWAPOrder(ATTradeMonitorItem item, ATPortfolio portfolio, ATPortfolioTradeStatus tradeStatus)
        {
            // Each call reinitialises every counter, so nothing from an earlier call carries over.
            InitializeTWAP(portfolio, tradeStatus);

            if (m_alreadyTradeCount == m_amountSplitCount)
                return;

            m_thisTWAPTaskIsGoing = true;
            int split = m_amountSplitCount - m_alreadyTradeCount; //分成几份
            int restCount = 0;
            int restSplit = 0;
            double entrustPrice = 0;

            if (m_thisTWAPTaskIsGoing)
            {
                #region 进来
                // Slice n opens at start + step*(n+1). For example, with a step of 100 and 250
                // seconds elapsed, floor(250/100) - 1 = 1 slice done; the remainder is split, then
                // the count becomes 2.
                if (m_currentDate >= m_startDate.AddSeconds(m_tradeStep * (m_alreadyTradeCount + 1)))
                {
                    CancelThisTWAPTask();
                    int seconds = (int)(m_currentDate - m_startDate).TotalSeconds;
                    m_alreadyTradeCount = (int)(Math.Floor((double)seconds / (double)m_tradeStep) - 1);
                    // The split is taken before the increment on the next line, so its divisor
                    // still counts the slice being placed now.
                    restSplit = GetRestSplitCount(item);
                    m_alreadyTradeCount++;
                }

                // If the slice time has not been reached, restSplit stays 0 and only the minimum
                // clamp below can give a nonzero amount.
                int currentNeedCount = restSplit;
                if (currentNeedCount > m_amountMaximum)
                {
                    currentNeedCount = m_amountMaximum.Value;
                }
                else if (currentNeedCount < m_amountMinimum)
                {
                    // The minimum is not forced on the final slice (count equals split count minus
                    // 1), so the last remainder may be smaller than the minimum.
                    if (m_alreadyTradeCount != (m_amountSplitCount - 1))
                        currentNeedCount = m_amountMinimum.Value;
                }

                entrustPrice = ComputeEntrustPrice();
                ExecuteOrder(item, currentNeedCount, entrustPrice);

                restCount -= currentNeedCount;
                if (restCount <= 0)
                {
                    return;
                }
                else
                {
                    // The next trigger time moves ahead by the entrust interval; .Value throws
                    // InvalidOperationException if that interval is null.
                    m_triggerBeginDate = m_currentDate.AddSeconds(m_entrustInterval.Value);
                }
                #endregion
            }
        }

        private void InitializeTWAP(ATPortfolio a, ATPortfolioTradeStatus b)
        {
            m_alreadyTradeCount = 0;
            m_currentDate = DateTime.Now;
            m_tradeStatus = b;
            m_algoSetting = a.AlgorithmSetting;
            m_amountSetting = a.AmountSetting;
            m_triggerSetting = a.TriggerSetting;
            m_startDate = m_triggerSetting.TriggerBeginTime;
            m_triggerEndDate = m_triggerSetting.TriggerEndTime;
            m_entrustInterval = a.OtherSetting.EntrustInterval;
            InitializeTWAPSetting();
            TimeSpan span = m_triggerEndDate - m_startDate;
            // Whole seconds are truncated before the integer division. A 3600-second window with a
            // step of 600 gives 6 slices; a window shorter than one step gives 0, which is raised
            // to 1. A step of 0 throws DivideByZeroException.
            m_amountSplitCount = (int)span.TotalSeconds / m_tradeStep;
            if (m_amountSplitCount < 1)
                m_amountSplitCount = 1;
        }


        private void InitializeTWAPSetting()
        {
            // Any status other than Buying takes the sell-side settings.
            if (m_tradeStatus == ATPortfolioTradeStatus.Buying)
            {
                m_tradeStep = Utility.GetSliceSetp(m_algoSetting.TWAPSetting.BuyStep) * 1000;
                m_roundType = m_algoSetting.TWAPSetting.BuyRoundType;
                m_radical = m_algoSetting.TWAPSetting.IsBuyRadical; // 是否激进
                m_withdrawTime = m_algoSetting.TWAPSetting.BuyWithdrawTime;
                m_amountMaximum = m_amountSetting.BuyAmountSet.AmountMaximum;
                m_amountMinimum = m_amountSetting.BuyAmountSet.AmountMinimum;
            }
            else
            {
                m_tradeStep = Utility.GetSliceSetp(m_algoSetting.TWAPSetting.SellStep) * 1000;
                m_roundType = m_algoSetting.TWAPSetting.SellRoundType;
                m_radical = m_algoSetting.TWAPSetting.IsSellRadical; // 是否激进
                m_withdrawTime = m_algoSetting.TWAPSetting.SellWithdrawTime;
                m_amountMaximum = m_amountSetting.SellAmountSet.AmountMaximum;
                m_amountMinimum = m_amountSetting.SellAmountSet.AmountMinimum;
            }
        }

        private void CancelThisTWAPTask()
        {
            m_thisTWAPTaskIsGoing = false;

        }

        private void CancelPerEntrutst(int? nullable)
        {

            m_thisTWAPTaskIsGoing = false;

        }

        private int GetRestSplitCount(ATTradeMonitorItem a)
        {
            int rest = a.PlanAmount - m_alreadyComputeCount;
            // For example, a plan of 1000, nothing computed, 6 slices and 1 traded gives 1000 / 5
            // = 200. Math.Round rounds midpoints to even by default, so 2.5 becomes 2.
            double restSplit = Math.Round(((double)rest / (double)(m_amountSplitCount - m_alreadyTradeCount)));
            return (int)restSplit;
        }

        private double ComputeEntrustPrice()
        {
            double price = 0;

            return price;
        }

        private void ExecuteOrder(ATTradeMonitorItem item, int count, double price)
        {
            StockEntrustRequest request = new StockEntrustRequest();
            request.StockCode = item.StockCode;
            request.ExchangeType = item.MarketCode;
            request.EntrustAmount = count;
            request.EntrustPrice = price;
            request.EntrustProp = '0'.ToString();
            // The order direction follows the trade status: Buying maps to Buy, and every other
            // status maps to Sell.
            if (m_tradeStatus == ATPortfolioTradeStatus.Buying)
                request.EntrustBS = EntrustBS.Buy;
            else
                request.EntrustBS = EntrustBS.Sell;
        }

    }
}
