/*
 * Holds one basket component's state for a bindable view and for ordering: code, name, market,
 * weights, amounts, prices, fill figures, status strings, holdings and the keys of its orders.
 * Most properties read and write through the BindableBase GetValue/SetValue pair, keyed by a
 * lambda naming the property, so their storage and the effect of a set belong to the base class.
 * EntrustNo, EntrustStatus and EntrustPriceBase use private fields instead.
 * CalculateEntrustAmount, LastRequestId, LastEntrustNo, Snapshot and ComponentEntrustNos are
 * auto-properties, so setting any of these bypasses SetValue.
 */
using System;
using System.Collections.Generic;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Stock.Basket
{
    public partial class BasketComponentInfo:BindableBase
    {
        #region 构造函数

        /// <summary>
        /// Sets nothing, so the field-backed and auto-backed members keep their type defaults:
        /// EntrustNo, LastEntrustNo, Snapshot and ComponentEntrustNos are null, and LastRequestId
        /// is 0.
        /// </summary>
        public BasketComponentInfo()
        { 
        
        }


        /// <summary>
        /// Assigns the six arguments through the property setters in parameter order, so each
        /// passes through SetValue, and AbsoluteWeight receives its three-decimal rounding
        /// delegate. The parameters share the property names, which is why each target is written
        /// with this. Every other member stays as the parameterless constructor leaves it.
        /// </summary>
        public BasketComponentInfo(
            string ComponentCode,
            string ComponentName,
            int EntrustAmount,
            string ComponentMarket,
            int RelativeWeight,
            double AbsoluteWeight) {
            this.ComponentCode = ComponentCode;
            this.ComponentName = ComponentName;
            this.EntrustAmount = EntrustAmount;
            this.ComponentMarket = ComponentMarket;
            this.RelativeWeight = RelativeWeight;
            this.AbsoluteWeight = AbsoluteWeight;
        }
        #endregion

        /*周转成分股Bean*/
        /// <summary>
        /// 复选框是否选中
        /// </summary>
        public bool IsChecked
        {
            // The lambda names this property for the base class. Every wrapped property below
            // repeats the pattern with its own name, so an accessor copied to a new property needs
            // its lambda changed as well.
            get { return GetValue<bool>(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 成分股代码
        /// </summary>
        public string ComponentCode
        {
            get { return GetValue<string>(() => ComponentCode); }
            set { SetValue(() => ComponentCode, value); }
        }

        /// <summary>
        /// 成分股名称
        /// </summary>
        public string ComponentName
        {
            get { return GetValue<string>(() => ComponentName); }
            set { SetValue(() => ComponentName, value); }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount
        {
            get { return GetValue<int>(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 零股数量
        /// </summary>
        public int OddLotAmount
        {
            get { return GetValue<int>(() => OddLotAmount); }
            set { SetValue(() => OddLotAmount, value); }
        }


        /// <summary>
        /// 成交数量
        /// </summary>
        public int DealAmount
        {
            get { return GetValue<int>(() => DealAmount); }
            set { SetValue(() => DealAmount, value); }
        }


        /// <summary>
        /// 待报数量
        /// </summary>
        public int WaitAmount
        {
            get { return GetValue<int>(() => WaitAmount); }
            set { SetValue(() => WaitAmount, value); }
        }

        /// <summary>
        /// 委托价格类型
        /// </summary>
        public string EntrustPriceType
        {
            get { return GetValue<string>(() => EntrustPriceType); }
            set { SetValue(() => EntrustPriceType, value); }
        }

        /// <summary>
        /// 委托价格（实际使用的价格）
        /// </summary>
        public double EntrustPrice
        {
            get { return GetValue<double>(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        /*委托价格区间(市价委托用)*/
        public double EntrustPriceInterval
        {
            get { return GetValue<double>(() => EntrustPriceInterval); }
            set { SetValue(() => EntrustPriceInterval, value); }
        }

        /*价格小数位数*/
        public int PricePrecision
        {
            get { return GetValue<int>(() => PricePrecision); }
            set { SetValue(() => PricePrecision, value); }
        }

        /*委托时间(时分秒)*/
        public int EntrustTime
        {
            get { return GetValue<int>(() => EntrustTime); }
            set { SetValue(() => EntrustTime, value); }
        }

        /// <summary>
        /// 涨跌幅
        /// </summary>
        public double ChangePct
        {
            get { return GetValue<double>(() => ChangePct); }
            set { SetValue(() => ChangePct, value); }
        }

        /*完成度*/
        public double Complete
        {
            get { return GetValue<double>(() => Complete); }
            set { SetValue(() => Complete, value); }
        }


        /*是否完成度*/
        public bool IsComplete
        {
            // Stored separately from Complete. Setting Complete does not change IsComplete in this
            // class, so whoever updates one must update the other.
            get { return GetValue<bool>(() => IsComplete); }
            set { SetValue(() => IsComplete, value); }
        }

        /// <summary>
        /// 状态(已报、已成、部分成、已撤、部撤、废单、错单)
        /// </summary>
        public string Status
        {
            // A free string. Nothing here limits it to the states listed in the summary, and
            // TradeStatus below is unconstrained in the same way.
            get { return GetValue<string>(() => Status); }
            set { SetValue(() => Status, value); }
        }

        /// <summary>
        /// 交易状态(当前、已完成、失败、完成中)
        /// </summary>
        public string TradeStatus
        {
            get { return GetValue<string>(() => TradeStatus); }
            set { SetValue(() => TradeStatus, value); }
        }

        /*股份余额*/
        public int HoldAmount
        {
            get { return GetValue<int>(() => HoldAmount); }
            set { SetValue(() => HoldAmount, value); }
        }


        /*可卖余额*/
        public int EnableAmount
        {
            get { return GetValue<int>(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }

        /*数量权重*/
        public int AmountWeight
        {
            // AmountWeight is an int and BalanceWeight is a double. Neither is derived from the
            // other or from the weights further down.
            get { return GetValue<int>(() => AmountWeight); }
            set { SetValue(() => AmountWeight, value); }
        }

        /*平衡系数*/
        public double BalanceWeight
        {
            get { return GetValue<double>(() => BalanceWeight); }
            set { SetValue(() => BalanceWeight, value); }
        }

        public char EntrustBs
        {
            get { return GetValue<char>(() => EntrustBs); }
            set { SetValue(() => EntrustBs, value); }
        }

        public BasketEntrustType BasketEntrustType
        {
            get { return GetValue<BasketEntrustType>(() => BasketEntrustType); }
            set { SetValue(() => BasketEntrustType, value); }
        }

        public bool IsCashGroupProp
        {
            get { return GetValue<bool>(() => IsCashGroupProp); }
            set { SetValue(() => IsCashGroupProp, value); }
        }

        public string ComponentMarket
        {
            get { return GetValue<string>(() => ComponentMarket); }
            set { SetValue(() => ComponentMarket, value); }
        }

        public double PreClose
        {
            get { return GetValue<double>(() => PreClose); }
            set { SetValue(() => PreClose, value); }
        }

        public int RelativeWeight
        {
            // RelativeWeight is a whole number, while AbsoluteWeight is a double with a rounding
            // delegate. The constructor sets the two independently, and nothing here keeps them
            // consistent.
            get { return GetValue<int>(() => RelativeWeight); }
            set { SetValue(() => RelativeWeight, value); }
        }

        /// <summary>
        /// 绝对权重
        /// </summary>
        public double AbsoluteWeight
        {
            get { return GetValue<double>(() => AbsoluteWeight); }
            set {
                // The third argument is a delegate that rounds the incoming value to three
                // decimals; for example, 0.123456 gives 0.123. Math.Round with no mode rounds
                // midpoints to even, so values exactly halfway between steps are rounded toward
                // the even digit. How SetValue applies the delegate is up to the base class.
                SetValue(() => AbsoluteWeight, value, () => Math.Round(value, 3));
            }
        }

        /// <summary>
        /// This field and the next two back their properties directly, so unlike the properties
        /// above, a set here never passes through SetValue.
        /// </summary>
        string mStrEntrustNo;

        public string EntrustNo
        {
            get { return mStrEntrustNo; }
            set { mStrEntrustNo = value; }
        }

        char mStrEntrustStatus;

        public char EntrustStatus
        {
            // Held as a single char, with a default of '\0' until assigned.
            get { return mStrEntrustStatus; }
            set { mStrEntrustStatus = value; }
        }

        double mDouEntrustPriceBase;

        public double EntrustPriceBase
        {
            get { return mDouEntrustPriceBase; }
            set { mDouEntrustPriceBase = value; }
        }

        /// <summary>
        /// Wrapped by SetValue, unlike EntrustNo. The two are separate stores, so setting one
        /// leaves the other unchanged.
        /// </summary>
        public string EntrustNoString
        {
            get { return GetValue<String>(() => EntrustNoString); }
            set { SetValue(() => EntrustNoString, value); }
        }

        /// <summary>
        /// 行情编码
        /// </summary>
        public string QuoteNo
        {
            get { return GetValue<string>(() => QuoteNo); }
            set { SetValue(() => QuoteNo, value); }
        }
        /// <summary>
        /// 委托类型
        /// </summary>
        public string EntrustType
        {
            get { return GetValue<string>(() => EntrustType); }
            set { SetValue(() => EntrustType, value); }
        }

        /// <summary>
        /// 成交标识
        /// </summary>
        public string DealFlag
        {
            get { return GetValue<string>(() => DealFlag); }
            set { SetValue(() => DealFlag, value); }
        }

        /// <summary>
        /// 委托错误信息
        /// </summary>
        public string EntrustErrInfo
        {
            get { return GetValue<string>(() => EntrustErrInfo); }
            set { SetValue(() => EntrustErrInfo, value); }
        }

        /// <summary>
        /// 成交数量
        /// </summary>
        public int BusinessAmount
        {
            get { return GetValue<int>(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        /// <summary>
        /// 成交价格
        /// </summary>
        public double BusinessPrice
        {
            get { return GetValue<double>(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }

        /// <summary>
        /// 计算委托数量
        /// </summary>
        public int CalculateEntrustAmount { get; set; }

        
        /// <summary>
        /// A plain auto-property outside SetValue. It reads 0 until assigned, and neither
        /// constructor sets it.
        /// </summary>
        public int LastRequestId { get; set; }//最近一次委托使用的ID;

        /// <summary>
        /// Null until assigned. It is independent of both EntrustNo and EntrustNoString, so
        /// recording a new order number in one does not update the others.
        /// </summary>
        public string LastEntrustNo { get; set; }//最近一次委托使用的委托编号;

        /// <summary>
        /// An auto-property outside SetValue. It is null until a QuoteSnapshot is assigned, because
        /// neither constructor creates one.
        /// </summary>
        public QuoteSnapshot Snapshot { get; set; }

        /// <summary>
        /// Neither constructor creates this list, so it is null until assigned. Code that adds
        /// BasketEntrustKey entries must assign a list first.
        /// </summary>
        public List<BasketEntrustKey> ComponentEntrustNos { get; set; }
    }
}
