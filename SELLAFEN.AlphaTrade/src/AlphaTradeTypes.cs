using System;
using System.IO;
using SELLAFEN.DataCenter;

namespace SELLAFEN.AlphaTrade
{
    /// <summary>Trading state of a stock in a basket transfer.</summary>
    public enum TransferStockStatus
    {
        Default,
        Normal,
        Null,
        Checked,
        Pending,
        Trading,
        UnTrade,
        NoTrade,
    }

    /// <summary>The algorithm a basket's orders run with.</summary>
    public enum AlgorithmType
    {
        Twap,
        PoV,
    }

    /// <summary>How a basket's amount is expressed; the module names no choice.</summary>
    public enum AmountType
    {
    }

    /// <summary>How a basket's limit price is expressed; the module names no choice.</summary>
    public enum LimitPriceType
    {
    }

    /// <summary>TWAP settings of a basket, for its buy side and its sell side.</summary>
    public class TWAPSetting : Setting, ICloneable
    {
        public AlgorithmicStepTpye BuyStep { get { return GetValue(() => BuyStep); } set { SetValue(() => BuyStep, value); } }

        public AlgorithmicStepTpye SellStep { get { return GetValue(() => SellStep); } set { SetValue(() => SellStep, value); } }

        public RoundType BuyRoundType { get { return GetValue(() => BuyRoundType); } set { SetValue(() => BuyRoundType, value); } }

        public RoundType SellRoundType { get { return GetValue(() => SellRoundType); } set { SetValue(() => SellRoundType, value); } }

        /// <summary>Seconds an order waits before it is withdrawn.</summary>
        public int? BuyWithdrawTime { get { return GetValue(() => BuyWithdrawTime); } set { SetValue(() => BuyWithdrawTime, value); } }

        public int? SellWithdrawTime { get { return GetValue(() => SellWithdrawTime); } set { SetValue(() => SellWithdrawTime, value); } }

        public bool IsBuyRadical { get { return GetValue(() => IsBuyRadical); } set { SetValue(() => IsBuyRadical, value); } }

        public bool IsSellRadical { get { return GetValue(() => IsSellRadical); } set { SetValue(() => IsSellRadical, value); } }

        public object Clone()
        {
            return new TWAPSetting
            {
                BuyStep = BuyStep,
                SellStep = SellStep,
                BuyRoundType = BuyRoundType,
                SellRoundType = SellRoundType,
                BuyWithdrawTime = BuyWithdrawTime,
                SellWithdrawTime = SellWithdrawTime,
                IsBuyRadical = IsBuyRadical,
                IsSellRadical = IsSellRadical,
            };
        }
    }

    /// <summary>Percent-of-volume settings of a basket, for its buy side and its sell side.</summary>
    public class PoVSetting : Setting, ICloneable
    {
        /// <summary>Share of the market volume the orders take, in percent.</summary>
        public double? BuyParticipation { get { return GetValue(() => BuyParticipation); } set { SetValue(() => BuyParticipation, value); } }

        public double? SellParticipation { get { return GetValue(() => SellParticipation); } set { SetValue(() => SellParticipation, value); } }

        /// <summary>Share of the order-book amount an order may take, in percent.</summary>
        public double? BuyHandicapPercent { get { return GetValue(() => BuyHandicapPercent); } set { SetValue(() => BuyHandicapPercent, value); } }

        public double? SellHandicapPercent { get { return GetValue(() => SellHandicapPercent); } set { SetValue(() => SellHandicapPercent, value); } }

        public RoundType BuyRoundType { get { return GetValue(() => BuyRoundType); } set { SetValue(() => BuyRoundType, value); } }

        public RoundType SellRoundType { get { return GetValue(() => SellRoundType); } set { SetValue(() => SellRoundType, value); } }

        public int? BuyWithdrawTime { get { return GetValue(() => BuyWithdrawTime); } set { SetValue(() => BuyWithdrawTime, value); } }

        public int? SellWithdrawTime { get { return GetValue(() => SellWithdrawTime); } set { SetValue(() => SellWithdrawTime, value); } }

        public object Clone()
        {
            return new PoVSetting
            {
                BuyParticipation = BuyParticipation,
                SellParticipation = SellParticipation,
                BuyHandicapPercent = BuyHandicapPercent,
                SellHandicapPercent = SellHandicapPercent,
                BuyRoundType = BuyRoundType,
                SellRoundType = SellRoundType,
                BuyWithdrawTime = BuyWithdrawTime,
                SellWithdrawTime = SellWithdrawTime,
            };
        }
    }

    /// <summary>
    /// Codes, paths and texts of the alpha module. The index and market codes are those that the
    /// future-spot module uses for the same indexes (IF, IC, IH on the "SF" market).
    /// </summary>
    public static class Constants
    {
        public const string FUTURE_EXCHANGE_TYPE = "SF";
        public const string SH_Financial = "SF";
        public const string J_Index300 = "IF";
        public const string J_Index500 = "IC";
        public const string J_Index50 = "IH";
        public const string J_PortfolioIndex = "PortfolioIndex.json";
        public static readonly string AppSetting_Path_K = Path.Combine(SELLAFENContext.Config.InitialPath, "AlphaTrade");
        public const string hint_Title = "提示";
        public const string msg_CenterPortfolioNameRequired = "请输入组合名称";
        public const string msg_CenterPortfolioIndexRequired = "请选择组合指数";
        public const string msg_CenterPortfolioBuyContractCodeRequired = "请选择买入合约";
        public const string msg_CenterPortfolioSellContractCodeRequired = "请选择卖出合约";
        public const string msg_CenterPortfolioContractDirectionNotSame = "买入与卖出合约方向不一致";
    }
}
