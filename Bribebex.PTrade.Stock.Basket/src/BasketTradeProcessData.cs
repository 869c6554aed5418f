/*
 * Tracks one basket trade run for display: the basket and direction, the components, entrust query
 * results and entrust responses, counts, balances, progress text and start and end times. Most
 * properties go through the BindableBase value store via GetValue and SetValue, keyed by a lambda
 * naming the property. BasketEntrustData, BasketKey, IsFinished, TradeDate and EntrustCount are
 * plain auto-properties that bypass it.
 */
using System.Collections.Generic;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket
{
    public class BasketTradeProcessData : BindableBase
    {
        public BasketTradeProcessData()
        {
            // The three list setters run here, so each list starts empty rather than unset;
            // BasketEntrustData is created as a plain property.
            BasketEntrustData = new BasketEntrustData();
            BasketComponentData = new List<BasketComponentInfo>();
            ProcessEntrustInfoData = new List<EntrustQryResponse>();
            EntrustResponseList = new List<EntrustResponse>();
        }

        /// <summary>
        /// 委托信息
        /// </summary>
        public BasketEntrustData BasketEntrustData { get; set; }

        /// <summary>
        /// 篮子组件信息
        /// </summary>
        public List<BasketComponentInfo> BasketComponentData
        {
            // Only assigning a new list passes through SetValue; adding to or removing from the
            // list returned here changes it in place without calling the setter.
            get { return GetValue<List<BasketComponentInfo>>(() => BasketComponentData); }
            set { SetValue<List<BasketComponentInfo>>(() => BasketComponentData, value); }
        }

        /// <summary>
        /// 过程信息
        /// </summary>
        public List<EntrustQryResponse> ProcessEntrustInfoData
        {
            // Kept apart from EntrustResponseList, which holds EntrustResponse objects rather than
            // query results.
            get { return GetValue<List<EntrustQryResponse>>(() => ProcessEntrustInfoData); }
            set { SetValue<List<EntrustQryResponse>>(() => ProcessEntrustInfoData, value); }
        }

        /// <summary>
        /// 委托过程响应包信息
        /// </summary>
        public List<EntrustResponse> EntrustResponseList
        {
            get { return GetValue<List<EntrustResponse>>(() => EntrustResponseList); }
            set { SetValue<List<EntrustResponse>>(() => EntrustResponseList, value); }
        }

        /// <summary>
        /// 交易号
        /// </summary>
        public int TradeNo
        {
            // TradeNo is an int, whereas BasketTradeNoInfo keeps a string TradeNoKey alongside its
            // int index.
            get { return GetValue<int>(() => TradeNo); }
            set { SetValue<int>(() => TradeNo, value); }
        }

        /// <summary>
        /// 篮子名称
        /// </summary>
        public string BasketName
        {
            get { return GetValue<string>(() => BasketName); }
            set { SetValue<string>(() => BasketName, value); }
        }

        /// <summary>
        /// 篮子Key
        /// </summary>
        public string BasketKey { get; set; }

        /// <summary>
        /// 委托方向
        /// </summary>
        public char EntrustBs
        {
            // Direction is a single char here, while BasketTradePramInfo keeps EntrustBsType as a
            // string.
            get { return GetValue<char>(() => EntrustBs); }
            set { SetValue<char>(() => EntrustBs, value); }
        }

        /// <summary>
        /// 委托类型
        /// </summary>
        public string EntrustType
        {
            get { return GetValue<string>(() => EntrustType); }
            set { SetValue<string>(() => EntrustType, value); }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public double EntrustAmount
        {
            // Amount is a double, matching EntrustAmount in BasketTradePramInfo.
            get { return GetValue<double>(() => EntrustAmount); }
            set { SetValue<double>(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 进度条信息
        /// </summary>
        public string Schedule
        {
            // Progress is kept as text rather than a number.
            get { return GetValue<string>(() => Schedule); }
            set { SetValue<string>(() => Schedule, value); }
        }

        /// <summary>
        /// 买入余额
        /// </summary>
        public double BuyBalance
        {
            // Buy and sell balances are separate doubles; nothing in this class derives one from
            // the other or from the components.
            get { return GetValue<double>(() => BuyBalance); }
            set { SetValue<double>(() => BuyBalance, value); }
        }

        /// <summary>
        /// 卖出余额
        /// </summary>
        public double SellBalance
        {
            get { return GetValue<double>(() => SellBalance); }
            set { SetValue<double>(() => SellBalance, value); }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartDate
        {
            // Start and end times are strings, unlike the int TradeDate.
            get { return GetValue<string>(() => StartDate); }
            set { SetValue<string>(() => StartDate, value); }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndDate
        {
            get { return GetValue<string>(() => EndDate); }
            set { SetValue<string>(() => EndDate, value); }
        }

        /// <summary>
        /// 成交个数
        /// </summary>
        public int DealCount
        {
            // DealCount goes through the value store, while EntrustCount is a plain auto-property.
            get { return GetValue<int>(() => DealCount); }
            set { SetValue<int>(() => DealCount, value); }
        }

        /// <summary>
        /// 交易完成
        /// </summary>
        public bool IsFinished { get; set; }

        /// <summary>
        /// 交易日期
        /// </summary>
        public int TradeDate { get; set; }

        /// <summary>
        ///委托个数
        /// </summary>
        public int EntrustCount { get; set; } 




    }
}
