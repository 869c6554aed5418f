using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel;

namespace Bribebex.PTrade.Stock.Basket.Models
{
    /// <summary>
    /// 买卖类型
    /// </summary>
    public enum EntrustBsEnum
    {
        /// <summary>
        /// 证券买入
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("证券买入")]
        SecuBuy = 1,

        /// <summary>
        /// 证券卖出
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("证券卖出")]
        SecuSell = 2,

        /// <summary>
        /// 证券撤单
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("证券撤单")]
        SecuWith = 3,

        /// <summary>
        /// 期权买入开仓
        /// </summary>
        [EnumAssetProp(UserType.Option)]
        [Description("买入开仓")]
        OptBuyO = 4,

        /// <summary>
        /// 期权买入平仓
        /// </summary>
        [EnumAssetProp(UserType.Option)]
        [Description("买入平仓")]
        OptBuyC = 5,

        /// <summary>
        /// 期权卖出开仓
        /// </summary>
        [EnumAssetProp(UserType.Option)]
        [Description("卖出开仓")]
        OptSellO = 6,

        /// <summary>
        /// 期权卖出平仓
        /// </summary>
        [EnumAssetProp(UserType.Option)]
        [Description("卖出平仓")]
        OptSellC = 7,

        /// <summary>
        /// 备兑开仓
        /// </summary>
        [EnumAssetProp(UserType.Option)]
        [Description("备兑开仓")]
        OptCovO = 8,

        /// <summary>
        /// 备兑平仓
        /// </summary>
        [EnumAssetProp(UserType.Option)]
        [Description("备兑平仓")]
        OptCovC = 9,

        /// <summary>
        /// 期权行权
        /// </summary>
        [EnumAssetProp(UserType.Option)]
        [Description("期权行权")]
        OptExer = 10,

        /// <summary>
        /// 期权撤单
        /// </summary>
        [EnumAssetProp(UserType.Option)]
        [Description("期权撤单")]
        OptWith = 11,

        /// <summary>
        /// 备兑锁定
        /// </summary>
        [EnumAssetProp(UserType.Option)]
        [Description("备兑锁定")]
        OptCovLock = 12,

        /// <summary>
        /// 备兑解锁
        /// </summary>
        [EnumAssetProp(UserType.Option)]
        [Description("备兑解锁")]
        OptCovUnLock = 13,

        /// <summary>
        /// 担保品买入
        /// </summary>
        [EnumAssetProp(UserType.Credit)]
        [Description("担保品买入")]
        CrdCollBuy = 14,

        /// <summary>
        /// 担保品卖出
        /// </summary>
        [EnumAssetProp(UserType.Credit)]
        [Description("担保品卖出")]
        CrdCollSell = 15,

        /// <summary>
        /// 担保品提交
        /// </summary>
        [EnumAssetProp(UserType.Credit)]
        [Description("担保品提交")]
        CrdCollSub = 16,

        /// <summary>
        /// 担保品返还
        /// </summary>
        [EnumAssetProp(UserType.Credit)]
        [Description("担保品返还")]
        CrdCollRet = 17,

        /// <summary>
        /// 融资买入
        /// </summary>
        [EnumAssetProp(UserType.Credit)]
        [Description("融资买入")]
        CrdFinaBuy = 18,

        /// <summary>
        /// 融券卖出
        /// </summary>
        [EnumAssetProp(UserType.Credit)]
        [Description("融券卖出")]
        CrdSecuSell = 19,

        /// <summary>
        /// 买券还券
        /// </summary>
        [EnumAssetProp(UserType.Credit)]
        [Description("买券还券")]
        CrdCouVou = 20,

        /// <summary>
        /// 卖券还款
        /// </summary>
        [EnumAssetProp(UserType.Credit)]
        [Description("卖券还款")]
        CrdCouPay = 21,

        /// <summary>
        /// 现券还券
        /// </summary>
        [EnumAssetProp(UserType.Credit)]
        [Description("现券还券")]
        CrdCashCou = 22,

        /// <summary>
        /// 现金还款
        /// </summary>
        [EnumAssetProp(UserType.Credit)]
        [Description("现金还款")]
        CrdCashRepay = 23,

        /// <summary>
        /// 专项融资买入
        /// </summary>
        [EnumAssetProp(UserType.Credit)]
        [Description("专项融资买入")]
        CrdFinaBuyS = 24,

        /// <summary>
        /// 专项融券卖出
        /// </summary>
        [EnumAssetProp(UserType.Credit)]
        [Description("专项融券卖出")]
        CrdSecuSellS = 25,

        /// <summary>
        /// 专项买券还券
        /// </summary>
        [EnumAssetProp(UserType.Credit)]
        [Description("专项买券还券")]
        CrdCouVouS = 26,

        /// <summary>
        /// 专项卖券还款
        /// </summary>
        [EnumAssetProp(UserType.Credit)]
        [Description("专项卖券还款")]
        CrdCouPayS = 27,

        /// <summary>
        /// 专项现券还券
        /// </summary>
        [EnumAssetProp(UserType.Credit)]
        [Description("专项现券还券")]
        CrdCashCouS = 28,

        /// <summary>
        /// 专项现金还款
        /// </summary>
        [EnumAssetProp(UserType.Credit)]
        [Description("专项现金还款")]
        CrdCashRepayS = 29,

        /// <summary>
        /// 港股通买入增强限价
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("港股通买入增强限价")]
        HKBuyLimit = 30,

        /// <summary>
        /// 港股通卖出增强限价
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("港股通卖出增强限价")]
        HKSellLimit = 31,

        /// <summary>
        /// 港股通买入竞价限价
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("港股通买入竞价限价")]
        HKBuyPrice = 32,

        /// <summary>
        /// 港股通卖出竞价限价
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("港股通卖出竞价限价")]
        HKSellPrice = 33,

        /// <summary>
        /// 债券质押入库
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("债券质押入库")]
        ImpawnIn = 34,

        /// <summary>
        /// 债券质押出库
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("债券质押出库")]
        ImpawnOut = 35,

        /// <summary>
        /// 港股通撤单
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("港股通撤单")]
        HKWithdraw = 36,

        /// <summary>
        /// 盘后买入
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("盘后买入")]
        AHEntrustBuy = 37,

        /// <summary>
        /// 盘后卖出
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("盘后卖出")]
        AHEntrustSell = 38,

        /// <summary>
        /// 盘后撤单
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("盘后撤单")]
        AHWithdraw = 39,

        /// <summary>
        /// 信用撤单
        /// </summary>
        [EnumAssetProp(UserType.Credit)]
        [Description("信用撤单")]
        CrdtWithdraw = 40,

        /// <summary>
        /// 期货撤单
        /// </summary>
        [EnumAssetProp(UserType.Futu)]
        [Description("期货撤单")]
        FutuWithdraw = 41,

        /// <summary>
        /// 两融合约展期
        /// </summary>
        [EnumAssetProp(UserType.Credit)]
        [Description("两融合约展期")]
        CompactApply = 42,

        /// <summary>
        /// 算法撤销
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("算法撤销")]
        AlgoWithdraw = 51,

        /// <summary>
        /// 算法暂停
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("算法暂停")]
        AlgoStop = 52,

        /// <summary>
        /// 算法恢复
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("算法恢复")]
        AlgoStart = 53,

        /// <summary>
        /// 期货投机开多
        /// </summary>
        [EnumAssetProp(UserType.Futu)]
        [Description("期货投机开多")]
        FutuSpecKD = 54,

        /// <summary>
        /// 期货投机平多
        /// </summary>
        [EnumAssetProp(UserType.Futu)]
        [Description("期货投机平多")]
        FutuSpecPD = 55,

        /// <summary>
        /// 期货投机开空
        /// </summary>
        [EnumAssetProp(UserType.Futu)]
        [Description("期货投机开空")]
        FutuSpecKK = 56,

        /// <summary>
        /// 期货投机平空
        /// </summary>
        [EnumAssetProp(UserType.Futu)]
        [Description("期货投机平空")]
        FutuSpecPK = 57,

        /// <summary>
        /// 期货套保开多
        /// </summary>
        [EnumAssetProp(UserType.Futu)]
        [Description("期货套保开多")]
        FutuHedgKD = 58,

        /// <summary>
        /// 期货套保平多
        /// </summary>
        [EnumAssetProp(UserType.Futu)]
        [Description("期货套保平多")]
        FutuHedgPD = 59,

        /// <summary>
        /// 期货套保开空
        /// </summary>
        [EnumAssetProp(UserType.Futu)]
        [Description("期货套保开空")]
        FutuHedgKK = 60,

        /// <summary>
        /// 期货套保平空
        /// </summary>
        [EnumAssetProp(UserType.Futu)]
        [Description("期货套保平空")]
        FutuHedgPK = 61,

        /// <summary>
        /// 期货套利开多
        /// </summary>
        [EnumAssetProp(UserType.Futu)]
        [Description("期货套利开多")]
        FutuInteKD = 62,

        /// <summary>
        /// 期货套利平多
        /// </summary>
        [EnumAssetProp(UserType.Futu)]
        [Description("期货套利平多")]
        FutuIntePD = 63,

        /// <summary>
        /// 期货套利开空
        /// </summary>
        [EnumAssetProp(UserType.Futu)]
        [Description("期货套利开空")]
        FutuInteKK = 64,

        /// <summary>
        /// 期货套利平空
        /// </summary>
        [EnumAssetProp(UserType.Futu)]
        [Description("期货套利平空")]
        FutuIntePK = 65,

        /// <summary>
        /// 三板转让买入
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("三板转让买入")]
        ThirdBoardBuy = 66,

        /// <summary>
        /// 三板转让卖出
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("三板转让卖出")]
        ThirdBoardSell = 67,

        /// <summary>
        /// 三板转让撤单
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("三板转让撤单")]
        ThirdBoardWithdraw = 68,

        /// <summary>
        /// 大宗买入
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("大宗买入")]
        AgreementBuy = 69,

        /// <summary>
        /// 大宗卖出
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("大宗卖出")]
        AgreementSell = 70,

        /// <summary>
        /// 大宗撤单
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("大宗撤单")]
        AgreementWithdraw = 71,

        /// <summary>
        /// 固收买入
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("固收买入")]
        IncomeBuy = 72,

        /// <summary>
        /// 固收卖出
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("固收卖出")]
        IncomeSell = 73,

        /// <summary>
        /// 固收撤单
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("固收撤单")]
        IncomeWithdraw = 74,

        /// <summary>
        /// 深圳协议回购初始交易正回购
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("深圳协议回购初始交易正回购")]
        ExtfinBpnBuy = 75,

        /// <summary>
        /// 深圳协议回购初始交易逆回购
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("深圳协议回购初始交易逆回购")]
        ExtfinBpnSell = 76,

        /// <summary>
        /// 深圳协议回购购回交易正购回
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("深圳协议回购购回交易正购回")]
        ExtfinBprBuy = 77,

        /// <summary>
        /// 深圳协议回购购回交易逆购回
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("深圳协议回购购回交易逆购回")]
        ExtfinBprSell = 78,

        /// <summary>
        /// 深圳协议回购到期续做正回购
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("深圳协议回购到期续做正回购")]
        ExtfinCbsBprBuy = 79,

        /// <summary>
        /// 深圳协议回购到期续做逆回购
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("深圳协议回购到期续做逆回购")]
        ExtfinCbsBprSell = 80,

        /// <summary>
        /// 深圳协议回购委托撤单
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("深圳协议回购委托撤单")]
        ExtfinWithdraw = 81,

        /// <summary>
        /// 上海协议回购委托正回购
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("上海协议回购委托正回购")]
        SecBprBuy = 82,

        /// <summary>
        /// 上海协议回购委托逆回购
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("上海协议回购委托逆回购")]
        SecBprSell = 83,

        /// <summary>
        /// 上海协议回购委托撤单
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("上海协议回购委托撤单")]
        SecBprWithdraw = 84,

        /// <summary>
        /// 算法策略下单
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("算法策略下单")]
        Algo = 85,

        /// <summary>
        /// 算法策略撤销
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("算法策略撤销")]
        AlgoForced = 86,

        /// <summary>
        /// 收益互换买入
        /// </summary>
        [EnumAssetProp(UserType.Swap)]
        [Description("收益互换买入")]
        SwapBuy = 87,

        /// <summary>
        /// 收益互换卖出
        /// </summary>
        [EnumAssetProp(UserType.Swap)]
        [Description("收益互换卖出")]
        SwapSell = 88,

        /// <summary>
        /// 收益互换卖空
        /// </summary>
        [EnumAssetProp(UserType.Swap)]
        [Description("收益互换卖空")]
        SwapOverSell = 89,

        /// <summary>
        /// 收益互换平空
        /// </summary>
        [EnumAssetProp(UserType.Swap)]
        [Description("收益互换平空")]
        SwapCloseSell = 90,

        /// <summary>
        /// 收益互换撤单
        /// </summary>
        [EnumAssetProp(UserType.Swap)]
        [Description("收益互换撤单")]
        SwapWithdraw = 91,

        /// <summary>
        /// 转融券出借
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("转融券出借")]
        RefStkLend = 92,

        /// <summary>
        /// 转融券出借撤单
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("转融券出借撤单")]
        RefStkWithdraw = 93,

        /// <summary>
        /// Smart算法下单
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("Smart算法下单")]
        SmartAlgoEntrust = 94,

        /// <summary>
        /// Smart算法撤销
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("Smart算法撤销")]
        SmartAlgoForced = 95,

        /// <summary>
        /// 转融券出借展期
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("转融券出借展期")]
        RefStkApply = 96,

        /// <summary>
        /// 债券协商委托
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("债券协商委托")]
        BondConsultEntrust = 97,

        /// <summary>
        /// 债券协商确认
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("债券协商确认")]
        BondConsultComfirm = 98,

        /// <summary>
        /// 债券点击报价委托
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("债券点击报价委托")]
        BondClickEntrust = 99,

        /// <summary>
        /// 债券点击报价回复
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("债券点击报价回复")]
        BondClickComfirm = 100,

        /// <summary>
        /// 债券询价委托
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("债券询价委托")]
        BondInquiryEntrust = 101,

        /// <summary>
        /// 债券询价报价
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("债券询价报价")]
        BondInquiryQuote = 102,

        /// <summary>
        /// 债券询价报价回复
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("债券询价报价回复")]
        BondInquiryQuoteQresp = 103,

        /// <summary>
        /// 债券竞买预约
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("债券竞买预约")]
        BondBidBook = 104,

        /// <summary>
        /// 债券竞买发起
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("债券竞买发起")]
        BondBidAsk = 105,

        /// <summary>
        /// 债券竞买应价
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("债券竞买应价")]
        BondBidAns = 106,

        /// <summary>
        /// 深圳债券现券撤单
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("深圳债券现券撤单")]
        BondWithdraw = 107,

        /// <summary>
        /// 固收转股申报
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("固收转股申报")]
        IncomeBond = 108,

        /// <summary>
        /// 固收转股撤单
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("固收转股撤单")]
        IncomeBondWithdraw = 109,

        /// <summary>
        /// 固收回售申报
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("固收回售申报")]
        IncomeBondPutback = 110,


        /// <summary>
        /// 固收回售撤单
        /// </summary>
        [EnumAssetProp(UserType.Secu)]
        [Description("固收回售撤单")]
        IncomePutbackWithdraw = 111,

        /// <summary>
        /// 收益互换: the auto-import query sends the rows from SwapAmOpen to SwapAmEscape through the swap account.
        /// Negative, so no numeric direction code of an imported file falls in that range; a row reaches them by name only.
        /// </summary>
        [EnumAssetProp(UserType.Swap)]
        SwapAmOpen = -2,

        [EnumAssetProp(UserType.Swap)]
        SwapAmEscape = -1,

        // Directions of the auto-import screen that no file gives a code for. Each takes a code no
        // file shows: negative (from -1000 on), in the order the screen's range compares need
        // (FutuBuyOpen..OptionSellOpen, IntentEntrust..PledgeRedeem, BondConvertibleBuy..XBondStripping,
        // OptionSecuritiesBuy..OptionSecuritiesCoveredSell, OptionBuy..OptionStandardApplyCoveredWarrant,
        // ShHgt..SzHgt, PurchaseNewStocksFromToday..Reverserepurchase); the stock-index futures directions,
        // which the screen compares as ">= OpenHedging", from 1001 on, and AlgoEntrust (">= AlgoEntrust")
        // at 2001, above every other code. The user type is the one whose order call the screen sends them by.
        StockApptNew = -1000,
        [EnumAssetProp(UserType.Futu)]
        FutuBuyOpen = -999,
        [EnumAssetProp(UserType.Futu)]
        FutuBuyClose = -998,
        [EnumAssetProp(UserType.Futu)]
        FutuSellOpen = -997,
        [EnumAssetProp(UserType.Futu)]
        FutuSellClose = -996,
        [EnumAssetProp(UserType.Futu)]
        FutuSellOpenHedging = -995,
        [EnumAssetProp(UserType.Futu)]
        FutuBuyCloseHedging = -994,
        [EnumAssetProp(UserType.Futu)]
        FutuSellClosetoday = -993,
        [EnumAssetProp(UserType.Option)]
        OptionBuyOpen = -992,
        [EnumAssetProp(UserType.Option)]
        OptionBuyClose = -991,
        [EnumAssetProp(UserType.Option)]
        OptionSellOpen = -990,
        [EnumAssetProp(UserType.Credit)]
        OptionBuyOpenCombi = -989,
        [EnumAssetProp(UserType.Credit)]
        OptionSellCloseCombi = -988,
        SecuIsBuy = -987,
        SecuIsSell = -986,
        SecuBFABuy = -985,
        SecuBFASell = -984,
        [EnumAssetProp(UserType.Credit)]
        SecuBuyClosetoday = -983,
        [EnumAssetProp(UserType.Credit)]
        SecuSellClosetoday = -982,
        [EnumAssetProp(UserType.Credit)]
        SecuBuyClose = -981,
        [EnumAssetProp(UserType.Credit)]
        OptionSellCloseCombiToday = -980,
        [EnumAssetProp(UserType.Credit)]
        OptionBuyOpenCombiToday = -979,
        [EnumAssetProp(UserType.Credit)]
        OptionSellOpenCombiToday = -978,
        [EnumAssetProp(UserType.Credit)]
        SecuSellClose = -977,
        [EnumAssetProp(UserType.Credit)]
        OptionBuyCloseCombi = -976,
        OptionSellOpenCombi = -975,
        OptionBuyCloseCombiToday = -974,
        ABasketSecuBuy = -973,
        ABasketSecuSell = -972,
        ABasketSecuSellPriceLevel = -971,
        ABasketSecuBuyPriceLevel = -970,
        MarginSecuSell = -969,
        MarginSecuBuy = -968,
        TradeBond = -967,
        SecuBuyCloseTodayInfo = -966,
        SecuSellCloseTodayInfo = -965,
        SecuIPOSub = -964,
        [EnumAssetProp(UserType.Credit)]
        CreditPledgeIn = -963,
        [EnumAssetProp(UserType.Credit)]
        CreditPledgeOut = -962,
        [EnumAssetProp(UserType.Credit)]
        MarginCompactApply = -961,
        ExpCpAlgoBuyEntrust = -960,
        ExpCpAlgoSellEntrust = -959,
        ExpNormalAlgoEntrust = -958,
        ExpNormalAlgoBuyEntrust = -957,
        ExpNormalAlgoSellEntrust = -956,
        ExpNormalIntentionEntrust = -955,
        ExpNormalIntentionBuyEntrust = -954,
        ExpNormalIntentionSellEntrust = -953,
        ExpCpIntentionEntrust = -952,
        ExpCpIntentionBuyEntrust = -951,
        ExpCpIntentionSellEntrust = -950,
        ExpCpFixedBuyEntrust = -949,
        ExpCpFixedSellEntrust = -948,
        ExpNormalFixedBuyEntrust = -947,
        ExpNormalFixedSellEntrust = -946,
        ExpFixedEntrust = -945,
        ExpBlockBuyEntrust = -944,
        ExpBlockSellEntrust = -943,
        ExpBlockEntrust = -942,
        ExpExtendEntrustA = -941,
        ExpExtendEntrustB = -940,
        FixedPriceBuy = -939,
        FixedPriceSell = -938,
        ProtocolBuy = -937,
        ProtocolSell = -936,
        AutoObligationRelease = -935,
        DRSent = -934,
        DRECSent = -933,
        DRSwapSent = -932,
        DRSZSent = -931,
        IPODArg = -930,
        IPODDel = -929,
        IPOSwapArg = -928,
        IPOSwapDel = -927,
        ArbiArg = -926,
        ArbiDel = -925,
        ExtendBusinessA = -924,
        ExtendBusinessB = -923,
        ExtendBusinessC = -922,
        ExtendBusinessD = -921,
        ExtendBusinessE = -920,
        ExtendBusinessF = -919,
        ExtendBusinessG = -918,
        ExtendBusinessH = -917,
        ExtendBusinessI = -916,
        ExtendBusinessJ = -915,
        IntentEntrust = -914,
        PledgeRedeem = -913,
        BondConvertibleBuy = -912,
        XBondStripping = -911,
        OptionSecuritiesBuy = -910,
        OptionSecuritiesCoveredSell = -909,
        OptionBuy = -908,
        OptionStandardApplyCoveredWarrant = -907,
        ShHgt = -906,
        SzHgt = -905,
        PurchaseNewStocksFromToday = -904,
        Reverserepurchase = -903,
        [EnumAssetProp(UserType.Futu)]
        OpenHedging = 1001,
        [EnumAssetProp(UserType.Futu)]
        CloseHedging = 1002,
        [EnumAssetProp(UserType.Futu)]
        TodayOpenHedging = 1003,
        [EnumAssetProp(UserType.Futu)]
        TodayCloseHedging = 1004,
        [EnumAssetProp(UserType.Futu)]
        ReservedOpenHedging = 1005,
        [EnumAssetProp(UserType.Futu)]
        ReservedCloseHedging = 1006,
        [EnumAssetProp(UserType.Futu)]
        ReservedTodayOpenHedging = 1007,
        [EnumAssetProp(UserType.Futu)]
        ReservedTodayCloseHedging = 1008,
        [EnumAssetProp(UserType.Futu)]
        SpeculateOpenHedging = 1009,
        [EnumAssetProp(UserType.Futu)]
        SpeculateCloseHedging = 1010,
        [EnumAssetProp(UserType.Futu)]
        SpeculateTodayOpenHedging = 1011,
        [EnumAssetProp(UserType.Futu)]
        SpeculateTodayCloseHedging = 1012,
        AlgoEntrust = 2001,
    }

    /// <summary>
    /// 算法类型
    /// </summary>
    public enum AlgoTypeEnum
    {
        /// <summary>
        /// 无
        /// </summary>
        [Description("无")]
        None = 0,

        /// <summary>
        /// 时间加权均价算法
        /// </summary>
        [Description("TWAP")]
        TWAP,

        /// <summary>
        /// 价格参与算法
        /// </summary>
        [Description("ATP")]
        ATP,
    }
}
