/*
 * Shows a voting popup for holdings that have open votes, using either the securities account or
 * the margin account. UpdateParam receives a bool: true runs the en-vote query, and false runs the
 * online vote query. Each query picks the account from its node type and menu rights, then calls
 * that account's API. It opens this plugin as a dialog only when there are results to show, after
 * storing them in one of the two collections and setting IsEnVote to say which one. The online
 * query first waits for trade data, then keeps only votes that match a held position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Linq;
using System.Collections.ObjectModel;


namespace Bribebex.PTrade.Shell.ViewModels
{
    [Export(@"VoteInfoPopupViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class VoteInfoPopupViewModel:Plugin
    {
        /// <summary>
        /// True when EnVoteInfos holds the results last shown, false when VoteInfos does; the query
        /// methods set it just before opening the dialog.
        /// </summary>
        public bool IsEnVote
        {
            get
            {
                return GetValue(() => IsEnVote);
            }
            set
            {
                SetValue(() => IsEnVote, value);
            }
        }

        public ObservableCollection<SecuVoteInfoResponse> VoteInfos
        {
            get
            {
                return GetValue(() => VoteInfos);
            }
            set
            {
                SetValue(() => VoteInfos, value);
            }
        }

        public ObservableCollection<SecuEnVoteInfoGetResponse> EnVoteInfos
        {
            get
            {
                return GetValue(() => EnVoteInfos);
            }
            set
            {
                SetValue(() => EnVoteInfos, value);
            }
        }

        /// <summary>
        /// Both collections start empty rather than null, so readers see empty lists before any
        /// query has run.
        /// </summary>
        public VoteInfoPopupViewModel()
        {
            IsEnVote = false;
            VoteInfos = new ObservableCollection<SecuVoteInfoResponse>();
            EnVoteInfos = new ObservableCollection<SecuEnVoteInfoGetResponse>();
        }

        public override void UpdateParam(object param)
        {
            // Parameters that are not bool are ignored and trigger no query.
            if(param is bool)
            {
                bool result = (param is bool) ? (bool)(param) : false;

                if(result)
                {
                    this.QuerySecuEnVoteInfoGetCommand();
                }
                else
                {
                    this.QueryOnlineVoteInfoCommand();
                }
            }
        }

        //查询转股投票
        private async void QuerySecuEnVoteInfoGetCommand()
        {
            // The securities account is tried first; the margin account is used only when the
            // securities trade right is absent and the margin trade right is present. Both
            // branches require the securities user's node type to be D.
            if (this.SecuUser.NodeType == NodeType.D && RightHelper.HasMenuRight(Constant.PC_SECU_TRADE_VOTE, Constant.PC_SECU_TRADE))
            {
                Task<Reply<SecuEnVoteInfoGetResponse>> task = this.SecuUser.Api.QuerySecuEnVoteInfoGet(new SecuEnVoteInfoGetRequest(this.SecuUser) { StockCheckFlag = '1' });
                Reply<SecuEnVoteInfoGetResponse> reply = await task;
                // An error reply or an empty result leaves the popup closed and the collections
                // unchanged.
                if (!reply.HasError)
                {
                    if (reply.Result.Count > 0)
                    {
                        this.IsEnVote = true;
                        this.EnVoteInfos = new ObservableCollection<SecuEnVoteInfoGetResponse>(reply.Result);
                        // The plugin shows itself through the window manager, with the collections
                        // already filled.
                        this.WindowManager.ShowDialog(this);
                    }
                }
            }
            else if(this.SecuUser.NodeType == NodeType.D && RightHelper.HasMenuRight(Constant.PC_SECU_TRADE_VOTE, Constant.PC_MARGIN_TRADE))
            {
                // Same flow as above, but the request is built from the margin user and sent
                // through its API.
                Task<Reply<SecuEnVoteInfoGetResponse>> task = this.CreUser.Api.QuerySecuEnVoteInfoGet(new SecuEnVoteInfoGetRequest(this.CreUser) { StockCheckFlag = '1' });
                Reply<SecuEnVoteInfoGetResponse> reply = await task;
                if (!reply.HasError)
                {
                    if (reply.Result.Count > 0)
                    {
                        this.IsEnVote = true;
                        this.EnVoteInfos = new ObservableCollection<SecuEnVoteInfoGetResponse>(reply.Result);
                        this.WindowManager.ShowDialog(this);
                    }
                }
            }
        }

        //查询普通投票
        private async void QueryOnlineVoteInfoCommand()
        {
            if (this.SecuUser.NodeType == NodeType.D && RightHelper.HasMenuRight(Constant.PC_SECU_TRADE_VOTE, Constant.PC_SECU_TRADE))
            {
                // Polls once a second until the account's trade data is initialized, because the
                // position check and the key set below both read that data.
                while (!this.SecuUser.TradeData.TradeDataInitialized)
                    await Task.Delay(1000);

                // With no positions no vote can match, so the server is not queried at all.
                if (this.SecuUser.TradeData.PositionInfos.Count > 0)
                {
                    HashSet<string> companyCodeExchangeType = GetCompanyCodeAndExchangeTypeSet();
                    Task<Reply<SecuVoteInfoResponse>> task = this.SecuUser.Api.QueryOnlineVoteInfo(new SecuVoteInfoRequest(this.SecuUser));
                    Reply<SecuVoteInfoResponse> reply = await task;
                    if (!reply.HasError && reply.Result.Count > 0)
                    {
                        List<SecuVoteInfoResponse> voteInfos = new List<SecuVoteInfoResponse>();
                        for (int i = 0; i < reply.Result.Count; i++)
                        {
                            SecuVoteInfoResponse voteInfo = reply.Result[i];
                            string key = String.Format("{0}_{1}", voteInfo.CompanyCode, voteInfo.ExchangeType);
                            // A vote is kept when its company code and exchange type match a held
                            // position and the user's InitDate lies between BeginDate and EndDate,
                            // with both ends inclusive. For example, a holding with code X on
                            // exchange type Y gives the key "X_Y", which matches a vote whose
                            // CompanyCode is X and ExchangeType is Y.
                            if (companyCodeExchangeType.Contains(key) && this.SecuUser.InitDate >= voteInfo.BeginDate && this.SecuUser.InitDate <= voteInfo.EndDate)
                            {
                                voteInfos.Add(voteInfo);
                            }
                        }

                        // Filtering can drop every result; the dialog opens only if at least one
                        // vote remains.
                        if (voteInfos.Count > 0)
                        {
                            this.IsEnVote = false;
                            this.VoteInfos = new ObservableCollection<SecuVoteInfoResponse>(voteInfos);
                            this.WindowManager.ShowDialog(this);
                        }
                    }
                    companyCodeExchangeType = null;
                }
            }
            else if(this.SecuUser.NodeType == NodeType.D && RightHelper.HasMenuRight(Constant.PC_SECU_TRADE_VOTE, Constant.PC_MARGIN_TRADE))
            {
                // Margin branch: it waits, filters and displays in the same way, but uses the
                // margin user's trade data, positions, API and InitDate.
                while (!this.CreUser.TradeData.TradeDataInitialized)
                    await Task.Delay(1000);

                if (this.CreUser.TradeData.PositionInfos.Count > 0)
                {
                    HashSet<string> companyCodeExchangeType = GetCreditCompanyCodeAndExchangeTypeSet();
                    Task<Reply<SecuVoteInfoResponse>> task = this.CreUser.Api.QueryOnlineVoteInfo(new SecuVoteInfoRequest(this.CreUser));
                    Reply<SecuVoteInfoResponse> reply = await task;
                    if (!reply.HasError && reply.Result.Count > 0)
                    {
                        List<SecuVoteInfoResponse> voteInfos = new List<SecuVoteInfoResponse>();
                        for (int i = 0; i < reply.Result.Count; i++)
                        {
                            SecuVoteInfoResponse voteInfo = reply.Result[i];
                            string key = String.Format("{0}_{1}", voteInfo.CompanyCode, voteInfo.ExchangeType);
                            if (companyCodeExchangeType.Contains(key) && this.CreUser.InitDate >= voteInfo.BeginDate && this.CreUser.InitDate <= voteInfo.EndDate)
                            {
                                voteInfos.Add(voteInfo);
                            }
                        }

                        if (voteInfos.Count > 0)
                        {
                            this.IsEnVote = false;
                            this.VoteInfos = new ObservableCollection<SecuVoteInfoResponse>(voteInfos);
                            this.WindowManager.ShowDialog(this);
                        }
                    }
                    companyCodeExchangeType = null;
                }
            }
        }

        /// <summary>
        /// Builds keys of the form StockCode_ExchangeType from the securities user's positions.
        /// Several positions in the same stock and exchange collapse into one key. The set is
        /// compared against vote keys built the same way from CompanyCode.
        /// </summary>
        private HashSet<string> GetCompanyCodeAndExchangeTypeSet()
        {
            //库存
            HashSet<string> companyCodeExchangeType = new HashSet<string>();
            foreach (PositionQryResponse r in this.SecuUser.TradeData.PositionInfos)
            {
                string key = String.Format("{0}_{1}", r.StockCode, r.ExchangeType);
                companyCodeExchangeType.Add(key);
            }
            return companyCodeExchangeType;
        }

        /// <summary>
        /// Same key set, built from the margin user's positions.
        /// </summary>
        private HashSet<string> GetCreditCompanyCodeAndExchangeTypeSet()
        {
            //库存
            HashSet<string> companyCodeExchangeType = new HashSet<string>();
            foreach (PositionQryResponse r in this.CreUser.TradeData.PositionInfos)
            {
                string key = String.Format("{0}_{1}", r.StockCode, r.ExchangeType);
                companyCodeExchangeType.Add(key);
            }
            return companyCodeExchangeType;
        }
    }
}
