/*
 * Displays the swap deal list: opening triggers a refresh, and each refresh asks the current swap
 * user's trade data to query deals, then either reports the error or copies the fetched rows into
 * DealInfos for binding.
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
    /// 查询成交Vm
    /// </summary>
    [Export("QuerySwapDealViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuerySwapDealViewModel : QueryPlugin, IQueryDealPlugin
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public QuerySwapDealViewModel()
        {
            // Loads the swap text resources so later lookups, such as the TIP caption, can find
            // their strings.
            TextManager.ResManager.Load("Resources/SwapLanguage");
            // Starts empty so a bound view has a non-null source before the first refresh.
            DealInfos = new ObservableCollection<SwapDealQryResponse>();
        }

        /// <summary>
        /// 数据来源
        /// </summary>
        public ObservableCollection<SwapDealQryResponse> DealInfos
        {
            get { return GetValue(() => DealInfos); }
            set { SetValue(() => DealInfos, value); }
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
            // With no swap user nothing is queried, and the current rows stay as they are.
            if (SwapUser != null)
            {
                var response = await SwapUser.TradeData.QueryDealInfo();
                if (response.HasError)
                {
                    MessageBox.Error(response.ErrorInfo, TextManager.Lang("TIP"));
                }
                else
                {
                    // Rows are reloaded only on success; after an error the previous DealInfos
                    // stay shown.
                    UpdateDealInfo();
                }
            }
        }

        private void UpdateDealInfo()
        {
            var datas = SwapUser.TradeData.GetDealInfos();
            // Assigns a new collection built from the fetched deals instead of editing the old
            // instance.
            DealInfos = new ObservableCollection<SwapDealQryResponse>(datas);
        }
    }
}
