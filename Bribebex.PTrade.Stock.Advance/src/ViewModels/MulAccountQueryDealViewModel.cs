/*
 * Shows deal records for several accounts through a PluginDataService built from the plugin
 * parameter; refreshing only asks that service to reload its securities deals.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("MulAccountQueryDealViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MulAccountQueryDealViewModel : MulAccountQueryBase, IQueryDealPlugin
    {
        public PluginDataService DataService
        {
            get { return GetValue(() => DataService); }
            set { SetValue(() => DataService, value); }
        }

        public override void UpdateParam(object param)
        {
            base.UpdateParam(param);

            // Refresh needs this to have run first, since DataService is only set here.
            DataService = PluginDataService.Create(param.ToString());
        }

        protected override async Task Refresh()
        {
            await DataService.RefreshSecuDealInfos();
        }

    }
}
