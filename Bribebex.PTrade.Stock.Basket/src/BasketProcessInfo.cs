/*
 * Tracks one basket trade run for display, covering its identity, direction, amounts, start and
 * end times, errors, and a progress ratio. Most values live in the BindableBase GetValue/SetValue
 * store. BasketKey, HasError and ProcessErrorInfos are plain auto-properties outside that store,
 * and the error list is null until assigned. Schedule has no storage of its own and is computed
 * from CompleteCount and EntrustCount. For that reason, both count setters announce a Schedule
 * change after storing their value, which keeps bound progress displays current.
 */
using System;
using System.Collections.Generic;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket
{
    /// <summary>
    /// 一篮子交易进度
    /// </summary>
    public partial class BasketProcessInfo : BindableBase
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 编号
        /// </summary>
        public int TradeNo
        {
            get { return GetValue(() => TradeNo); }
            set { SetValue(() => TradeNo, value); }
        }

        /// <summary>
        /// 篮子名
        /// </summary>
        public string BasketName
        {
            get { return GetValue(() => BasketName); }
            set { SetValue(() => BasketName, value); }
        }

        /// <summary>
        /// 篮子编号
        /// </summary>
        public string BasketKey { get; set; }

        /// <summary>
        /// 交易方向
        /// </summary>
        public char EntrustBs
        {
            get { return GetValue(() => EntrustBs); }
            set { SetValue(() => EntrustBs, value); }
        }

        /// <summary>
        /// 交易类型
        /// </summary>
        public string EntrustType
        {
            get { return GetValue(() => EntrustType); }
            set { SetValue(() => EntrustType, value); }
        }

        /// <summary>
        /// 交易额
        /// </summary>
        public double EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 交易产品总个数
        /// </summary>
        public int EntrustCount
        {
            get { return GetValue(() => EntrustCount); }
            set 
            {
                SetValue(() => EntrustCount, value);
                // Schedule is raised by name because it is computed and has no setter to notify
                // for itself. Renaming Schedule means updating this string and the matching one in
                // CompleteCount.
                OnPropertyChanged("Schedule");              
            }
        }

        /// <summary>
        /// 已完成交易产品个数
        /// </summary>
        public int CompleteCount
        {
            get { return GetValue(() => CompleteCount); }
            set
            {
                SetValue(() => CompleteCount, value);
                OnPropertyChanged("Schedule");
            }
        }

        /// <summary>
        /// 一篮子交易进度
        /// </summary>
        public double Schedule
        {
            get
            {
                // Guards against division by zero, so a zero or negative total reports progress of
                // 0.
                if (EntrustCount > 0)
                {
                    // The cast forces floating-point division; integer division would give 0 until
                    // the run completes. For example, 7 of 12 gives 0.5833…, which rounds to
                    // 0.583. Nothing caps the result, so a CompleteCount above EntrustCount yields
                    // more than 1.
                    return Math.Round((double)CompleteCount / EntrustCount, 3);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// 买入总计金额
        /// </summary>
        public double BuyBalance
        {
            // Buy and sell totals are stored exactly as assigned; nothing here derives them from
            // the counts or from component trades.
            get { return GetValue(() => BuyBalance); }
            set { SetValue(() => BuyBalance, value); }
        }

 
        /// <summary>
        /// 卖出总额
        /// </summary>
        public double SellBalance
        {
            get { return GetValue(() => SellBalance); }
            set { SetValue(() => SellBalance, value); }
        }

        /// <summary>
        /// 交易开始时间;yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string BeginTime
        {
            // Start and end times are kept as text in the format named above, and nothing here
            // parses or checks them.
            get { return GetValue(() => BeginTime); }
            set { SetValue(() => BeginTime, value); }
        }

        /// <summary>
        /// 交易结束时间;yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string EndTime
        {
            get { return GetValue(() => EndTime); }
            set { SetValue(() => EndTime, value); }
        }

        /// <summary>
        /// 交易失败
        /// </summary>
        public bool HasError { get; set; }

        /// <summary>
        /// 交易失败信息
        /// </summary>
        public List<string> ProcessErrorInfos { get; set; }
    }
}
