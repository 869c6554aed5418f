// Members of SecuTradeData from another version of the program (moved here from the .2, .3, .5
// and .6 pieces): nothing calls them, and they use members that no file holds. Left out of the build.
using Newtonsoft.Json;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Linq;
using TORREBEX;
using Bribebex.Core;
using TORREBEX.WPF.Core;
using TORREBEX.WPF.Controls;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.PBOXFAST;
using QUABERIX.Common.Models;
using IntPtr = System.IntPtr;
using TORREBEX.Communication;
using QUABERIX.Common.Config;
using TORREBEX.Log;
using Bribebex.TradeApi;
using Microsoft.Win32;
using System.Runtime.CompilerServices;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public partial class SecuTradeData : TradeData
    {
        /// <summary>
        /// The one-second delay runs first so that login state can settle before the button is
        /// synced. async void means callers cannot await this, and an exception here is not seen by
        /// the caller.
        /// </summary>
        protected override async void RobinCheck()
        {
            await Task.Delay(1000);

            if (!Login.IsStoked)
                Login.RobinBtn.Reset();

            // Either the login control is re-enabled, or the button's Enabled flag is set to match
            // the login check. It is never both in one call.
            bool isLogin = LoginValid();
            if (!Login.IsEnabled && Login.RobinBtn.Enabled)
                Login.IsEnabled = true;
            else if (Login.RobinBtn.Enabled != isLogin)
                Login.RobinBtn.Enabled = isLogin;
        }

        /// <summary>
        /// All init steps run in order on one background task, off the UI thread. An exception in
        /// one step skips the steps after it and surfaces at the await.
        /// </summary>
        public async Task InitIntendData()
        {
            var t = new Task(() =>
            {
                InitIntendProperty();
                InitIntendStock();
                InitIntendAccountProperty();
                InitIntendCombPoints();
                InitIntendAlgScript();
                InitIntendGrid3Template3();
                InitQuickOrderButtonCategory();
                InitCheckCDRParm();
            });
            t.Start();

            await t;
        }
        // 查询股东代码
        public async Task<Reply> QueryStockAccount()
        {
            // The reply is returned whatever its error code, after the sequence ids have been
            // updated from whatever StockholderInfos holds at that point.
            var reply = await User.Api.QueryStockAccount();

            // set previously entrust id
            var config = Global.GetItem<UserConfig>();
            // One PreviouslyEntrustId record is kept per fund account and is created on first use.
            // SEID_HA is raised to the largest EntrustSeqId across all holder records, by ordinal
            // string CompareTo. For example, "0099" against "0100" gives "0100". Values of
            // different lengths compare by text, not by number.
            var aids = config.FundAccount2EntrustIds.GetOrAdd(User.FundAccount, new UserConfig.PreviouslyEntrustId());
            foreach (var si in User.StockholderInfos) {
                aids.SEID_HA = (aids.SEID_HA.CompareTo(si.EntrustSeqId)>0) ? aids.SEID_HA : si.EntrustSeqId;
            }

            return reply;
        }

        /// <summary>
        /// 查询账户资金信息。
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> QueryCapitalInfo()
        {
            return await User.Api.QueryCapitalInfo();
        }

        /// <summary>
        /// 查询账户持仓信息。
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> QueryPositionInfo()
        {
            var reply = await User.Api.QueryPositionInfo();
            return reply;
        }

        /// <summary>
        /// 查询账户委托信息。
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> QueryEntrustInfo()
        {
            var reply = await User.Api.QueryEntrustInfo();

            return reply;
        }

        /// <summary>
        /// 查询账户成交信息。
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> QueryDealInfo()
        {
            var reply = await User.Api.QueryDealInfo();
            return reply;
        }
        /// <summary>
        /// This returns the holder code for the exchange, or null when there is no SecuUser, no
        /// matching record, or on failure.
        /// </summary>
        public async Task<string> GetStockAccountInfo(string exchangeType)
        {
            StockholderInfo stockAccountInfo = null;

            try
            {
                var user = SecuUser;
                if (user == null)
                {
                    return null;
                }
                string strExchangeType = exchangeType;
                // HA is looked up as SH and XE as SZ, because holder records are stored under
                // SH/SZ. Any other code is matched as given.
                if (strExchangeType == ExchangeType.HA.ToString())
                {
                    strExchangeType = ExchangeType.SH.ToString();
                }
                else if (strExchangeType == ExchangeType.XE.ToString())
                {
                    strExchangeType = ExchangeType.SZ.ToString();
                }
                // StockholderInfos is read under StockholderInfoLock because a stockholder query
                // can refill it concurrently.
                lock (StockholderInfoLock)
                {
                    stockAccountInfo = user.StockholderInfos.Find(p => p.ExchangeType == strExchangeType);
                }
                // On a miss the holder accounts are queried once and the lookup is retried. If the
                // exchange is still absent, the result is null. A failed query shows a warning and
                // returns null.
                if (stockAccountInfo == null)
                {
                    Reply stockAccountreply = await user.QueryStockAccount();
                    if (stockAccountreply.ErrCode == (int)ASPErrCode.SUCCESS)
                    {
                        lock (StockholderInfoLock)
                        {
                            stockAccountInfo = user.StockholderInfos.Find(p => p.ExchangeType == strExchangeType);
                        }
                    }
                    else
                    {
                        Notification.Warning(stockAccountreply.Error.ErrorInfo);
                        return null;
                    }

                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so the caller gets null rather than an
                // error.
                UcfContext.LogException(e);
            }
            if (stockAccountInfo == null)
                return null;
            return stockAccountInfo.Holder;
        }

        /// <summary>
        /// This is the same lookup as GetStockAccountInfo but returns the holder's ID card number.
        /// </summary>
        public async Task<string> GetStockAccountIdNo(string exchangeType)
        {
            StockholderInfo stockAccountInfo = null;

            try
            {
                var user = SecuUser;
                if (user == null)
                {
                    return null;
                }
                string strExchangeType = exchangeType;
                if (strExchangeType == ExchangeType.HA.ToString())
                {
                    strExchangeType = ExchangeType.SH.ToString();
                }
                else if (strExchangeType == ExchangeType.XE.ToString())
                {
                    strExchangeType = ExchangeType.SZ.ToString();
                }
                lock (StockholderInfoLock)
                {
                    stockAccountInfo = user.StockholderInfos.Find(p => p.ExchangeType == strExchangeType);
                }
                if (stockAccountInfo == null)
                {
                    Reply stockAccountreply = await user.QueryStockAccount();
                    if (stockAccountreply.ErrCode == (int)ASPErrCode.SUCCESS)
                    {
                        lock (StockholderInfoLock)
                        {
                            stockAccountInfo = user.StockholderInfos.Find(p => p.ExchangeType == strExchangeType);
                        }
                    }
                    else
                    {
                        Notification.Warning(stockAccountreply.Error.ErrorInfo);
                        return null;
                    }

                }
            }
            catch (Exception e)
            {
                UcfContext.LogException(e);
            }
            if (stockAccountInfo == null)
                return null;
            return stockAccountInfo.IdentifiedCardNo;
        }

        /// <summary>
        /// This is the same lookup but returns the seat number.
        /// </summary>
        public async Task<string> GetStockAccountSeatNo(string exchangeType)
        {
            StockholderInfo stockAccountInfo = null;

            try
            {
                var user = SecuUser;
                if (user == null)
                {
                    return null;
                }
                string strExchangeType = exchangeType;
                if (strExchangeType == ExchangeType.HA.ToString())
                {
                    strExchangeType = ExchangeType.SH.ToString();
                }
                else if (strExchangeType == ExchangeType.XE.ToString())
                {
                    strExchangeType = ExchangeType.SZ.ToString();
                }
                lock (StockholderInfoLock)
                {
                    stockAccountInfo = user.StockholderInfos.Find(p => p.ExchangeType == strExchangeType);
                }
                if (stockAccountInfo == null)
                {
                    Reply stockAccountreply = await user.QueryStockAccount();
                    if (stockAccountreply.ErrCode == (int)ASPErrCode.SUCCESS)
                    {
                        lock (StockholderInfoLock)
                        {
                            stockAccountInfo = user.StockholderInfos.Find(p => p.ExchangeType == strExchangeType);
                        }
                    }
                    else
                    {
                        // Unlike the two lookups above, a failed query here does not return early.
                        // It falls through to the null check, with the same null result.
                        Notification.Warning(stockAccountreply.Error.ErrorInfo);
                    }

                }
            }
            catch (Exception e)
            {
                UcfContext.LogException(e);
            }
            if (stockAccountInfo == null)
                return null;
            return stockAccountInfo.SeatNo;
        }
        
        

        /// <summary>
        /// 页面初始化操作
        /// </summary>
        /// <returns></returns>
        public override async Task DoInitPage()
        {
            // Pages in DataService mode skip all account loading.
            if ((Bribebex.WPF.Core.IoC.Get<IGlobal>() as Global).RunMode == RunMode.DataService)
                return;

            await this.InitTerminalConfigInfos();

            await this.QueryStockAccount();

            //查询权限信息
            if (this.User.NodeType != NodeType.HTSMINI && this.User.NodeType != NodeType.KCXP && this.User.NodeType != NodeType.HTS && this.User.NodeType != NodeType.ATP && this.User.NodeType != NodeType.HTFTS && this.User.NodeType != NodeType.KDMIDJZ && this.User.NodeType != NodeType.BRIRITOR)
                await this.QueryAssetRights();

            // Runs after the stock account query and before capital queries that read AmAssetInfos
            // for O32.
            await this.QueryAmAssetInfo();

            // Client info sync is skipped without a database or when the setting disables it.
            if (!this.User.IsWithoutDataBase && !SettingService.Read<bool>(Public.NO_NEED_SYNC_STOCKHOLDERDATA))
                await this.UpdateClientInfo();

            if (!UfxCallback.IsXCMode)
                await this.QueryContractStatusServer();
        }

        /// <summary>
        /// 融资融券账户资产信息
        /// </summary>
        public async void QueryEntrustBalance()
        {
            Reply<AmAssetQryResponse> rsp = await User.Api.AmAssetQuery(new AmAssetQryRequest(User));

            if (!rsp.HasError)
            {
                foreach (AmAssetQryResponse info in rsp.Result)
                {
                    // Rows whose five filler and reserved fields are all empty are skipped and
                    // never reach the cache.
                    if (string.IsNullOrEmpty(info.Fillers)
                       && string.IsNullOrEmpty(info.Fillers2)
                       && string.IsNullOrEmpty(info.Reserved)
                       && string.IsNullOrEmpty(info.Reserved2)
                       && string.IsNullOrEmpty(info.Reserved3))
                    {
                        continue;
                    }

                    int findIndex = -1;
                    // Rows are matched on account code plus asset number. A match is replaced in
                    // place, which keeps its list position, and a new row is appended.
                    findIndex = EntrustBalanceInfos.FindIndex(r => r.AccountCode == info.AccountCode && r.AssetNo == info.AssetNo);
                    if (findIndex >= 0)
                    {
                        EntrustBalanceInfos[findIndex] = info;
                    }
                    else
                    {
                        EntrustBalanceInfos.Add(info);
                    }
                }

                EventAggregator.GetEvent<PubSubEvent<EntrustBalanceInfoUpdateMessage>>()
                               .Publish(new EntrustBalanceInfoUpdateMessage
                               {
                                   UpdateType = "Full",
                                   FundAccount = User.FundAccount
                               });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartTask()
        {
            Task.Run(() => CompletedCheckTask());
            Task.Run(() => SecuASynCheckTask());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunBackgroundTask()
        {
            Task.Run(() => BackgroundTaskAsync());
        }
    }
}
