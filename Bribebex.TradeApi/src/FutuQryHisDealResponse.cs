/*
 * Describes one historical fill of a futures order, covering its trade, account and money fields.
 * Every property reads and writes through the inherited GetValue and SetValue, passing a lambda
 * that refers to the property itself, so no backing fields appear here.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class FutuQryHisDealResponse : Response
    {
        /// <summary>
        /// The date is held as an int rather than a DateTime, so any formatting of it has to happen
        /// outside this class.
        /// </summary>
        public int InitDate { get => GetValue(() => InitDate); set => SetValue(() => InitDate, value); }
        public int SerialNo { get => GetValue(() => SerialNo); set => SetValue(() => SerialNo, value); }
        public string EntrustNo { get => GetValue(() => EntrustNo); set => SetValue(() => EntrustNo, value); }
        public string ExchangeType { get => GetValue(() => ExchangeType); set => SetValue(() => ExchangeType, value); }
        public string FuturesAccount { get => GetValue(() => FuturesAccount); set => SetValue(() => FuturesAccount, value); }
        public string FutuCode { get => GetValue(() => FutuCode); set => SetValue(() => FutuCode, value); }
        public string MoneyType { get => GetValue(() => MoneyType); set => SetValue(() => MoneyType, value); }

        /// <summary>
        /// The buy/sell side and the direction are single-character codes, the same char form the
        /// entry response uses for its statuses.
        /// </summary>
        public char EntrustBS { get => GetValue(() => EntrustBS); set => SetValue(() => EntrustBS, value); }
        public char FuturesDirection { get => GetValue(() => FuturesDirection); set => SetValue(() => FuturesDirection, value); }

        /// <summary>
        /// Price, fare and income figures are doubles, so sums of them carry binary rounding.
        /// </summary>
        public double BusinessPrice { get => GetValue(() => BusinessPrice); set => SetValue(() => BusinessPrice, value); }
        public int AmountPerHand { get => GetValue(() => AmountPerHand); set => SetValue(() => AmountPerHand, value); }
        /// <summary>
        /// The time is an int as well, kept apart from the int date above.
        /// </summary>
        public int BusinessTime { get => GetValue(() => BusinessTime); set => SetValue(() => BusinessTime, value); }


        /// <summary>
        /// The filled quantity is an int, held separately from AmountPerHand above.
        /// </summary>
        public int BusinessAmount { get => GetValue(() => BusinessAmount); set => SetValue(() => BusinessAmount, value); }
        public double BusinessFare { get => GetValue(() => BusinessFare); set => SetValue(() => BusinessFare, value); }
        public double DropIncome { get => GetValue(() => DropIncome); set => SetValue(() => DropIncome, value); }
        public double DropIncomeFloat { get => GetValue(() => DropIncomeFloat); set => SetValue(() => DropIncomeFloat, value); }
        public string BusinessId { get => GetValue(() => BusinessId); set => SetValue(() => BusinessId, value); }
        public string PositionStr { get => GetValue(() => PositionStr); set => SetValue(() => PositionStr, value); }
        public string AccountCode { get => GetValue(() => AccountCode); set => SetValue(() => AccountCode, value); }
    }
}
