// Inert tokens (named in the README): codes that the ETF screens send or compare and that no file of the
// tree gives a value for. Each value is an opaque token made from the member's own name, so a comparison
// with a counter, quote or configuration value never matches and the branch stays inert.
namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Process steps and trade directions of the ETF auto-arbitrage (inert tokens). The step pieces
    /// .5 and .6 name one step twice: a new process starts (.6) at the step that .5 sends first
    /// (the component orders of a purchase, the ETF redemption), and BUY/SELL are the directions
    /// of BuyerDirection.
    /// </summary>
    internal static class ETFAutoArbitrageStatus
    {
        internal static readonly string BUY = BuyerDirection.IN_DIRECT;
        internal static readonly string SELL = BuyerDirection.OUT_DIRECT;
        internal const string NotFirst = "{ETFAutoArbitrageStatus:NotFirst}";
        internal const string NotReplace = "{ETFAutoArbitrageStatus:NotReplace}";
        internal const string NotEntrust = "{ETFAutoArbitrageStatus:NotEntrust}";
        internal const string NotWaitEntrust = "{ETFAutoArbitrageStatus:NotWaitEntrust}";
        internal const string WaitEntrusting = "{ETFAutoArbitrageStatus:WaitEntrusting}";
        internal const string NotSellEntrust = "{ETFAutoArbitrageStatus:NotSellEntrust}";
        internal const string ApplyProcessStep1_1 = "{ETFAutoArbitrageStatus:ApplyProcessStep1_1}";
        internal const string ApplyProcessStep1_2 = "{ETFAutoArbitrageStatus:ApplyProcessStep1_2}";
        internal const string ApplyProcessStep3_1 = "{ETFAutoArbitrageStatus:ApplyProcessStep3_1}";
        internal const string ApplyProcessStep3_2 = "{ETFAutoArbitrageStatus:ApplyProcessStep3_2}";
        internal const string ApplyProcessStep4 = NotFirst;
        internal const string RedeemProcessStep1_1 = "{ETFAutoArbitrageStatus:RedeemProcessStep1_1}";
        internal const string RedeemProcessStep1_2 = "{ETFAutoArbitrageStatus:RedeemProcessStep1_2}";
        internal const string RedeemProcessStep2 = NotWaitEntrust;
        internal const string RedeemProcessStep2_1 = "{ETFAutoArbitrageStatus:RedeemProcessStep2_1}";
        internal const string RedeemProcessStep2_2 = "{ETFAutoArbitrageStatus:RedeemProcessStep2_2}";
        internal const string ForcedCompletion = "{ETFAutoArbitrageStatus:ForcedCompletion}";
    }

    /// <summary>
    /// Purchase (in) and redemption (out) directions of an arbitrage process: the directions that
    /// the monitor (.4) starts a premium and a discount process with and compares a monitor's
    /// direction with, under the token its hidden-string lookup gives (not decoded).
    /// </summary>
    internal static class BuyerDirection
    {
        internal static readonly string IN_DIRECT = RDIS.qrkIsRDIS("nNwasWBZpt0)wPga0U9xvUWpAyeLwUU)");
        internal static readonly string OUT_DIRECT = RDIS.qrkIsRDIS("6J192MBlsBNlTJQ9eqalF7pOorhxDYUi6HWhT");
    }

    /// <summary>Handicap type that sends component orders with market protection (inert token).</summary>
    internal static class HandicapType
    {
        internal const string MY5 = "{HandicapType:MY5}";
    }

    /// <summary>Directions an auto-arbitrage process is compared with (their names are their text).</summary>
    internal enum OperationType
    {
        组合买入,
        组合卖出
    }

    /// <summary>Column captions of the ETF monitor exports (opaque tokens made from their names).</summary>
    internal static class MenuStockEntrustETF
    {
        internal const string ETFMonitorETFCode = "{MenuStockEntrustETF:ETFMonitorETFCode}";
        internal const string ETFMonitorTradingDay = "{MenuStockEntrustETF:ETFMonitorTradingDay}";
        internal const string ETFMonitorExchangeType = "{MenuStockEntrustETF:ETFMonitorExchangeType}";
        internal const string ETFMonitorEstimateBalance = "{MenuStockEntrustETF:ETFMonitorEstimateBalance}";
        internal const string ETFMonitorReportUnit = "{MenuStockEntrustETF:ETFMonitorReportUnit}";
        internal const string ETFMonitorLastPrice = "{MenuStockEntrustETF:ETFMonitorLastPrice}";
        internal const string ETFMonitorIOPV = "{MenuStockEntrustETF:ETFMonitorIOPV}";
        internal const string ETFMonitorCashBalance = "{MenuStockEntrustETF:ETFMonitorCashBalance}";
        internal const string ETFMonitorCalculateCostBalance = "{MenuStockEntrustETF:ETFMonitorCalculateCostBalance}";
        internal const string ETFMonitorBuyCostBalance = "{MenuStockEntrustETF:ETFMonitorBuyCostBalance}";
        internal const string ETFMonitorSellCostBalance = "{MenuStockEntrustETF:ETFMonitorSellCostBalance}";
        internal const string ETFMonitorBuyReplaceBalance = "{MenuStockEntrustETF:ETFMonitorBuyReplaceBalance}";
        internal const string ETFMonitorSellReplaceBalance = "{MenuStockEntrustETF:ETFMonitorSellReplaceBalance}";
        internal const string ETFMonitorServiceFeePercent = "{MenuStockEntrustETF:ETFMonitorServiceFeePercent}";
        internal const string ETFMonitorTradeFeePercent = "{MenuStockEntrustETF:ETFMonitorTradeFeePercent}";
        internal const string ETFMonitorStampTaxPercent = "{MenuStockEntrustETF:ETFMonitorStampTaxPercent}";
        internal const string ETFMonitorSecurityFeePercent = "{MenuStockEntrustETF:ETFMonitorSecurityFeePercent}";
        internal const string ETFMonitorTransferFeePercent = "{MenuStockEntrustETF:ETFMonitorTransferFeePercent}";
        internal const string ETFMonitorCalculateIOPV = "{MenuStockEntrustETF:ETFMonitorCalculateIOPV}";
        internal const string ETFMonitorBuyIOPV = "{MenuStockEntrustETF:ETFMonitorBuyIOPV}";
        internal const string ETFMonitorSellIOPV = "{MenuStockEntrustETF:ETFMonitorSellIOPV}";
        internal const string ETFMonitorSpread = "{MenuStockEntrustETF:ETFMonitorSpread}";
        internal const string ETFMonitorDirection = "{MenuStockEntrustETF:ETFMonitorDirection}";
        internal const string ETFMonitorPremiumBuy = "{MenuStockEntrustETF:ETFMonitorPremiumBuy}";
        internal const string ETFMonitorPremiumSell = "{MenuStockEntrustETF:ETFMonitorPremiumSell}";
        internal const string ETFMonitorPremiumSpread = "{MenuStockEntrustETF:ETFMonitorPremiumSpread}";
        internal const string ETFMonitorPremiumProfitRadio = "{MenuStockEntrustETF:ETFMonitorPremiumProfitRadio}";
        internal const string ETFMonitorPremiumProfit = "{MenuStockEntrustETF:ETFMonitorPremiumProfit}";
        internal const string ETFMonitorDiscountBuy = "{MenuStockEntrustETF:ETFMonitorDiscountBuy}";
        internal const string ETFMonitorDiscountSell = "{MenuStockEntrustETF:ETFMonitorDiscountSell}";
        internal const string ETFMonitorDiscountSpread = "{MenuStockEntrustETF:ETFMonitorDiscountSpread}";
        internal const string ETFMonitorDiscountProfitRadio = "{MenuStockEntrustETF:ETFMonitorDiscountProfitRadio}";
        internal const string ETFMonitorDiscountProfit = "{MenuStockEntrustETF:ETFMonitorDiscountProfit}";
        internal const string ETFMonitorComponentCode = "{MenuStockEntrustETF:ETFMonitorComponentCode}";
        internal const string ETFMonitorComponentReplaceFlag = "{MenuStockEntrustETF:ETFMonitorComponentReplaceFlag}";
        internal const string ETFMonitorComponentReplaceRatio = "{MenuStockEntrustETF:ETFMonitorComponentReplaceRatio}";
        internal const string ETFMonitorComponentComponentUnit = "{MenuStockEntrustETF:ETFMonitorComponentComponentUnit}";
        internal const string ETFMonitorComponentBuyHandicapPrice = "{MenuStockEntrustETF:ETFMonitorComponentBuyHandicapPrice}";
        internal const string ETFMonitorComponentSellHandicapPrice = "{MenuStockEntrustETF:ETFMonitorComponentSellHandicapPrice}";
        internal const string ETFMonitorComponentCalculateCostBalance = "{MenuStockEntrustETF:ETFMonitorComponentCalculateCostBalance}";
        internal const string ETFMonitorComponentBuyCostBalance = "{MenuStockEntrustETF:ETFMonitorComponentBuyCostBalance}";
        internal const string ETFMonitorComponentSellCostBalance = "{MenuStockEntrustETF:ETFMonitorComponentSellCostBalance}";
        internal const string ETFMonitorComponentBuyReplaceBalance = "{MenuStockEntrustETF:ETFMonitorComponentBuyReplaceBalance}";
        internal const string ETFMonitorComponentSellReplaceBalance = "{MenuStockEntrustETF:ETFMonitorComponentSellReplaceBalance}";
        internal const string ETFMonitorTriggerDirection = "{MenuStockEntrustETF:ETFMonitorTriggerDirection}";
        internal const string ETFMonitorTriggerValue = "{MenuStockEntrustETF:ETFMonitorTriggerValue}";
        internal const string ETFMonitorTriggerStartTime = "{MenuStockEntrustETF:ETFMonitorTriggerStartTime}";
        internal const string ETFMonitorTriggerEndTime = "{MenuStockEntrustETF:ETFMonitorTriggerEndTime}";
    }

    /// <summary>Type names the ETF monitor exports give their columns (each the system type its name says).</summary>
    internal static class StaticKeys
    {
        internal const string SysType_String = "System.String";
        internal const string SysType_Decimal = "System.Decimal";
    }
}

