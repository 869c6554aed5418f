/*
 * Loads margin entrust records through the current user's trade API and shows them as a bindable
 * collection in a query plugin. Opening subscribes to init messages and runs a query that reports
 * errors. Init handling queries silently, while refresh and the query command report errors. A
 * vote message for the same account with exchange type "1" triggers a refresh. Each query clears a
 * shared buffer, fills it on success, and then replaces the displayed collection.
 */
using System;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using System.ComponentModel.Composition;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Margin.ViewModels
{

    /// <summary> 券：深圳委托查询 </summary>
    [Export("QueryMarginSZVoteEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryMarginSZVoteEntrustViewModel : QueryPlugin
    {
        #region Fields

        private List<MarginEntrustQryResponse> _innerList;

        #endregion

        #region Commands 

        /// <summary> 查询命令 </summary>
        public AsyncCommand QueryCommand
        {
            get
            {
                // The getter builds a new AsyncCommand each time it is read, and each one
                // delegates to OnRefresh.
                return new AsyncCommand(() =>
                {
                    return OnRefresh();
                });
            }
        }

        #endregion

        #region Constructors 


        /// <summary> 构造方法 </summary>
        public QueryMarginSZVoteEntrustViewModel()
        {
            this._innerList = new List<MarginEntrustQryResponse>();
            VoteEntrustInfos= new ObservableCollection<MarginEntrustQryResponse>();
        }

        #endregion

        #region Virtual Methods 

        /// <inheritdoc /> 
        public override async void OnOpened()
        {
            SubscribeMessage<InitDataMessage>(OnInitDataMessage, null, ThreadOption.UIThread);
            await PrivateQuery(true);
        }


        /// <inheritdoc /> 
        protected override async Task Refresh()
        {
            await PrivateQuery(true);
        }

        /// <inheritdoc /> 
        protected override async Task HandleInit()
        {
            // Passing false means a failed query during init leaves an empty list and shows no
            // message box.
            await PrivateQuery(false);
        }
        #endregion

        #region Inner Methods 

        //初始化
        private async void OnInitDataMessage(InitDataMessage msg)
        {
            await OnHandleInit();
        }

        /// <inheritdoc />
        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            //委托成功时刷新
            SubscribeMessage<VoteMessage>(OnVoteMessage, null, ThreadOption.UIThread);
        }

        /// <summary>
        /// Because this is async void, an exception from the refresh is not returned to the message
        /// publisher.
        /// </summary>
        private async void OnVoteMessage(VoteMessage msg)
        {
            // Both the fund account and the asset property must match the current user, so
            // messages for other accounts are ignored.
            if (msg.FundAccount == CreUser.FundAccount && msg.AssetProp == CreUser.AssetProp)
                if (msg.ExchangeType == "1")//深圳
                    await OnRefresh();
        }
        #endregion

        #region Properties 

        /// <summary> 委托信息记录 </summary>
        public ObservableCollection<MarginEntrustQryResponse> VoteEntrustInfos
        {
            get { return GetValue(() => VoteEntrustInfos); }
            set { SetValue(() => VoteEntrustInfos, value); }
        }


        #endregion

        /// <summary> 查询 </summary>
        async Task<Reply<MarginEntrustQryResponse>> QueryMarginEntrust(MarginEntrustQryRequest rq)
        {
            var rp = await CreUser.Api.QueryMarginEntrust(rq);
            return rp;
        }

        /// <summary> 查询 </summary>
        async Task PrivateQuery(bool isPopError = true)
        {
            // The buffer is cleared before the await, so a failed query ends with an empty
            // collection instead of the previous rows.
            this._innerList.Clear();

            var rp = await QueryMarginEntrust(new MarginEntrustQryRequest(this.CreUser){EnEntrustProp = "2", EntrustProp = "2"});
            if (rp.HasError)
            {
                if (isPopError)
                    MessageBox.Error(rp.ErrorInfo, "错误");
            }
            else
                if (rp.Result.Count > 0)
                {
                    var List = rp.Result;
                    this._innerList.AddRange(List);
                }
            // This runs on both the error path and the success path. It assigns a new collection
            // built from the buffer rather than changing the old one.
            VoteEntrustInfos = new ObservableCollection<MarginEntrustQryResponse>(this._innerList);

        }
    }
}
