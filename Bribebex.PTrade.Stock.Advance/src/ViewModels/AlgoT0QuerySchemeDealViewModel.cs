/*
 * Keeps a query plugin pointed at whatever AlgoBarServiceHelper.Instance currently is. OnOpened
 * takes that instance and subscribes to the static ServiceSwitch event, the handler re-reads the
 * instance on each switch, and OnClosed unsubscribes. Refresh asks the current service to reload
 * its scheme deal infos and checks the reply only for an error, which it shows in a message box.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("AlgoT0QuerySchemeDealViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AlgoT0QuerySchemeDealViewModel : QueryPlugin
    {
        public AlgoT0QuerySchemeDealViewModel()
        {
            
        }

        public override void OnOpened()
        {
            base.OnOpened();
            Service = AlgoBarServiceHelper.Instance;
            AlgoBarServiceHelper.ServiceSwitch += AlgoBarServiceHelper_ServiceSwitch;
        }

        void AlgoBarServiceHelper_ServiceSwitch()
        {
            Service = AlgoBarServiceHelper.Instance;
        }

        public override void OnClosed()
        {
            base.OnClosed();
            // ServiceSwitch is static, so without this removal the event would keep the closed
            // view model referenced and it would go on reassigning Service.
            AlgoBarServiceHelper.ServiceSwitch -= AlgoBarServiceHelper_ServiceSwitch;
        }

        public AlgoBarService Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }

        protected override async Task Refresh()
        {
            // The reply is not kept here; only HasError and ErrorInfo are read from it.
            var res = await Service.RefreshSchemeDealInfos();

            if (res.HasError)
            {
                MessageBox.Error(res.ErrorInfo, "消息");
            }
        }
    }
}