namespace Bribebex.PTrade.Stock.Advance
{
    using Bribebex.PBOXFAST.Infrastructure;

    /// <summary>Trade steps of the new ETF trend's quick orders (inert tokens)</summary>
    internal static class ETFTradeUIStatus
    {
        internal const string INIT = "{ETFTradeUIStatus:INIT}";
        internal const string ETF_INIT = "{ETFTradeUIStatus:ETF_INIT}";
        internal const string BUY_MRE_OVER = "{ETFTradeUIStatus:BUY_MRE_OVER}";
        internal const string SALE_RDM_OVER = "{ETFTradeUIStatus:SALE_RDM_OVER}";
        internal const string APPLY_OVER = "{ETFTradeUIStatus:APPLY_OVER}";
        internal const string RDM_OVER = "{ETFTradeUIStatus:RDM_OVER}";
    }

    /// <summary>
    /// Trade types of the new ETF trend's quick orders: the plain trade types that its buttons
    /// (.4, .5) send, each the type whose steps the button's handler asks for (buy the checked
    /// components, sell the basket, buy the ETF with the components cleared, purchase with them
    /// cleared, redeem, buy the basket and purchase, buy the ETF and redeem, the arbitrage of a
    /// buy-ETF-and-redeem process). No button sells the ETF by a plain type or starts a premium
    /// arbitrage: those two stay inert tokens.
    /// </summary>
    internal static class TradeTypeConst
    {
        internal const string ETO = "买篮子并申赎";
        internal const string ETR = "买ETF副赎回";
        internal const string ETO_BUY = "投入底层证券";
        internal const string ETO_SELL = "砸盘";
        internal const string ETFE_BUY = "买入ETF及组分股";
        internal const string ETFE_SELL = "{TradeTypeConst:ETFE_SELL}";
        internal const string BUY_ETF_RDM = "投入成分券";
        internal const string SALE_ETF_RDM = "赎回ETF";
        internal const string PREMIUM_ARBITRAGE = "{TradeTypeConst:PREMIUM_ARBITRAGE}";
        internal const string DISCOUNT_ARBITRAGE = "自动撤单";
    }

