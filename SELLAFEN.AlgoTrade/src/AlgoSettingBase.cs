/*
 * Base setting for algorithmic trades that keeps its values through the GetValue and SetValue
 * calls of Setting. It holds a start and end time with min and max bounds, the limit price mode,
 * form, amount and price, a trading flag, and a CompRef choice with a list of CompRefInfo items.
 * CompRefInfo pairs a CompRefType key with a string value and serves as the item type of
 * CompRefList.
 */
using System;
using System.Collections.Generic;

namespace SELLAFEN.AlgoTrade
{
    public class AlgoSettingBase : Setting
    {
        /// <summary>
        /// 业务开始时间
        /// </summary>
        public DateTime StartTime
        {
            // Each property reads and writes its value through the base class by the property's
            // name expression, with no checks here, so StartTime is not kept before EndTime or
            // within MinTime and MaxTime.
            get{ return this.GetValue(() => StartTime); }
            set{ this.SetValue(() => StartTime, value); }
        }

        /// <summary>
        /// 业务结束时间
        /// </summary>
        public DateTime EndTime
        {
            get{ return this.GetValue(() => EndTime); }
            set{ this.SetValue(() => EndTime, value); }
        }

        /// <summary>
        /// 最小日期
        /// </summary>
        public DateTime MinTime
        {
            get { return this.GetValue(() => MinTime); }
            set { this.SetValue(() => MinTime, value); }
        }


        /// <summary>
        /// 最大日期
        /// </summary>
        public DateTime MaxTime
        {
            get { return this.GetValue(() => MaxTime); }
            set { this.SetValue(() => MaxTime, value); }
        }

        /// <summary>
        /// 限价方式
        /// </summary>
        public RelativeLimitPriceType RelativeLimitPrice
        {
            get{ return this.GetValue(() => RelativeLimitPrice); }
            set{ this.SetValue(() => RelativeLimitPrice, value); }
        }

        public LimitFormType LimitForm
        {
            get{ return this.GetValue(() => LimitForm); }
            set{ this.SetValue(() => LimitForm, value); }
        }

        public double LimitAmount
        {
            get{ return this.GetValue(() => LimitAmount); }
            set{ this.SetValue(() => LimitAmount, value); }
        }

        public double LimitPrice
        {
            get{ return this.GetValue(() => LimitPrice); }
            set{ this.SetValue(() => LimitPrice, value); }
        }

        /// <summary>
        ///交易中状态
        /// </summary>
        public bool TransactionStatus
        {
            get{ return this.GetValue(() => TransactionStatus); }
            set{ this.SetValue(() => TransactionStatus, value); }
        }

        public CompRefType CompRef
        {
            get { return this.GetValue(() => CompRef); }
            set { this.SetValue(() => CompRef, value); }
        }

        public List<CompRefInfo> CompRefList
        {
            get { return this.GetValue(() => CompRefList); }
            set { this.SetValue(() => CompRefList, value); }        
        }


    }

    public class CompRefInfo
    {
        /// <summary>
        /// Key holds the enum value and Value a string for it; nothing here ties an item to the
        /// current CompRef.
        /// </summary>
        public CompRefType Key { get; set; }

        public string Value { get; set; }
    }
}
