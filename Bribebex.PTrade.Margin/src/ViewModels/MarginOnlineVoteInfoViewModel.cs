/*
 * Shows the online vote information for the current user and opens a voting dialog for a chosen
 * row. Query runs once when the panel initializes and again through QueryCommand. It clears both
 * lists, awaits the trade API, reports any error, and then rebuilds VoteInfos on the UI thread
 * from the private buffer. When the dialog is confirmed, a VoteMessage goes out with the row's
 * exchange type and the user's fund account and asset property.
 */
namespace Bribebex.PTrade.Margin.ViewModels
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Bribebex.PBOXFAST.Infrastructure;
    using TradeApi;
    using WPF.Core;
    using Bribebex.PTrade.Core;

    [Export("MarginOnlineVoteInfoViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarginOnlineVoteInfoViewModel : MarginEntrustPanel
    {
        /// <summary>
        /// 投票信息
        /// </summary>
        public ObservableCollection<SecuVoteInfoResponse> VoteInfos
        {
            get { return this.GetValue(() => this.VoteInfos); }
            set { this.SetValue(() => this.VoteInfos, value); }
        }

        /// <summary>
        /// Buffer that the reply rows are added to; the bound VoteInfos is rebuilt from it rather
        /// than changed row by row.
        /// </summary>
        private List<SecuVoteInfoResponse> votesInfos;

        public MarginOnlineVoteInfoViewModel()
        {
            this.Title = "网络投票信息查询";
            this.votesInfos = new List<SecuVoteInfoResponse>();
            this.VoteInfos = new ObservableCollection<SecuVoteInfoResponse>();
        }


        /// <summary>
        /// 查询命令
        /// </summary>
        public ICommand QueryCommand
        {
            // Each read of the getter creates a new AsyncCommand wrapping Query.
            get { return new AsyncCommand(Query); }
        }

        /// <summary>
        /// 投票命令
        /// </summary>
        public ICommand VoteCommand
        {
            get { return new DelegateCommand<SecuVoteInfoResponse>(Vote); }
        }

        private void Vote(SecuVoteInfoResponse item)
        {
            var vm = new MarginOnlineVoteListViewModel(item);
            // The dialog view model receives this panel's GroupId before it is shown.
            vm.UpdateGroup(GroupId);
            var result = WindowManager.ShowDialog(vm, null, true);
            // Only an explicit true result publishes; false and null do nothing.
            if (result == true)
            {
                this.EventAggregator.GetEvent<PubSubEvent<VoteMessage>>().Publish(
                    new VoteMessage
                    {
                        ExchangeType = item.ExchangeType,
                        FundAccount = CurrentUser.FundAccount,
                        AssetProp = CurrentUser.AssetProp
                    });
            }
        }

        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            // No shortcut is ever handled here; the method just yields briefly and reports false.
            await Task.Delay(1);
            return false;
        }

        protected override async void InitialOptions()
        {
            // Initialization triggers the first query without waiting for it to finish.
            await Query();
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        public async Task Query()
        {
            IsIdle = false;
            votesInfos.Clear();
            VoteInfos.Clear();
            var reply = await QueryVoteInfoAsync();

            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo);
            }
            else if (reply.Result.Count>0)
            {
                var newInfos = reply.Result; ;
                votesInfos.AddRange(newInfos);
            }

            Execute.OnUIThread(() =>
            {
                // The collection is rebuilt even after an error, which then yields an empty list.
                VoteInfos = new ObservableCollection<SecuVoteInfoResponse>(votesInfos);
            });
            IsIdle = true;
        }

        private async Task<Reply<SecuVoteInfoResponse>> QueryVoteInfoAsync()
        {
            // The request and the API come from CreUser, while the published vote message uses
            // CurrentUser.
            var req = new SecuVoteInfoRequest(CreUser);
            return await CreUser.Api.QueryOnlineVoteInfo(req);
        }




    }
}
