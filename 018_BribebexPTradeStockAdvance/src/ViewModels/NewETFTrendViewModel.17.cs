using System.Threading.Tasks;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class NewETFTrendViewModel : NewETFTrendSingleEntrustModel
    {
        /// <summary>
        /// Steps run strictly one after another so the tip always names the step in progress;
        /// positions and orders are loaded before the preview is rebuilt from them.
        /// </summary>
        private async Task RefreshETFTrendData()
        {
            ETFTrendTipInfo = MessageLanguage.ETFTrd_SCZT;
            await SecuUser.TradeData.QueryPositionInfo();
            ETFTrendTipInfo = MessageLanguage.ETFTrd_SCJY;
            await SecuUser.TradeData.QueryEntrustInfo();
            ETFTrendTipInfo = MessageLanguage.ETFTrd_SCJYBH;
            await RefreshPreview();
            if (IsRefreshSHETFComponent)
            {
                ETFTrendTipInfo = MessageLanguage.ETFTrd_SCSHETFCFGZ;
                // Not awaited, so the premium refresh below may start before the Shanghai
                // component refresh has finished.
                RefreshSHETFComponent();
            }
            ETFTrendTipInfo = MessageLanguage.ETFTrd_SCSHETFJZ;
            await RefreshPremiumItem();
            ETFTrendTipInfo = MessageLanguage.ETFTrd_SCPCZQ;
            SetPresetTimer();
            ETFTrendTipInfo = MessageLanguage.ETFTrd_SCPCR;
            InitETFComponent();
            ETFTrendTipInfo = MessageLanguage.ETFTrd_SCSCMAIN;
            // Keeps the last tip visible for one second before it is cleared.
            await Task.Delay(1000);
            // An empty tip hides the progress text; an exception in any earlier step skips this
            // line and leaves the last tip shown.
            ETFTrendTipInfo = string.Empty;
        }

        private async Task<Reply<ETFCodeQryResponse>> QueryETFCode()
        {
            var req = new ETFCodeQryRequest(SecuUser);
            return await SecuUser.Api.QueryETFCode(req);
        }

        private async Task<Reply<ETFComponentQryResponse>> QueryETFETFComponent(string stockCode, string exchangeType)
        {
            var req = new ETFComponentQryRequest(SecuUser)
            {
                StockCode = stockCode,
                ExchangeType = exchangeType
            };
            return await SecuUser.Api.QueryETFComponent(req);
        }

        /// <summary>
        /// Funds are queried first, then positions and orders, each one awaited before the next
        /// starts.
        /// </summary>
        private async Task QueryAccountInfo()
        {
            ETFTrendTipInfo = MessageLanguage.ETFTrd_QueryFundInfo;
            await SecuUser.TradeData.QueryCapitalInfo();
            ETFTrendTipInfo = MessageLanguage.ETFTrd_QueryPositionInfo;
            await SecuUser.TradeData.QueryPositionInfo();
            ETFTrendTipInfo = MessageLanguage.ETFTrd_QueryEntrustInfo;
            await SecuUser.TradeData.QueryEntrustInfo();
        }
    }
}