    /// <summary>Tag of the new ETF trend's quick menu (inert token)</summary>
    internal static class TradeMenuTag
    {
        internal const string TAG_QUICK_MENU = "{TradeMenuTag:TAG_QUICK_MENU}";
    }

    /// <summary>Order properties the new ETF trend's component orders send (inert tokens)</summary>
    internal static class TradeMenuDataHelper
    {
        internal const string MARKET_SUPPORT_POINT = "{TradeMenuDataHelper:MARKET_SUPPORT_POINT}";
        internal const string MARKET_NOT_SUPPORT_POINT = "{TradeMenuDataHelper:MARKET_NOT_SUPPORT_POINT}";
    }

    /// <summary>Price type that takes the newest price (inert token)</summary>
    internal static class BaseTradeModel
    {
        internal const string TYPE_PRICE_NEWEST_PIRCE = "{BaseTradeModel:TYPE_PRICE_NEWEST_PIRCE}";
    }

    /// <summary>Stock types the new ETF trend's orders skip (inert tokens)</summary>
    internal static class StockTypeConst
    {
        internal const string BOND = "{StockTypeConst:BOND}";
        internal const string REPO = "{StockTypeConst:REPO}";
    }

    /// <summary>Order property and markets of the new ETF trend's orders (inert tokens)</summary>
    internal static class YJConst
    {
        internal const string ENTRUST_PROP_XMKJYDL = "{YJConst:ENTRUST_PROP_XMKJYDL}";
        internal const string MARKET_ETF = "{YJConst:MARKET_ETF}";
        internal const string MARKET_RATE = "{YJConst:MARKET_RATE}";
        internal const string MARKET_SZ = "{YJConst:MARKET_SZ}";
    }

