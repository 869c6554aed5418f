/*
 * Loads online vote results for the meeting sequence and stock code held on the view model and
 * exposes them as a bindable collection. Opening the view, a refresh and QueryCommand all end in
 * LoadVoteResults. LoadVoteResults awaits the API call built in QueryVoteResults and shows any
 * error in a message box. It then stores the rows in voteResults and switches to the UI thread to
 * publish them. MeetingSeq and StockCode are read only when a request is built, so they must be
 * set before a load for their values to apply.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using System.Runtime.CompilerServices;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    [global::System.ComponentModel.Composition.Export("MarginOnlineVoteResultViewModel", typeof(global::Bribebex.PBOXFAST.Infrastructure.IPlugin))]
    [global::System.ComponentModel.Composition.PartCreationPolicy(global::System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class MarginOnlineVoteResultViewModel : QueryPlugin
    {

        /// <summary>
        /// Replaced as a whole on each load rather than edited in place. The constructor starts it
        /// empty, so bindings do not see null before the first load.
        /// </summary>
        public ObservableCollection<SecuVoteResultResponse> VoteResultInfos
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<ObservableCollection<SecuVoteResultResponse>>(() => this.VoteResultInfos);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<ObservableCollection<SecuVoteResultResponse>>(() => this.VoteResultInfos, value);
            }
        }

        public string MeetingSeq
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<string>(() => this.MeetingSeq);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => this.MeetingSeq, value);
            }
        }

        public string StockCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetValue<string>(() => this.StockCode);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                base.SetValue<string>(() => this.StockCode, value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MarginOnlineVoteResultViewModel()
        {
            this.voteResults = new List<SecuVoteResultResponse>();
            this.VoteResultInfos = new ObservableCollection<SecuVoteResultResponse>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override async void OnOpened()
        {
            // Opening the view triggers an immediate load, so results appear without a user query.
            await this.LoadVoteResults();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override async Task Refresh()
        {
            await this.LoadVoteResults();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task Query()
        {
            // Sends the query through the base OnRefresh rather than calling LoadVoteResults
            // directly.
            await this.OnRefresh();
        }

        public AsyncCommand QueryCommand
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A new command wrapping Query is created on every read of this property.
                return new AsyncCommand(new global::System.Func<Task>(Query));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task LoadVoteResults()
        {
            // Starts empty, so an error reply or an empty reply both leave voteResults empty,
            // which clears the displayed rows on the next UI update.
            List<SecuVoteResultResponse> results = new List<SecuVoteResultResponse>();
            Reply<SecuVoteResultResponse> reply = await this.QueryVoteResults();
            if (reply.HasError)
            {
                global::Bribebex.WPF.Core.MessageBox.Error(reply.ErrorInfo, ProtectedStrings.Get(8428));
            }
            else if (reply.Result.Count > 0)
            {
                List<SecuVoteResultResponse> result = reply.Result;
                results.AddRange(result);
            }
            // Assigned on whatever thread the await resumes on; the collection bound to the view
            // is rebuilt only inside the UI-thread callback.
            this.voteResults = results;
            Execute.OnUIThread(new global::System.Action(this.UpdateVoteResultInfos));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Reply<SecuVoteResultResponse>> QueryVoteResults()
        {
            SecuVoteResultRequest request = new SecuVoteResultRequest(this.CreUser)
            {
                MeetingSeq = this.MeetingSeq,
                StockCode = this.StockCode
            };
            return await this.CreUser.Api.QueryOnlineVoteResult(request);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateVoteResultInfos()
        {
            // Copies the stored list into a fresh collection and assigns it through the setter, so
            // the view receives a new instance rather than item-by-item changes.
            this.VoteResultInfos = new ObservableCollection<SecuVoteResultResponse>(this.voteResults);
        }

        /// <summary>
        /// Holds the latest reply rows between the background load and the UI-thread update that
        /// copies them into VoteResultInfos.
        /// </summary>
        private List<SecuVoteResultResponse> voteResults;
    }
}
