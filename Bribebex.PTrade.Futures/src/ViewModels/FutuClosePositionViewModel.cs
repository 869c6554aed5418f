using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Futures.ViewModels
{
    /// <summary>
    /// 平仓 and 反向开仓平仓: the tabs that the futures order screen adds on a UFT or PTrade futures login
    /// (FutuEntrustViewModel.AddPageV7ChildPanel), each the holds of the account that may be closed, as the
    /// counter lists them; a row's double-click, as the position tab's, takes its contract and hedge flag into
    /// the order panel.
    /// </summary>
    [NeedUser(UserType = UserType.Futu)]
    [Export("FutuClosePosition", typeof(IPlugin))]
    [Export("FutuOptimalPosition", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FutuClosePositionViewModel : QueryFutuPositionViewModel
    {
        public ObservableCollection<FutuQryHoldResponse> HoldInfos
        {
            get { return GetValue(() => HoldInfos); }
            set { SetValue(() => HoldInfos, value); }
        }

        protected override async Task Refresh()
        {
            await base.Refresh();
            HoldInfos = new ObservableCollection<FutuQryHoldResponse>(FutuUser.TradeData.HoldInfos.Where(h => h.EnableAmount > 0));
        }
    }
}
