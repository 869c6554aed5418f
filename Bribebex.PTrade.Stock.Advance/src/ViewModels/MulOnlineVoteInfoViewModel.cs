/*
 * Shows the online vote information of one selected account at a time and hosts four query plugins
 * for that account. The constructor resolves the plugins from IoC and pushes the group id to them.
 * InitAccountInfo then picks the first account, and the CurrAccountInfo setter passes that account
 * to every plugin and reloads the vote list through Query. Opening the view fills Plugins, and
 * picking one refreshes it. A vote runs in a dialog, and a VoteMessage is published only when that
 * dialog returns true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.PTrade.Stock.Advance.Models;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{

	/// <summary>
	/// Exported as IPlugin under a contract name with NonShared creation, so each import gets its
	/// own instance.
	/// </summary>
	[Export("MulOnlineVoteInfoViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
	public class MulOnlineVoteInfoViewModel : MulAccountQueryBase, IPartImportsSatisfiedNotification
	{
		/// <summary>
		/// Group id sent through UpdateGroup to the base and to all four query plugins.
		/// </summary>
		private const int GroupMulOnline = 153;

		/// <summary>
		/// 在线投票信息列表
		/// </summary>
		public ObservableCollection<SecuVoteInfoResponse> VoteInfos
		{
			get { return GetValue(() => VoteInfos); }
			set { SetValue(() => VoteInfos, value); }
		}


        /// <summary>
        /// 多账户登录信息列表
        /// </summary>
        public ObservableCollection<MulAccountInfo> MulAccountInfos
        {
            get { return GetValue(() => MulAccountInfos); }
            set { SetValue(() => MulAccountInfos, value); }
        }
		/// <summary>
        /// 当前所选的帐号信息
        /// </summary>
        public override MulAccountInfo CurrAccountInfo
		{
			get { return GetValue(() => CurrAccountInfo); }
			set
			{
				// The change callback gives the new account to each plugin that is not null, then
				// awaits Query, so the plugins and the vote grid follow the same account.
				SetValue(() => CurrAccountInfo, value, async () =>
				{
                    QuerySHEntrust?.UpdateParam(CurrAccountInfo);
                    QuerySZEntrust?.UpdateParam(CurrAccountInfo);
                    QueryVoteResult?.UpdateParam(CurrAccountInfo);
                    QueryHisVoteResult?.UpdateParam(CurrAccountInfo);

                    await Query();
				});
			}
		}


		/// <summary>
        /// 本所券种查询插件（非迭代）
        /// </summary>
        public IQueryPlugin QuerySHEntrust
        {
            get { return GetValue(() => QuerySHEntrust); }
            set { SetValue(() => QuerySHEntrust, value); }
        }

        /// <summary>
        /// 本所券种查询插件（非迭代）
        /// </summary>
        public IQueryPlugin QuerySZEntrust
        {
            get { return GetValue(() => QuerySZEntrust); }
            set { SetValue(() => QuerySZEntrust, value); }
        }

        /// <summary>
        /// 投票结果查询插件
        /// </summary>
        public IQueryPlugin QueryVoteResult
        {
            get { return GetValue(() => QueryVoteResult); }
            set { SetValue(() => QueryVoteResult, value); }
        }

        /// <summary>
        /// 历史投票结果查询插件
        /// </summary>
        public IQueryPlugin QueryHisVoteResult
        {
            get { return GetValue(() => QueryHisVoteResult); }
            set { SetValue(() => QueryHisVoteResult, value); }
        }
		/// <summary>
        /// 插件列表
        /// </summary>
        public ObservableCollection<IQueryPlugin> Plugins
        {
            get { return GetValue(() => Plugins); }
            set { SetValue(() => Plugins, value); }
        }

        public IQueryPlugin Plugin
        {
            get { return GetValue(() => Plugin); }
            // Choosing a plugin awaits its OnRefresh; Refresh below does the same on demand when
            // one is selected.
            set { SetValue(() => Plugin, value, async () => { await Plugin.OnRefresh(); }); }
        }

        /// <summary>
        /// Buffer that Query fills before VoteInfos is replaced as a whole.
        /// </summary>
        List<SecuVoteInfoResponse> _voteInfos;

		public MulOnlineVoteInfoViewModel()
		{
			_voteInfos = new List<SecuVoteInfoResponse>();
			VoteInfos = new ObservableCollection<SecuVoteInfoResponse>();

            MulAccountInfos = new ObservableCollection<MulAccountInfo>();
			Plugins = new ObservableCollection<IQueryPlugin>();
            // The plugins are resolved before UpdateGroup runs, because UpdateGroup calls into all
            // four of them.
            QuerySHEntrust = IoC.Get<IQueryPlugin>(ProductCatalog.StockQueryDomainSHEntrust);
            QuerySZEntrust = IoC.Get<IQueryPlugin>(ProductCatalog.StockQueryDomainSZEntrust);
            QueryVoteResult = IoC.Get<IQueryPlugin>(ProductCatalog.StockQueryDomainVoteResult);
            QueryHisVoteResult = IoC.Get<IQueryPlugin>(ProductCatalog.StockQueryDomainHisVoteResult);
			UpdateGroup(GroupMulOnline);
		}


        protected override void InitAccountInfo()
        {
            base.InitAccountInfo();
            // Copies the base account list into the bindable collection. Assigning the first
            // account, or null when there is none, goes through the CurrAccountInfo setter, which
            // updates the plugins and starts a query.
            this.MulAccountInfos = new ObservableCollection<MulAccountInfo>(AccountInfos);
            CurrAccountInfo = AccountInfos.FirstOrDefault();
        }

		public override void OnOpened()
		{
			base.OnOpened();
			// Plugins is filled when the view opens, in the fixed order SH, SZ, vote result,
			// history.
			InitPlugins();
		}
		public override void UpdateGroup(int groupId)
		{
			base.UpdateGroup(groupId);
			QuerySHEntrust.UpdateGroup(groupId);
			QuerySZEntrust.UpdateGroup(groupId);
			QueryVoteResult.UpdateGroup(groupId);
			QueryHisVoteResult.UpdateGroup(groupId);
		}
		/// <summary>
		/// 刷新
		/// </summary>
		protected override async Task Refresh()
		{
			if(Plugin!=null){
				await Plugin.OnRefresh();
			}
			
		}

		public ICommand QueryCommand
		{
			// Each read of the property builds a new command around Query.
			get { return new AsyncCommand(Query); }
		}

		public ICommand VoteCommand
		{
			get { return new DelegateCommand<SecuVoteInfoResponse>(OnVote); }
		}

		/// <summary>
		/// 进行投票
		/// </summary>
		/// <param name="voteInfo"></param>
		private void OnVote(SecuVoteInfoResponse voteInfo)
		{
             // The dialog gets the current account and group. Only a true result publishes a
             // VoteMessage with the exchange type, fund account and asset property; false or null
             // does nothing.
             var vm=new MulOnlineVoteListViewModel(voteInfo);
             vm.CurrAccountInfo = CurrAccountInfo;
             vm.UpdateGroup(GroupId);
             var result = WindowManager.ShowDialog(vm);
             if (result == true)
            {
                EventAggregator.GetEvent<PubSubEvent<VoteMessage>>().Publish(new VoteMessage
                {
                    ExchangeType = voteInfo.ExchangeType,
                    FundAccount = CurrAccountInfo.SecuUser.FundAccount,
                    AssetProp =  CurrAccountInfo.SecuUser.AssetProp
                });
            }
		}

		private void InitPlugins()
		{
			Plugins.Add(QuerySHEntrust);
			Plugins.Add(QuerySZEntrust);
			Plugins.Add(QueryVoteResult);
			Plugins.Add(QueryHisVoteResult);
		}

		public async Task Query()
		{

            // With no account there is nothing to query, and IsIdle is left unchanged.
            if (CurrAccountInfo == null)
            {
                return;
            }
			IsIdle = false;
            _voteInfos.Clear();
			VoteInfos.Clear();		
			Reply<SecuVoteInfoResponse> reply = await QueryOnlineVoteInfos();
			// An error shows a message box and leaves the list empty. A successful reply with zero
			// rows also ends with an empty list.
			if (reply.HasError)
			{
				MessageBox.Error(reply.ErrorInfo, "错误");
			}
			else if (reply.Result.Count > 0)
			{
				var voteInfos = reply.Result;
				_voteInfos.AddRange(voteInfos);
			}
			// VoteInfos gets a new collection on the UI thread, since the code after the await may
			// run on another thread.
			Execute.OnUIThread(() => VoteInfos = new ObservableCollection<SecuVoteInfoResponse>(_voteInfos));
			IsIdle = true;
		}

		private async Task<Reply<SecuVoteInfoResponse>> QueryOnlineVoteInfos()
		{
			// The request is built from the current account's user and sent through that user's
			// own API.
			var request = new SecuVoteInfoRequest(CurrAccountInfo.SecuUser);
	
			var reply = await CurrAccountInfo.SecuUser.Api.QueryOnlineVoteInfo(request);
			return reply;
		}
        #region IPartImportsSatisfiedNotification 成员

        public void OnImportsSatisfied()
        {
			// Titles are set once MEF has satisfied the imports, after the constructor has created
			// the plugins.
			QuerySHEntrust.Title ="沪市券种";
			QuerySZEntrust.Title ="深市券种";
            QueryVoteResult.Title = "投票结果";
			QueryHisVoteResult.Title = "历史投票背景";
        }

        #endregion
    }
}
