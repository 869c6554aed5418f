using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{

    /// <summary>
    /// MEF creates a new instance for each import because of the NonShared policy, and other code
    /// finds it as an IPlugin under this contract name.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("MulOnlineVoteResultViewModel", typeof(IPlugin))]
    public class MulOnlineVoteResultViewModel : MulAccountQueryBase
    {

        public ObservableCollection<SecuVoteResultResponse> VoteResultInfos
        {
            get { return GetValue(() => VoteResultInfos); }
            set { SetValue(() => VoteResultInfos, value); }
        }

        /// <summary>
        /// 会议编号
        /// </summary>
        public string MeetingSeq
        {
            get { return GetValue(() => MeetingSeq); }
            set { SetValue(() => MeetingSeq, value); }
        }


        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }


        public MulOnlineVoteResultViewModel()
        {
            // Starts with an empty collection so bindings have a non-null source before the first
            // query finishes.
            VoteResultInfos = new ObservableCollection<SecuVoteResultResponse>();
        }

        /// <summary>
        /// Left empty on purpose: the account comes from UpdateParam, not from the base class
        /// setup.
        /// </summary>
        protected override void InitAccountInfo() { }

        public async override void UpdateParam(object param)
        {
           
            if (param != null)
            {
                // A param of another type also leaves CurrAccountInfo null through the `as` cast,
                // and QueryVoteResult then skips the query.
                CurrAccountInfo = param as Models.MulAccountInfo;
            }
            else
            {
                CurrAccountInfo = null;
            }

            await OnRefresh();
        }

        /// <summary>
        /// 页面加载
        /// </summary>
        public async override void OnOpened()
        {
            await QueryVoteResult();
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <returns></returns>
        protected async override Task Refresh()
        {
            await QueryVoteResult();
        }
    
        private async Task RefreshVoteResult()
        {
            await OnRefresh();
        }

        public AsyncCommand QueryCommand
        {
            // Each read of the property builds a new command that wraps RefreshVoteResult.
            get { return new AsyncCommand(RefreshVoteResult); }
        }

        private async Task QueryVoteResult()
        {
            if (CurrAccountInfo == null)
                return;

            // The list stays empty when the reply has an error or no rows, so a failed query
            // clears the grid.
            List<SecuVoteResultResponse> voteResultInfos = new List<SecuVoteResultResponse>();

            Reply<SecuVoteResultResponse> reply = await GetSecuVoteResultInfos();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "委托");
            }
            else if (reply.Result.Count > 0)
                voteResultInfos.AddRange(reply.Result);

            // Assigns a new collection on the UI thread instead of editing the old one, so the
            // setter can raise its change notice.
            Execute.OnUIThread(() => VoteResultInfos = new ObservableCollection<SecuVoteResultResponse>(voteResultInfos));
        }

        private async Task<Reply<SecuVoteResultResponse>> GetSecuVoteResultInfos()
        {
            // The filters are read from MeetingSeq and StockCode as they are at the time of the
            // call, and the request uses the current account's SecuUser.
            SecuVoteResultRequest request = new SecuVoteResultRequest(CurrAccountInfo.SecuUser)
            {
                MeetingSeq = MeetingSeq,
                StockCode = StockCode,
            };

            return await CurrAccountInfo.SecuUser.Api.QueryOnlineVoteResult(request);
        }

    }
}
