/*
 * Keeps the bindable state for one account group's schemes: lists of schemes, scheme details,
 * entrusts, deals, history and profits, plus the current user, trade API and exchange type.
 * GetAlgoBarServiceInstance keeps one instance per group id. Construction picks the users to
 * follow and subscribes their scheme notifications, listens for post-init messages and UFX order
 * replies and errors, loads the algo config, starts the refresh timer and starts draining the push
 * queue. The SuperStyle group follows every multi-account securities and credit user and rebuilds
 * that list on account changes or auto-login; other groups follow one global user.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance
{
	public partial class AlgoBarService : BindableBase
	{

		#region 属性

		/// <summary>
		/// Serializes creation in GetAlgoBarServiceInstance so two callers asking for the same
		/// group id cannot both add an instance.
		/// </summary>
		private static readonly object InstanceLock = new object();

		/// <summary>
		/// One service per account group id, filled only by GetAlgoBarServiceInstance; instances
		/// built directly through the public constructors are not stored here.
		/// </summary>
		private static readonly Dictionary<int, AlgoBarService> Instances = new Dictionary<int, AlgoBarService>();

		/// <summary>
		/// Keyed by an int and guarded through BatchEntrustNoLockObj by name; both constructors
		/// start it empty.
		/// </summary>
		protected Dictionary<int, BatchRequestModel<SchemeOrderResponse>> BatchEntrustModels;

		/// <summary>
		/// Queue of the subscribed pushes (subscriber id, T2 bytes, topic); OnSubscriberPublished adds
		/// them on the subscriber's thread and HandlerDataPush takes them on its own.
		/// </summary>
		private BlockingCollection<Tuple<int, byte[], string>> DataTableToCSVQueue;

		/// <summary>
		/// Concurrent map from a long key to a double, so it can be read and written from callback
		/// threads without an outer lock.
		/// </summary>
		private ConcurrentDictionary<long, double> BatchKeepBuyingNotEnoughDict;

		/// <summary>
		/// Paired with WaitTransferedListLockObj; List&lt;T&gt; is not thread-safe, so writers from
		/// different threads need that lock.
		/// </summary>
		private List<int> WaitTransferedList;

		/// <summary>
		/// Users whose scheme notifications have already been subscribed; CheckUserList compares
		/// against it to subscribe each user only once.
		/// </summary>
		private List<IUser> UserList;

		private readonly object CurrAccountDicLockObj;

		private readonly object BatchEntrustNoLockObj;

		private readonly object WaitTransferedListLockObj;

		private bool IsDataTableToCsvRunning;

		/// <summary>
		/// Runs RefreshByTimer every DataTableToCsvInterval milliseconds, 1000 by default (StartTimer).
		/// </summary>
		private System.Timers.Timer DataTableToCsvTimer;

		/// <summary>
		/// Milliseconds; both constructors set it to 1000 before StartTimer reads it.
		/// </summary>
		private int DataTableToCsvInterval;

		/// <summary>
		/// Starts as true in both constructors.
		/// </summary>
		private bool BindUserChanged;

		public Dictionary<string, QueryAlgoStockGradeResponse> StockGradeInfos;

		public ConcurrentDictionary<int, QueryH5StrategyInfoResponse> algoAllStrategyDictionary { get; set; }

		/// <summary>
		/// 账号组
		/// </summary>
		private int GroupId { get; set; }

		/// <summary>
		/// 当前账户
		/// </summary>
		public IUser CurrUser { get; set; }

		/// <summary>
		/// 当前Api
		/// </summary>
		public ISecuApi CurrApi { get; set; }

		/// <summary>
		/// 当前交易的交易所类型
		/// </summary>
		public string ExchangeType
		{
			get { return GetValue(() => ExchangeType); }
			set { SetValue(() => ExchangeType, value); }
		}

		/// <summary>
		/// 当前方案信息
		/// </summary>
		public QuerySchemeInfoResponse CurrSchemeInfo
		{
			get { return GetValue(() => CurrSchemeInfo); }
			// Changing the selected scheme reloads its dependent lists through
			// LoadSchemeUser.
			set { SetValue(() => CurrSchemeInfo, value, () => LoadSchemeUser()); }
		}

		public QuerySchemeInfoResponse OldSchemeInfo
		{
			get { return GetValue(() => OldSchemeInfo); }
			set { SetValue(() => OldSchemeInfo, value); }
		}

		/// <summary>
		/// 当前方案详细信息
		/// </summary>
		public QuerySchemeInsInfoResponse CurrSchemeInsInfo
		{
			get { return GetValue(() => CurrSchemeInsInfo); }
			// Like CurrSchemeInfo, a new detail selection also reloads through LoadSchemeUser.
			set { SetValue(() => CurrSchemeInsInfo, value, () => LoadSchemeUser()); }
		}

		public QuerySchemeInsInfoResponse OldSchemeInsInfo
		{
			get { return GetValue(() => OldSchemeInsInfo); }
			set { SetValue(() => OldSchemeInsInfo, value); }
		}

		/// <summary>
		/// 方案列表
		/// </summary>
		public ObservableCollection<QuerySchemeInfoResponse> SchemeInfos
		{
			get { return GetValue(() => SchemeInfos); }
			set { SetValue(() => SchemeInfos, value); }
		}

		/// <summary>
		/// 方案详细列表
		/// </summary>
		public ObservableCollection<QuerySchemeInsInfoResponse> SchemeDetailInfos
		{
			get { return GetValue(() => SchemeDetailInfos); }
			// Replacing the whole detail list restores the selected detail only while
			// OptionMenuSelectedIndex is 0; any other menu index leaves the selection untouched.
			set { SetValue(() => SchemeDetailInfos, value, () => { if (OptionMenuSelectedIndex == 0) { RestoreSchemeInsInfo(); } }); }
		}

		/// <summary>
		/// 方案委托列表
		/// </summary>
		public ObservableCollection<QueryAlgoEntrustResponse> SchemeEntrustInfos
		{
			get { return GetValue(() => SchemeEntrustInfos); }
			set { SetValue(() => SchemeEntrustInfos, value); }
		}

		/// <summary>
		/// 方案成交列表
		/// </summary>
		public ObservableCollection<QueryAlgoDealResponse> SchemeDealInfos
		{
			get { return GetValue(() => SchemeDealInfos); }
			set { SetValue(() => SchemeDealInfos, value); }
		}

		/// <summary>
		/// 上次最让修改账户
		/// </summary>
		public IUser LastSelectedUser { get; set; }

		/// <summary>
		/// 工具菜单ID
		/// </summary>
		public int ToolMenuId { get; set; }

		/// <summary>
		/// 历史方案信息列表
		/// </summary>
		public ObservableCollection<QueryHisSchemeInfoResponse> HisSchemeInfos
		{
			get { return GetValue(() => HisSchemeInfos); }
			set { SetValue(() => HisSchemeInfos, value); }
		}

		/// <summary>
		/// 历史方案详细信息列表
		/// </summary>
		public ObservableCollection<QueryHisSchemeDetailInfoResponse> HisSchemeDetailInfos
		{
			get { return GetValue(() => HisSchemeDetailInfos); }
			set { SetValue(() => HisSchemeDetailInfos, value); }
		}

		/// <summary>
		/// 账户收益列表
		/// </summary>
		public ObservableCollection<QueryAccountProfitResponse> AccountProfitInfos
		{
			get { return GetValue(() => AccountProfitInfos); }
			set { SetValue(() => AccountProfitInfos, value); }
		}

		/// <summary>
		/// 账户股票标签收益列表
		/// </summary>
		public ObservableCollection<QueryAccountProfitResponse> AccountStockProfitInfos
		{
			get { return GetValue(() => AccountStockProfitInfos); }
			set { SetValue(() => AccountStockProfitInfos, value); }
		}

		/// <summary>
		/// 前置机代码
		/// </summary>
		public string AlgobusFrontId { get; set; }


		/// <summary>
		/// 算法服务配置信息
		/// </summary>
		public Models.AlgoConfigInfo AlgoConfigInfo { get; set; }




		/// <summary>
		/// 当前账户运行的所用策略列表ID
		/// </summary>
		public List<int> CurrDayStrategyList { get; set; }

		public bool IsH5Mode
		{
			get { return GetValue(() => IsH5Mode); }
			set { SetValue(() => IsH5Mode, value); }
		}
		#endregion


		#region Constructors

		/// <summary>
		/// 按账号组获取实例
		/// </summary>
		public static AlgoBarService GetAlgoBarServiceInstance(int groupId)
		{
			// The first check skips the lock once the group exists; the second, under the lock,
			// stops a thread that waited from adding a duplicate key, which would throw in
			// Dictionary.Add.
			if (!Instances.ContainsKey(groupId))
			{
				lock (InstanceLock)
				{
					if (!Instances.ContainsKey(groupId))
					{
						AlgoBarService service = new AlgoBarService(groupId);
						Instances.Add(groupId, service);
					}
				}
			}
			// Read after the lock is released; by then the key is present, since it either existed
			// or was just added.
			return Instances[groupId];
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		public AlgoBarService(int groupId)
		{
			BatchEntrustModels = new Dictionary<int, BatchRequestModel<SchemeOrderResponse>>();
			DataTableToCSVQueue = new BlockingCollection<Tuple<int, byte[], string>>();
			BatchKeepBuyingNotEnoughDict = new ConcurrentDictionary<long, double>();
			WaitTransferedList = new List<int>();
			UserList = new List<IUser>();
			CurrAccountDicLockObj = new object();
			BatchEntrustNoLockObj = new object();
			WaitTransferedListLockObj = new object();
			DataTableToCsvInterval = 1000;
			BindUserChanged = true;
			StockGradeInfos = new Dictionary<string, QueryAlgoStockGradeResponse>();
			AlgoConfigInfo = new Models.AlgoConfigInfo();
			CurrDayStrategyList = new List<int>();

			SchemeInfos = new ObservableCollection<QuerySchemeInfoResponse>();
			SchemeDetailInfos = new ObservableCollection<QuerySchemeInsInfoResponse>();
			SchemeEntrustInfos = new ObservableCollection<QueryAlgoEntrustResponse>();
			SchemeDealInfos = new ObservableCollection<QueryAlgoDealResponse>();
			HisSchemeInfos = new ObservableCollection<QueryHisSchemeInfoResponse>();
			HisSchemeDetailInfos = new ObservableCollection<QueryHisSchemeDetailInfoResponse>();
			AccountProfitInfos = new ObservableCollection<QueryAccountProfitResponse>();
			AccountStockProfitInfos = new ObservableCollection<QueryAccountProfitResponse>();

			// Set before InitH5Mode and the user setup below, so those steps can read the group.
			this.GroupId = groupId;

			InitH5Mode();

			// SuperStyle works over all multi-account users, so no single CurrUser or CurrApi is
			// set on this branch.
			if (groupId == (int)LeafGroup.SuperStyle)
			{
				CheckUserList();
				// Account changes and auto-login share one handler, so either event resubscribes
				// new users and refreshes schemes.
				MultiAccountService.Instance.OnMultiAccountChange += AccountService_OnMultiAccountChange;
				MultiAccountService.Instance.OnAutoLogined += AccountService_OnMultiAccountChange;
			}
			else
			{
				// Every group other than SuperStyle follows the global securities user, and
				// CurrApi is taken from that user.
				this.CurrUser = ((Global)Bribebex.WPF.Core.IoC.Get<IGlobal>()).SecuUser;
				this.CurrApi = this.GetTradeApi(CurrUser);
				SubscribeSchemeNotifications(CurrUser);
			}

			EventSubscribe();

			InitAlgoConfigInfo();

			// Order replies and errors reach this instance only after these handlers are attached,
			// so they are attached before the timer and queue start.
			UfxCallback.OnSchemeEntrustResponse += OnSchemeOrderReply;
			UfxCallback.OnErrorResponse += OnSchemeOrderError;

			GetBondBestPrice(null);

			StartTimer();

			SendPullOrderMsg();
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		public AlgoBarService(UserType userType, int groupId)
		{
			BatchEntrustModels = new Dictionary<int, BatchRequestModel<SchemeOrderResponse>>();
			DataTableToCSVQueue = new BlockingCollection<Tuple<int, byte[], string>>();
			BatchKeepBuyingNotEnoughDict = new ConcurrentDictionary<long, double>();
			WaitTransferedList = new List<int>();
			UserList = new List<IUser>();
			CurrAccountDicLockObj = new object();
			BatchEntrustNoLockObj = new object();
			WaitTransferedListLockObj = new object();
			DataTableToCsvInterval = 1000;
			BindUserChanged = true;
			StockGradeInfos = new Dictionary<string, QueryAlgoStockGradeResponse>();
			AlgoConfigInfo = new Models.AlgoConfigInfo();
			CurrDayStrategyList = new List<int>();

			this.GroupId = groupId;
			SchemeInfos = new ObservableCollection<QuerySchemeInfoResponse>();
			SchemeDetailInfos = new ObservableCollection<QuerySchemeInsInfoResponse>();
			SchemeEntrustInfos = new ObservableCollection<QueryAlgoEntrustResponse>();
			SchemeDealInfos = new ObservableCollection<QueryAlgoDealResponse>();
			HisSchemeInfos = new ObservableCollection<QueryHisSchemeInfoResponse>();
			HisSchemeDetailInfos = new ObservableCollection<QueryHisSchemeDetailInfoResponse>();
			AccountProfitInfos = new ObservableCollection<QueryAccountProfitResponse>();
			AccountStockProfitInfos = new ObservableCollection<QueryAccountProfitResponse>();

			InitH5Mode();

			// Picks the global securities or credit user; any other UserType leaves CurrUser and
			// CurrApi null and subscribes nothing.
			if (userType == UserType.Secu)
			{
				this.CurrUser = ((Global)Bribebex.WPF.Core.IoC.Get<IGlobal>()).SecuUser;
				this.CurrApi = this.GetTradeApi(CurrUser);
				SubscribeSchemeNotifications(CurrUser);
			}
			else if (userType == UserType.Credit)
			{
				this.CurrUser = ((Global)Bribebex.WPF.Core.IoC.Get<IGlobal>()).CreUser;
				this.CurrApi = this.GetTradeApi(CurrUser);
				SubscribeSchemeNotifications(CurrUser);
			}

			EventSubscribe();

			InitAlgoConfigInfo();

			// The same handlers and the same start order as the group-id constructor.
			UfxCallback.OnSchemeEntrustResponse += OnSchemeOrderReply;
			UfxCallback.OnErrorResponse += OnSchemeOrderError;

			GetBondBestPrice(null);
			StartTimer();

			SendPullOrderMsg();
		}

		private void SendPullOrderMsg()
		{
			// The queue is drained on the thread pool so the constructor returns without waiting on the pull loop.
			StartQueueProcessing();
		}

		private void CheckUserList()
		{
			// Rebuilt from scratch on each call: securities users first, then credit users.
			List<IUser> currUsers = new List<IUser>();
			currUsers.AddRange(MultiAccountService.Instance.MultiSecuUsers);
			currUsers.AddRange(MultiAccountService.Instance.MultiCreUsers);
			foreach (var user in currUsers)
			{
				// Only users absent from the previous list get a new subscription. With UserList
				// {A, B} and current users {B, C}, only C is subscribed, and UserList becomes {B,
				// C}.
				if (!UserList.Contains(user))
				{
					SubscribeSchemeNotifications(user);
				}
			}

			// Replacing the list, not appending to it, drops users that no longer appear, so a
			// user who returns later is subscribed again.
			UserList = currUsers;
		}

		/// <summary>
		/// 监听事件
		/// </summary>
		private void EventSubscribe()
		{
			// OnPostInit runs whenever a PostInitMessage is published through the shared event
			// aggregator.
			IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<PostInitMessage>>().Subscribe(OnPostInit);
		}


		private void AccountService_OnMultiAccountChange()
		{
			CheckUserList();
			// Runs after CheckUserList so newly added users are already subscribed when schemes
			// are refreshed; 0L is passed as the argument.
			TryRefreshSchemeInfos(0L);
		}

		#endregion

	}
}
