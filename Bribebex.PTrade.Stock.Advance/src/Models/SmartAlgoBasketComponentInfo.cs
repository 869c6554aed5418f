/*
 * Models one security row inside a smart-algo basket as a bindable object. Equals and GetHashCode
 * compare only the security code, market and trade scene, so rows that differ in basket, amounts,
 * status or check state still count as the same row. Changing the check state through IsChecked
 * reaches ComponentCheckChanged subscribers, while SetChecked changes the same value by a path
 * that does not.
 */
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class SmartAlgoBasketComponentInfo : BindableBase
    {
        /// <summary>
        /// Raised with no arguments, so listeners must read IsChecked themselves to learn the new
        /// state.
        /// </summary>
        public event Action ComponentCheckChanged;

        /// <summary>
        /// BasketID
        /// </summary> 
        public string BasketID { get; set; }

        /// <summary>
        /// 交易模式
        /// </summary>
        public TradeScene TradeSceneMode
        {
            get { return GetValue(() => TradeSceneMode); }
            set { SetValue(() => TradeSceneMode, value); }
        }

        /// <summary>
        /// 是否勾选
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            // Passing FireComponentCheckChanged to SetValue as a callback is what links the check
            // box to ComponentCheckChanged.
            set { SetValue(() => IsChecked, value, this.FireComponentCheckChanged); }
        }

        /// <summary>
        /// 与IsChecked同值，设置时不触发勾选变更事件
        /// </summary>
        public bool SetChecked
        {
            get { return this.IsChecked; }
            // Uses the IsChecked key, so both properties share one stored value.
            set { SetValue(() => IsChecked, value); }
        }


        /// <summary>
        /// 标的证券代码
        /// </summary>
        public string ComponentCode
        {
            get { return GetValue(() => ComponentCode); }
            set { SetValue(() => ComponentCode, value); }
        }

        /// <summary>
        /// 标的证券名称
        /// </summary>
        public string ComponentName
        {
            get { return GetValue(() => ComponentName); }
            set { SetValue(() => ComponentName, value); }
        }

        /// <summary>
        /// 执行状态
        /// </summary>
        public string Status
        {
            get { return GetValue(() => Status); }
            set { SetValue(() => Status, value); }
        }

        /// <summary>
        /// 已成数量
        /// </summary>
        public int CurrentAmount
        {
            get { return GetValue(() => CurrentAmount); }
            set { SetValue(() => CurrentAmount, value); }
        }

        /// <summary>
        /// 申报数量
        /// </summary>
        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 买卖方向
        /// </summary>
        public SmartAlgoEntrustBs BasketEntrustBsInfo
        {
            get { return GetValue(() => BasketEntrustBsInfo); }
            set { SetValue(() => BasketEntrustBsInfo, value); }
        }
        public string ComponentMarket
        {
            get { return GetValue(() => ComponentMarket); }
            set { SetValue(() => ComponentMarket, value); }
        }
        /// <summary>
        /// Newtonsoft leaves this out of serialized JSON, so a deserialized row has a null Snapshot
        /// until one is assigned.
        /// </summary>
        [JsonIgnore]
        public QuoteSnapshot Snapshot { get; set; }

        public override int GetHashCode()
        {
            // Sums the same three fields that Equals compares, so ComponentCode and
            // ComponentMarket must be set before the row is hashed, for example as a dictionary
            // key.
            return ComponentCode.GetHashCode() + ComponentMarket.GetHashCode() + TradeSceneMode.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            // Requires the exact same runtime type, so a derived instance never equals a base one;
            // the strings then compare ordinally with ==.
            if (!obj.GetType().Equals(this.GetType())) { return false; }
            var diff = obj as SmartAlgoBasketComponentInfo;
            return diff.ComponentCode == this.ComponentCode && diff.ComponentMarket == this.ComponentMarket && diff.TradeSceneMode == this.TradeSceneMode;
        }
        private void FireComponentCheckChanged()
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a null invocation.
            var handle = ComponentCheckChanged;
            if (handle != null) { handle(); }
        }
    }
}
