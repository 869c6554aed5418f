/*
 * Displays the swap entrust (order) list the same way: opening triggers a refresh, and Refresh
 * queries entrusts through the swap user's trade data, shows any error in a message box, and
 * otherwise replaces EntrustInfos with the fetched rows.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using DevExpress.Xpf.Grid;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Swap.ViewModels
{
    /// <summary>
    /// 查询委托Vm
    /// </summary>
    [Export("QuerySwapEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuerySwapEntrustViewModel : QueryPlugin, IQueryEntrustPlugin
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public QuerySwapEntrustViewModel()
        {
            // Loads the swap language resources so the TIP caption used in error messages can be
            // resolved.
            TextManager.ResManager.Load("Resources/SwapLanguage");
            // Gives the binding an empty, non-null collection until the first successful query.
            EntrustInfos = new ObservableCollection<SwapEntrustQryResponse>();
        }

        /// <summary>
        /// 数据来源
        /// </summary>
        public ObservableCollection<SwapEntrustQryResponse> EntrustInfos
        {
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }

        /// <summary>
        /// 打开时刷新
        /// </summary>
        public override async void OnOpened()
        {
            await OnRefresh();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <returns></returns>
        protected async override Task Refresh()
        {
            // If no swap user is set, Refresh does nothing and EntrustInfos keeps its rows.
            if (SwapUser != null)
            {
                var response = await SwapUser.TradeData.QueryEntrustInfo();
                if (response.HasError)
                {
                    MessageBox.Error(response.ErrorInfo, TextManager.Lang("TIP"));
                }
                else
                {
                    // The read happens only after a successful query, so an error leaves the old
                    // entrusts in place.
                    UpdateEntrustInfo();
                }
            }
        }

        private void UpdateEntrustInfo()
        {
            var datas = SwapUser.TradeData.GetEntrustInfos();
            // Replaces the whole collection instance with one copied from the fetched entrusts,
            // rather than clearing and refilling it.
            EntrustInfos = new ObservableCollection<SwapEntrustQryResponse>(datas);
        }
    }
}
