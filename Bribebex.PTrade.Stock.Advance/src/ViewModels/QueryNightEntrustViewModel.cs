/*
 * Night-entrust query panel that loads entrusts when opened and on refresh, then lets the user
 * tick rows and withdraw them. Refresh queries with QueryFlag 1, fills in stock names and replaces
 * EntrustInfos. IsSelectedAll writes its value into every loaded row. WithdrawAllCommand can ask
 * for confirmation first. It copies the checked rows, deletes them one by one, shows a single
 * summary and refreshes again.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("QueryNightEntrustViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryNightEntrustViewModel : QueryPlugin, IQueryEntrustPlugin
    {
        private object objLock = new object();
        public ObservableCollection<NightEntrustQryResponse> EntrustInfos
        {
            get { return GetValue<ObservableCollection<NightEntrustQryResponse>>(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }

        public bool IsSelectedAll
        {
            get { return GetValue<bool>(() => IsSelectedAll); }
            set
            {
                // The callback updates only the rows currently held in EntrustInfos.
                SetValue(() => IsSelectedAll, value,
                    () =>
                    {
                        foreach (var item in EntrustInfos)
                        {
                            item.IsChecked = value;
                        }
                    });
            }
        }

        protected List<NightEntrustQryResponse> filteredEntrustInfos;
        protected async override Task Refresh()
        {
            var reply = await SecuUser.Api.QueryNightEntrust(new NightEntrustQyrRequest(this.SecuUser) { QueryFlag = 1 });
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo);
                return;
            }
            foreach (var item in reply.Result)
            {
                item.StockName = Bribebex.PBOXFAST.Infrastructure.MarketExchangeTypeHelper.GetStockName(item.StockCode, item.ExchangeType);
            }

            // A new collection replaces the old one, so earlier rows and their check marks are
            // dropped.
            this.EntrustInfos = new ObservableCollection<NightEntrustQryResponse>(reply.Result);
        }

        public override async void OnOpened()
        {
            base.OnOpened();
            await OnRefresh();
        }

        public AsyncCommand WithdrawAllCommand
        {
            get
            {
                return new AsyncCommand(OnWithdrawAll);
            }
        }

        protected async Task OnWithdrawAll()
        {
            // Confirmation is asked only when this setting is on, and declining returns before
            // anything is sent.
            if (SettingService.Read<bool>(Constant.IS_EXPIRED_CONFIRM_BEFORE_ALL_WITHDRAW) && MessageBoxResult.Yes != MessageBox.Confirm("确认撤单", "提示"))
                return;
            lock (objLock)
            {
                // The checked rows are copied into a list, so the deletions work on a fixed
                // snapshot.
                filteredEntrustInfos = this.EntrustInfos.Where(e => e.IsChecked).ToList();
            }
            await OnWithdrawAll(filteredEntrustInfos);
        }

        private async Task OnWithdrawAll(List<NightEntrustQryResponse> filteredEntrustInfos)
        {
            // An empty selection shows a notice and sends no requests.
            if (filteredEntrustInfos.Count <= 0)
            {
                MessageBox.Info("没有可撤单委托", "提示");
                return;
            }
            var items = filteredEntrustInfos.Select(e => new NightEntrustDeleteRequest(this.SecuUser) { PositionStr = e.PositionStr }).ToList();
            // Each delete request is tagged with the night-entrust tool source, parsed as an int
            // from the constant.
            items.ForEach(r => r.PtEntrustSrc = int.Parse(Bribebex.PBOXFAST.Infrastructure.Constant.TOOL_NIGHT_ENTRUST));
            string info = "全部撤单结果:\r\n";
            // Deletes are awaited one at a time, and a failure does not stop later ones; it only
            // adds its error text, so a summary with no error lines means every delete succeeded.
            foreach (var item in items)
            {
                var reply = await SecuUser.Api.NightEntrustDelete(item);
                if (reply.HasError)
                    info += reply.ErrorInfo + "\r\n";
            }
            MessageBox.Info(info, "全部撤单提示");
            // The list is refreshed afterwards to show which entrusts remain.
            await OnRefresh();
        }

    }
}
