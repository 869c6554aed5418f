using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// 可用额度: the margin new-share screen's quota tab (MarginNewShareShellViewModel), the credit
    /// account's subscription quota on each exchange as the counter gives it (申购额度查询), as the
    /// tab beside it (MarginNewShareUsableQueryViewModel) lists the credit account's most. Its rows are
    /// quotas, so the shell's filter, written for order rows, is not applied to them.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("CreditNumberTradeViewModel", typeof(IPlugin))]
    public class CreditNumberTradeViewModel : ListQueryPlugin<PurchaseQuotaQryResponse>
    {
        protected override Task<Reply<PurchaseQuotaQryResponse>> Query()
        {
            return CreUser.Api.QueryPurchaseQuota(new PurchaseQuotaQryRequest(CreUser));
        }
    }
}
