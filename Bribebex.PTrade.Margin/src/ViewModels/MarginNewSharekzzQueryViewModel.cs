using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// 可转债申购: the margin new-share screen's new-bond tab (MarginNewShareShellViewModel), the bonds
    /// open for subscription, asked of the company as the screen's order panel asks for its new bonds
    /// (MarginNewShareGetViewModel.LoadNewBonds).
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("MarginNewSharekzzQueryViewModel", typeof(IPlugin))]
    public class MarginNewSharekzzQueryViewModel : ListQueryPlugin<NewStockQryResponse>
    {
        protected override Task<Reply<NewStockQryResponse>> Query()
        {
            return CompanyService.Instance.GetCompany(SecuUser).QueryNewBond(new NewStockQryRequest(SecuUser) { SubStockType = "bond" });
        }
    }
}
