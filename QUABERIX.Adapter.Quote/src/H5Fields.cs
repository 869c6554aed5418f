namespace QUABERIX.Adapter.Quote
{
    /// <summary>
    /// H5 行情协议的业务号、功能号、组号与字段号：取 050 的 H5SdkHelper 与 DataHandleHelper 所发所读的号。
    /// 分时与逐笔请求的功能号与组号、K 线的分钟周期、市场的交易时段组与其开收时刻、快照的特殊标记、质押率、注册制标志、证券状态与证券类别
    /// 没有文件给出，取由名字做成的记号值（Token），真服务器不认得它们。
    /// </summary>
    internal static class H5Fields
    {
        internal const int BizId = 3;

        internal const int FunctionServerInfo = 1004, FunctionMarkets = 2002, FunctionMarketCodes = 2003;
        internal const int FunctionSnapshot = 3001;
        internal const int FunctionSubscribe = 4001;
        internal const int FunctionKLineByRange = 6003;
        internal static readonly int FunctionTrend = Token("H5Fields.FunctionTrend");
        internal static readonly int FunctionTick = Token("H5Fields.FunctionTick");

        /// <summary>多品种组、K 线组、买盘组、卖盘组、分时组、逐笔组</summary>
        internal const int Codes = 20030, KLines = 20050, Bids = 10068, Offers = 10069;
        /// <summary>服务器信息的交易所组、市场信息的交易所组与其市场组、市场的交易时段组</summary>
        internal const int Mics = 20052, MarketList = 30065, MarketTypes = 20022;
        internal static readonly int TradeSections = Token("H5Fields.TradeSections");
        internal static readonly int Trends = Token("H5Fields.Trends");
        internal static readonly int Ticks = Token("H5Fields.Ticks");

        internal const int ProdCode = 48, MarketCode = 167, Name = 55, Mic = 20018, QueryNewest = 61, SubscribeType = 13;
        internal const int LastPrice = 31, OpenPrice = 10018, HighPrice = 332, LowPrice = 333, ClosePrice = 10204, PreClose = 140,
            UpPrice = 20028, DownPrice = 20029, AvgPrice = 49, Change = 20037, ChangePct = 20038, SettlementPrice = 27,
            PreSettlementPrice = 28, IOPV = 29, TotalAmount = 387, TotalBalance = 8504, SharesPerHand = 72, TickSize = 20112,
            TimeStamp = 10178, MarketDate = 230, TradeMinutes = 20059, Position = 95, Underlying = 20101, CallPut = 20107,
            ExpireDate = 20110, LevelPrice = 20067, LevelAmount = 39, ExercisePrice = 20103, ExerciseDate = 20102, CurrentAmount = 30,
            TradeStatus = 10135, ChangePctMin5 = 47, TurnoverRatio = 34, WAvgPrice = 50, TotalBid = 20180, TotalOffer = 20179,
            CirculationShares = 110, ContractUnit = 20104, MarketName = 20023, PricePrecision = 71;
        internal static readonly int OpenTime = Token("H5Fields.OpenTime"), CloseTime = Token("H5Fields.CloseTime"),
            SpecialMarker = Token("H5Fields.SpecialMarker"), PledgeMortgageRate = Token("H5Fields.PledgeMortgageRate"),
            RegFlag = Token("H5Fields.RegFlag"), StockStatus = Token("H5Fields.StockStatus"), SecurityType = Token("H5Fields.SecurityType");
        internal const int RightMode = 20044, Period = 20061, Direction = 23005, BeginDate = 20048, EndDate = 20049, KLineDate = 20041;

        /// <summary>周期：0 日线、1 周线</summary>
        internal const uint PeriodDay = 0, PeriodWeek = 1;

        /// <summary>没有文件给出的号：由名字做成的记号值，落在 050 所用各号之外（32768 起）。</summary>
        internal static int Token(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (var c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return 0x8000 + (int)(hash & 0x3FFF);
            }
        }
    }
}
