using System;
using SELLAFEN.Common;

namespace SELLAFEN
{
    /// <summary>Dates as the yyyyMMdd numbers that order keys are prefixed with.</summary>
    public static class DateHelper
    {
        public static int ToDateNumber(DateTime time)
        {
            return (int)DateTimeHelper.DateTimeToLongDate(time);
        }

        /// <summary>The yyyyMMdd number of the day, the trading day that order keys are written under.</summary>
        public static int ToWorkDay(this DateTime time)
        {
            return ToDateNumber(time);
        }
    }

    /// <summary>Conversions between the order layer's enums and the modules' own.</summary>
    public static class EnumHelper
    {
        /// <summary>The futures direction of an order's open or close flag and its side.</summary>
        public static FutureDirections ConvertFutureDirectin(FuturesDirection direction, EntrustBS bs)
        {
            bool open = direction == FuturesDirection.FuturesDirection_nt_opening;
            if (bs == EntrustBS.Buy)
            {
                return open ? FutureDirections.BuyOpen : FutureDirections.BuyClose;
            }
            return open ? FutureDirections.ShortOpen : FutureDirections.ShortClose;
        }
    }

    /// <summary>Product class codes of a futures contract (ContractCodeQueryResponse.ProductClass), as the futures trade layer writes them.</summary>
    public static class ProductClassType
    {
        public const char FUTURES = '1';
        public const char Futures = FUTURES;
    }
}
