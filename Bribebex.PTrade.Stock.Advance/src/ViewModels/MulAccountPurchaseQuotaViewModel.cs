/*
 * Fetches subscription purchase quotas for several accounts and exposes them as one list.
 * Assigning AccountInfos starts a refresh. Refresh queries every account in turn through
 * QueryAccount and QueryPurchaseQuota, then merges the rows. It fills in any missing stock account
 * and swaps in a new PurchaseQuotaInfos collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Views;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Exported as a non-shared part, so each import gets its own instance.
    /// </summary>
    [Export("MulAccountPurchaseQuotaViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MulAccountPurchaseQuotaViewModel : QueryPlugin
    {
        /// <summary>
        /// 多账户信息
        /// </summary>
        public List<MulAccountInfo> AccountInfos
        {
            get { return GetValue(() => AccountInfos); }
            set
            {
                // Setting a new account list calls OnRefresh from the change callback, so quotas
                // are queried again each time the list is assigned.
                SetValue(() => AccountInfos, value, async () =>
                {
                    await OnRefresh();
                });
            }
        }

        public ObservableCollection<PurchaseQuotaQryResponse> PurchaseQuotaInfos
        {
            get { return GetValue(() => PurchaseQuotaInfos); }
            set { SetValue(() => PurchaseQuotaInfos, value); }
        }

        public User User
        {
            get { return GetValue(() => User); }
            set { SetValue(() => User, value); }
        }

        public MulAccountPurchaseQuotaViewModel()
        {
            // Starts with an empty collection so bindings have a non-null source before any query
            // has run.
            PurchaseQuotaInfos = new ObservableCollection<PurchaseQuotaQryResponse>();
        }

        /// <summary>
        /// 查询账户
        /// </summary>
        protected override async Task Refresh()
        {
            if (AccountInfos == null)
                return;
            Reply<PurchaseQuotaQryResponse> reply = await QueryAccount();
            if (reply.Result.Count == 0)
                PurchaseQuotaInfos = new ObservableCollection<PurchaseQuotaQryResponse>();
            else
            {
                foreach (PurchaseQuotaQryResponse item in reply.Result)
                {
                    // Rows without a stock account are filled in from this plugin's own SecuUser
                    // by exchange type. Each lookup is awaited before the list is published.
                    if (string.IsNullOrEmpty(item.StockAccount))
                    {
                        item.StockAccount = await SecuUser.TradeData.GetStockAccountInfo(item.ExchangeType);
                    }
                }
                // The collection is replaced as a whole on the UI thread, not changed item by
                // item.
                Execute.OnUIThread(() => PurchaseQuotaInfos = new ObservableCollection<PurchaseQuotaQryResponse>(reply.Result));
            }
        }

        /// <summary>
        /// 查询多账户申购额度
        /// </summary>
        private async Task<Reply<PurchaseQuotaQryResponse>> QueryAccount()
        {
            Reply<PurchaseQuotaQryResponse> _reply = new Reply<PurchaseQuotaQryResponse>();
            // Accounts are queried one after another. A failed account is logged and left out, so
            // if every account fails the result looks the same as having no quotas.
            foreach (MulAccountInfo item in AccountInfos)
            {
                Reply<PurchaseQuotaQryResponse> reply = await QueryPurchaseQuota(item.SecuUser);
                if (!reply.HasError)
                    _reply.Result.AddRange(reply.Result);
                else
                    LogHelper.LogError(string.Format("更新资券失败：{0}", reply.ErrorInfo), null);
            }
            return _reply;
        }

        /// <summary>
        /// 查询申购额度
        /// </summary>
        private async Task<Reply<PurchaseQuotaQryResponse>> QueryPurchaseQuota(SecuUser user)
        {
            PurchaseQuotaQryRequest req = new PurchaseQuotaQryRequest(user);
            return await user.Api.QueryPurchaseQuota(req);
        }
    }
}
