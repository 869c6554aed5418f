// Inert tokens (named in the README): codes that the ETF screens send or compare and that no file of the
// tree gives a value for. Each value is an opaque token made from the member's own name, so a comparison
// with a counter, quote or configuration value never matches and the branch stays inert.
namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>Process steps and trade directions of the ETF auto-arbitrage (inert tokens).</summary>
    internal static class ETFAutoArbitrageStatus
    {
        internal const string BUY = "{ETFAutoArbitrageStatus:BUY}";
        internal const string SELL = "{ETFAutoArbitrageStatus:SELL}";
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
        internal const string ApplyProcessStep4 = "{ETFAutoArbitrageStatus:ApplyProcessStep4}";
        internal const string RedeemProcessStep1_1 = "{ETFAutoArbitrageStatus:RedeemProcessStep1_1}";
        internal const string RedeemProcessStep1_2 = "{ETFAutoArbitrageStatus:RedeemProcessStep1_2}";
        internal const string RedeemProcessStep2 = "{ETFAutoArbitrageStatus:RedeemProcessStep2}";
        internal const string RedeemProcessStep2_1 = "{ETFAutoArbitrageStatus:RedeemProcessStep2_1}";
        internal const string RedeemProcessStep2_2 = "{ETFAutoArbitrageStatus:RedeemProcessStep2_2}";
        internal const string ForcedCompletion = "{ETFAutoArbitrageStatus:ForcedCompletion}";
    }

    /// <summary>Purchase (in) and redemption (out) directions of an arbitrage process (inert tokens).</summary>
    internal static class BuyerDirection
    {
        internal const string IN_DIRECT = "{BuyerDirection:IN_DIRECT}";
        internal const string OUT_DIRECT = "{BuyerDirection:OUT_DIRECT}";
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
