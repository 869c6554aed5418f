/*
 * Holds one record of historical day-trade strategy income data, again as typed properties whose
 * get and set go through the inherited GetValue and SetValue with a lambda naming the property, so
 * no fields are declared here. Unlike DayTradeStrategyFloatIncomeQryResponse, it carries a scheme
 * status, a validity date, a start and end time, cumulative totals and strategy settings, and it
 * types ReportAmount as double rather than int. It implements IResponse and contains no logic. The
 * properties are independent and may be set in any order.
 */
using System;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class DayTradeStrategyHisFloatIncomeQryResponse : BindableBase, IResponse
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

        public string SchemeNo
        {
            get { return GetValue(() => SchemeNo); }
            set { SetValue(() => SchemeNo, value); }
        }

        public string SchemeName
        {
            get { return GetValue(() => SchemeName); }
            set { SetValue(() => SchemeName, value); }
        }

        /// <summary>
        /// SchemeStatus is a single char code, and the class accepts any char without validation.
        /// </summary>
        public char SchemeStatus
        {
            get { return GetValue(() => SchemeStatus); }
            set { SetValue(() => SchemeStatus, value); }
        }

        public string StrategyName
        {
            get { return GetValue(() => StrategyName); }
            set { SetValue(() => StrategyName, value); }
        }

        /// <summary>
        /// TrimTime and ValidDate are int, while StartTime and EndTime below are strings, so
        /// comparing them needs a conversion that this class does not provide.
        /// </summary>
        public int TrimTime
        {
            get { return GetValue(() => TrimTime); }
            set { SetValue(() => TrimTime, value); }
        }

        public int ValidDate
        {
            get { return GetValue(() => ValidDate); }
            set { SetValue(() => ValidDate, value); }
        }

        public double TodayFare
        {
            get { return GetValue(() => TodayFare); }
            set { SetValue(() => TodayFare, value); }
        }

        public double TodayIncome
        {
            get { return GetValue(() => TodayIncome); }
            set { SetValue(() => TodayIncome, value); }
        }

        public double BuyBalance
        {
            get { return GetValue(() => BuyBalance); }
            set { SetValue(() => BuyBalance, value); }
        }

        public double SellBalance
        {
            get { return GetValue(() => SellBalance); }
            set { SetValue(() => SellBalance, value); }
        }

        /// <summary>
        /// Totals are stored as set. NetBuyBalance is not derived from TotalBuyBalance minus
        /// TotalSellBalance, and TotalIncomeBalance is not derived from the other balances or from
        /// TotalFare.
        /// </summary>
        public double TotalBuyBalance
        {
            get { return GetValue(() => TotalBuyBalance); }
            set { SetValue(() => TotalBuyBalance, value); }
        }

        public double TotalSellBalance
        {
            get { return GetValue(() => TotalSellBalance); }
            set { SetValue(() => TotalSellBalance, value); }
        }

        public double NetBuyBalance
        {
            get { return GetValue(() => NetBuyBalance); }
            set { SetValue(() => NetBuyBalance, value); }
        }

        public double TotalIncomeBalance
        {
            get { return GetValue(() => TotalIncomeBalance); }
            set { SetValue(() => TotalIncomeBalance, value); }
        }

        public double TotalFare
        {
            get { return GetValue(() => TotalFare); }
            set { SetValue(() => TotalFare, value); }
        }

        public string PositionStr
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }

        /// <summary>
        /// StrategyParam is kept as a single string, and nothing here parses it.
        /// </summary>
        public string StrategyParam
        {
            get { return GetValue(() => StrategyParam); }
            set { SetValue(() => StrategyParam, value); }
        }

        public string Progress
        {
            get { return GetValue(() => Progress); }
            set { SetValue(() => Progress, value); }
        }

        /// <summary>
        /// DealAmount and ReportAmount are both double here, so they can carry fractions that the
        /// int ReportAmount in DayTradeStrategyFloatIncomeQryResponse cannot hold.
        /// </summary>
        public double DealAmount
        {
            get { return GetValue(() => DealAmount); }
            set { SetValue(() => DealAmount, value); }
        }

        public double ReportAmount
        {
            get { return GetValue(() => ReportAmount); }
            set { SetValue(() => ReportAmount, value); }
        }

        /// <summary>
        /// These two settings are strings rather than bool, so any text is accepted and the class
        /// gives no meaning to particular values.
        /// </summary>
        public string StopSellingWhileBuyOverflow
        {
            get { return GetValue(() => StopSellingWhileBuyOverflow); }
            set { SetValue(() => StopSellingWhileBuyOverflow, value); }
        }

        public string CancelOverflowOrderAfterClearTime
        {
            get { return GetValue(() => CancelOverflowOrderAfterClearTime); }
            set { SetValue(() => CancelOverflowOrderAfterClearTime, value); }
        }

        public string StartTime
        {
            get { return GetValue(() => StartTime); }
            set { SetValue(() => StartTime, value); }
        }

        public string EndTime
        {
            get { return GetValue(() => EndTime); }
            set { SetValue(() => EndTime, value); }
        }
    }
}
