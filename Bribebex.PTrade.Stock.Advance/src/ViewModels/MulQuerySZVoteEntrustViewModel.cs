/*
 * Keeps a list of vote-property entrust records for the current account and reloads it when the
 * account changes, the view opens, a refresh or query command runs, initial data arrives, or a
 * matching vote message comes. Each load builds a query request from the account's user and calls
 * that user's API. On error the list is replaced by an empty one, and a message box shows unless
 * the load was started by init. Loads do nothing until CurrAccountInfo is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.PTrade.Stock.Advance.Models;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("MulQuerySZVoteEntrustViewModel", typeof(IPlugin))]
    public class MulQuerySZVoteEntrustViewModel : MulAccountQueryBase
    {
        public ObservableCollection<EntrustQryResponse> VoteEntrustInfos
        {
            get { return GetValue(() => this.VoteEntrustInfos); }
            set { SetValue(() => this.VoteEntrustInfos, value); }
        }

        public override MulAccountInfo CurrAccountInfo
        {
            get { return GetValue(() => this.CurrAccountInfo); }
            // Passes OnRefresh as the change callback, so assigning an account through UpdateParam
            // starts a reload.
            set { SetValue(() => this.CurrAccountInfo, value, async () => await OnRefresh()); }
        }

        public MulQuerySZVoteEntrustViewModel()
        {       
            
            this.VoteEntrustInfos = new ObservableCollection<EntrustQryResponse>();
        }

        protected override void InitAccountInfo()
        {

        }

        public override void UpdateParam(object param)
        {
            if (param != null)
            {
                // A param that is not a MulAccountInfo becomes null here, so later queries return
                // without loading.
                this.CurrAccountInfo = param as MulAccountInfo;
                
            }
            else
            {
                
                this.CurrAccountInfo = null;
                // The list is cleared here because queries skip a null account and would leave old
                // rows showing.
                this.VoteEntrustInfos = new ObservableCollection<EntrustQryResponse>();

            }
        }

        public async override void OnOpened()
        {
            await QueryVoteEntrusts(true);
        }

        protected async override Task Refresh()
        {
            await QueryVoteEntrusts(true);
        }

        protected async override Task HandleInit()
        {
            // Init loads pass false so no error box pops up; opening and refreshing pass true.
            await QueryVoteEntrusts(false);
        }

        private async Task QueryVoteEntrusts(bool isPopError = true)
        {
            // Without an account the existing collection stays as it is.
            if (CurrAccountInfo == null) return;
            var voteEntrustResulst = new List<EntrustQryResponse>();
            var entrustReply = await GetVoteEntrustInfo();
            if (entrustReply.HasError)
            {
                if (isPopError)
                {
                    MessageBox.Error(entrustReply.ErrorInfo, "查询失败");
                }
            }
            else if(entrustReply.Result.Count>0)
            {
                var responces = entrustReply.Result;

                voteEntrustResulst.AddRange(responces);
            }
            // Runs after errors too, so a failed query turns e.g. 3 shown rows into 0; a new
            // collection is assigned rather than clearing the old one.
            this.VoteEntrustInfos = new ObservableCollection<EntrustQryResponse>(voteEntrustResulst);
        }
       
        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            //订阅基础消息
            //登录后消息
            SubscribeMessage<InitDataMessage>(async a => await OnHandleInit(), null, ThreadOption.UIThread);
            //投票业务消息
            SubscribeMessage<VoteMessage>(async msg =>
            {
                // Only vote messages matching this account's fund account, asset property and the
                // SZ exchange constant trigger a refresh.
                if (CurrAccountInfo != null && msg.FundAccount == CurrAccountInfo.SecuUser.FundAccount && msg.AssetProp == CurrAccountInfo.SecuUser.AssetProp
                    && msg.ExchangeType == UserConstant.ExchangeSZ)
                {
                    await OnRefresh();
                }
            }, null, ThreadOption.UIThread);
        }

        #region 业务命令定义
        public AsyncCommand QueryCommand
        {
            get
            {
                // Each read of the property builds a new command instance.
                return new AsyncCommand(async () =>
                {
                    await OnRefresh();
                });
            }
        }

        private async Task<Reply<EntrustQryResponse>> GetVoteEntrustInfo()
        {
            // Both entrust property fields carry the vote constant so the query returns vote
            // entrusts only.
            var entRequest = new EntrustQryRequest(CurrAccountInfo.SecuUser)
            {
                EnEntrustProp = EntrustPropertyConst.ENTRUST_PROP_VOTE,
                EntrustProp = EntrustPropertyConst.ENTRUST_PROP_VOTE
            };
            var reply = await CurrAccountInfo.SecuUser.Api.QueryEntrust(entRequest);
            return reply;
        }
        #endregion
        
    }
}
