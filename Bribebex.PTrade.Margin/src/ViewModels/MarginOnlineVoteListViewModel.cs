/*
 * Runs a dialog that lists the items of one shareholder meeting and sends the user's votes as
 * entrust requests. On open it queries the items for the meeting sequence in the vote info given
 * to the constructor. It fills the vote code choices from the first item and splits the items into
 * cumulative ('1') and non-cumulative ('0') collections, which hold the same row objects as
 * AllUnOptVoteList. OK validates those rows, then sends one entrust per checked row with a
 * positive amount, routed by exchange type, and sets DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// Exported to MEF as an IScreen under this contract name; NonShared gives every import its own
    /// instance, so list state is never shared between dialogs.
    /// </summary>
    [Export("MarginOnlineVoteListViewModel", typeof (IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarginOnlineVoteListViewModel : Plugin
    {
        /// <summary>
        /// Every item from the last query, sorted by VoteMotion once loaded; ValidateVotes' first
        /// check and SubmitVotes both walk this list rather than the displayed collections.
        /// </summary>
        private List<SecuVoteListResponse> AllUnOptVoteList;
        /// <summary>
        /// Supplies meeting sequence, company code and exchange type; OnOpened and both entrust
        /// builders read it without a null check, so the caller must pass a value.
        /// </summary>
        private SecuVoteInfoResponse voteInfoData;
        /// <summary>
        /// Set only while SubmitVotes is awaited, so a second OK click during submission returns at
        /// once.
        /// </summary>
        private bool isSubmitting;
        public MarginOnlineVoteListViewModel(SecuVoteInfoResponse voteInfo = null)
        {
            AllUnOptVoteList = new List<SecuVoteListResponse>();
            voteInfoData = new SecuVoteInfoResponse();
           voteInfoData = voteInfo;
            NonCumulativeVoteList = new ObservableCollection<SecuVoteListResponse>();
            CumulativeVoteList = new ObservableCollection<SecuVoteListResponse>();
            VoteCodeList=new ObservableCollection<string>();
        }
        public bool? DialogResult
        {
             get { return GetValue(() => DialogResult); }
             set { SetValue(() => DialogResult,  value); }
        }

        public ObservableCollection<SecuVoteListResponse> NonCumulativeVoteList
        {
            get { return GetValue(() => NonCumulativeVoteList); }
            set
            {
                SetValue(() => NonCumulativeVoteList, value);
            }
        }

        public ObservableCollection<SecuVoteListResponse> CumulativeVoteList
        {
            get { return GetValue(() => CumulativeVoteList); }
            set { SetValue(() => CumulativeVoteList, value); }
        }
        public ObservableCollection<string> VoteCodeList
        {
            get { return GetValue(() => VoteCodeList); }
            set { SetValue(() => VoteCodeList, value); }
        }
        public string VoteCode
        {
            get { return GetValue(() => VoteCode); }
            set { SetValue(() => VoteCode, value); }
        }
        public string MeetingSeq
        {
            get { return GetValue(() => MeetingSeq); }
            set { SetValue(() => MeetingSeq, value); }
        }
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        /// <summary>
        /// The callback copies the value onto IsAgree of each non-cumulative row; turning it on
        /// also sets the other two toggles false through their own setters. With an empty list the
        /// loop body never runs, so the other toggles keep their values.
        /// </summary>
        public bool IsAgreeAll
        {
            get { return GetValue(() => IsAgreeAll); }
            set { SetValue(() => IsAgreeAll, value, () =>
            {
                foreach (var vote in NonCumulativeVoteList)
                {
                    vote.IsAgree = value;
                    if (value)
                    {
                        IsAgainstAll = false;
                        IsDropAll = false;
                    }
                }
            }); }
        }

        public bool IsAgainstAll
        {
            get { return GetValue(() => IsAgainstAll); }
            set
            {
                SetValue(() => IsAgainstAll, value,()=>
                {
                    foreach (var vote in NonCumulativeVoteList)
                    {
                        vote.IsAgainst = value;
                        if (value)
                        {
                            IsDropAll = false;
                            IsAgreeAll = false;
                        }
                    }
                });
            }
        }
        public bool IsDropAll
        {
            get { return GetValue(() => IsDropAll); }
            set
            {
                SetValue(() =>IsDropAll, value,()=>
                {
                    foreach (var vote in NonCumulativeVoteList)
                    {
                        vote.IsDrop = value;
                        if (value)
                        {
                            IsAgainstAll = false;
                            IsAgreeAll = false;
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Only flips IsChecked on cumulative rows, and that flag gates both validation and which
        /// rows SubmitVotes sends.
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set
            {
                SetValue(() => IsSelectedAll, value,()=>
                {
                    foreach (var vote in CumulativeVoteList)
                    {
                        vote.IsChecked = value;
                    }
                });
            }
        }
        /// <summary>
        /// async void so the framework call returns at once; IsIdle stays false until the query and
        /// UI fill finish, and MeetingSeq and StockCode are copied out for binding before the query
        /// runs.
        /// </summary>
        public override async void OnOpened()
        {
            base.OnOpened();
            IsIdle = false;
            MeetingSeq = voteInfoData.MeetingSeq;
            StockCode = voteInfoData.CompanyCode;
            await QueryList();
            IsIdle = true;
        }

        public ICommand OKCommand
        {
            // A new command is built on each get, but isSubmitting is a field, so the guard still
            // holds across them. If SubmitVotes throws, finally clears the flag and DialogResult
            // is never set, leaving the dialog open; failed entrusts alone do not stop the close.
            get { return new DelegateCommand(async () =>
            {
                if (isSubmitting)
                {
                    return;
                }
                if(!ValidateVotes())
                {
                    return;
                }
                isSubmitting = true;
                try
                {
                    await SubmitVotes();
                }
                finally
                {
                    isSubmitting = false;
                }
                DialogResult =true;
            }); }
        }

        public ICommand CancelCommand
        {
            get { return new DelegateCommand(() =>
            {
                DialogResult = false;
            }); }
        }

        /// <summary>
        /// The three lists are emptied before the await so each load starts fresh; on an error
        /// reply a message is shown and every list stays empty, so the UI step below adds nothing.
        /// </summary>
        private async Task QueryList()
        {
            CumulativeVoteList.Clear();
            NonCumulativeVoteList.Clear();
            AllUnOptVoteList.Clear();
            var resp = await QueryVoteList();
            if (resp.HasError)
            {
                MessageBox.Error(resp.ErrorInfo, OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(8428));
            }
                
            else if(resp.Result.Count>0)
            {
                var result = resp.Result;
                AllUnOptVoteList.AddRange(result);
            }
            // Collection changes bound to the view are made on the UI thread.
            Execute.OnUIThread(() =>
            {
                if (AllUnOptVoteList.Count > 0)
                {
                    // EnRefcode is split on '|': "X|Y" adds "X" and "Y" to VoteCodeList and
                    // VoteCode becomes "X", the code later sent as StockCode on every entrust.
                    var enrefcodeStr = AllUnOptVoteList.First().EnRefcode;
                    for (int i = 0; i < enrefcodeStr.Split('|').Count(); i++)
                    {
                        VoteCodeList.Add(enrefcodeStr.Split('|')[i].ToString());
                    }
                    if (VoteCodeList.Count > 0)
                    {
                        VoteCode = VoteCodeList[0];
                    }
                    //根据Motion升序排序
                    AllUnOptVoteList.Sort((x,y)=> x.VoteMotion.CompareTo(y.VoteMotion));
                    //筛选累积投票议案
                    var cumulativeVotingList = AllUnOptVoteList.Where(a => a.VoteType == '1');
                    // Whole collections are replaced rather than refilled so the bound property
                    // raises its change; items whose VoteType is neither '0' nor '1' appear in
                    // neither view but stay in AllUnOptVoteList.
                    CumulativeVoteList = new ObservableCollection<SecuVoteListResponse>(cumulativeVotingList);
                    //筛选非累积投票议案
                    var motionVotingList = AllUnOptVoteList.Where(a => a.VoteType == '0');
                    NonCumulativeVoteList = new ObservableCollection<SecuVoteListResponse>(motionVotingList);
                }
            });
        }

        /// <summary>
        /// The list request is keyed only by the meeting sequence from the vote info.
        /// </summary>
        private async Task<Reply<SecuVoteListResponse>> QueryVoteList()
        {
            var req = new SecuVoteListRequest(CreUser) { MeetingSeq = voteInfoData.MeetingSeq };
            return await CreUser.Api.QuerySecuVoteList(req);
        }
        /// <summary>
        /// Sends entrusts one at a time in the sorted order of AllUnOptVoteList, skipping rows that
        /// are unchecked or have no positive amount. A failed reply does not stop the loop; each
        /// failure appends its motion and error text, and all of them are shown in one message at
        /// the end.
        /// </summary>
        private async Task SubmitVotes()
        {
            var resultMsg = "";
            foreach (var secuVoteItem in AllUnOptVoteList)
            {
                if (secuVoteItem.EntrustAmount <= 0 || !secuVoteItem.IsChecked)
                    continue;
                var reply = await EntrustVote(secuVoteItem);
                if (reply.HasError)
                    resultMsg += OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(14710) + secuVoteItem.VoteMotion + OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(14718) + reply.ErrorInfo;
            }
            if (resultMsg.Length > 1)
                MessageBox.Error(resultMsg, OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(8428));
        }
        /// <summary>
        /// Returns false after showing one error at the first failing stage: no checked row with a
        /// positive amount anywhere; any non-cumulative row with amount below 1, checked or not;
        /// any checked cumulative row with amount below 1; or a cumulative group with no checked
        /// row carrying a positive amount.
        /// </summary>
        private bool ValidateVotes()
        {
            string resultMsg1 = "";
            bool entrustJudgment = false;
            foreach (SecuVoteListResponse secu in AllUnOptVoteList)
            {
                if (secu.EntrustAmount > 0 && secu.IsChecked)
                {
                    entrustJudgment = true;
                }
            }
            if (!entrustJudgment)
            {
                resultMsg1 = OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(9786);
                MessageBox.Error(resultMsg1, OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(8428));
                return false;
            }
            //遍历非累计投票所有议案
            bool entrustZeroJudgment = true;
            // Stops at the first non-cumulative row below 1, so only one message appears however
            // many rows fail.
            foreach (var vote in NonCumulativeVoteList)
            {
                if (vote.EntrustAmount<1)
                {
                    resultMsg1 = OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(9830);
                    MessageBox.Error(resultMsg1, OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(8428));
                    return false;
                }
            }
            //does not have cumulative voting decision items
            if (CumulativeVoteList.Count < 1)
                return entrustZeroJudgment;
            //if checked cumulative voting votes,the votes can not be zero
            foreach (var row in CumulativeVoteList)
            {
                // Motions are collected rather than failing at once: checked rows 2.01 and 2.03
                // with amount 0 give "2.01", the separator text, then "2.03", wrapped by the
                // prefix and suffix texts below.
                if (row.IsChecked && row.EntrustAmount < 1)
                {
                    if (resultMsg1.Length > 0)
                        resultMsg1 = resultMsg1 + OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(9866) + row.VoteMotion;
                    else
                        resultMsg1 = resultMsg1 +row.VoteMotion ;
                }
            }
            //输出非空票信息
            if (resultMsg1.Length > 0)
            {
                resultMsg1 = OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(9872) + resultMsg1 + OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(9896);
                MessageBox.Error(resultMsg1, OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(8428));
                return false;
            }
            //制作系列累计投票议案信息
            bool entrustCumulativeVotingZero = false;
            bool ifEntrustZero = false;//判读当前议序下议案是否全为0
            double motionValue = 0;
            int motion= 0;            
            // The last cumulative row; reaching it flushes the group check for the final group,
            // which no following header would trigger.
            var salt = CumulativeVoteList.Last();
            // Rows with VoteNumcontrol above 0 open a group keyed by the integer part of
            // VoteMotion; later rows with VoteNumcontrol 0 or less and the same integer part are
            // its members. The VoteMotion sort in QueryList keeps a group's rows together.
            // Example: header 3.00 with members 3.01 and 3.02 both unchecked sets ifEntrustZero
            // but not entrustCumulativeVotingZero, so when header 4.00 arrives, 3 is added to the
            // message.
            foreach (SecuVoteListResponse cumulativeVotingItem in CumulativeVoteList)
            {                
                if (cumulativeVotingItem.VoteNumcontrol > 0)
                {
                    if (motion != (int)cumulativeVotingItem.VoteMotion)//进入新议序选项
                    {
                        // Flushes the group being closed; motionValue > 0 keeps anything from
                        // being reported before the first header is seen.
                        if ((ifEntrustZero) && (!entrustCumulativeVotingZero) && (motionValue > 0))
                        {
                                if (resultMsg1.Length > 0)
                                    resultMsg1 = resultMsg1 + OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(9866) + motionValue;
                                else
                                    resultMsg1 = resultMsg1 + motionValue;
                        }
                        // motionValue keeps the header's full value for the message, while motion
                        // holds its truncated integer used to match members.
                        motionValue = cumulativeVotingItem.VoteMotion;
                        motion = (int)motionValue;//记录当前议序
                        entrustCumulativeVotingZero = false;       //判读当前议序下议案是否全为0
                        ifEntrustZero = false;//判读当前议序下议案是否全为0
                    }
                }
                else
                {
                    // Members whose integer part differs from the open group are ignored entirely.
                    if (motion == (int)cumulativeVotingItem.VoteMotion)
                    {
                        ifEntrustZero = true;
                        if ((!entrustCumulativeVotingZero) && (cumulativeVotingItem.EntrustAmount > 0) && (cumulativeVotingItem.IsChecked))
                        {
                            entrustCumulativeVotingZero = true;
                        }
                    }
                    // Only reached for member rows; a last row that is itself a header opens a
                    // group with no members, which has nothing to report.
                    if (salt == cumulativeVotingItem)
                    {
                        if ((ifEntrustZero) && (!entrustCumulativeVotingZero) && (motionValue > 0))
                        {
                            if (resultMsg1.Length > 0)
                                resultMsg1 = resultMsg1 + OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(9866) + motionValue;
                            else
                                resultMsg1 = resultMsg1 + motionValue;
                        }
                    }
                }
            }
            if (resultMsg1.Length > 0)
            {
                resultMsg1 = OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(9872) + resultMsg1 + OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(9896);
                MessageBox.Error(resultMsg1, OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(8428));
                return false;
            }               
            return true;
        }

        /// <summary>
        /// 根据交易类别委托投票
        /// </summary>
        /// <param name="secuVoteItem"></param>
        /// <returns></returns>
        private async Task<Reply> EntrustVote(SecuVoteListResponse secuVoteItem)
        {
            // Chooses the securities or the margin request by comparing the exchange type with two
            // fixed texts; any other exchange type returns an error reply without calling the API,
            // and SubmitVotes reports it like any failed entrust.
            if (voteInfoData.ExchangeType == OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(7700))
            {
                //根据申报委托请求参数获得委托申报结果
                var reply = await SecuprtEntrustVote(secuVoteItem);
                return reply;
            }
           
            if(voteInfoData.ExchangeType == OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(8548))
            {
                //根据申报委托请求参数获得委托申报结果
                var reply = await MarginEntrustVote(secuVoteItem);
                return reply;
            }
            var reply2 = new Reply();
            reply2.SetError(OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(14742));
            return reply2;
        }

        /// <summary>
        /// Builds the securities entrust: StockCode is the chosen vote code rather than the company
        /// code, EntrustPrice carries the motion number, and the meeting sequence goes into
        /// CbpconferId.
        /// </summary>
        private async Task<Reply> SecuprtEntrustVote(SecuVoteListResponse secuVoteItem)
        {
            var entrustRequest = new SecuprtEntrustRequest(CreUser)
            {
                ExchangeType = voteInfoData.ExchangeType,
                StockCode = VoteCode,
                EntrustPrice = secuVoteItem.VoteMotion,
                // The price the PriceStr call below sends: the motion voted on.
                EntrustPriceStr = secuVoteItem.VoteMotionStr,
                EntrustAmount = secuVoteItem.EntrustAmount,
                EntrustBS = '1',
                EntrustProp = OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(14768)
            };
            entrustRequest.PtEntrustSrc = TradeMenuId;
            entrustRequest.CbpconferId = voteInfoData.MeetingSeq;
            // Site nodes send the numeric price; every other node type sends the string price
            // through the PriceStr call.
            if (CreUser.NodeType == NodeType.Site)
            {
                var reply = await CreUser.Api.SecuprtEntrust(entrustRequest);
                return reply;
            }
            else
            {
                var reply = await CreUser.Api.SecuprtEntrustPriceStr(entrustRequest);
                return reply;
            }
        }

        /// <summary>
        /// Margin counterpart of SecuprtEntrustVote with the same price and code mapping, adding
        /// EntrustType '9' and putting the meeting sequence into MeetingSeq instead of CbpconferId.
        /// </summary>
        private async Task<Reply> MarginEntrustVote(SecuVoteListResponse secuVoteItem)
        {
            var entrustRequest = new MarginEntrustRequest(CreUser)
            {
                ExchangeType = voteInfoData.ExchangeType,
                StockCode = VoteCode,
                EntrustPrice = secuVoteItem.VoteMotion,
                // The price the PriceStr call below sends: the motion voted on.
                EntrustPriceStr = secuVoteItem.VoteMotionStr,
                EntrustAmount = secuVoteItem.EntrustAmount,
                EntrustBs = '1',
                EntrustType = '9',
                EntrustProp = OQT7GZWcFRZ5vOGXLU.yaBllfZE1BRrbKOYHM.GDRWvhVx6y(14762)
            };
            entrustRequest.PtEntrustSrc = TradeMenuId;
            entrustRequest.MeetingSeq = voteInfoData.MeetingSeq;
            // The same node-type split as the securities path decides between the numeric and the
            // string price call.
            if (CreUser.NodeType == NodeType.Site)
            {
                var reply = await CreUser.Api.MarginEntrust(entrustRequest);
                return reply;
            }
            else
            {
                var reply = await CreUser.Api.MarginEntrustPriceStr(entrustRequest);
                return reply;
            }
        }
    }
}
