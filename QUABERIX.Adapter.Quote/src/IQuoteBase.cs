using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QUABERIX.Common.Models;

namespace QUABERIX.Adapter.Quote
{
    /// <summary>快照推送的处理方法：订阅者、快照</summary>
    public delegate void OnQuotePublishedEventHandler(object sender, QuoteSnapshot snapshot);

    /// <summary>
    /// 行情适配器：连接行情服务器，按订阅者订阅代码，把推送来的快照交给订阅者，并提供快照、K线、分时、逐笔等查询。
    /// </summary>
    public interface IQuoteBase
    {
        /// <summary>快照推送：订阅者、快照</summary>
        event OnQuotePublishedEventHandler OnPublished;
        event Action<object, ServerInfo, SessionStatus> OnConnected;
        event Action<object, ServerInfo, SessionStatus> OnServerStatusChanged;
        event Action<object, ServerInfo, MarketInfo> OnMarketInitialized;
        event Action<object, ServerInfo, MarketInfo, SessionStatus> OnSessionStatusChanged;
        event Action<object, Adapter, SessionStatus> OnQuoteInitialized;
        event Action<object, IList<string>> OnQuoteDataInitialized;
        event Action<object, string> OnUserAuthChanged;
        event Action<object, ServerInfo, L2LoginOutType, string> OnL2LoginOut;

        ServerStatus Status { get; }
        SessionStatus ServerStatus { get; }
        ServerInfo CurrentServer { get; }
        List<ServerInfo> ConnectedServers { get; }
        QuoteDataCache CachedData { get; }

        void Init(AdapterConfig config);
        void Connect(int timeoutSeconds);
        void InitData(IList<string> marketCodes, int exchangeType);
        void ServerTest(ref ServerInfo server, Action<ServerInfo> callback = null);
        int GetQuoteLevel(string market);

        void Subscribe(QuoteCode code, object subscriber, SubscribeType type = SubscribeType.Subscribe);
        void Subscribe(IEnumerable<QuoteCode> codes, object subscriber, SubscribeType type = SubscribeType.Subscribe);
        void Subscribe(string prodCode, string marketCode, object subscriber, SubscribeType type = SubscribeType.Subscribe);
        void Subscribe(string prodCode, string marketCode, SubscribeType type, SubscribeType category);
        void Subscribe(IEnumerable<QuoteCode> codes, object subscriber, bool keep, Func<QuoteSnapshot, Task> callback);
        Task SubscribeAsync(IEnumerable<Subscription> subscriptions);
        Task SubscribeAsync(Subscription subscription);
        void CancelSubscribe(object subscriber);
        void CancelSubscribe(IEnumerable<QuoteCode> codes, object subscriber);
        void CancelSubscribe(QuoteCode code, object subscriber);
        void CancelSubscribe(string prodCode, string marketCode, object subscriber);

        QuoteSnapshot GetSnapshot(string prodCode, string marketCode, IList<string> fields = null, Action<Exception> errorHandler = null);
        IList<QuoteSnapshot> GetSnapshot(IEnumerable<QuoteCode> codes, IList<string> fields = null, Action<Exception> errorHandler = null);
        QuoteSnapshot GetSnapshotByCache(string prodCode, string marketCode);
        StaticSnapshot GetStaticSnapshot(string prodCode, string marketCode);
        List<QuoteSnapshot> GetKeyboradWizard(string code, int count, IList<string> marketCodes = null, IList<string> securityTypes = null);
        IList<KLineInfo> GetKLineByOffset(string prodCode, string marketCode, KLinePeriod period, int date, int time, int count = 0,
            SearchDirection direction = SearchDirection.Backward, RightRecoveryMode mode = RightRecoveryMode.None, IList<string> fields = null);
        IList<KLineInfo> GetKLineByRange(string prodCode, string marketCode, long begin, long end, KLinePeriod period,
            RightRecoveryMode mode = RightRecoveryMode.None, IList<string> fields = null);
        IList<TrendInfo> GetTrend(string prodCode, string marketCode, int date = 0, int startIndex = 0, int minTime = 0);
        IList<TickInfo> GetTick(string prodCode, string marketCode, int date, int startIndex, SearchDirection direction, int count);
        IList<MarketInfo> GetMarketList(string marketCode);
        IList<QuoteSnapshot> GetProductList(IEnumerable<QuoteCode> markets);
        IList<QuoteSnapshot> GetProductList(QuoteCode market);
        IList<QuoteSnapshot> GetUnderlyingList(IList<string> marketCodes);
        IList<UnderlyingCodeGroup> GetUnderlyingCode(IEnumerable<QuoteCode> codes);
        IList<CodeProperty> GetCodeProperty(IEnumerable<QuoteCode> codes);
        IList<OptionContractVariety> GetOptionContractVarietyList();
        IList<QuoteSnapshot> Sort(string prodCode, string marketCode, string sortFieldName, int start, int count);
        IList<QuoteSnapshot> GetSortGroup(IList<QuoteCode> prodGrp, IList<string> typeGrp, string sortFieldName, IList<string> returnFieldNames,
            int start, int count, SortType sortType);
        IList<QuoteSnapshot> GetSortGroup(IList<QuoteCode> prodGrp, IList<string> typeGrp, string specialMarker, string sortFieldName,
            IList<string> returnFieldNames, int start, int count, SortType sortType);
        IList<QuoteSnapshot> GetSortGroup(IList<QuoteCode> prodGrp, IList<string> typeGrp, SpecialMarker specialMarker, string sortFieldName,
            IList<string> returnFieldNames, int start, int count, SortType sortType, Action<Exception> errorHandler = null);
    }
}
