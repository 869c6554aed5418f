/*
 * Tracks one contract within a combination: its element details, selection flag, code, lot weight,
 * direction, latest price and order-book amount, plus the order status gathered from futures
 * entrust query responses. Responses are kept in a string-keyed dictionary, and Update folds them
 * into the dealt total, the amount still open and the latest entrust price. The inline notes
 * require Code, WeightAmount and EntrustDirection to match the corresponding fields of
 * DetailsInfo, which they copy.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using SELLAFEN.Common;
using SELLAFEN.DataCenter;

namespace SELLAFEN.CrossFutureArbitrage
{
    /// <summary>
    /// 组合信息类,以 组合中的一个合约 为单位，记录了该合约的交易信息
    /// </summary>
    public class PortInfo : Setting
    {
        /// <summary>
        /// 合约的详细信息
        /// </summary>
        public PortfolioElement DetailsInfo
        {
            get { return GetValue(() => DetailsInfo); }
            set { SetValue(() => DetailsInfo, value); }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return GetValue(() => IsSelected); }
            set { SetValue(() => IsSelected, value); }
        }

        /// <summary>
        /// 合约代码
        /// </summary>
        public string Code//必须和PortfolioElement中的Code一致
        {
            get { return GetValue(() => Code); }
            set { SetValue(() => Code, value); }
        }

        /// <summary>
        /// 手数
        /// </summary>
        public int WeightAmount//必须和PortfolioElement中的Amount一致
        {
            get { return GetValue(() => WeightAmount); }
            set { SetValue(() => WeightAmount, value); }
        }

        /// <summary>
        /// 买卖方向
        /// </summary>
        public Common.FutureDirections EntrustDirection//必须和PortfolioElement中的BuySell一致
        {
            get { return GetValue(() => EntrustDirection); }
            set { SetValue(() => EntrustDirection, value); }
        }

        /// <summary>
        /// 最新价
        /// </summary>
        public double LastPrice
        {
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }

        /// <summary>
        /// 盘口
        /// </summary>
        public int HandicapAmount
        {
            get { return GetValue(() => HandicapAmount); }
            set { SetValue(() => HandicapAmount, value); }
        }

        /// <summary>
        /// 未成交数,若为0则所有的委托已经成交完成
        /// </summary>
        public int UnDealAmount
        {
            get { return GetValue(() => UnDealAmount); }
            set { SetValue(() => UnDealAmount, value); }
        }

        /// <summary>
        /// 最新委托价
        /// </summary>
        public double LastEntrustPrice
        {
            get { return GetValue(() => LastEntrustPrice); }
            set { SetValue(() => LastEntrustPrice, value); }
        }

        /// <summary>
        /// 委托总量
        /// </summary>
        public double CumulateEntrustAmount
        {
            get { return GetValue(() => CumulateEntrustAmount); }
            set { SetValue(() => CumulateEntrustAmount, value); }
        }

        /// <summary>
        /// 总成交量
        /// </summary>
        public double CumulateDealAmount
        {
            get { return GetValue(() => CumulateDealAmount); }
            set { SetValue(() => CumulateDealAmount, value); }
        }
        /// <summary>
        /// 期货委托查询返回，因为可能一个合约有一个以上的委托，所以该字段有一定的参考意义
        /// </summary>
        public Dictionary<string, FutureEntrustQueryResponse> Responses
        {
            // Each key maps to one query response, so a contract with several orders keeps one
            // entry per order. Storing a response under an existing key replaces the old entry
            // instead of adding a second one.
            get { return GetValue(() => Responses); }
            set { SetValue(() => Responses, value); }
        }
        /// <summary>
        /// 更新期货查询返回
        /// </summary>
        public void Update()
        {
            // The totals start from zero on each call, so the results depend only on the responses
            // currently in the dictionary. Calling Update twice in a row gives the same values.
            int cumulateDealAmount = 0;
            int unDealAmount = 0;
            double lastEntrustPrice = 0;

            foreach (FutureEntrustQueryResponse response in Responses.Values)
            {
                // Orders whose status IsStockOnTrading rejects add only their filled
                // BusinessAmount; none of their unfilled remainder counts as open.
                if (!ArbitrageHelper.IsStockOnTrading(response.EntrustStatus))
                {
                    cumulateDealAmount += response.BusinessAmount;

                }
                else if (ArbitrageHelper.IsStockOnTrading(response.EntrustStatus))
                {
                    // For a working order, the open part is the entrusted amount minus the filled
                    // amount. For example, 5 entrusted with 2 filled adds 3 to unDealAmount and 2
                    // to cumulateDealAmount.
                    unDealAmount += (response.EntrustAmount - response.BusinessAmount);
                    cumulateDealAmount += response.BusinessAmount;
                    // With more than one working order, the price kept is from whichever one the
                    // dictionary enumerates last.
                    lastEntrustPrice = response.EntrustPrice;
                }
            }

            CumulateDealAmount = cumulateDealAmount;
            UnDealAmount = unDealAmount;

            // The price is zeroed when nothing is open, so a nonzero LastEntrustPrice means some
            // working order still has a remainder. A working order that is 5 entrusted and 5
            // filled leaves the price at 0.
            if (unDealAmount != 0)
            {
                LastEntrustPrice = lastEntrustPrice;
            }
            else
            {
                LastEntrustPrice = 0;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public PortInfo()
        {
            // The dictionary is created here so Update can iterate before any response has been
            // stored.
            Responses = new Dictionary<string, FutureEntrustQueryResponse>();
        }
    }
}
