/*
 * Holds one trade order placed by the grid strategy: the fields fixed when the order is sent, plus
 * its changing fill state. Instances can only be made through the two CopyFrom overloads, which
 * build one from a current-day or a historical order query response, or through Clone. Later
 * current-day query responses are applied with UpdateBy, which refreshes only the changing fields.
 * The remaining quantity and average fill price are derived from the reported amounts, not read
 * from the response.
 */
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Linq;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 网格策略交易委托
    /// </summary>
    public class GridTradeEntrust : BindableBase
    {
        #region 委托参数
        /// <summary>
        /// 交易日期
        /// </summary>
        public int InitDate { get; set; }
        /// <summary>
        /// 委托流水号
        /// </summary>
        public string EntrustNo { get; set; }
        /// <summary>
        /// 交易市场类型
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode { get; set; }
        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName { get; set; }
        /// <summary>
        /// 买卖标识
        /// </summary>
        public char EntrustBS { get; set; }
        /// <summary>
        /// 开平标识
        /// </summary>
        public char EntrustOC { get; set; }
        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount { get; set; }
        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice { get; set; }
        /// <summary>
        /// 网格交易进度
        /// </summary>
        public GridTradeProgress TradeProgress { get; set; }
        /// <summary>
        /// 委托时间
        /// </summary>
        public int EntrustTime
        {
            // Unlike the auto-properties above, this and the fill-state properties below are
            // stored through the base class GetValue/SetValue, keyed by the property expression.
            get { return GetValue(() => EntrustTime); }
            set { SetValue(() => EntrustTime, value); }
        }
        /// <summary>
        /// 委托状态
        /// U 系统保留，悬停待撤单
        /// a 系统保留，待确认
        /// b 已报
        /// C 已撤
        /// D 部分成交
        /// E 已成
        /// F 废单
        /// j 系统保留，已确认
        /// Q 待撤
        /// R 待报
        /// S 已报待撤
        /// w 无效订单
        /// y 查询无委托
        /// </summary>
        public char EntrustStatus
        {
            get { return GetValue(() => EntrustStatus); }
            set { SetValue(() => EntrustStatus, value); }
        }
        /// <summary>
        /// 未成交数量
        /// </summary>
        public int OrderAmount
        {
            // Here OrderAmount is the unfilled quantity, derived in UpdateBy and CopyFrom, not an
            // order size limit.
            get { return GetValue(() => OrderAmount); }
            set { SetValue(() => OrderAmount, value); }
        }
        /// <summary>
        /// 成交数量
        /// </summary>
        public int BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }
        /// <summary>
        /// 成交金额
        /// </summary>
        public double BusinessBalance
        {
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }
        /// <summary>
        /// 成交价格
        /// </summary>
        public double BusinessPrice
        {
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }
        #endregion
        #region 构造方法
        /// <summary>
        /// 构造方法
        /// </summary>
        private GridTradeEntrust() { }
        #endregion
        #region 功能方法
        /// <summary>
        /// 更新委托信息
        /// </summary>
        /// <param name="response"></param>
        public void UpdateBy(IEntrustQryResponse response)
        {
            // Only the time, status and fill fields are refreshed; the order number, code, side,
            // amount and price keep the values set at creation.
            EntrustTime = response.EntrustTime;
            EntrustStatus = response.EntrustStatus;
            BusinessAmount = response.BusinessAmount;
            BusinessBalance = response.BusinessBalance;
            // This guard avoids dividing by zero; with no fills, BusinessPrice keeps whatever
            // value it had before.
            if (BusinessAmount > 0)
            {
                // Average fill price, e.g. a BusinessBalance of 10250.0 over a BusinessAmount of
                // 1000 gives 10.25.
                BusinessPrice = BusinessBalance / BusinessAmount;
            }
            // For the status codes in this string the remaining quantity is the ordered amount
            // minus the filled amount; e.g. 1000 ordered with 300 filled in status D gives 700,
            // and in status E with all 1000 filled it gives 0.
            if ("UabRQSEDC".Contains(EntrustStatus))
            {
                OrderAmount = EntrustAmount - BusinessAmount;
            }
            else
            {
                // Any status not in the string, such as F, w, y or j, forces the remaining
                // quantity to zero.
                OrderAmount = 0;
            }
        }
        #endregion
        #region 功能方法
        /// <summary>
        /// 克隆委托信息
        /// </summary>
        /// <returns></returns>
        public GridTradeEntrust Clone()
        {
            // Clone goes through the private constructor and assigns every property listed in the
            // class, so the copy's fill state can then be updated without changing this instance's
            // own fields.
            return new GridTradeEntrust
            {
                InitDate = this.InitDate,
                EntrustNo = this.EntrustNo,
                ExchangeType = this.ExchangeType,
                StockCode = this.StockCode,
                StockName = this.StockName,
                EntrustBS = this.EntrustBS,
                EntrustOC = this.EntrustOC,
                EntrustAmount = this.EntrustAmount,
                EntrustPrice = this.EntrustPrice,
                EntrustTime = this.EntrustTime,
                EntrustStatus = this.EntrustStatus,
                OrderAmount = this.OrderAmount,
                BusinessAmount = this.BusinessAmount,
                BusinessBalance = this.BusinessBalance,
                BusinessPrice = this.BusinessPrice,
                TradeProgress = this.TradeProgress,
            };
        }
        /// <summary>
        /// 复制委托信息
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static GridTradeEntrust CopyFrom(IEntrustQryResponse response)
        {
            // EntrustOC and TradeProgress are not assigned here and keep their defaults. Unlike
            // UpdateBy, a status outside the listed codes leaves OrderAmount unassigned instead of
            // setting it to zero.
            var entrust = new GridTradeEntrust();
            entrust.InitDate = response.InitDate;
            entrust.EntrustTime = response.EntrustTime;
            entrust.EntrustNo = response.EntrustNo;
            entrust.ExchangeType = response.ExchangeType;
            entrust.StockCode = response.StockCode;
            entrust.StockName = response.StockName;
            entrust.EntrustBS = response.EntrustBS;
            entrust.EntrustAmount = response.EntrustAmount;
            entrust.EntrustPrice = response.EntrustPrice;
            entrust.EntrustStatus = response.EntrustStatus;
            entrust.BusinessAmount = response.BusinessAmount;
            entrust.BusinessBalance = response.BusinessBalance;
            if (entrust.BusinessAmount > 0)
            {
                entrust.BusinessPrice = entrust.BusinessBalance / entrust.BusinessAmount;
            }
            if ("UabRQSEDC".Contains(entrust.EntrustStatus))
            {
                entrust.OrderAmount = entrust.EntrustAmount - entrust.BusinessAmount;
            }
            return entrust;
        }
        /// <summary>
        /// 复制委托信息
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static GridTradeEntrust CopyFrom(HisEntrustQryResponse response)
        {
            // The historical overload takes the trade date from CurrDate rather than InitDate. It
            // never assigns OrderAmount, EntrustOC or TradeProgress, whatever the status, and it
            // fills in BusinessPrice only when some quantity was filled.
            var entrust = new GridTradeEntrust();
            entrust.InitDate = response.CurrDate;
            entrust.EntrustTime = response.EntrustTime;
            entrust.EntrustNo = response.EntrustNo;
            entrust.ExchangeType = response.ExchangeType;
            entrust.StockCode = response.StockCode;
            entrust.StockName = response.StockName;
            entrust.EntrustBS = response.EntrustBS;
            entrust.EntrustAmount = response.EntrustAmount;
            entrust.EntrustPrice = response.EntrustPrice;
            entrust.EntrustStatus = response.EntrustStatus;
            entrust.BusinessAmount = response.BusinessAmount;
            entrust.BusinessBalance = response.BusinessBalance;
            if (entrust.BusinessAmount > 0)
            {
                entrust.BusinessPrice = entrust.BusinessBalance / entrust.BusinessAmount;
            }
            return entrust;
        }
        #endregion
    }
}