    /// <summary>Order property of the new ETF trend's cancels (inert token)</summary>
    internal static class TradeConstants
    {
        internal const string EntrustProp_OrdinaryWithdraw = "{TradeConstants:EntrustProp_OrdinaryWithdraw}";
    }

    /// <summary>Caption of a running auto purchase on the new ETF trend's buttons (inert token)</summary>
    internal static class NewETFTrendContentConst
    {
        internal const string AutoPurchase = "{NewETFTrendContentConst:AutoPurchase}";
    }

    /// <summary>Captions of the new ETF trend's running auto operations (inert tokens)</summary>
    internal static class TPOption
    {
        internal const string AutoPurchase = "{TPOption:AutoPurchase}";
        internal const string AutoRedeem = "{TPOption:AutoRedeem}";
        internal const string EntrustWithdraw = "{TPOption:EntrustWithdraw}";
    }

    /// <summary>Process statuses the new ETF trend compares and sets (inert tokens)</summary>
    internal static class TPStatus
    {
        internal const string Initial = "{TPStatus:Initial}";
        internal const string Executing = "{TPStatus:Executing}";
        internal const string Processing = "{TPStatus:Processing}";
        internal const string Paused = "{TPStatus:Paused}";
        internal const string Success = "{TPStatus:Success}";
        internal const string Completed = "{TPStatus:Completed}";
        internal const string Finished = "{TPStatus:Finished}";
        internal const string ComponentPurchaseWithdrawn = "{TPStatus:ComponentPurchaseWithdrawn}";
        internal const string ComponentRedeemWithdrawn = "{TPStatus:ComponentRedeemWithdrawn}";
    }

    /// <summary>Process trade types the new ETF trend compares and sets (inert tokens)</summary>
    internal static class TPType
    {
        internal const string ETF申购 = "{TPType:ETF申购}";
        internal const string ETF赎回 = "{TPType:ETF赎回}";
        internal const string 一篮子申购赎回 = "{TPType:一篮子申购赎回}";
        internal const string 一键申购 = "{TPType:一键申购}";
        internal const string 一键赎回 = "{TPType:一键赎回}";
        internal const string 买ETF赎回 = "{TPType:买ETF赎回}";
        internal const string 成份篮子申购 = "{TPType:成份篮子申购}";
        internal const string 成份篮子赎回 = "{TPType:成份篮子赎回}";
        internal const string 普通申购 = "{TPType:普通申购}";
        internal const string 普通赎回 = "{TPType:普通赎回}";
    }

    /// <summary>Suspended-variety status the new ETF trend compares (inert token)</summary>
    internal static class IdConverter
    {
        internal const string VarietyStop = "{IdConverter:VarietyStop}";
    }

