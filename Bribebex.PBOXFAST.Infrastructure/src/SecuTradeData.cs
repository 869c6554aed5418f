/*
 * Keeps one securities account's trading state current: stock accounts, capital, positions,
 * orders, deals, Hong Kong order and deal maps, and ETF and fund code tables. The constructor
 * creates every collection and query service and reads two switches, one from settings and one
 * from a file on disk. InitData does nothing in data-service run mode; otherwise it attaches two
 * trading callbacks, starts the return-queue consumers, subscribes, starts the background initial
 * load and then the refresh timer. Both callbacks drop records whose fund account is not this
 * user's. Acknowledged orders and replied order records are normalized and handed to
 * ProcessEntrust; other pushed order records are sent out as an EntrustReplyMessage on the event
 * aggregator.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Threading;
using DevExpress.Xpf.Grid;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.License;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
namespace Bribebex.PBOXFAST.Infrastructure
{
	public partial class SecuTradeData : TradeData
	{
		/// <summary>
		/// Set once in the constructor from whether the flag file exists; a public field, so other
		/// code can still change it afterwards.
		/// </summary>
		public bool isOnlySelfData;

		public ConcurrentDictionary<string, List<EntrustReturn>> UnknowSelfEntrustReturns;

		public ConcurrentDictionary<string, List<DealReturn>> UnknowSelfDealReturns;

		/// <summary>
		/// Created without a capacity bound, so adding never blocks. InitReturnHandlers starts the
		/// long-running task that takes from this queue, and items come out in the order they were
		/// added.
		/// </summary>
		private readonly BlockingCollection<EntrustReturn> entrustReturnQueue;

		private readonly BlockingCollection<DealReturn> dealReturnQueue;

		private readonly ConcurrentBag<EntrustReturn> entrustReturnBag;

		/// <summary>
		/// Holds each DealDictionaryKey at most once, as judged by that type's equality; a second
		/// Add of an equal key returns false and leaves the set unchanged.
		/// </summary>
		protected HashSet<DealDictionaryKey> DealReturnHashSet;

		protected HashSet<DealDictionaryKey> HKDealReturnHashSet;

		/// <summary>
		/// Used as a fallback trade date when neither the record nor the user has one. DateTime.Now
		/// is formatted to eight digits, year then month then day, and parsed as an int.
		/// </summary>
		private const string InitDateFormat = "yyyyMMdd";

		/// <summary>
		/// Formats the current local time for EntrustTime, then int.Parse drops any leading zero.
		/// For example, 09:30:05 becomes "093005" and then 93005.
		/// </summary>
		private const string EntrustTimeFormat = "HHmmss";

		/// <summary>
		/// Read only in the constructor, so a change to this setting takes effect for a new
		/// instance, not a live one.
		/// </summary>
		private const string SubScriptRiskSettingKey = "SystemSetting/SubScriptRisk";

		/// <summary>
		/// Its presence beside the program keeps only this account's own returns (local subscription).
		/// </summary>
		private const string OnlySelfDataFlagFile = "OnlySelfData.flag";

		/// <summary>
		/// Creates every dictionary, collection and query service before anything else can touch
		/// them, so later callbacks and queries never find them null. Each query service gets the
		/// same user. The two switches are read last: the subscription-risk setting and the
		/// only-self-data flag file.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SecuTradeData(SecuUser user)
		{
			this.UnknowSelfEntrustReturns = new ConcurrentDictionary<string, List<EntrustReturn>>();
			this.UnknowSelfDealReturns = new ConcurrentDictionary<string, List<DealReturn>>();
			this.entrustReturnQueue = new BlockingCollection<EntrustReturn>();
			this.dealReturnQueue = new BlockingCollection<DealReturn>();
			this.entrustReturnBag = new ConcurrentBag<EntrustReturn>();
			this.DealReturnHashSet = new HashSet<DealDictionaryKey>();
			this.HKDealReturnHashSet = new HashSet<DealDictionaryKey>();
			this.User = user;
			this.StockAccountInfos = new ObservableCollection<StockAccountQryResponse>();
			this.TerminalConfigInfos = new Dictionary<int, TerminalConfigQryResponse>();
			this.ExchangeDateInfos = new List<ExchangeDateQryResponse>();
			this.EntrustQuoteDictionary = new ConcurrentDictionary<string, string>();
			this.EntrustDictionary = new ConcurrentDictionary<string, EntrustQryResponse>();
			this.DealDictionary = new ConcurrentDictionary<DealDictionaryKey, DealQryResponse>();
			this.AmAssetInfos = new ObservableCollection<AmAssetQryResponse>();
			this.CapitalService = new CapitalQueryService(user);
			this.PositionService = new PositionQueryService(user);
			this.EntrustService = new EntrustQueryService(user);
			this.DealService = new DealQueryService(user);
			this.HKEntrustDictionary = new ConcurrentDictionary<string, EntrustQryResponse>();
			this.HKDealDictionary = new ConcurrentDictionary<DealDictionaryKey, DealQryResponse>();
			this.MarketWarnDictionary = new Dictionary<string, MarketWarnInfo>();
			this.IsSubScriptRisk = SettingService.Read<bool>(SubScriptRiskSettingKey);
			this.PositionInfos = new ObservableCollection<PositionQryResponse>();
			this.CapitalInfos = new ObservableCollection<CapitalQryResponse>();
			this.CapitalInfo = new CapitalQryResponse();
			this.ETFFundCodeDictionary = new Dictionary<string, ETFCodeQryResponse>();
			this.ETFStockCodeDictionary = new Dictionary<string, ETFCodeQryResponse>();
			this.OFCodeInfosDictionary = new Dictionary<string, OFCodeTableQryResponse>();
			// The path is relative, so File.Exists looks in the process's current directory.
			this.isOnlySelfData = File.Exists(OnlySelfDataFlagFile);
		}

		/// <summary>
		/// Only the constructor sets it. The fund account, client name, trade date and node type
		/// used by both callbacks all come from here.
		/// </summary>
		protected SecuUser User { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		protected IQueryService CapitalService { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		protected IQueryService PositionService { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		protected IQueryService EntrustService { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		protected IQueryService DealService { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		/// <summary>
		/// Maps an entrust number to its quote number. ParseReturns fills it with TryAdd, so for a
		/// given entrust number the first quote number stays and later ones are ignored.
		/// </summary>
		public ConcurrentDictionary<string, string> EntrustQuoteDictionary { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		public ConcurrentDictionary<string, EntrustQryResponse> EntrustDictionary { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		public ConcurrentDictionary<DealDictionaryKey, DealQryResponse> DealDictionary { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		public ConcurrentDictionary<string, EntrustQryResponse> HKEntrustDictionary { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		public ConcurrentDictionary<DealDictionaryKey, DealQryResponse> HKDealDictionary { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		public Dictionary<string, MarketWarnInfo> MarketWarnDictionary { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public Dictionary<string, ETFCodeQryResponse> ETFFundCodeDictionary { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public Dictionary<string, ETFCodeQryResponse> ETFStockCodeDictionary { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		/// <summary>
		/// Unlike the auto-properties above, these properties store their values through the base
		/// class's GetValue and SetValue, keyed by an expression that names the property itself.
		/// </summary>
		public ObservableCollection<StockAccountQryResponse> StockAccountInfos { [MethodImpl(MethodImplOptions.NoInlining)] get => this.GetValue<ObservableCollection<StockAccountQryResponse>>(() => StockAccountInfos);
			[MethodImpl(MethodImplOptions.NoInlining)] set => this.SetValue<ObservableCollection<StockAccountQryResponse>>(() => StockAccountInfos, value);
		}

		public ObservableCollection<PositionQryResponse> PositionInfos { [MethodImpl(MethodImplOptions.NoInlining)] get => this.GetValue<ObservableCollection<PositionQryResponse>>(() => PositionInfos);
			[MethodImpl(MethodImplOptions.NoInlining)] set => this.SetValue<ObservableCollection<PositionQryResponse>>(() => PositionInfos, value);
		}

		public ObservableCollection<CapitalQryResponse> CapitalInfos { [MethodImpl(MethodImplOptions.NoInlining)] get => this.GetValue<ObservableCollection<CapitalQryResponse>>(() => CapitalInfos);
			[MethodImpl(MethodImplOptions.NoInlining)] set => this.SetValue<ObservableCollection<CapitalQryResponse>>(() => CapitalInfos, value);
		}

		public CapitalQryResponse CapitalInfo { [MethodImpl(MethodImplOptions.NoInlining)] get => this.GetValue<CapitalQryResponse>(() => CapitalInfo);
			[MethodImpl(MethodImplOptions.NoInlining)] set => this.SetValue<CapitalQryResponse>(() => CapitalInfo, value);
		}

		public List<ExchangeDateQryResponse> ExchangeDateInfos { [MethodImpl(MethodImplOptions.NoInlining)] get => this.GetValue<List<ExchangeDateQryResponse>>(() => ExchangeDateInfos);
			[MethodImpl(MethodImplOptions.NoInlining)] set => this.SetValue<List<ExchangeDateQryResponse>>(() => ExchangeDateInfos, value);
		}

		public Dictionary<int, TerminalConfigQryResponse> TerminalConfigInfos { [MethodImpl(MethodImplOptions.NoInlining)] get => this.GetValue<Dictionary<int, TerminalConfigQryResponse>>(() => TerminalConfigInfos);
			[MethodImpl(MethodImplOptions.NoInlining)] set => this.SetValue<Dictionary<int, TerminalConfigQryResponse>>(() => TerminalConfigInfos, value);
		}

		public ObservableCollection<AmAssetQryResponse> AmAssetInfos { [MethodImpl(MethodImplOptions.NoInlining)] get => this.GetValue<ObservableCollection<AmAssetQryResponse>>(() => AmAssetInfos);
			[MethodImpl(MethodImplOptions.NoInlining)] set => this.SetValue<ObservableCollection<AmAssetQryResponse>>(() => AmAssetInfos, value);
		}

		public bool IsSubScriptRisk { [MethodImpl(MethodImplOptions.NoInlining)] get => this.GetValue<bool>(() => IsSubScriptRisk);
			[MethodImpl(MethodImplOptions.NoInlining)] set => this.SetValue<bool>(() => IsSubScriptRisk, value);
		}

		public Dictionary<string, ExtuserBondTraderQryResponse> BondTraderDictionary { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public Dictionary<string, OFCodeTableQryResponse> OFCodeInfosDictionary { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		/// <summary>
		/// Handles a pushed order record. Anything that is not an EntrustQryResponse, or that
		/// belongs to another fund account, is dropped. With isReply set, the record is filled in
		/// and passed to ProcessEntrust. Otherwise the record is turned into an
		/// EntrustReplyMessage, its quote number is recorded, and the message is published.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ParseReturns(object value, bool isReply)
		{
			EntrustQryResponse entrust = value as EntrustQryResponse;
			if (entrust == null)
			{
				return;
			}
			if (entrust.FundAccount != this.User.FundAccount)
			{
				return;
			}
			if (isReply)
			{
				entrust.StockName = MarketExchangeTypeHelper.GetStockName(entrust.StockCode, entrust.ExchangeType);
				entrust.ClientName = this.User.ClientName;
				entrust.IsGetResponse = true;
				// A record with no trade date takes the user's InitDate; if that is also 0, it
				// takes today's local date in the eight-digit format.
				if (entrust.InitDate == 0)
				{
					entrust.InitDate = this.User.InitDate != 0 ? this.User.InitDate : Convert.ToInt32(DateTime.Now.ToString(InitDateFormat));
				}
				// For JZ_UFX and CYLENO nodes the status is forced to '2' on arrival, overriding
				// whatever status the record carried.
				if (this.User.NodeType == NodeType.JZ_UFX || this.User.NodeType == NodeType.CYLENO)
				{
					entrust.EntrustStatus = '2';
				}
				entrust.IsGetResponse = true;
				this.ProcessEntrust(entrust);
				return;
			}
			// When isReply is false, the record does not go to ProcessEntrust. Instead NeedUpdate
			// is set and a reply message is built from it, with status '2', type '0', the user's
			// asset property and fund account, and the current time as EntrustTime.
			this.NeedUpdate = true;
			// A zero EntrustBS becomes an empty string, and any other value becomes its ToString
			// text. InitDate uses the same user-then-today fallback as the reply branch above.
			EntrustReplyMessage message = new EntrustReplyMessage
			{
				AssetProp = this.User.AssetProp,
				EntrustBS = entrust.EntrustBS == 0 ? "" : entrust.EntrustBS.ToString(),
				EntrustOC = entrust.EntrustOC,
				EntrustProp = entrust.EntrustProp,
				EntrustStatus = '2',
				EntrustType = '0',
				EntrustNo = entrust.EntrustNo,
				QuoteNo = entrust.QuoteNo,
				EntrustTime = int.Parse(DateTime.Now.ToString(EntrustTimeFormat)),
				FundAccount = this.User.FundAccount,
				InitDate = this.User.InitDate != 0 ? this.User.InitDate : Convert.ToInt32(DateTime.Now.ToString(InitDateFormat)),
				StockCode = entrust.StockCode,
				WithdrawAmount = entrust.WithdrawAmount,
				EntrustAmount = entrust.EntrustAmount,
				EntrustPrice = entrust.EntrustPrice,
				ExchangeType = entrust.ExchangeType,
				AccountCode = entrust.AccountCode,
				SettleWay = entrust.SettleWay,
				FunctionNo = entrust.FunctionNo,
				OppoTraderId = entrust.OppoTraderId,
				OppoBondInvestorId = entrust.OppoBondInvestorId,
				CbpconferID = entrust.CbpconferID
			};
			this.NeedUpdate = true;
			// Recorded before publishing, so a subscriber that reacts to the message can already
			// look up the quote number for this entrust number.
			this.EntrustQuoteDictionary.TryAdd(entrust.EntrustNo, entrust.QuoteNo);
			EventAggregator.GetEvent<Bribebex.WPF.Core.PubSubEvent<EntrustReplyMessage>>().Publish(message);
		}

		/// <summary>
		/// Turns an order acknowledgement into an EntrustQryResponse for ProcessEntrust. It passes
		/// only when the fund account matches and resultType is one of five listed values. The new
		/// record starts at status '0', sets EntrustingAmount equal to EntrustAmount, keeps
		/// requestId, and is marked IsGetResponse with IsUpdate false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ParseEntrustReply(EntrustResponse entrust, int resultType, int requestId)
		{
			if (entrust.FundAccount != this.User.FundAccount)
			{
				return;
			}
			// Any resultType other than these five values is ignored, and nothing reaches
			// ProcessEntrust.
			if (resultType != 362200 && resultType != 362202 && resultType != 362203 && resultType != 362211 && resultType != 362213)
			{
				return;
			}
			entrust.StockName = MarketExchangeTypeHelper.GetStockName(entrust.StockCode, entrust.ExchangeType);
			EntrustQryResponse entrustQry = new EntrustQryResponse
			{
				ExchangeType = entrust.ExchangeType,
				StockCode = entrust.StockCode,
				StockName = entrust.StockName,
				EntrustNo = entrust.EntrustNo,
				FundAccount = this.User.FundAccount,
				BatchNo = entrust.BatchNo,
				EntrustBS = entrust.EntrustBS,
				EntrustAmount = entrust.EntrustAmount,
				EntrustingAmount = entrust.EntrustAmount,
				EntrustPrice = entrust.EntrustPrice,
				EntrustStatus = '0',
				EntrustType = '0',
				EntrustTime = entrust.EntrustTime,
				InitDate = entrust.InitDate,
				EntrustProp = entrust.EntrustProp,
				RequestId = requestId,
				QuoteNo = entrust.QuoteNo,
				IsUpdate = false,
				AccountCode = entrust.AccountCode,
				EntrustNoPrefix = entrust.EntrustNoPrefix,
				ClientName = this.User.ClientName,
				MaxPriceLevels = entrust.MaxPriceLevels,
				IsGetResponse = true,
				CreateTime = entrust.CreateTime
			};
			// Same node rule as in ParseReturns: JZ_UFX and CYLENO acknowledgements start at status
			// '2' instead of the '0' set above, so both paths agree.
			if (this.User.NodeType == NodeType.JZ_UFX || this.User.NodeType == NodeType.CYLENO)
			{
				entrustQry.EntrustStatus = '2';
			}
			// Same fallback as in ParseReturns, written the other way round: the user's InitDate
			// if it is non-zero, otherwise today's date.
			if (entrustQry.InitDate == 0)
			{
				entrustQry.InitDate = this.User.InitDate == 0 ? Convert.ToInt32(DateTime.Now.ToString(InitDateFormat)) : this.User.InitDate;
			}
			this.ProcessEntrust(entrustQry);
		}

		/// <summary>
		/// Starts InitializeTradeData on the thread pool and returns at once, so InitData goes on
		/// to start the refresh timer without waiting for the first load to finish.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void InitTradeData()
		{
			Task.Run(new Action(this.InitializeTradeData));
		}

		/// <summary>
		/// Does nothing in DataService run mode: no callbacks, consumers, subscription, load or
		/// timer. O32 nodes also run an immediate asset query, while BELRALOR nodes only initialize
		/// their asset list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void InitData()
		{
			if (((Global)IoC.Get<IGlobal>(null)).RunMode == RunMode.DataService)
			{
				return;
			}
			// O32 and BELRALOR nodes need their own setup before the common handlers are attached;
			// other node types skip straight to the shared steps.
			if (this.User.NodeType == NodeType.O32)
			{
				this.InitAmAssetInfos();
				this.QueryAmAssetInfo();
			}
			if (this.User.NodeType == NodeType.BELRALOR)
			{
				this.InitAmAssetInfos();
			}
			// Uses +=, so each call of InitData adds one more handler, and each added handler runs
			// on every callback.
			UfxCallback.OnEntrustResponse += new OnEntrustResponse(this.ParseEntrustReply);
			UfxCallback.OnEntrustReply += new OnEntrustReply(this.ParseReturns);
			// The queue consumers are already running before Subscribe, the initial load and the
			// refresh timer start.
			this.InitReturnHandlers();
			this.Subscribe();
			this.InitTradeData();
			this.StartRefreshTimer();
		}

		/// <summary>
		/// 启动委托成交回报处理线程：each queue is drained by its own thread, one return at a time.
		/// </summary>
		private void InitReturnHandlers()
		{
			// LongRunning asks the scheduler for a dedicated thread rather than a pool thread, so
			// a consumer blocked waiting on its queue does not tie up the thread pool.
			Task.Factory.StartNew(this.ConsumeEntrustReturnQueue, TaskCreationOptions.LongRunning);
			Task.Factory.StartNew(this.ConsumeDealReturnQueue, TaskCreationOptions.LongRunning);
		}

		/// <summary>
		/// Stock accounts and asset units first, since the capital of an O32 account follows its default asset unit.
		/// </summary>
		private async Task InitialQuery1Async()
		{
			// Each await finishes before the next query starts, so terminal configuration, then
			// stock accounts, then capital run strictly in that order.
			await this.QueryTerminalConfig();
			await this.QueryStockAccount();
			await this.RefreshCapitalInfo();
		}

		private async Task InitialQuery2Async()
		{
			await this.RefreshPositionInfo();
		}

		/// <summary>
		/// Orders are queried before deals, and the second query starts only after the first
		/// completes.
		/// </summary>
		private async Task InitialQuery3Async()
		{
			await this.QueryActualOrderInfo();
			await this.QueryActualDealInfo();
		}

		/// <summary>
		/// Loads reference data in sequence: ETF codes, risk-stock prompts, fund codes, then
		/// exchange dates. Each query runs only after the one before it has finished.
		/// </summary>
		private async Task InitialQuery4Async()
		{
			await this.QueryETFCodeInfo();
			await this.QueryRiskStockPromptInfo();
			await this.QueryOFCodeInfo();
			await this.QueryExchangeDateInfo();
		}
	}
}
