using System;
using System.Collections.Generic;
using System.Linq;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace SELLAFEN
{
    /// <summary>
    /// The quotes the SELLAFEN modules need, read through the program's quote adapter: snapshots,
    /// last prices, lot sizes, price ticks and a security's trading state.
    /// </summary>
    public static class QuoteHelper
    {
        public static readonly List<string> AStockFilter = new List<string> { "SH", "SZ", "BJ" };

        public static readonly List<string> ETFFilter = new List<string> { "SH", "SZ" };

        public static readonly List<string> FuturesFilter = new List<string> { "CFFEX", "SHFE", "DCE", "CZCE", "INE" };

        public static readonly List<string> StockOptionFilterParam = new List<string> { "SH", "SZ" };

        public static readonly List<string> FutureOptionFilterParam = new List<string> { "CFFEX", "SHFE", "DCE", "CZCE" };

        private static IQuoteBase hookedAdapter;
        private static Action<bool> connectedCall;

        /// <summary>Told true when the quote connection comes up and false when it goes down.</summary>
        public static event Action<bool> OnQuoteConnectedCall
        {
            add
            {
                Hook();
                connectedCall += value;
            }
            remove
            {
                connectedCall -= value;
            }
        }

        private static IQuoteBase Adapter
        {
            get { return QuaberixContext.QuoteAdapter; }
        }

        /// <summary>The cached snapshot of the code, else one asked from the quote server; null when there is none.</summary>
        public static QuoteSnapshot GetSnapshot(string code, string market)
        {
            if (Adapter == null || string.IsNullOrEmpty(code))
            {
                return null;
            }
            return Adapter.GetSnapshotByCache(code, market) ?? Adapter.GetSnapshot(code, market);
        }

        /// <summary>The last price, or the previous close before the first deal; 0 when there is no quote.</summary>
        public static double GetLastPrice(string code, string market)
        {
            QuoteSnapshot snapshot = GetSnapshot(code, market);
            if (snapshot == null)
            {
                return 0;
            }
            return (double)(snapshot.LastPrice != 0 ? snapshot.LastPrice : snapshot.PreClose);
        }

        /// <summary>The close of the given day (yyyyMMdd); today's last price when the day is today or not found.</summary>
        public static double GetLastPrice(string code, string market, int date)
        {
            if (Adapter != null && date > 0 && date < int.Parse(DateTime.Today.ToString("yyyyMMdd")))
            {
                var lines = Adapter.GetKLineByOffset(code, market, KLinePeriod.Day, date, 0, 1);
                var line = lines?.FirstOrDefault(l => l.Date == date);
                if (line != null)
                {
                    return (double)line.ClosePrice;
                }
            }
            return GetLastPrice(code, market);
        }

        /// <summary>The security of the code in the first of the markets that has it.</summary>
        public static QuoteSnapshot GetQuoteCode(string code, IEnumerable<string> markets, bool query = true)
        {
            if (Adapter == null || string.IsNullOrEmpty(code))
            {
                return null;
            }
            foreach (string market in markets)
            {
                QuoteSnapshot snapshot = Adapter.GetSnapshotByCache(code, market) ?? (query ? Adapter.GetSnapshot(code, market) : null);
                if (snapshot != null)
                {
                    return snapshot;
                }
            }
            return null;
        }

        /// <summary>The smallest price step of the market's securities.</summary>
        public static double GetPriceTick(string market)
        {
            if (market == "CFFEX")
            {
                return 0.2;
            }
            return FuturesFilter.Contains(market) ? 1 : 0.01;
        }

        /// <summary>The lot size of the security; a stock trades in 100s, a future in 1s when the quote does not say.</summary>
        public static int GetMinAmount(string code, string market)
        {
            QuoteSnapshot snapshot = GetSnapshot(code, market);
            if (snapshot != null && snapshot.SharesPerHand > 0)
            {
                return snapshot.SharesPerHand;
            }
            return FuturesFilter.Contains(market) ? 1 : 100;
        }

        /// <summary>Today's dealt amount of the security.</summary>
        public static int GetBusinessAmount(string code, string market)
        {
            QuoteSnapshot snapshot = GetSnapshot(code, market);
            return snapshot == null ? 0 : (int)snapshot.TotalAmount;
        }

        public static IList<TickInfo> GetTick(string code, string market, int date, int startIndex, SearchDirection direction)
        {
            return Adapter?.GetTick(code, market, date, startIndex, direction, 0);
        }

        /// <summary>Moves the price inside the day's limits and onto the price step.</summary>
        public static void CorrectPrice(QuoteSnapshot quote, ref double price)
        {
            if (quote == null)
            {
                return;
            }
            double tick = quote.TickSize > 0 ? (double)quote.TickSize : GetPriceTick(quote.MarketCode);
            price = Math.Round(Math.Round(price / tick) * tick, 4);
            if (quote.UpPrice > 0 && price > (double)quote.UpPrice)
            {
                price = (double)quote.UpPrice;
            }
            if (quote.DownPrice > 0 && price < (double)quote.DownPrice)
            {
                price = (double)quote.DownPrice;
            }
        }

        /// <summary>The trading state of the security: halted, at its upper or lower limit, or trading.</summary>
        public static StockStatus GetStockStatus(QuoteSnapshot snapshot)
        {
            if (snapshot == null)
            {
                return StockStatus.NonTradeability;
            }
            switch (snapshot.TradeStatus)
            {
                case TradeStatus.HALT:
                case TradeStatus.TradableHalt:
                case TradeStatus.UntradableHalt:
                case TradeStatus.Suspended:
                    return StockStatus.Halt;
                case TradeStatus.Closed:
                    return StockStatus.Close;
                case TradeStatus.NonTradeTime:
                    return StockStatus.NonTradeability;
                case TradeStatus.CallAuction:
                    return StockStatus.PreTabulation;
            }
            if (snapshot.UpPrice > 0 && snapshot.LastPrice >= snapshot.UpPrice)
            {
                return StockStatus.YetBuy;
            }
            if (snapshot.DownPrice > 0 && snapshot.LastPrice > 0 && snapshot.LastPrice <= snapshot.DownPrice)
            {
                return StockStatus.YetSold;
            }
            return StockStatus.Normal;
        }

        /// <summary>
        /// The price at the order-book level; Handicap1 to Handicap5 read the side that an order of
        /// bs trades against (the offers for a buy). 0 when the level is empty or there is no quote.
        /// </summary>
        public static double GetHandicapPrice(QuoteSnapshot snapshot, Handicap handicap, EntrustBS bs = EntrustBS.Buy)
        {
            if (snapshot == null)
            {
                return 0;
            }
            switch (handicap)
            {
                case Handicap.LastPrice:
                case Handicap.Manual:
                    return (double)snapshot.LastPrice;
                case Handicap.UpPrice:
                    return (double)snapshot.UpPrice;
                case Handicap.DownPrice:
                    return (double)snapshot.DownPrice;
            }
            List<BidOfferInfo> levels;
            int index;
            if (handicap >= Handicap.Handicap1)
            {
                levels = bs == EntrustBS.Buy ? snapshot.OfferInfos : snapshot.BidInfos;
                index = handicap - Handicap.Handicap1;
            }
            else if (handicap >= Handicap.Sell1)
            {
                levels = snapshot.OfferInfos;
                index = handicap - Handicap.Sell1;
            }
            else
            {
                levels = snapshot.BidInfos;
                index = handicap - Handicap.Buy1;
            }
            return levels != null && index < levels.Count ? (double)levels[index].Price : 0;
        }

        /// <summary>
        /// Moves the price against the order (up for a buy, down for a sell): by offset price ticks
        /// for Value, by the fraction offset of the price for Percent (0.05 is 5%), not at all otherwise.
        /// </summary>
        public static void OffsetPrice(ref double price, EntrustBS bs, OffsetType type, double offset, double priceTick)
        {
            double sign = bs == EntrustBS.Buy ? 1 : -1;
            switch (type)
            {
                case OffsetType.Value:
                    price += sign * offset * priceTick;
                    break;
                case OffsetType.Percent:
                    price += sign * price * offset;
                    if (priceTick > 0)
                    {
                        price = Math.Round(Math.Round(price / priceTick) * priceTick, 4);
                    }
                    break;
            }
        }

        private static void Hook()
        {
            IQuoteBase adapter = Adapter;
            if (adapter == null || adapter == hookedAdapter)
            {
                return;
            }
            hookedAdapter = adapter;
            adapter.OnConnected += (sender, server, status) => connectedCall?.Invoke(status == SessionStatus.Connected);
            adapter.OnServerStatusChanged += (sender, server, status) => connectedCall?.Invoke(status == SessionStatus.Connected);
        }
    }
}
