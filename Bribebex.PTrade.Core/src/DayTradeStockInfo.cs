/*
 * Plain stock entry for day trading with two factories, one from a position query and one from a
 * quota distribution record.
 */
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using Bribebex.TradeApi;
using Bribebex.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core {
    public class DayTradeStockInfo {
        /// <summary>
        /// From a position, HodiernalQuota takes the held amount and BuyOpenRate is fixed at 1.
        /// Acronymy takes the first element of the GetFirstPinyin result.
        /// </summary>
        public static DayTradeStockInfo CreateDayTradeStockInfo(PositionQryResponse info) {
            return new DayTradeStockInfo {
                StockCode = info.StockCode,
                ExchangeType = info.ExchangeType,
                StockName = info.StockName,
                Acronymy = PinYin.GetFirstPinyin(info.StockName)[0],
                StockType = info.StockType,
                HodiernalQuota = info.HoldAmount,
                BuyOpenRate = 1
            };
        }
        /// <summary>
        /// From a quota record, both quota fields are copied. StockType comes from DayTradeHelper
        /// using the code and exchange instead of from the record.
        /// </summary>
        public static DayTradeStockInfo CreateDayTradeStockInfo(QuotaDistributionQuotaInfo info) {
            return new DayTradeStockInfo {
                StockCode = info.StockCode,
                ExchangeType = info.ExchangeType,
                StockName = info.StockName,
                Acronymy = PinYin.GetFirstPinyin(info.StockName)[0],
                StockType = DayTradeHelper.GetStockType(info.StockCode, info.ExchangeType),
                HodiernalQuota = info.HodiernalQuota,
                BuyOpenRate = info.BuyOpenRate
            };
        }

        public string StockCode { get; set; }
        public string ExchangeType { get; set; }
        public string StockType { get; set; }
        public string StockName { get; set; }
        public string Acronymy { get; set; }
        public int HodiernalQuota { get; set; }
        public double BuyOpenRate { get; set; }
    }
}
