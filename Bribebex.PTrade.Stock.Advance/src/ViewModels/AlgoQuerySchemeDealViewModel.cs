/*
 * Query panel, exported as a non-shared plugin, that binds to the AlgoBarService instance for its
 * group and refreshes scheme deal data through that service, showing any failure in a message box.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("AlgoQuerySchemeDealViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class AlgoQuerySchemeDealViewModel : QueryPlugin
    {
        public override void OnOpened()
        {
            base.OnOpened();
            // The service is looked up by this panel's GroupId, and Refresh dereferences it, so it
            // depends on this assignment having been made.
            Service = AlgoBarService.GetAlgoBarServiceInstance(this.GroupId);
            // Columns are hidden unless the service reports H5 mode.
            IsHideColumn = !Service.IsH5Mode;
        }

        public AlgoBarService Service
        {
            get { return GetValue<AlgoBarService>(() => Service); }
            set { SetValue(() => Service, value); }
        }

        public bool IsHideColumn
        {
            get { return GetValue<bool>(() => IsHideColumn); }
            set
            {
                SetValue(() => IsHideColumn, value);
            }
        }

        protected async override Task Refresh()
        {
           
            var reply = await Service.RefreshSchemeDealInfos();
            // On success nothing from the reply is stored here; the refreshed data is left to the
            // service.
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo);
                return;
            }
            
        }
    }
}
