namespace SELLAFEN.Common
{
    /// <summary>Trade category of an arbitrage order.</summary>
    public enum ArbitrageTradeCategoriesEnum
    {
        ManualDeal,
        IndexArbitrage,
        Normal, Noraml = Normal,
        SPTFRLong,
        PortfolioTrading,
        LimitLoss,
        Manual,
        市价,
        限价,
        ManualTrade,
        收含息,
        收不含息,
        Auto,
        OpenSellClosebuy,
    }

    /// <summary>Direction of an arbitrage: building or closing the position.</summary>
    public enum ArbitrageDirectionEnum
    {
        BuildPosition, Build = BuildPosition, Open = BuildPosition, Opening = BuildPosition, BuildArbitrage = BuildPosition,
        LiquidationPosition, Close = LiquidationPosition,
        正向,
        PositiveSimulationSpot,
        NegativeSimulationSpot,
        BuildTypePositive,
        BuildTypeReverse,
        SpotToFuture,
        TemplateBuild,
        TemplateRedeem,
        OpenDirectionArbitrage,
        CloseDirectionArbitrage,
        All,
        Entrustd,
        Destroy,
    }

    /// <summary>Futures order direction, buy or sell combined with open or close.</summary>
    public enum FutureDirections
    {
        ShortOpen,
        BuyClose,
        ShortClose,
        BuyOpen,
        CM,
        OM,
        kj,
        PD,
        kd,
        PDK,
        Sell,
        CoverBuy,
        Buy,
        CoverSell,
        FutureShortCloeLong,
        SpotLongFutureShortBuild,
        买入,
        买开,
        卖开,
        卖出,
        OpenBuy,
        OpenSell,
        CloseBuy,
        Short,
        DisableClose,
        Long,
        DisableBuild,
        SELL,
        SELL_ROLL,
        Open_Long,
        Close_Today_Short,
        Open_Short,
        Close_Today_Long,
    }

    /// <summary>Kind of an arbitrage order.</summary>
    public enum OrderTypeEnum
    {
        开仓,
        平仓,
        FutureOrder,
        SpotOrder,
        Manual,
        ManualSpot,
        Futures,
        NormalTrade,
        BOTH,
        FUTURE,
        STOCK,
    }

    /// <summary>Trading status of a security.</summary>
    public enum SecurityStatusEnum
    {
        Arbitrage1,
        Arbitrage2,
        INITIAL,
        LIMIT_UP,
        LIMIT_LOW,
        WORKING,
        涨停,
        跌停,
        Suspended, Suspend = Suspended,
        Up,
        Down,
        Normal,
        Empty,
        UP,
        DOWN,
        Close,
        NoTrade,
        Disable,
    }

    /// <summary>Progress of an arbitrage.</summary>
    public enum ArbitrageStatusEnum
    {
        ArbitrageIng,
        ArbitrageEnd,
        None, 未开始 = None,
        进行中,
    }

    /// <summary>Buy or sell direction of a security order.</summary>
    public enum SecurityBsDirectionEnum
    {
        Buy,
        Sell,
    }

}
