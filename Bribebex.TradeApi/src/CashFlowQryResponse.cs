/*
 * Holds one cash-flow query row: integer init, business date and time, fund account, entrust
 * number, money type, the amount in OccurBalance, a payment way code and name, and a remark. Every
 * property except PositionStr reads and writes through the inherited GetValue and SetValue, with a
 * lambda naming that same property. PositionStr alone is a plain auto-property.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class CashFlowQryResponse : BindableBase, IResponse
    {
        public int InitDate
        {
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }
        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }
        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }
        public int BusinessDate
        {
            get { return GetValue(() => BusinessDate); }
            set { SetValue(() => BusinessDate, value); }
        }
        public int BusinessTime
        {
            get { return GetValue(() => BusinessTime); }
            set { SetValue(() => BusinessTime, value); }
        }
        public string MoneyType
        {
            get { return GetValue(() => MoneyType); }
            set { SetValue(() => MoneyType, value); }
        }
        public double OccurBalance
        {
            get { return GetValue(() => OccurBalance); }
            set { SetValue(() => OccurBalance, value); }
        }
        public string PayWay
        {
            get { return GetValue(() => PayWay); }
            set { SetValue(() => PayWay, value); }
        }
        public string PayWayName
        {
            get { return GetValue(() => PayWayName); }
            set { SetValue(() => PayWayName, value); }
        }
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }

        /// <summary>
        /// As an auto-property, PositionStr stores its own value and never passes through SetValue,
        /// unlike every other property in this class.
        /// </summary>
        public string PositionStr { get; set; }
    }

}
