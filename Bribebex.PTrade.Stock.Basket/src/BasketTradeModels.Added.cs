using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.Basket
{
    /// <summary>What the basket order screen reads of a run and that no piece declares.</summary>
    public partial class BasketProcessInfo
    {
        /// <summary>The trade-number key of the current basket, before any run has a number.</summary>
        public const string NoTrade = "";

        public bool IsOperable
        {
            get { return GetValue(() => IsOperable); }
            set { SetValue(() => IsOperable, value); }
        }

        /// <summary>"执行完毕" once every order of the run is complete.</summary>
        public string Status
        {
            get { return EntrustCount > 0 && CompleteCount == EntrustCount ? "执行完毕" : BasketProcessStatus.Intrade; }
        }
    }

    public partial class BasketComponentInfo
    {
        public bool IsOperable
        {
            get { return GetValue<bool>(() => IsOperable); }
            set { SetValue(() => IsOperable, value); }
        }

        /// <summary>The weight the component is sized by: its amount weight, else its balance weight.</summary>
        public double Weight
        {
            get { return AmountWeight > 0 ? AmountWeight : BalanceWeight; }
        }

        public ComponentCodeKey GetKey()
        {
            return new ComponentCodeKey(ComponentCode, ComponentMarket);
        }

        public BasketComponentInfo DeepCopy()
        {
            return DataHelper.DeepCopy(this);
        }
    }

    public partial class BasketTradeNoInfo
    {
        /// <summary>The run number of the key; -1 for the current basket, whose key is no number.</summary>
        public int TradeNo
        {
            get { int tradeNo; return int.TryParse(TradeNoKey, out tradeNo) ? tradeNo : -1; }
        }
    }
}
