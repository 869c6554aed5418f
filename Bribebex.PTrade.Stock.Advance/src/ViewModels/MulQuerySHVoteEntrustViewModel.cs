/*
 * Shows the vote entrust records for one selected account and reloads them when the account is
 * set, when the view opens, when the query command runs, and on init-data or matching vote
 * messages. Every path ends in OnRefresh, which does nothing while CurrAccountInfo is null.
 * Otherwise it asks the account's own trade API for records and swaps VoteEntrustInfos for a new
 * collection. Refreshes started by the user or by a vote message show errors in a message box,
 * while account changes and init-data messages refresh silently.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Exported as an IPlugin under a string contract with NonShared policy, so each import gets
    /// its own instance holding its own account and list.
    /// </summary>
    [Export("MulQuerySHVoteEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MulQuerySHVoteEntrustViewModel : MulAccountQueryBase
    {
        #region Property

        public ObservableCollection<SecuprtEntrustQryResponse> VoteEntrustInfos
        {
            get { return GetValue(() => VoteEntrustInfos); }
            set { SetValue(() => VoteEntrustInfos, value); }
        }

        public override MulAccountInfo CurrAccountInfo
        {
            get { return GetValue(() => CurrAccountInfo); }
            set
            {
                // The async callback given to SetValue awaits OnHandleInit, and HandleInit below
                // refreshes with error popups turned off.
                SetValue(() => CurrAccountInfo, value, async () =>
                {
                    await this.OnHandleInit();
                });
            }
        }
        #endregion

        #region Constructor

        public MulQuerySHVoteEntrustViewModel()
        {
            VoteEntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>();
        }

        #endregion
        
        #region Method

        /// <summary>
        /// Left empty because the account arrives only through UpdateParam and the CurrAccountInfo
        /// setter.
        /// </summary>
        protected override void InitAccountInfo()
        {
        }

        public override void UpdateParam(object param)
        {
            // A null param clears the account and empties the list, since OnRefresh skips all work
            // while the account is null and would leave the old rows showing.
            if (param == null)
            {
                CurrAccountInfo = null;
                VoteEntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>();
                return;
            }

            // A param of any other type also yields null through as, but unlike the null branch it
            // leaves the current list in place.
            CurrAccountInfo = param as MulAccountInfo;
        }

        public async override void OnOpened()
        {
            base.OnOpened();
            await Refresh();
        }

        protected async override Task Refresh()
        {
            base.Refresh();
            await this.OnRefresh();
        }

        protected async override Task HandleInit()
        {
            await this.OnRefresh(false);
        }

        #endregion

        #region Command

        private async Task Query()
        {
            await this.OnRefresh();
        }

        public AsyncCommand QueryCommand
        {
            // A new command is built on every read of this property, and each one runs Query,
            // which refreshes with error popups.
            get { return new AsyncCommand(Query); }
        }

        #endregion

        #region Helper

        private async Task OnRefresh(bool isPopError = true)
        {
            if (CurrAccountInfo != null)
            {
                List<SecuprtEntrustQryResponse> voteInfos = new List<SecuprtEntrustQryResponse>();
                var voteInfoReply = await this.QueryVoteEntrustInfo();
                // On error the list is still replaced by an empty one, so rows from an earlier
                // query are cleared even when no message is shown.
                if (voteInfoReply.HasError)
                {
                    if (isPopError)
                        MessageBox.Error(voteInfoReply.ErrorInfo, "资金账户无实际记录");
                }
                else if (voteInfoReply.Result.Count > 0)
                {
                    var list = voteInfoReply.Result;
                    voteInfos.AddRange(list);
                }
                VoteEntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>(voteInfos);
            }
        }
        /// <summary>
        /// 查询沪市投票委托信息
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<SecuprtEntrustQryResponse>> QueryVoteEntrustInfo()
        {
            // The request is built from the account's securities user with both entrust prop
            // fields set to "0", and it is sent through that same user's Api.
            var req = new SecuprtEntrustQryRequest(CurrAccountInfo.SecuUser)
            {
                EnEntrustProp = "0",
                EntrustProp = "0"
            };
            var reply = await CurrAccountInfo.SecuUser.Api.QuerySecuprtEntrust(req);
            return reply;
        }

        #endregion

        #region 消息响应处理
        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            this.SubscribeMessage<InitDataMessage>(OnInitDataMessage, null, ThreadOption.UIThread);
            this.SubscribeMessage<VoteMessage>(OnVoteMessage, null, ThreadOption.UIThread);
        }

        /// <summary>
        /// 响应用户登录消息
        /// </summary>
        /// <param name="msg"></param>
        private async void OnInitDataMessage(InitDataMessage msg)
        {
            await this.OnRefresh(false);
        }

        /// <summary>
        /// 响应投票消息
        /// </summary>
        /// <param name="msg"></param>
        private async void OnVoteMessage(VoteMessage msg)
        {
            // The null check comes first so the SecuUser reads cannot fail; a refresh happens only
            // when the fund account and asset prop both match the current user and the exchange
            // type is "1".
            if (CurrAccountInfo != null && msg.FundAccount == CurrAccountInfo.SecuUser.FundAccount && msg.AssetProp == CurrAccountInfo.SecuUser.AssetProp && msg.ExchangeType == "1")
            {
                await this.OnRefresh();
            }
        }
        #endregion
    }
}
