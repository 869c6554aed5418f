using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using QUABERIX.Adapter.Quote.CacheModels;
using QUABERIX.Common.Models;

namespace QUABERIX.Adapter.Quote
{
    /// <summary>
    /// 适配器收到的行情缓存：每个市场的代码表与最新快照。
    /// </summary>
    public class QuoteDataCache
    {
        private readonly ConcurrentDictionary<string, MarketSnap> _markets = new ConcurrentDictionary<string, MarketSnap>();
        private readonly ConcurrentDictionary<string, QuoteSnapshot> _snapshots = new ConcurrentDictionary<string, QuoteSnapshot>();
        private readonly ConcurrentDictionary<string, OptionIndexSnapshot> _optionIndexes = new ConcurrentDictionary<string, OptionIndexSnapshot>();

        public IList<MarketSnap> GetAllMaketSnaps()
        {
            return _markets.Values.ToList();
        }

        public MarketSnap GetMarket(string marketCode)
        {
            MarketSnap market;
            return marketCode != null && _markets.TryGetValue(marketCode, out market) ? market : null;
        }

        public void SetMarket(MarketSnap market)
        {
            _markets[market.Market.MarketCode] = market;
        }

        public QuoteSnapshot GetSnapshot(string prodCode, string marketCode)
        {
            QuoteSnapshot snapshot;
            return _snapshots.TryGetValue(Key(prodCode, marketCode), out snapshot) ? snapshot : null;
        }

        public void SetSnapshot(QuoteSnapshot snapshot)
        {
            _snapshots[Key(snapshot.ProdCode, snapshot.MarketCode)] = snapshot;
        }

        public OptionIndexSnapshot GetOptionIndexSnapshot(string prodCode, string marketCode)
        {
            OptionIndexSnapshot snapshot;
            return _optionIndexes.TryGetValue(Key(prodCode, marketCode), out snapshot) ? snapshot : null;
        }

        public void SetOptionIndexSnapshot(OptionIndexSnapshot snapshot)
        {
            _optionIndexes[Key(snapshot.ProdCode, snapshot.MarketCode)] = snapshot;
        }

        public void Clear()
        {
            _markets.Clear();
            _snapshots.Clear();
            _optionIndexes.Clear();
        }

        private static string Key(string prodCode, string marketCode)
        {
            return (prodCode ?? string.Empty).ToUpperInvariant() + "." + (marketCode ?? string.Empty).ToUpperInvariant();
        }
    }

    /// <summary>
    /// 一个市场：市场信息与其代码表。
    /// </summary>
    public class MarketSnap
    {
        public MarketSnap()
        {
            ProductGrp = new List<QuoteSnapshot>();
        }

        public MarketInfo Market { get; set; }
        public List<QuoteSnapshot> ProductGrp { get; set; }
    }
}
