/*
 * Shows credit (margin) asset data for several fund accounts at once. It builds the account list
 * from the multi-account service, asks each account's trade data to query its credit assets, and
 * then gathers each account's cached result into an observable collection for display. Two
 * LockActionHelper instances wrap the account setup and the rebuild of that collection, and
 * account setup always ends by starting a rebuild. A rebuild is started by a refresh in which
 * every query succeeded, by timing messages for listed accounts, or by a credit-user login, which
 * first reloads the accounts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.PTrade.Stock.Advance.Models;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 多账户信用资产查询
    /// </summary>
    [Export("MulAccountQueryMarginAssetViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MulAccountQueryMarginAssetViewModel : MulAccountQueryBase, IQueryCapitalPlugin
    {

        #region 可更改属性

        /// <summary>
        /// Each rebuild assigns a new collection through SetValue rather than changing the existing
        /// one.
        /// </summary>
        public ObservableCollection<CreditAssetQryResponse> MarginAssetInfos { get { return GetValue(() => MarginAssetInfos); } set { SetValue(() => MarginAssetInfos, value); } }

        public NodeType CreNodeType
        {
            get { return GetValue(() => CreNodeType); }
            set { SetValue(() => CreNodeType, value); }
        }

        /// <summary>
        /// 初始化账户信息
        /// </summary>
		LockActionHelper InitAccountInfoHelper = null;
        LockActionHelper RefreshDataHelper = null;

        #endregion

        #region MyRegion

        /// <summary>
        /// 构造函数
        /// </summary>
        public MulAccountQueryMarginAssetViewModel()
        {
            this.InitAccountInfoHelper = new LockActionHelper(InitAccountInfoMethod);
            this.RefreshDataHelper = new LockActionHelper(RefreshDataMethod);

            this.MarginAssetInfos = new ObservableCollection<CreditAssetQryResponse>();

            // If the base CreUser is null, the node type falls back to the default NodeType value.
            CreNodeType = ((User)base.CreUser)?.NodeType ?? default(NodeType);
        }


        #endregion



        #region 重写父类方法

        /// <summary>
        /// 订阅消息
        /// </summary>
        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            ///订阅定时更新查询
            SubscribeMessage<TimingUpdateMessage>(OnTimingUpdate, TimingUpdateTypeFilter, ThreadOption.PublisherThread);

            ///订阅用户登录消息
            SubscribeMessage<UserLoginMessage>(OnUserLogin);
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        protected override async Task Refresh()
        {
            string errorInfo = string.Empty;

            // The list is copied before any await, so a new AccountInfos assigned during the
            // queries does not change this loop.
            var accounts = this.AccountInfos.Select(i => i.CreUser).ToList();

            foreach (var creUser in accounts)
            {
                // Accounts are queried one at a time. The first failure stops the loop, so
                // errorInfo holds at most one message, e.g. the second of three accounts fails and
                // the third is never queried.
                var rep = await creUser.TradeData.QueryCreditAssetInfo();
                if (rep.HasError)
                {
                    errorInfo = errorInfo + rep.ErrorInfo + "\r\n";
                    break;
                }
            }

            // The collection is rebuilt only when every query succeeded. On an error the message
            // is shown and the old rows stay on screen.
            if (!string.IsNullOrEmpty(errorInfo))
            {
                MessageBox.Info(errorInfo, "彩虹量化");
            }
            else
            {
                ///刷新数据
                this.RefreshDataHelper.Do();
            }
        }

        /// <summary>
        /// 初始化账户信息
        /// </summary>
        protected override void InitAccountInfo()
        {
            this.InitAccountInfoHelper.Do();
        }

        #endregion

        #region Private method

        private void InitAccountInfoMethod()
        {
            ///添加账户信息
            var accountInfoList = MultiAccountService.Instance.MultiCreUsers.Select(i => new MulAccountInfo
            {
                Account = i.FundAccount,
                CreUser = i as CreUser
            });
            // The account list is replaced as a whole. Because the filter and the rebuild both
            // read AccountInfos, they see the new accounts from now on.
            this.AccountInfos = new List<MulAccountInfo>(accountInfoList);

            this.RefreshDataHelper.Do();
        }

        private void RefreshDataMethod()
        {
            // The rebuild only reads results already cached in each account's trade data and does
            // not query again.
            List<CreditAssetQryResponse> l = new List<CreditAssetQryResponse>();
            var accounts = AccountInfos.Select(p => p.CreUser).ToList();
            foreach (var i in accounts)
            {
                CreditAssetQryResponse item = i.TradeData.CreditAssetInfo;
                // Accounts without a cached result are skipped, so three accounts with one not yet
                // loaded give two rows.
                if (item != null)
                {
                    l.Add(item);
                }
            }
            MarginAssetInfos = new ObservableCollection<CreditAssetQryResponse>(l);
        }


        /// <summary>
        /// 定时刷新
        /// </summary>
        private void OnTimingUpdate(TimingUpdateMessage msg)
        {
            // 刷新数据
            this.RefreshDataHelper.Do();
        }

        /// <summary>
        /// 定时刷新过滤
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool TimingUpdateTypeFilter(TimingUpdateMessage msg)
        {

            // A timing message passes only if its FundAccount matches one in the current list, so
            // updates for other accounts cause no rebuild.
            var accounts = AccountInfos.Select(i => i.Account);
            if (accounts.Contains(msg.FundAccount))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="notify"></param>
        private void OnUserLogin(UserLoginMessage notify)
        {
            // Only credit-type logins count, and only while CreUser is set. The node type is
            // updated before the accounts are reloaded.
            if (notify.UserType == UserType.Credit && CreUser != null)
            {
                this.CreNodeType = CreUser.NodeType;

                ///初始化账户信息
                this.InitAccountInfoHelper.Do();
            }
        }

        #endregion
    }
}
