/*
 * Shows a query view of vote entrust records for the current user. Search clears a private backing
 * list, queries the API, copies any results into the list and then swaps in a fresh
 * VoteEntrustInfos collection built from it. A search runs when the view opens, when QueryCommand
 * or a refresh runs, when an InitDataMessage arrives, and when a VoteMessage for this user's
 * account arrives. Message handlers run on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Margin.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryMarginSHVoteEntrustViewModel", typeof(IPlugin))]
    public class QueryMarginSHVoteEntrustViewModel : QueryPlugin
    {
        /// <summary>
        /// Reused across searches. It is cleared at the start of each Search and is the only source
        /// for VoteEntrustInfos.
        /// </summary>
        private List<SecuprtEntrustQryResponse> _entrustQryResponses;

        public ObservableCollection<SecuprtEntrustQryResponse> VoteEntrustInfos
        {
           get { return GetValue(() => VoteEntrustInfos); }
           set 
           { 
              SetValue(() => VoteEntrustInfos, value);
           }  
        }

        public QueryMarginSHVoteEntrustViewModel()
        {
            _entrustQryResponses = new List<SecuprtEntrustQryResponse>();
            VoteEntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>();
        }

        /// <summary>
        /// The InitDataMessage subscription is made before the first search, which shows any query
        /// error in a message box.
        /// </summary>
        public override async void OnOpened()
        {
            SubscribeMessage<InitDataMessage>(OnInitDataReceived, null, ThreadOption.UIThread);
            await Search();
        }

        protected override async Task Refresh()
        {
            await Search();
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            this.SubscribeMessage<VoteMessage>(OnVoteMessage, null, ThreadOption.UIThread);
        }

        /// <summary>
        /// Passes false so that reloads started by init fail without a popup and leave the list
        /// empty.
        /// </summary>
        protected override async Task HandleInit()
        {
            await Search(false);
        }

        public AsyncCommand QueryCommand
        {
            // Each read of this property builds a new AsyncCommand that refreshes through the base
            // class's OnRefresh.
            get { return new AsyncCommand(ExecuteQuery); }
        }

        private async Task ExecuteQuery()
        {
            await OnRefresh();
        }

        private async Task Search(bool isPopError = true)
        {
            _entrustQryResponses.Clear();
            var reply = await QueryVoteEntrusts();
            if (reply.HasError)
            {
                if (isPopError)
                {
                    MessageBox.Error(reply.ErrorInfo, "数据查询错误");
                }
            }
            else if (reply.Result.Count > 0)
            {
                 var tempResults = reply.Result;
                _entrustQryResponses.AddRange(tempResults);
            }
            
            // This runs on every path, so an error or an empty result clears the displayed rows
            // instead of leaving stale ones.
            VoteEntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>(_entrustQryResponses);
        }

        private async Task<Reply<SecuprtEntrustQryResponse>>  QueryVoteEntrusts()
        {
            // Both entrust-property filters are sent as empty strings.
            var request = new SecuprtEntrustQryRequest(CreUser)
            { 
               EnEntrustProp ="", EntrustProp = ""
            };
            var reply = await CreUser.Api.QuerySecuprtEntrust(request);
            return reply;
        }

        private async void OnInitDataReceived(InitDataMessage obj)
        {
            await OnHandleInit();
        }

        private async void OnVoteMessage(VoteMessage msg)
        {
            // A refresh happens only when the fund account, asset property and exchange type all
            // match. Any other vote message is ignored.
            if (msg.FundAccount == CreUser.FundAccount
                && msg.AssetProp == CreUser.AssetProp
                && msg.ExchangeType == Constant.SH_EXCHANGE_TYPE
                )
            {
                await OnRefresh();
            }
        }
    }
}
