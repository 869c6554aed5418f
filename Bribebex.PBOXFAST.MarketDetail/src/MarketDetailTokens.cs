// The quote-server product, market-type and MIC codes and the keyboard-wizard event type that the
// market detail publishes and compares (MarketDetailViewModel). MICs that other files compare with
// (XHKG, XNYS) keep those values; the others are opaque tokens made from their names, so the hot keys
// F3/F4 and F10 publish codes no quote server lists, and the wizard never opens a market ranking.
namespace Bribebex.PBOXFAST.MarketDetail.ViewModels
{
    internal static class hqt_idx_codes
    {
        internal const string HSI = "{hqt_idx_codes:HSI}";
    }

    internal static class hq_types_codes
    {
        internal const string abnormal_hk = "{hq_types_codes:abnormal_hk}";
        internal const string LIMITORDER_HK = "{hq_types_codes:LIMITORDER_HK}";
    }

    internal static class exchance_mic_codes
    {
        internal const string XHKG = "XHKG";
        internal const string XNYS = "XNYS";
        internal const string XNAS = "{exchance_mic_codes:XNAS}";
        internal const string XUSA = "{exchance_mic_codes:XUSA}";
    }

    internal static class QuoteEventType
    {
        internal const string Market = "{QuoteEventType:Market}";
    }
}
