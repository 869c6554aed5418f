/*
 * Tracks profit for one day-trade position that starts from a single deal. Merge adds further
 * deals to the open totals, Hedge offsets a deal against the remaining position, and
 * UpdateLastPrice revalues what remains. Each path recomputes in a fixed order. UpdatePositionData
 * scales the open balance and fare by the share still held, UpdatePositionIncome marks that share
 * to LastPrice, and UpdateIncome sums hedged and held results. Every value is a bindable property,
 * so each recomputed figure raises its own change notification.
 */
using QUABERIX.Adapter.Quote;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core {
    public class DayTradeIncomeDetailInfo : BindableBase {
        /// <summary>
        /// The whole deal amount starts as the open position. LastPrice is still 0 at this point,
        /// so the position income computed here uses a zero price until UpdateLastPrice is called.
        /// </summary>
        public static DayTradeIncomeDetailInfo CreateDayTradeIncomeDetailInfo(IDealQryResponse deal) {
            var info = new DayTradeIncomeDetailInfo {
                BusinessId = deal.BusinessId,
                EntrustNo = deal.EntrustNo,
                StockCode = deal.StockCode,
                StockName = deal.StockName,
                ExchangeType = deal.ExchangeType,
                EntrustBS = deal.EntrustBS,
                OpenAmount = deal.BusinessAmount,
                OpenPrice = deal.BusinessPrice,
                OpenBalance = deal.BusinessBalance,
                OpenFare = deal.BusinessFare,
                PositionAmount = deal.BusinessAmount
            };
            info.UpdatePositionData();
            info.UpdateIncome();
            return info;
        }

        /// <summary>
        /// Gross income is (OpenPrice − other price) × amount × IncomeSign. For example, opening at
        /// 10 and hedging at 11 for 100 shares with EntrustBS '1' gives (10 − 11) × 100 × −1 = 100.
        /// </summary>
        private int IncomeSign => EntrustBS == '1' ? -1 : 1;

        /// <summary>
        /// This is the flag opposite to EntrustBS. It is passed to the fare calculation for the
        /// remaining position valued at market.
        /// </summary>
        private char DropBS => EntrustBS == '1' ? '2' : '1';


        /// <summary>
        /// Set to true by UpdatePositionData when PositionAmount reaches 0, and reset to false by
        /// Merge.
        /// </summary>
        public bool Completed {
            get { return GetValue(() => Completed); }
            set { SetValue(() => Completed, value); }
        }

        public string EntrustNo {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }

        public string BusinessId {
            get { return GetValue(() => BusinessId); }
            set { SetValue(() => BusinessId, value); }
        }

        public string StockCode {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public string ExchangeType {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        public string StockName {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        public double LastPrice {
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }

        public char EntrustBS {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        public int OpenAmount {
            get { return GetValue(() => OpenAmount); }
            set { SetValue(() => OpenAmount, value); }
        }

        public double OpenPrice {
            get { return GetValue(() => OpenPrice); }
            set { SetValue(() => OpenPrice, value); }
        }

        public double OpenBalance {
            get { return GetValue(() => OpenBalance); }
            set { SetValue(() => OpenBalance, value); }
        }

        public double OpenFare {
            get { return GetValue(() => OpenFare); }
            set { SetValue(() => OpenFare, value); }
        }

        /// <summary>
        /// The Subtract properties are running totals of what Hedge has offset; they only ever
        /// grow.
        /// </summary>
        public int SubtractAmount {
            get { return GetValue(() => SubtractAmount); }
            set { SetValue(() => SubtractAmount, value); }
        }

        public double SubtractBalance {
            get { return GetValue(() => SubtractBalance); }
            set { SetValue(() => SubtractBalance, value); }
        }

        public double SubtractPrice {
            get { return GetValue(() => SubtractPrice); }
            set { SetValue(() => SubtractPrice, value); }
        }

        public double SubtractFare {
            get { return GetValue(() => SubtractFare); }
            set { SetValue(() => SubtractFare, value); }
        }

        public double SubtractGrossIncome {
            get { return GetValue(() => SubtractGrossIncome); }
            set { SetValue(() => SubtractGrossIncome, value); }
        }

        public double SubtractIncome {
            get { return GetValue(() => SubtractIncome); }
            set { SetValue(() => SubtractIncome, value); }
        }

        /// <summary>
        /// The Position properties describe the unhedged remainder. Apart from PositionAmount,
        /// UpdatePositionData and UpdatePositionIncome derive them.
        /// </summary>
        public int PositionAmount {
            get { return GetValue(() => PositionAmount); }
            set { SetValue(() => PositionAmount, value); }
        }

        public double PositionBalance {
            get { return GetValue(() => PositionBalance); }
            set { SetValue(() => PositionBalance, value); }
        }

        public double PositionPrice {
            get { return GetValue(() => PositionPrice); }
            set { SetValue(() => PositionPrice, value); }
        }

        public double PositionFare {
            get { return GetValue(() => PositionFare); }
            set { SetValue(() => PositionFare, value); }
        }

        public double PositionGrossIncome {
            get { return GetValue(() => PositionGrossIncome); }
            set { SetValue(() => PositionGrossIncome, value); }
        }

        public double PositionMarketValue {
            get { return GetValue(() => PositionMarketValue); }
            set { SetValue(() => PositionMarketValue, value); }
        }

        public double PositionMarketFare {
            get { return GetValue(() => PositionMarketFare); }
            set { SetValue(() => PositionMarketFare, value); }
        }

        public double PositionIncome {
            get { return GetValue(() => PositionIncome); }
            set { SetValue(() => PositionIncome, value); }
        }

        public double Fare {
            get { return GetValue(() => Fare); }
            set { SetValue(() => Fare, value); }
        }

        public double Income {
            get { return GetValue(() => Income); }
            set { SetValue(() => Income, value); }
        }

        /// <summary>
        /// Only the position income and the totals depend on price; the open and hedged figures
        /// stay as they are.
        /// </summary>
        public void UpdateLastPrice(double value) {
            LastPrice = value;
            UpdatePositionIncome();
            UpdateIncome();
        }

        /// <summary>
        /// Offsets at most PositionAmount shares of the deal and charges only the used share of its
        /// balance and fare. For example, with 100 shares held and a deal of 300 shares, balance
        /// 3300 and fare 3, the amount is 100 and percent is 1/3, so 1100 and 1 are added to the
        /// subtract totals.
        /// </summary>
        public void Hedge(IDealQryResponse info) {
            var amount = info.BusinessAmount > PositionAmount ? PositionAmount : info.BusinessAmount;
            var percent = (double) amount / info.BusinessAmount;
            PositionAmount -= amount;
            UpdatePositionData();
            SubtractAmount += amount;
            SubtractBalance += info.BusinessBalance * percent;
            SubtractPrice = SubtractBalance / SubtractAmount;
            SubtractFare += info.BusinessFare * percent;
            SubtractGrossIncome += IncomeSign * (OpenPrice - info.BusinessPrice) * amount;
            // OpenFare − PositionFare is the part of the opening fare that belongs to the hedged
            // shares.
            SubtractIncome = SubtractGrossIncome - SubtractFare - (OpenFare - PositionFare);
            UpdateIncome();
            // The caller's deal is reduced in place, leaving 200 shares, 2200 and 2 in the example
            // for matching against other positions.
            info.BusinessAmount -= amount;
            info.BusinessBalance -= info.BusinessBalance * percent;
            info.BusinessFare -= info.BusinessFare * percent;
        }

        /// <summary>
        /// OpenPrice becomes a weighted average. For example, 100 shares costing 1000 merged with
        /// 100 costing 1200 gives 2200 / 200 = 11.
        /// </summary>
        public void Merge(IDealQryResponse info) {
            Completed = false;
            OpenAmount += info.BusinessAmount;
            OpenBalance += info.BusinessBalance;
            OpenPrice = OpenBalance / OpenAmount;
            OpenFare += info.BusinessFare;
            PositionAmount += info.BusinessAmount;
            UpdatePositionData();
            UpdateIncome();
        }

        /// <summary>
        /// Splits the open balance and fare in proportion to the shares held. For example, with
        /// open 200, balance 2200, fare 2 and position 50, percent is 0.25, giving balance 550,
        /// price 11 and fare 0.5.
        /// </summary>
        private void UpdatePositionData() {
            if (PositionAmount != 0) {
                var percent = (double) PositionAmount / OpenAmount;
                PositionBalance = OpenBalance * percent;
                PositionPrice = PositionBalance / PositionAmount;
                PositionFare = OpenFare * percent;
            }
            else {
                Completed = true;
                PositionBalance = 0;
                PositionPrice = 0;
                PositionFare = 0;
            }
            UpdatePositionIncome();
        }

        private void UpdatePositionIncome() {
            PositionGrossIncome = (OpenPrice - LastPrice) * PositionAmount * IncomeSign;
            PositionMarketValue = PositionAmount * LastPrice;
            // The fare lookup is skipped when the market value is 0, for example when nothing is
            // held or no price is set.
            PositionMarketFare = PositionMarketValue == 0 ? 0 : DayTradeHelper.CalculBusinessFare(StockCode, ExchangeType, DropBS, PositionMarketValue);
            PositionIncome = PositionGrossIncome - PositionMarketFare - PositionFare;
        }

        private void UpdateIncome() {
            // Fare adds the opening fare, the fares of hedged deals, and an estimated fare for the
            // remainder at market value.
            Fare = OpenFare + SubtractFare + PositionMarketFare;
            Income = SubtractGrossIncome + PositionGrossIncome - Fare;
        }
    }
}
