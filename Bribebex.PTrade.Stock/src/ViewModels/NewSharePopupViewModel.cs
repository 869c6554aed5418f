/*
 * Works out whether to pop up a reminder about new shares and bonds available for subscription,
 * and builds the combined list such a popup shows. The constructor reads the grouping setting and
 * then starts an async check. That check counts new shares, new bonds and, when grouping is off,
 * third-board new shares. It shows the dialog when the count is positive, the popup setting is on
 * and the saved date differs from the user's InitDate. In grouped mode the refresh merges shares
 * and bonds into NewBondInfos.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Models;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// NonShared gives each import its own instance under this contract name.
    /// </summary>
    [Export("NewSharePopupViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewSharePopupViewModel : NewShareSubscribeViewModel
    {
        #region 属性

        public bool IsNewSharePopupGroup
        {
            get { return GetValue(() => IsNewSharePopupGroup); }
            set { SetValue(() => IsNewSharePopupGroup, value); }
        }

        public NewSharePopupViewModel()
        {
            // Must be set before the call below, because the count there depends on it.
            IsNewSharePopupGroup = SettingService.Read<bool>("IsNewSharePopupGroup");
            // async void, so the constructor returns before the queries complete.
            OnPopDialgoForRemind();
        }

        private async void OnPopDialgoForRemind()
        {
            var newShareReply = await NewStockQuery("");
            var newBondReply = await CompanyService.Instance.GetCompany(SecuUser).QueryNewBond(new NewStockQryRequest(SecuUser)
            {
                SubStockType = "B",
            });
            var count = newShareReply.Result.Count + newBondReply.Result.Count;
            if (IsNewSharePopupGroup == false)
            {
                // Created up front so the addition below runs for every node type; only
                // ThirdBroker nodes query the API.
                var thirdBoardNewShareReply = new Reply<ThirdBoardNewShareInfoResponse>();
                if (SecuUser.NodeType == NodeType.ThirdBroker)
                {
                    var api = (PTradeApi)(object)SecuUser.Api;
                    var thirdBoardNewShareRequest = new ThirdBoardNewShareInfoRequest(SecuUser);
                    thirdBoardNewShareReply = await api.QueryThirdBoardNewShareInfo(thirdBoardNewShareRequest);
                }
                count += thirdBoardNewShareReply.Result.Count;
            }

            if (count > 0)
            {
                // Holds the InitDate of the last popup, e.g. saved 5 with current 5 skips the
                // dialog, current 6 shows it and saves 6.
                var initDate = ConfigHelper.Read<int>("PTrade", "PopupWindowOpen", 0, true);
                if (SettingService.Read<bool>("PopupWindow") == true && SecuUser.InitDate != initDate)
                {
                    WindowManager.ShowDialog(this, null, true, false);
                    ConfigHelper.Save("PTrade", "PopupWindowOpen", SecuUser.InitDate, true);
                }
            }
        }

        protected override async Task OnNewShareRefresh()
        {
            if (IsNewSharePopupGroup == false)
            {
                await base.OnNewShareRefresh();
                return;
            }

            await InitNewShareInfos();
            await InitNewBondInfos();

            var map = new ConcurrentDictionary<string, NewShareInfo>();
            foreach (var item in NewShareInfos)
            {
                var key = string.Format("{0}_{1}", item.StockCode, item.ExchangeType);
                // TryAdd keeps the first entry, so a share wins over a bond with the same code and
                // exchange.
                map.TryAdd(key, item);
            }
            foreach (var item in NewBondInfos)
            {
                var key = string.Format("{0}_{1}", item.StockCode, item.ExchangeType);
                map.TryAdd(key, item);
            }

            // ConcurrentDictionary enumeration order is unspecified, so the merged list need not
            // follow insertion order.
            NewBondInfos = new System.Collections.ObjectModel.ObservableCollection<NewShareInfo>(map.Values);
        }
        #endregion
    }
}
