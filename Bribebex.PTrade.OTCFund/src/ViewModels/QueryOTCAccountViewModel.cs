/*
 * Loads the holder account list for the current user from the OTC fund service and exposes it for
 * binding. Opening the view triggers OnRefresh. Refresh sends one account query through
 * QuerySecumAcctRequest. On success it replaces the whole collection; on error it shows the
 * reply's error text in a message box and leaves the previous list in place.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    /// <summary>
    /// 查询OTC账户插件的视图模型
    /// </summary>
    [Export("QueryOTCAccountViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryOTCAccountViewModel : QueryPlugin
    {
        #region 属性

        /// <summary>
        /// 账户列表
        /// </summary>
        public ObservableCollection<SecumAcctQryResponse> AccountInfos
        {
            get { return GetValue(() => AccountInfos); }
            set { SetValue(() => AccountInfos, value); }
        }

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryOTCAccountViewModel()
        {
            Title = "OTC账户查询";

            // Starts empty so the bound grid has a collection to show until the first query
            // returns.
            AccountInfos = new ObservableCollection<SecumAcctQryResponse>();
        }

        /// <summary>
        /// 打开时刷新
        /// </summary>
        public override async void OnOpened()
        {
            base.OnOpened();
            // OnOpened is void in the base, so the refresh is awaited inside an async void
            // override and the caller that opens the view does not wait for it to finish.
            await OnRefresh();
        }

        /// <summary>
        /// 刷新时调用
        /// </summary>
        protected override async Task Refresh()
        {
            var replay = await QuerySecumAcctRequest();
            if (!replay.HasError)
            {
                // A new collection is assigned rather than filling the old one, so bindings
                // receive the whole result through one property assignment.
                AccountInfos = new ObservableCollection<SecumAcctQryResponse>(replay.Result);
            }
            else
            {
                // AccountInfos is not changed on this path, so rows from the last successful query
                // stay visible.
                MessageBox.Error(replay.ErrorInfo, "持有人列表");
            }
        }

        private async Task<Reply<SecumAcctQryResponse>> QuerySecumAcctRequest()
        {
            // The request is built from SecuUser, and the reply goes back unchanged so Refresh can
            // test HasError itself.
            var request = new SecumAcctQryRequest(SecuUser);
            var replay = await OTCFundService.Instance.Api.QuerySecumAcct(request);

            return replay;
        }
    }
}
