/*
 * Holds one order record tied to a sweep-strategy trigger, as a bindable model. Each property is
 * read and written through the base class's GetValue/SetValue, keyed by the property named in the
 * lambda. The second constructor fills every field from an order query response and adds the
 * caller's trigger number. Update later refreshes only the fields that change while the order is
 * worked: traded amount, withdrawn amount, status and time. Code, name, order number, price, order
 * amount and side keep their first values.
 */
using Bribebex.WPF.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 盘口扫货策略触发的委托信息模型
    /// </summary>
    public class HandicapSweepEntrustInfo : BindableBase
    {
        /// <summary>
        /// 触发序号
        /// </summary>
        public int TriggerNo
        {
            // The lambda names the property used as the storage key, and every property below
            // follows this same get/set pattern.
            get { return GetValue<int>(() => TriggerNo); }
            set { SetValue<int>(() => TriggerNo, value); }
        }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue<string>(() => StockCode); }
            set { SetValue<string>(() => StockCode, value); }
        }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get { return GetValue<string>(() => StockName); }
            set { SetValue<string>(() => StockName, value); }
        }

        /// <summary>
        /// 委托状态
        /// </summary>
        public char EntrustStatus
        {
            get { return GetValue<char>(() => EntrustStatus); }
            set { SetValue<char>(() => EntrustStatus, value); }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice
        {
            get { return GetValue<double>(() => EntrustPrice); }
            set { SetValue<double>(() => EntrustPrice, value); }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount
        {
            get { return GetValue<int>(() => EntrustAmount); }
            set { SetValue<int>(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 成交数量
        /// </summary>
        public int BusinessAmount
        {
            get { return GetValue<int>(() => BusinessAmount); }
            set { SetValue<int>(() => BusinessAmount, value); }
        }

        /// <summary>
        /// 撤单数量
        /// </summary>
        public int WithdrawAmount
        {
            get { return GetValue<int>(() => WithdrawAmount); }
            set { SetValue<int>(() => WithdrawAmount, value); }
        }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo
        {
            get { return GetValue<string>(() => EntrustNo); }
            set { SetValue<string>(() => EntrustNo, value); }
        }

        /// <summary>
        /// 委托时间
        /// </summary>
        public int EntrustTime
        {
            // Kept as the int the response supplies, with no time conversion done here.
            get { return GetValue<int>(() => EntrustTime); }
            set { SetValue<int>(() => EntrustTime, value); }
        }

        /// <summary>
        /// 委托方向
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue<char>(() => EntrustBS); }
            set { SetValue<char>(() => EntrustBS, value); }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public HandicapSweepEntrustInfo()
        {
        }

        /// <summary>
        /// 构造方法，从委托信息创建
        /// </summary>
        /// <param name="entrustInfo">委托信息</param>
        /// <param name="triggerNo">触发序号</param>
        public HandicapSweepEntrustInfo(IEntrustQryResponse entrustInfo, int triggerNo)
        {
            // TriggerNo is the only field not taken from the response, so the caller decides which
            // trigger an order belongs to.
            this.TriggerNo = triggerNo;
            // A null entrustInfo throws a NullReferenceException here, before any field from the
            // response is copied.
            this.StockCode = entrustInfo.StockCode;
            this.StockName = entrustInfo.StockName;
            this.EntrustNo = entrustInfo.EntrustNo;
            this.EntrustAmount = entrustInfo.EntrustAmount;
            this.EntrustPrice = entrustInfo.EntrustPrice;
            this.EntrustStatus = entrustInfo.EntrustStatus;
            this.EntrustTime = entrustInfo.EntrustTime;
            this.EntrustBS = entrustInfo.EntrustBS;
            this.BusinessAmount = entrustInfo.BusinessAmount;
            this.WithdrawAmount = entrustInfo.WithdrawAmount;
        }

        /// <summary>
        /// 更新委托信息
        /// </summary>
        /// <param name="entrustInfo">委托信息</param>
        public void Update(IEntrustQryResponse entrustInfo)
        {
            // Nothing checks that entrustInfo has this record's EntrustNo, so the caller must pass
            // the response for the same order. Fields not copied here stay as the constructor set
            // them.
            this.BusinessAmount = entrustInfo.BusinessAmount;
            this.WithdrawAmount = entrustInfo.WithdrawAmount;
            this.EntrustStatus = entrustInfo.EntrustStatus;
            this.EntrustTime = entrustInfo.EntrustTime;
        }
    }
}
