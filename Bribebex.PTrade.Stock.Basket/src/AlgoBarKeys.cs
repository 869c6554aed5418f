// Keys and codes of the algo trade data (AlgoBarTradeData) that no file holds. Keys into the
// program's own settings take their own names (the shipped settings hold nothing under them, so the
// topics are read as absent); the push's account fields are the names the same class filters its
// subscriptions by; the exchange the scheme query asks first is the trade API's Shanghai code; the
// margin exchange and the order property given to algo orders are opaque tokens.
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Basket
{
    internal static class PubConstant
    {
        internal static class SYSCfgKey
        {
            internal const string GET_ALGO_SPEED_QRY_FLAG = "GET_ALGO_SPEED_QRY_FLAG";
        }

        internal static class ExchangeType
        {
            internal const string SH = Bribebex.TradeApi.ExchangeType.Sse;
            internal const string Margin = "{ExchangeType:Margin}";
        }

        internal static class EntrustProp
        {
            internal const string MY = "{EntrustProp:MY}";
        }
    }

    internal static class AlgoBarConstant
    {
        internal static class SettingKeys
        {
            internal const string MC2_TOPICNAME_ALGO_SCHEMEDEALSUMMARY = "MC2_TOPICNAME_ALGO_SCHEMEDEALSUMMARY";
            internal const string MC2_TOPICNAME_ALGO_ENTRUST = "MC2_TOPICNAME_ALGO_ENTRUST";
            internal const string MC2_TOPICNAME_ALGO_DEALINFO = "MC2_TOPICNAME_ALGO_DEALINFO";
            internal const string MC2_TOPICNAME_ALGO_TASK_CHANGED = "MC2_TOPICNAME_ALGO_TASK_CHANGED";
        }

        internal static class PackerKeys
        {
            internal const string FUND_ACCOUNT = "fund_account";
            internal const string ASSET_PROP = "asset_prop";
        }
    }

    /// <summary>Defaults of the push reads: an empty text and a zero number.</summary>
    internal static class R
    {
        internal const string EMP = "";
        internal const double D0 = 0d;
    }
}
