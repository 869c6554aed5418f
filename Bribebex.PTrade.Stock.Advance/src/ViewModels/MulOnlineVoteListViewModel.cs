using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// The vote dialog of the multi-account online vote (MulOnlineVoteInfoViewModel.OnVote): it lists the motions of the
    /// chosen meeting for the chosen account and sends a vote order for each checked motion that has an amount, as 033's
    /// margin vote dialog does for its account.
    /// </summary>
    public class MulOnlineVoteListViewModel : Plugin
    {
        private readonly SecuVoteInfoResponse voteInfoData;

        private readonly List<SecuVoteListResponse> allVoteList = new List<SecuVoteListResponse>();

        public MulOnlineVoteListViewModel(SecuVoteInfoResponse voteInfo)
        {
            voteInfoData = voteInfo;
            NonCumulativeVoteList = new ObservableCollection<SecuVoteListResponse>();
            CumulativeVoteList = new ObservableCollection<SecuVoteListResponse>();
        }

        /// <summary>
        /// The account the votes are sent for.
        /// </summary>
        public MulAccountInfo CurrAccountInfo
        {
            get { return GetValue(() => CurrAccountInfo); }
            set { SetValue(() => CurrAccountInfo, value); }
        }

        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public ObservableCollection<SecuVoteListResponse> NonCumulativeVoteList
        {
            get { return GetValue(() => NonCumulativeVoteList); }
            set { SetValue(() => NonCumulativeVoteList, value); }
        }

        public ObservableCollection<SecuVoteListResponse> CumulativeVoteList
        {
            get { return GetValue(() => CumulativeVoteList); }
            set { SetValue(() => CumulativeVoteList, value); }
        }

        /// <summary>
        /// The code the votes are sent under: the first of the meeting's vote codes.
        /// </summary>
        public string VoteCode
        {
            get { return GetValue(() => VoteCode); }
            set { SetValue(() => VoteCode, value); }
        }

        public override async void OnOpened()
        {
            base.OnOpened();
            IsIdle = false;
            await QueryList();
            IsIdle = true;
        }

        public ICommand OKCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    if (!allVoteList.Any(v => v.IsChecked && v.EntrustAmount > 0))
                    {
                        MessageBox.Error(Msg.Error, Msg.Hint);
                        return;
                    }
                    var errors = await SubmitVotes();
                    if (errors.Length > 0)
                    {
                        MessageBox.Error(errors, Msg.Error);
                    }
                    DialogResult = true;
                });
            }
        }

        public ICommand CancelCommand
        {
            get { return new DelegateCommand(() => { DialogResult = false; }); }
        }

        private async Task QueryList()
        {
            allVoteList.Clear();
            var user = CurrAccountInfo.SecuUser;
            var reply = await user.Api.QuerySecuVoteList(new SecuVoteListRequest(user) { MeetingSeq = voteInfoData.MeetingSeq });
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, Msg.Error);
                return;
            }
            allVoteList.AddRange(reply.Result.OrderBy(v => v.VoteMotion));
            VoteCode = allVoteList.Select(v => v.EnRefcode).FirstOrDefault()?.Split('|')[0];
            NonCumulativeVoteList = new ObservableCollection<SecuVoteListResponse>(allVoteList.Where(v => v.VoteType == '0'));
            CumulativeVoteList = new ObservableCollection<SecuVoteListResponse>(allVoteList.Where(v => v.VoteType == '1'));
        }

        /// <summary>
        /// Sends one vote order per checked motion with an amount; returns the counter's refusals, one motion a line.
        /// </summary>
        private async Task<string> SubmitVotes()
        {
            var user = CurrAccountInfo.SecuUser;
            var errors = "";
            foreach (var vote in allVoteList.Where(v => v.IsChecked && v.EntrustAmount > 0))
            {
                var request = new SecuprtEntrustRequest(user)
                {
                    ExchangeType = voteInfoData.ExchangeType,
                    StockCode = VoteCode,
                    EntrustPrice = vote.VoteMotion,
                    EntrustAmount = vote.EntrustAmount,
                    EntrustBS = '1',
                    EntrustProp = EntrustPropertyConst.ENTRUST_PROP_VOTE,
                    CbpconferId = voteInfoData.MeetingSeq
                };
                var reply = await user.Api.SecuprtEntrust(request);
                if (reply.HasError)
                {
                    errors += vote.VoteMotionStr + ": " + reply.ErrorInfo + "\n";
                }
            }
            return errors;
        }
    }
}