    /// <summary>Trade operation statuses the new ETF trend's automatic withdrawal compares (inert tokens).</summary>
    internal static class TradeOperConst
    {
        internal static class ETFTrade
        {
            internal const string EntrustSuccess = "{TradeOperConst.ETFTrade:EntrustSuccess}";
            internal const string PartDeal = "{TradeOperConst.ETFTrade:PartDeal}";
        }
    }

    /// <summary>Trade types of the new ETF trend's trade-type list (inert tokens).</summary>
    internal static class TBTradeTypeList
    {
        internal static readonly ETFTradeNoInfo 转账 = new ETFTradeNoInfo { TradeNoKey = "{TBTradeTypeList:转账}" };
        internal static readonly ETFTradeNoInfo 模拟替代 = new ETFTradeNoInfo { TradeNoKey = "{TBTradeTypeList:模拟替代}" };
    }

    /// <summary>Process types, steps, button captions, order and component statuses and replace flags of the ETF trend
    /// (inert tokens; the order status and replace flags are private-use characters that no counter sends).</summary>
    internal static class CONST
    {
        internal static class ETFProcessTradeType
        {
            internal const string AutoPurchase = "{CONST.ETFProcessTradeType:AutoPurchase}";
            internal const string AutoRedeem = "{CONST.ETFProcessTradeType:AutoRedeem}";
            internal const string BuyBasketAndPurchase = "{CONST.ETFProcessTradeType:BuyBasketAndPurchase}";
            internal const string BuyETFAndRedeem = "{CONST.ETFProcessTradeType:BuyETFAndRedeem}";
            internal const string Profile = "{CONST.ETFProcessTradeType:Profile}";
            internal const string YetList = "{CONST.ETFProcessTradeType:YetList}";
        }

        internal static class ETFProcessStatus
        {
            internal const string AutoRedeem = "{CONST.ETFProcessStatus:AutoRedeem}";
            internal const string AutoRedeemCompleted = "{CONST.ETFProcessStatus:AutoRedeemCompleted}";
            internal const string Operate = "{CONST.ETFProcessStatus:Operate}";
            internal const string Price = "{CONST.ETFProcessStatus:Price}";
            internal const string TickUpperLimit = "{CONST.ETFProcessStatus:TickUpperLimit}";
        }

        internal static class ComponentEntrustStatus
        {
            internal const string Success = "{CONST.ComponentEntrustStatus:Success}";
            internal const string YetList = "{CONST.ComponentEntrustStatus:YetList}";
        }

        internal static class EntrustStatus
        {
            internal const char DealCompleted = '\uE011';
        }

        internal static class ReplaceFlag
        {
            internal const char ReplaceWithFundDifferences = '\uE021';
            internal const char Change = '\uE022';
            internal const char Replace = '\uE023';
        }
    }

    /// <summary>Trade types of the ETF trend's batch orders (inert tokens).</summary>
    internal static class ApplicationConst
    {
        internal const string AutoPurchase = "{ApplicationConst:AutoPurchase}";
        internal const string AutoRedeem = "{ApplicationConst:AutoRedeem}";
        internal const string BuyBasket = "{ApplicationConst:BuyBasket}";
        internal const string BuyETF = "{ApplicationConst:BuyETF}";
        internal const string BuyETFAndRedeem = "{ApplicationConst:BuyETFAndRedeem}";
        internal const string BuyWholeByPurchase = "{ApplicationConst:BuyWholeByPurchase}";
        internal const string SaleBasket = "{ApplicationConst:SaleBasket}";
        internal const string SaleETF = "{ApplicationConst:SaleETF}";
    }

    /// <summary>Component statuses at the limit prices that the ETF trend's batch orders skip (inert tokens).</summary>
    internal static class ETFEntrustStatus
    {
        internal const string UpLimit = "{ETFEntrustStatus:UpLimit}";
        internal const string DownLimit = "{ETFEntrustStatus:DownLimit}";
    }

    /// <summary>
    /// Stand-in for the screens' text lookup, which no file holds: nothing is decoded. Translate shows a text as
    /// given (no translation resources exist); GetString gives an opaque token made from the key, the same each time.
    /// </summary>
    internal static class LanguageHelper
    {
        internal static string Translate(string text) => text;

        internal static string GetString(string key)
        {
            return "[LanguageHelper:" + key + "]";
        }
    }
}
