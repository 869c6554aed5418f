/*
 * Bindable response describing one fund account on one date: its total assets at the start and end
 * of the period, the money paid in and out, and a net value. Each property reads and writes
 * through the base class's GetValue and SetValue, which are passed a lambda that points back at
 * the property itself, so no field is declared here. Nothing in the class derives NetValue from
 * the asset or transfer figures. It holds whatever value is assigned, and the class has no logic
 * of its own.
 */
using System.Linq.Expressions;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class NetValueQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 资金账户
        /// </summary>
        public string FundAccount { get => GetValue(() => FundAccount); set => SetValue(() => FundAccount, value); }

        /// <summary>
        /// 日期
        /// </summary>
        public int InitDate { get => GetValue(() => InitDate); set => SetValue(() => InitDate, value); }

        /// <summary>
        /// 期初总资产
        /// </summary>
        public double BeginTotalAsset { get => GetValue(() => BeginTotalAsset); set => SetValue(() => BeginTotalAsset, value); }

        /// <summary>
        /// 期末总资产
        /// </summary>
        public double EndTotalAsset { get => GetValue(() => EndTotalAsset); set => SetValue(() => EndTotalAsset, value); }

        /// <summary>
        /// 入金金额
        /// </summary>
        public double InBalance { get => GetValue(() => InBalance); set => SetValue(() => InBalance, value); }

        /// <summary>
        /// 出金金额
        /// </summary>
        public double OutBalance { get => GetValue(() => OutBalance); set => SetValue(() => OutBalance, value); }

        /// <summary>
        /// 净值
        /// </summary>
        public double NetValue { get => GetValue(() => NetValue); set => SetValue(() => NetValue, value); }
    }
}
