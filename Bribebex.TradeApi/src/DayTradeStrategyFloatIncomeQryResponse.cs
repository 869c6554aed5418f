/*
 * Holds one record of day-trade strategy income data as a flat set of typed properties, with no
 * logic of its own. Each property sends its get and set through the inherited GetValue and
 * SetValue, passing a lambda that names that same property. As a result the class declares no
 * fields, and every value is held by the base class. It implements IResponse, so code written
 * against IResponse can receive it. No property reads another, so they can be filled in any order.
 */
using System;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class DayTradeStrategyFloatIncomeQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// InitDate, like CurrentDate further down, is a plain int, and nothing in this class
        /// checks its range or format.
        /// </summary>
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

        public int StrategyNo
        {
            get { return GetValue(() => StrategyNo); }
            set { SetValue(() => StrategyNo, value); }
        }

        public string StrategyName
        {
            get { return GetValue(() => StrategyName); }
            set { SetValue(() => StrategyName, value); }
        }

        public string SchemeNo
        {
            get { return GetValue(() => SchemeNo); }
            set { SetValue(() => SchemeNo, value); }
        }

        public string SchemeDetailNo
        {
            get { return GetValue(() => SchemeDetailNo); }
            set { SetValue(() => SchemeDetailNo, value); }
        }

        public string SchemeCode
        {
            get { return GetValue(() => SchemeCode); }
            set { SetValue(() => SchemeCode, value); }
        }

        /// <summary>
        /// IncomeBalance, FloatIncomeBalance and the other money values are stored exactly as set.
        /// None is recomputed from the buy, sell or fare figures, so they agree only if whatever
        /// fills the record makes them agree.
        /// </summary>
        public double IncomeBalance
        {
            get { return GetValue(() => IncomeBalance); }
            set { SetValue(() => IncomeBalance, value); }
        }

        public double FloatIncomeBalance
        {
            get { return GetValue(() => FloatIncomeBalance); }
            set { SetValue(() => FloatIncomeBalance, value); }
        }

        public double BuyBalance
        {
            get { return GetValue(() => BuyBalance); }
            set { SetValue(() => BuyBalance, value); }
        }

        /// <summary>
        /// Counts such as BuyAmount and SellAmount are int, while BusinessAmount further down is
        /// double. Copying between them needs a conversion, and casting a fractional BusinessAmount
        /// to int drops the fraction.
        /// </summary>
        public int BuyAmount
        {
            get { return GetValue(() => BuyAmount); }
            set { SetValue(() => BuyAmount, value); }
        }

        public double SellBalance
        {
            get { return GetValue(() => SellBalance); }
            set { SetValue(() => SellBalance, value); }
        }

        public int SellAmount
        {
            get { return GetValue(() => SellAmount); }
            set { SetValue(() => SellAmount, value); }
        }

        public double TodayFare
        {
            get { return GetValue(() => TodayFare); }
            set { SetValue(() => TodayFare, value); }
        }

        /// <summary>
        /// TodayIncome is stored separately from TodayFare and Businessfare, and no property here
        /// subtracts the fares from the income.
        /// </summary>
        public double TodayIncome
        {
            get { return GetValue(() => TodayIncome); }
            set { SetValue(() => TodayIncome, value); }
        }

        public double Businessfare
        {
            get { return GetValue(() => Businessfare); }
            set { SetValue(() => Businessfare, value); }
        }

        public string PositionStr
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }

        /// <summary>
        /// SchemeDetailStatus, like EntrustBS below, is a single char code, and the class accepts
        /// any char without validation.
        /// </summary>
        public char SchemeDetailStatus
        {
            get { return GetValue(() => SchemeDetailStatus); }
            set { SetValue(() => SchemeDetailStatus, value); }
        }

        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        public int ReportAmount
        {
            get { return GetValue(() => ReportAmount); }
            set { SetValue(() => ReportAmount, value); }
        }

        public int LeaveAmount
        {
            get { return GetValue(() => LeaveAmount); }
            set { SetValue(() => LeaveAmount, value); }
        }

        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }

        /// <summary>
        /// Progress and Remark are free strings, and no fixed set of values is enforced here.
        /// </summary>
        public string Progress
        {
            get { return GetValue(() => Progress); }
            set { SetValue(() => Progress, value); }
        }

        public double BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }
        /// <summary>
        /// These one-line properties follow the same pattern as those above. When adding or
        /// renaming one, keep the getter and setter lambdas pointing at the property itself,
        /// because that lambda is all GetValue and SetValue receive to tell which value is meant.
        /// </summary>
        public double CostBalance { get { return GetValue(() => CostBalance); } set { SetValue(() => CostBalance, value); } }
        public int CurrentDate { get { return GetValue(() => CurrentDate); } set { SetValue(() => CurrentDate, value); } }
        public double DynamicIncomeBalance { get { return GetValue(() => DynamicIncomeBalance); } set { SetValue(() => DynamicIncomeBalance, value); } }
        public int EnableAmount { get { return GetValue(() => EnableAmount); } set { SetValue(() => EnableAmount, value); } }
        public int StockAmount { get { return GetValue(() => StockAmount); } set { SetValue(() => StockAmount, value); } }
        public double StockBalance { get { return GetValue(() => StockBalance); } set { SetValue(() => StockBalance, value); } }
        public string StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }
    }
}
