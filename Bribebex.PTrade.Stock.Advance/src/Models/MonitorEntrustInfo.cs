/*
 * Models the orders placed for one stock while they are monitored. MonitorEntrustDetailInfo holds
 * the state of a single order, and MonitorEntrustInfo groups those rows in Details and keeps
 * totals over them. Rows must be added to Details, each with its EntrustNo, before any query
 * response for them arrives. UpdateEntrustQryResponse then finds the row by EntrustNo, overwrites
 * its fields from the response, and recomputes the group's entrusted, dealt and withdrawn totals
 * as sums over all rows. Values are stored through the base class's GetValue and SetValue rather
 * than in fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// One order as last reported by a query response. Every property except StockCode, StockName
    /// and EntrustNo is overwritten by MonitorEntrustInfo.UpdateEntrustQryResponse.
    /// </summary>
    public class MonitorEntrustDetailInfo : BindableBase
    {
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            get
            {
                return GetValue(() => StockCode);
            }
            set
            {
                SetValue(() => StockCode, value);
            }
        }
        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get
            {
                return GetValue(() => StockName);
            }
            set
            {
                SetValue(() => StockName, value);
            }
        }
        /// <summary>
        /// 委托状态
        /// </summary>
        public char State
        {
            // Copied unchanged from the response's EntrustStatus; this class gives the code no
            // meaning of its own.
            get
            {
                return GetValue(() => State);
            }
            set
            {
                SetValue(() => State, value);
            }
        }
        /// <summary>
        /// 委托价格
        /// </summary>
        public decimal Price
        {
            get
            {
                return GetValue(() => Price);
            }
            set
            {
                SetValue(() => Price, value);
            }
        }
        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount
        {
            get
            {
                return GetValue(() => EntrustAmount);
            }
            set
            {
                SetValue(() => EntrustAmount, value);
            }
        }
        /// <summary>
        /// 成交数量
        /// </summary>
        public int DealedAmount
        {
            get
            {
                return GetValue(() => DealedAmount);
            }
            set
            {
                SetValue(() => DealedAmount, value);
            }
        }
        /// <summary>
        /// 撤单数量
        /// </summary>
        public int DrawedAmount
        {
            get
            {
                return GetValue(() => DrawedAmount);
            }
            set
            {
                SetValue(() => DrawedAmount, value);
            }
        }
        /// <summary>
        /// 委托时间
        /// </summary>
        public int EntrustTime
        {
            get
            {
                return GetValue(() => EntrustTime);
            }
            set
            {
                SetValue(() => EntrustTime, value);
            }
        }
        /// <summary>
        /// This is the key that UpdateEntrustQryResponse matches responses against. Within one
        /// MonitorEntrustInfo it must be unique and set before the first response arrives, or the
        /// lookup throws.
        /// </summary>
        public string EntrustNo
        {
            get
            {
                return GetValue(() => EntrustNo);
            }
            set
            {
                SetValue(() => EntrustNo, value);
            }
        }

    }
    /// <summary>
    /// EntrustAmount, DealedAmount, DrawedAmount and EntrustTime are only refreshed inside
    /// UpdateEntrustQryResponse. Rows added or edited directly do not show in these totals until
    /// the next response is applied.
    /// </summary>
    public class MonitorEntrustInfo : BindableBase
    {
        /// <summary>
        /// Details starts empty rather than null, so the sums work on no rows. Single in
        /// UpdateEntrustQryResponse still throws until a matching row has been added.
        /// </summary>
        public MonitorEntrustInfo()
        {
            Details = new List<MonitorEntrustDetailInfo>();
        }
        
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            get
            {
                return GetValue(() => StockCode);
            }
            set
            {
                SetValue(() => StockCode, value);
            }
        }
        public string StockName
        {
            get
            {
                return GetValue(() => StockName);
            }
            set
            {
                SetValue(() => StockName, value);
            }
        }
        /// <summary>
        /// 之前的委托数量
        /// </summary>
        public long EntrustAmountFront
        {
            get
            {
                return GetValue(() => EntrustAmountFront);
            }
            set
            {
                SetValue(() => EntrustAmountFront, value);
            }
        }

        /// <summary>
        /// 之后的委托数量
        /// </summary>
        public long EntrustAmountBehind
        {
            get
            {
                return GetValue(() => EntrustAmountBehind);
            }
            set
            {
                SetValue(() => EntrustAmountBehind, value);
            }
        }

        /// <summary>
        /// 当前委托数量
        /// </summary>
        public long EntrustAmount
        {
            get
            {
                return GetValue(() => EntrustAmount);
            }
            set
            {
                SetValue(() => EntrustAmount, value);
            }
        }
        /// <summary>
        /// 成交数量
        /// </summary>
        public int DealedAmount
        {
            get
            {
                return GetValue(() => DealedAmount);
            }
            set
            {
                SetValue(() => DealedAmount, value);
            }
        }
        /// <summary>
        /// 撤单数量
        /// </summary>
        public int DrawedAmount
        {
            get
            {
                return GetValue(() => DrawedAmount);
            }
            set
            {
                SetValue(() => DrawedAmount, value);
            }
        }
        /// <summary>
        /// 委托时间
        /// </summary>
        public int EntrustTime
        {
            get
            {
                return GetValue(() => EntrustTime);
            }
            set
            {
                SetValue(() => EntrustTime, value);
            }
        }
        /// <summary>
        /// 详细委托单
        /// </summary>
        public List<MonitorEntrustDetailInfo> Details
        {
            get
            {
                return GetValue(() => Details);
            }
            set
            {
                SetValue(() => Details, value);
            }
        }

        /// <summary>
        /// 刷新委托相应(收到委托返回时调用该方法)
        /// </summary>
        /// <param name="response"></param>
        public void UpdateEntrustQryResponse(EntrustQryResponse response)
        {
            // Single throws InvalidOperationException when no row, or more than one row, carries
            // the response's EntrustNo, so each order number must appear exactly once.
            var detail = Details.Single(i => i.EntrustNo == response.EntrustNo);
            detail.EntrustAmount = response.EntrustAmount;
            // A value below 1000000 is multiplied by 1000 and any other value is kept. For
            // example, 93000 becomes 93000000, 999999 becomes 999999000, and 93000000 stays as it
            // is.
            detail.EntrustTime = response.EntrustTime < 1000000 ? response.EntrustTime * 1000 : response.EntrustTime;
            detail.EntrustAmount = response.EntrustAmount;
            detail.Price = Convert.ToDecimal(response.EntrustPrice);
            // The response's BusinessAmount feeds DealedAmount, and its WithdrawAmount feeds
            // DrawedAmount.
            detail.DealedAmount = response.BusinessAmount;
            detail.DrawedAmount = response.WithdrawAmount;
            detail.State = response.EntrustStatus;

            // Totals are rebuilt over every row rather than adjusted by a delta, so repeated
            // responses for the same order never double count. Rows with no response yet add their
            // current values, which are 0 unless set elsewhere. Enumerable.Sum over int values
            // throws OverflowException if a total passes int.MaxValue, even though EntrustAmount
            // itself is a long.
            DealedAmount = Details.Sum(i => i.DealedAmount);
            EntrustAmount = Details.Sum(i => i.EntrustAmount);
            DrawedAmount = Details.Sum(i => i.DrawedAmount);
            // EntrustTime is taken once, from the first updated row whose time is nonzero, and
            // later responses leave it alone. If that row's time is 0, the group keeps 0 and takes
            // the time from the next response instead.
            if (EntrustTime == 0)
            {
                EntrustTime = detail.EntrustTime;
            }
        }
    }
}
