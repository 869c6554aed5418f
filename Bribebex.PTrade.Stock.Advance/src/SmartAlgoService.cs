/*
 * Keeps the algorithmic-trading strategy schemes for one securities user, along with their detail
 * rows, entrusts and deals, and keeps them current from two sources: asynchronous queries through
 * SecuUser.Api and messages pushed on eight topics whose names come from settings. The constructor
 * wires both sources. MC2_OnPublished sends each pushed packet to a Receive method chosen by topic
 * name, and a PostInitMessage starts the first scheme query. Every handler updates a private
 * dictionary and then replaces or edits the rows that the public ObservableCollection properties
 * expose to bindings. Setting CurrSchemeInfo drives the detail, entrust and deal queries, and
 * pushed packets are filtered against SecuUser.FundAccount, StrategyInfo.StrategyNo and usually
 * CurrSchemeInfo.SchemeNo.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance
{
	public class SmartAlgoService : BindableBase
	{
		/// <summary>
		/// Returns the object held by Singleton&lt;SmartAlgoService&gt;; every field below belongs
		/// to whatever instance that returns.
		/// </summary>
		public static SmartAlgoService Instance => Singleton<SmartAlgoService>.Instance;

		/// <summary>
		/// Resolved from IoC once, when the object is built, so every topic filter, request and Api
		/// call uses this user's fund account; a later change of the global user is not picked up
		/// here.
		/// </summary>
		private SecuUser SecuUser = ((Global)IoC.Get<IGlobal>()).SecuUser;

		/// <summary>
		/// Entrust rows of the current scheme. Every assignment builds a new collection from
		/// entrustsTable and nothing edits the collection afterwards, so a consumer must follow
		/// property changes rather than keep a reference.
		/// </summary>
		public ObservableCollection<StrategySchemeEntrustQryResponse> EntrustInfos
		{
			get
			{
				return GetValue(() => EntrustInfos);
			}
			set
			{
				SetValue(() => EntrustInfos, value);
			}
		}

		/// <summary>
		/// Guards entrustsTable, which is touched by pushed packets, by query continuations and by
		/// OnSecuEntrustUpdated; that handler is subscribed with ThreadOption.BackgroundThread.
		/// </summary>
		private readonly object entrustsTableLock = new object();

		/// <summary>
		/// Keyed by entrust number string. StrategySchemeEntrustQry replaces the whole dictionary,
		/// so rows never carry over from one scheme to the next.
		/// </summary>
		private Dictionary<string, StrategySchemeEntrustQryResponse> entrustsTable = new Dictionary<string, StrategySchemeEntrustQryResponse>();

		/// <summary>
		/// Deal rows of the current scheme, always rebuilt as a new collection from dealsTable.
		/// </summary>
		public ObservableCollection<StrategySchemeDealQryResponse> DealInfos
		{
			get
			{
				return GetValue(() => DealInfos);
			}
			set
			{
				SetValue(() => DealInfos, value);
			}
		}

		private readonly object dealsTableLock = new object();

		/// <summary>
		/// Keyed by entrust number, business id and stock code, so a deal that is pushed twice, or
		/// is both queried and pushed, is stored only once.
		/// </summary>
		private Dictionary<DealDictionaryKey, StrategySchemeDealQryResponse> dealsTable = new Dictionary<DealDictionaryKey, StrategySchemeDealQryResponse>();

		/// <summary>
		/// The scheme whose details, entrusts and deals are loaded. The setter hands
		/// OnCurrSchemeInfoChanged to SetValue, which reloads those three lists or clears them.
		/// </summary>
		public StrategySchemeInfoQryResponse CurrSchemeInfo
		{
			get
			{
				return GetValue(() => CurrSchemeInfo);
			}
			set
			{
				SetValue(() => CurrSchemeInfo, value, () => OnCurrSchemeInfoChanged());
			}
		}

		/// <summary>
		/// Holds CurrSchemeInfo as it was when StrategySchemeQry began. After a successful query it
		/// holds the row from the fresh result with the same SchemeNo, or null if no row has that
		/// number.
		/// </summary>
		public StrategySchemeInfoQryResponse OldSchemeInfo
		{
			get
			{
				return GetValue(() => OldSchemeInfo);
			}
			set
			{
				SetValue(() => OldSchemeInfo, value);
			}
		}

		/// <summary>
		/// Visible scheme list, rebuilt from strategySchemesDict whenever a scheme is added or the
		/// list is reloaded.
		/// </summary>
		public ObservableCollection<StrategySchemeInfoQryResponse> StrategySchemeInfos
		{
			get
			{
				return GetValue(() => StrategySchemeInfos);
			}
			set
			{
				SetValue(() => StrategySchemeInfos, value);
			}
		}

		/// <summary>
		/// Keyed by SchemeNo. Status and amount packets edit these objects in place, and the
		/// collection holds the same object references, so such edits need no rebuild of
		/// StrategySchemeInfos.
		/// </summary>
		private Dictionary<string, StrategySchemeInfoQryResponse> strategySchemesDict = new Dictionary<string, StrategySchemeInfoQryResponse>();

		/// <summary>
		/// Detail rows of the current scheme, rebuilt from strategySchemeDetailsDict when a row is
		/// added or the list is reloaded.
		/// </summary>
		public ObservableCollection<StrategySchemeDetailQryResponse> StrategySchemeDetailInfos
		{
			get
			{
				return GetValue(() => StrategySchemeDetailInfos);
			}
			set
			{
				SetValue(() => StrategySchemeDetailInfos, value);
			}
		}

		/// <summary>
		/// Keyed by SchemeDetailNo. The packet handlers for status and deals edit the stored
		/// objects in place rather than replacing them.
		/// </summary>
		private Dictionary<string, StrategySchemeDetailQryResponse> strategySchemeDetailsDict = new Dictionary<string, StrategySchemeDetailQryResponse>();

		/// <summary>
		/// Starts as an empty object and is replaced by the first row that StrategyInfosQry
		/// returns. Its StrategyNo is sent with the scheme and history requests and is compared
		/// against the strategy_no of every T2 packet.
		/// </summary>
		public StrategyInfoQryResponse StrategyInfo
		{
			get
			{
				return GetValue(() => StrategyInfo);
			}
			set
			{
				SetValue(() => StrategyInfo, value);
			}
		}

		/// <summary>
		/// Result of QueryHisStrategyScheme; it is replaced as a whole on every call and left empty
		/// on error.
		/// </summary>
		public ObservableCollection<DayTradeStrategyHisFloatIncomeQryResponse> HisStrategySchemeInfos
		{
			get
			{
				return GetValue(() => HisStrategySchemeInfos);
			}
			set
			{
				SetValue(() => HisStrategySchemeInfos, value);
			}
		}

		/// <summary>
		/// Result of QueryHisStrategySchemeDetail, already filtered to rows at or after the start
		/// date.
		/// </summary>
		public ObservableCollection<DayTradeStrategyFloatIncomeQryResponse> HisStrategySchemeDetailInfos
		{
			get
			{
				return GetValue(() => HisStrategySchemeDetailInfos);
			}
			set
			{
				SetValue(() => HisStrategySchemeDetailInfos, value);
			}
		}

		/// <summary>
		/// CreateQueryTokenHelper hooks each of the four helpers' QueryData to a query. Only the
		/// scheme helper's TakeTokenOnce is called from this class.
		/// </summary>
		private QueryTokenHelper queryStrategySchemeInfoHelper;

		private QueryTokenHelper queryStrategySchemeDetailInfoHelper;

		private QueryTokenHelper queryStrategySchemeEntrustInfoHelper;

		private QueryTokenHelper queryStrategySchemeDealInfoHelper;

		public SmartAlgoService()
		{
			// The collections and StrategyInfo are assigned before any subscription is made, so a
			// handler that runs early finds them non-null; every T2 Receive method dereferences
			// StrategyInfo.
			StrategySchemeDetailInfos = new ObservableCollection<StrategySchemeDetailQryResponse>();
			StrategySchemeInfos = new ObservableCollection<StrategySchemeInfoQryResponse>();
			EntrustInfos = new ObservableCollection<StrategySchemeEntrustQryResponse>();
			DealInfos = new ObservableCollection<StrategySchemeDealQryResponse>();
			StrategyInfo = new StrategyInfoQryResponse();
			HisStrategySchemeInfos = new ObservableCollection<DayTradeStrategyHisFloatIncomeQryResponse>();
			HisStrategySchemeDetailInfos = new ObservableCollection<DayTradeStrategyFloatIncomeQryResponse>();
			// Attaches the pushed-message handler and subscribes the eight topics for this fund
			// account.
			Cmd1ChangedListen();
			// Waits for PostInitMessage before the first scheme query.
			Cmd2Listen();
			CreateQueryTokenHelper();
			// Lets entrust updates from the general trade data refresh rows that are already in
			// entrustsTable.
			SubscribeEntrustUpdateMessage();
		}

		/// <summary>
		/// OnPostInit is the only path shown that triggers the first StrategySchemeQry, and it goes
		/// through the token helper.
		/// </summary>
		private void Cmd2Listen()
		{
			IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<PostInitMessage>>().Subscribe(OnPostInit);
		}

		/// <summary>
		/// Takes the pooled subscriber for this user and attaches MC2_OnPublished before
		/// subscribing, so a packet published as soon as a topic is subscribed already has a
		/// handler. Each Subscribe method catches its own errors, so one failing topic does not
		/// stop the rest; this catch only covers getting the subscriber and attaching the handler.
		/// </summary>
		private void Cmd1ChangedListen()
		{
			try
			{
				MC2Subscriber mC2Subscriber = MC2SubscriberPool.Instance.GetMC2Subscriber(SecuUser);
				mC2Subscriber.OnPublished += MC2_OnPublished;
				SubscribeJSMsg(mC2Subscriber);
				SubscribeJQMsg(mC2Subscriber);
				SubscribeWSMsg(mC2Subscriber);
				SubscribeCDMsg(mC2Subscriber);
				SubscribeCXMsg(mC2Subscriber);
				SubscribeCCMsg(mC2Subscriber);
				SubscribeWCMsg(mC2Subscriber);
				SubscribeWTMsg(mC2Subscriber);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				Notification.Error($"智能算法主题初始化失败！错误信息：{ex.Message}");
			}
		}

		/// <summary>
		/// Subscribes the topic named by the TopicName_JS setting with a fund_account filter, so
		/// only this account's packets arrive. A failure is logged and shown as an error
		/// notification. The seven methods below follow the same pattern and differ only in setting
		/// key and message; packets from this topic go to ReceiveSchemeEntrustInfos.
		/// </summary>
		private void SubscribeJSMsg(IMC2Subscriber topicSub)
		{
			// MC2_OnPublished reads this same setting key to route packets, so the key has to
			// match in both places or the topic's packets are dropped.
			string topicName_JS = SettingService.Read<string>("TopicName_JS");
			try
			{
				MC2SubscribeParameter mC2SubscribeParameter = new MC2SubscribeParameter();
				mC2SubscribeParameter.TopicName = topicName_JS;
				mC2SubscribeParameter.SetFilter("fund_account", SecuUser.FundAccount);
				topicSub.Subscribe(mC2SubscribeParameter, 10000);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				Notification.Error($"策略方案委托返回主题订阅失败! 错误信息：{ex.Message}");
			}
		}

		/// <summary>
		/// Same pattern for the TopicName_JQ setting; packets go to ReceiveSchemeDealInfos.
		/// </summary>
		private void SubscribeJQMsg(IMC2Subscriber topicSub)
		{
			string topicName_JQ = SettingService.Read<string>("TopicName_JQ");
			try
			{
				MC2SubscribeParameter mC2SubscribeParameter = new MC2SubscribeParameter();
				mC2SubscribeParameter.TopicName = topicName_JQ;
				mC2SubscribeParameter.SetFilter("fund_account", SecuUser.FundAccount);
				topicSub.Subscribe(mC2SubscribeParameter, 10000);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				Notification.Error($"策略方案成交返回主题订阅失败! 错误信息：{ex.Message}");
			}
		}

		/// <summary>
		/// Same pattern for the TopicName_WS setting; packets go to
		/// ReceiveStragetySchemeDetailInfo.
		/// </summary>
		private void SubscribeWSMsg(IMC2Subscriber topicSub)
		{
			string topicName_WS = SettingService.Read<string>("TopicName_WS");
			try
			{
				MC2SubscribeParameter mC2SubscribeParameter = new MC2SubscribeParameter();
				mC2SubscribeParameter.TopicName = topicName_WS;
				mC2SubscribeParameter.SetFilter("fund_account", SecuUser.FundAccount);
				topicSub.Subscribe(mC2SubscribeParameter, 10000);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				Notification.Error($"策略方案状态变更主题订阅失败! 错误信息：{ex.Message}");
			}
		}

		/// <summary>
		/// Same pattern for the TopicName_CD setting; packets go to
		/// ReceiveStrategySchemeDetailStatusInfo.
		/// </summary>
		private void SubscribeCDMsg(IMC2Subscriber topicSub)
		{
			string topicName_CD = SettingService.Read<string>("TopicName_CD");
			try
			{
				MC2SubscribeParameter mC2SubscribeParameter = new MC2SubscribeParameter();
				mC2SubscribeParameter.TopicName = topicName_CD;
				mC2SubscribeParameter.SetFilter("fund_account", SecuUser.FundAccount);
				topicSub.Subscribe(mC2SubscribeParameter, 10000);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				Notification.Error($"子方案生成后主题订阅失败! 错误信息：{ex.Message}");
			}
		}

		/// <summary>
		/// Same pattern for the TopicName_CX setting; packets go to
		/// ReceiveStrategySchemeDetailUpdateInfo.
		/// </summary>
		private void SubscribeCXMsg(IMC2Subscriber topicSub)
		{
			string topicName_CX = SettingService.Read<string>("TopicName_CX");
			try
			{
				MC2SubscribeParameter mC2SubscribeParameter = new MC2SubscribeParameter();
				mC2SubscribeParameter.TopicName = topicName_CX;
				mC2SubscribeParameter.SetFilter("fund_account", SecuUser.FundAccount);
				topicSub.Subscribe(mC2SubscribeParameter, 10000);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				Notification.Error($"子方案状态变更主题订阅失败! 错误信息：{ex.Message}");
			}
		}

		/// <summary>
		/// Same pattern for the TopicName_CC setting; packets go to
		/// ReceiveStrategySchemeDetailSubDealInfo.
		/// </summary>
		private void SubscribeCCMsg(IMC2Subscriber topicSub)
		{
			string topicName_CC = SettingService.Read<string>("TopicName_CC");
			try
			{
				MC2SubscribeParameter mC2SubscribeParameter = new MC2SubscribeParameter();
				mC2SubscribeParameter.TopicName = topicName_CC;
				mC2SubscribeParameter.SetFilter("fund_account", SecuUser.FundAccount);
				topicSub.Subscribe(mC2SubscribeParameter, 10000);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				Notification.Error($"子方案成交返回主题订阅失败! 错误信息：{ex.Message}");
			}
		}

		/// <summary>
		/// Same pattern for the TopicName_WC setting; packets go to ReceiveStrageySchemeInfo.
		/// </summary>
		private void SubscribeWCMsg(IMC2Subscriber topicSub)
		{
			string topicName_WC = SettingService.Read<string>("TopicName_WC");
			try
			{
				MC2SubscribeParameter mC2SubscribeParameter = new MC2SubscribeParameter();
				mC2SubscribeParameter.TopicName = topicName_WC;
				mC2SubscribeParameter.SetFilter("fund_account", SecuUser.FundAccount);
				topicSub.Subscribe(mC2SubscribeParameter, 10000);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				Notification.Error($"策略子委托变更主题订阅失败! 错误信息：{ex.Message}");
			}
		}

		/// <summary>
		/// Same pattern for the TopicName_WT setting; packets go to
		/// ReceiveStrategySchemeDetailSubEntrustInfo.
		/// </summary>
		private void SubscribeWTMsg(IMC2Subscriber topicSub)
		{
			string topicName_WT = SettingService.Read<string>("TopicName_WT");
			try
			{
				MC2SubscribeParameter mC2SubscribeParameter = new MC2SubscribeParameter();
				mC2SubscribeParameter.TopicName = topicName_WT;
				mC2SubscribeParameter.SetFilter("fund_account", SecuUser.FundAccount);
				topicSub.Subscribe(mC2SubscribeParameter, 10000);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				Notification.Error($"策略子成交变更主题订阅失败! 错误信息：{ex.Message}");
			}
		}

		private void SubscribeEntrustUpdateMessage()
		{
			// ThreadOption.BackgroundThread runs OnSecuEntrustUpdated away from the publisher's
			// thread, which is why that handler takes entrustsTableLock.
			IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SecuEntrustUpdateMessage>>().Subscribe(OnSecuEntrustUpdated, null, ThreadOption.BackgroundThread);
		}

		/// <summary>
		/// Compares the packet's topic name with each setting in turn, reading the settings again
		/// for every packet. The first match wins, so if two settings held the same name only the
		/// earlier branch would run. A packet whose topic matches none of them is dropped without
		/// notice.
		/// </summary>
		private void MC2_OnPublished(int subid, byte[] contenbuffer, SubscribeRecvData recvData)
		{
			string topicName = recvData.TopicName;
			if (topicName == SettingService.Read<string>("TopicName_JS"))
			{
				ReceiveSchemeEntrustInfos(contenbuffer);
			}
			else if (topicName == SettingService.Read<string>("TopicName_JQ"))
			{
				ReceiveSchemeDealInfos(contenbuffer);
			}
			else if (topicName == SettingService.Read<string>("TopicName_WC"))
			{
				ReceiveStrageySchemeInfo(contenbuffer);
			}
			else if (topicName == SettingService.Read<string>("TopicName_WS"))
			{
				ReceiveStragetySchemeDetailInfo(contenbuffer);
			}
			else if (topicName == SettingService.Read<string>("TopicName_CX"))
			{
				ReceiveStrategySchemeDetailUpdateInfo(contenbuffer);
			}
			else if (topicName == SettingService.Read<string>("TopicName_WT"))
			{
				ReceiveStrategySchemeDetailSubEntrustInfo(contenbuffer);
			}
			else if (topicName == SettingService.Read<string>("TopicName_CC"))
			{
				ReceiveStrategySchemeDetailSubDealInfo(contenbuffer);
			}
			else if (topicName == SettingService.Read<string>("TopicName_CD"))
			{
				ReceiveStrategySchemeDetailStatusInfo(contenbuffer);
			}
		}

		/// <summary>
		/// Handles an entrust return for the current scheme. It updates or adds the row under the
		/// lock, takes a snapshot of the table while still inside the lock, and publishes the
		/// snapshot after releasing it.
		/// </summary>
		private void ReceiveSchemeEntrustInfos(byte[] contenbuffer)
		{
			// The user's Api decodes the buffer; a null result means nothing usable arrived and
			// the packet is ignored.
			SchemeEntrustReturn schemeEntrustReturn = SecuUser.Api.OnSchemeEntrustReturn(contenbuffer);
			if (schemeEntrustReturn == null)
			{
				return;
			}
			LogHelper.LogInfo(JsonConvert.SerializeObject(schemeEntrustReturn), "book-maker");
			// Packets for other schemes are dropped. When CurrSchemeInfo is null the left side is
			// null, so the packet passes only if its own SchemeNo is also null.
			if (CurrSchemeInfo?.SchemeNo == schemeEntrustReturn.SchemeNo)
			{
				ObservableCollection<StrategySchemeEntrustQryResponse> entrustInfos;
				lock (entrustsTableLock)
				{
				if (entrustsTable.ContainsKey(schemeEntrustReturn.EntrustNo))
				{
					// The status tested is the one already stored, not the one in the packet. For
					// the four listed codes only EntrustTime is taken from the packet, and the
					// rest of the row is kept.
					if (entrustsTable[schemeEntrustReturn.EntrustNo].EntrustStatus == '5' || entrustsTable[schemeEntrustReturn.EntrustNo].EntrustStatus == '6' || entrustsTable[schemeEntrustReturn.EntrustNo].EntrustStatus == '8' || entrustsTable[schemeEntrustReturn.EntrustNo].EntrustStatus == '9')
					{
						entrustsTable[schemeEntrustReturn.EntrustNo].EntrustTime = schemeEntrustReturn.EntrustTime;
					}
					else
					{
						// GetCompleteStrategySchemeEntrustInfo edits the row it is given and
						// returns that same row, so this refreshes the stored row from TradeData
						// rather than from the packet.
						entrustsTable[schemeEntrustReturn.EntrustNo] = GetCompleteStrategySchemeEntrustInfo(entrustsTable[schemeEntrustReturn.EntrustNo]);
					}
				}
				else
				{
					// An entrust seen for the first time is built entirely from the packet fields
					// and stored under its plain EntrustNo.
					StrategySchemeEntrustQryResponse strategySchemeEntrustQryResponse = new StrategySchemeEntrustQryResponse
					{
						InitDate = schemeEntrustReturn.InitDate,
						SchemeNo = schemeEntrustReturn.SchemeNo,
						SchemeDetailNo = schemeEntrustReturn.SchemeDetailNo,
						StrategyNo = schemeEntrustReturn.StrategyNo,
						EntrustNo = schemeEntrustReturn.EntrustNo,
						EntrustTime = schemeEntrustReturn.EntrustTime,
						EntrustStatus = schemeEntrustReturn.EntrustStatus,
						StockCode = schemeEntrustReturn.StockCode,
						StockName = schemeEntrustReturn.StockName,
						EntrustBS = schemeEntrustReturn.EntrustBS,
						EntrustPrice = schemeEntrustReturn.EntrustPrice,
						EntrustAmount = schemeEntrustReturn.EntrustAmount,
						BusinessAmount = schemeEntrustReturn.BusinessAmount,
						BusinessPrice = schemeEntrustReturn.BusinessPrice,
						BusinessBalance = schemeEntrustReturn.BusinessBalance,
						ExchangeType = schemeEntrustReturn.ExchangeType,
						EntrustProp = schemeEntrustReturn.EntrustProp,
						CancelInfo = schemeEntrustReturn.CancelInfo
					};
					// A blank or whitespace-only name is looked up from the stock code and
					// exchange type.
					if (string.IsNullOrEmpty(strategySchemeEntrustQryResponse.StockName.Trim()))
					{
						strategySchemeEntrustQryResponse.StockName = MarketExchangeTypeHelper.GetStockName(strategySchemeEntrustQryResponse.StockCode, strategySchemeEntrustQryResponse.ExchangeType);
					}
					entrustsTable.Add(strategySchemeEntrustQryResponse.EntrustNo, strategySchemeEntrustQryResponse);
				}
				// The copy is made inside the lock so the enumeration cannot overlap with a change
				// from the background entrust-update handler.
				entrustInfos = new ObservableCollection<StrategySchemeEntrustQryResponse>(entrustsTable.Values);
				}
				// Assigned outside the lock, so property-change handlers never run while the lock
				// is held.
				EntrustInfos = entrustInfos;
			}
		}

		/// <summary>
		/// Handles a deal return for the current scheme in two steps. A new deal row may be added,
		/// and then the related entrust row is refreshed or created.
		/// </summary>
		private void ReceiveSchemeDealInfos(byte[] contenbuffer)
		{
			SchemeDealReturn schemeDealReturn = SecuUser.Api.OnSchemeDealReturn(contenbuffer);
			if (schemeDealReturn == null)
			{
				return;
			}
			LogHelper.LogInfo(JsonConvert.SerializeObject(schemeDealReturn), "booker-maker");
			if (CurrSchemeInfo?.SchemeNo == schemeDealReturn.SchemeNo)
			{
				// Only a packet with both codes equal to '0' can add a deal row; every packet for
				// the current scheme still reaches the entrust step below.
				if (schemeDealReturn.RealType == '0' && schemeDealReturn.RealStatus == '0')
				{
					DealDictionaryKey dealDictionaryKey = new DealDictionaryKey(schemeDealReturn.EntrustNo, schemeDealReturn.BusinessId, schemeDealReturn.StockCode);
					// Skips deals already stored, whether they came from StrategySchemeDealQry or
					// from an earlier push.
					if (!dealsTable.ContainsKey(dealDictionaryKey))
					{
						StrategySchemeDealQryResponse strategySchemeDealQryResponse = new StrategySchemeDealQryResponse
						{
							InitDate = schemeDealReturn.InitDate,
							SchemeNo = schemeDealReturn.SchemeNo,
							SchemeDetailNo = schemeDealReturn.SchemeDetailNo,
							StrategyNo = schemeDealReturn.StrategyNo,
							EntrustNo = schemeDealReturn.EntrustNo,
							BusinessId = schemeDealReturn.BusinessId,
							StockCode = schemeDealReturn.StockCode,
							StockName = schemeDealReturn.StockName,
							EntrustProp = schemeDealReturn.EntrustProp,
							EntrustBS = schemeDealReturn.EntrustBS,
							BusinessAmount = schemeDealReturn.BusinessAmount,
							BusinessPrice = schemeDealReturn.BusinessPrice,
							BusinessBalance = schemeDealReturn.BusinessBalance,
							BusinessTime = schemeDealReturn.BusinessTime,
							ExchangeType = schemeDealReturn.ExchangeType
						};
						if (string.IsNullOrEmpty(strategySchemeDealQryResponse.StockName.Trim()))
						{
							strategySchemeDealQryResponse.StockName = MarketExchangeTypeHelper.GetStockName(strategySchemeDealQryResponse.StockCode, strategySchemeDealQryResponse.ExchangeType);
						}
						lock (dealsTableLock)
						{
							dealsTable.Add(dealDictionaryKey, strategySchemeDealQryResponse);
						}
						// DealInfos is rebuilt only when a new deal was added.
						DealInfos = new ObservableCollection<StrategySchemeDealQryResponse>(dealsTable.Values);
					}
				}
				// Builds a composite "number&exchange type" key; for example, entrust 1001 on
				// exchange type 1 gives "1001&1". RealType '2' uses WithdrawNo in place of
				// EntrustNo, and any other RealType leaves the key empty.
				string entrustKey = string.Empty;
				if (schemeDealReturn.RealType == '0')
				{
					entrustKey = string.Format("{0}&{1}", schemeDealReturn.EntrustNo, schemeDealReturn.ExchangeType);
				}
				else if (schemeDealReturn.RealType == '2')
				{
					entrustKey = string.Format("{0}&{1}", schemeDealReturn.WithdrawNo, schemeDealReturn.ExchangeType);
				}
				ObservableCollection<StrategySchemeEntrustQryResponse> entrustInfos;
				lock (entrustsTableLock)
				{
				// A hit refreshes the stored row from TradeData; a miss builds a row from the
				// packet's fields.
				if (entrustsTable.ContainsKey(entrustKey))
				{
					entrustsTable[entrustKey] = GetCompleteStrategySchemeEntrustInfo(entrustsTable[entrustKey]);
				}
				else
				{
					StrategySchemeEntrustQryResponse strategySchemeEntrustQryResponse = new StrategySchemeEntrustQryResponse
					{
						InitDate = schemeDealReturn.InitDate,
						SchemeNo = schemeDealReturn.SchemeNo,
						SchemeDetailNo = schemeDealReturn.SchemeDetailNo,
						StrategyNo = schemeDealReturn.StrategyNo,
						EntrustNo = schemeDealReturn.EntrustNo,
						EntrustStatus = schemeDealReturn.EntrustStatus,
						StockCode = schemeDealReturn.StockCode,
						StockName = schemeDealReturn.StockName,
						EntrustBS = schemeDealReturn.EntrustBS,
						EntrustPrice = schemeDealReturn.EntrustPrice,
						EntrustAmount = schemeDealReturn.EntrustAmount,
						BusinessAmount = schemeDealReturn.BusinessAmount,
						BusinessPrice = schemeDealReturn.BusinessPrice,
						BusinessBalance = schemeDealReturn.BusinessBalance,
						ExchangeType = schemeDealReturn.ExchangeType,
						EntrustProp = schemeDealReturn.EntrustProp,
						CancelInfo = schemeDealReturn.CancelInfo
					};
					if (string.IsNullOrEmpty(strategySchemeEntrustQryResponse.StockName.Trim()))
					{
						strategySchemeEntrustQryResponse.StockName = MarketExchangeTypeHelper.GetStockName(strategySchemeEntrustQryResponse.StockCode, strategySchemeEntrustQryResponse.ExchangeType);
					}
					// This stores under the plain EntrustNo, replacing any row already there,
					// while the lookup above used the composite key. A row stored here is found
					// again later only if the same plain number is used as the key.
					entrustsTable[strategySchemeEntrustQryResponse.EntrustNo] = strategySchemeEntrustQryResponse;
				}
				entrustInfos = new ObservableCollection<StrategySchemeEntrustQryResponse>(entrustsTable.Values);
				}
				EntrustInfos = entrustInfos;
			}
		}

		/// <summary>
		/// Handles a new-scheme packet. It copies the fields out of the T2 unpacker, releases it,
		/// and adds the scheme only if the fund account, the strategy and an unseen SchemeNo all
		/// check out.
		/// </summary>
		private void ReceiveStrageySchemeInfo(byte[] contenbuffer)
		{
			IT2UnPacker t2UnPacker = UcfContext.T2.GetT2UnPacker(contenbuffer);
			string fundAccount = string.Empty;
			StrategySchemeInfoQryResponse strategySchemeInfoQryResponse = null;
			if (!t2UnPacker.IsEmpty)
			{
				fundAccount = t2UnPacker.GetStr("fund_account");
				strategySchemeInfoQryResponse = new StrategySchemeInfoQryResponse
				{
					SchemeNo = t2UnPacker.GetStr("scheme_no"),
					StrategyNo = t2UnPacker.GetInt("strategy_no"),
					ReportAmount = t2UnPacker.GetDouble("report_amount"),
					DealAmount = t2UnPacker.GetDouble("trade_amount"),
					TwapValue = t2UnPacker.GetDouble("twap_value"),
					VwapValue = t2UnPacker.GetDouble("vwap_value"),
					SchemeStatus = t2UnPacker.GetChar("scheme_status"),
					StrategyParam = t2UnPacker.GetStr("strategy_param")
				};
				// Progress is the dealt amount over the reported amount as text; DealAmount 300
				// and ReportAmount 1000 give "300/1000".
				strategySchemeInfoQryResponse.Progress = $"{strategySchemeInfoQryResponse.DealAmount}/{strategySchemeInfoQryResponse.ReportAmount}";
				if (!string.IsNullOrEmpty(strategySchemeInfoQryResponse.StrategyParam))
				{
					// StrategyParam holds pipe-separated key=value pairs. For example,
					// "beginDate=A|endDate=B|other=C" sets StartTime to "A" and EndTime to "B" and
					// ignores the unknown key. The values are kept as strings.
					string[] pairs = strategySchemeInfoQryResponse.StrategyParam.Split('|');
					foreach (string pair in pairs)
					{
						string[] keyValue = pair.Split('=');
						switch (keyValue[0])
						{
						case "beginDate":
							strategySchemeInfoQryResponse.StartTime = keyValue[1];
							break;
						case "endDate":
							strategySchemeInfoQryResponse.EndTime = keyValue[1];
							break;
						case "smfsp":
							strategySchemeInfoQryResponse.StopSellingWhileBuyOverflow = keyValue[1];
							break;
						case "qcsdd":
							strategySchemeInfoQryResponse.CancelOverflowOrderAfterClearTime = keyValue[1];
							break;
						}
					}
				}
			}
			// Released on every path, empty packet or not, and only after every needed field has
			// been copied out.
			UcfContext.T2.ReleaseT2UnPacker(t2UnPacker);
			// An empty packet leaves the response null and fundAccount empty, so it fails this
			// check.
			if (fundAccount == SecuUser.FundAccount && strategySchemeInfoQryResponse != null && strategySchemeInfoQryResponse.StrategyNo == StrategyInfo.StrategyNo)
			{
				LogHelper.LogInfo(JsonConvert.SerializeObject(strategySchemeInfoQryResponse), "book-maker");
				// A scheme already known is not updated by this packet; only a new SchemeNo is
				// added and the list rebuilt.
				if (!strategySchemesDict.ContainsKey(strategySchemeInfoQryResponse.SchemeNo))
				{
					strategySchemesDict.Add(strategySchemeInfoQryResponse.SchemeNo, strategySchemeInfoQryResponse);
					StrategySchemeInfos = new ObservableCollection<StrategySchemeInfoQryResponse>(strategySchemesDict.Values);
				}
			}
		}

		/// <summary>
		/// Reads only scheme-level fields and updates SchemeStatus on a scheme already in
		/// strategySchemesDict. Unknown schemes are ignored, and the collection is not rebuilt
		/// because the stored object is edited in place.
		/// </summary>
		private void ReceiveStragetySchemeDetailInfo(byte[] contenbuffer)
		{
			IT2UnPacker t2UnPacker = UcfContext.T2.GetT2UnPacker(contenbuffer);
			string fundAccount = string.Empty;
			StrategySchemeInfoQryResponse strategySchemeInfoQryResponse = null;
			if (!t2UnPacker.IsEmpty)
			{
				fundAccount = t2UnPacker.GetStr("fund_account");
				strategySchemeInfoQryResponse = new StrategySchemeInfoQryResponse
				{
					SchemeNo = t2UnPacker.GetStr("scheme_no"),
					StrategyNo = t2UnPacker.GetInt("strategy_no"),
					SchemeStatus = t2UnPacker.GetChar("scheme_status")
				};
			}
			UcfContext.T2.ReleaseT2UnPacker(t2UnPacker);
			if (fundAccount == SecuUser.FundAccount && strategySchemeInfoQryResponse != null && strategySchemeInfoQryResponse.StrategyNo == StrategyInfo.StrategyNo)
			{
				LogHelper.LogInfo(JsonConvert.SerializeObject(strategySchemeInfoQryResponse), "book-maker");
				if (strategySchemesDict.ContainsKey(strategySchemeInfoQryResponse.SchemeNo))
				{
					strategySchemesDict[strategySchemeInfoQryResponse.SchemeNo].SchemeStatus = strategySchemeInfoQryResponse.SchemeStatus;
				}
			}
		}

		/// <summary>
		/// Updates a known scheme's traded amount, TWAP, VWAP and status in place. The packet
		/// carries no reported amount, so Progress uses the stored ReportAmount; with a stored 1000
		/// and a trade_amount of 450 it becomes "450/1000".
		/// </summary>
		private void ReceiveStrategySchemeDetailUpdateInfo(byte[] contenbuffer)
		{
			IT2UnPacker t2UnPacker = UcfContext.T2.GetT2UnPacker(contenbuffer);
			StrategySchemeInfoQryResponse strategySchemeInfoQryResponse = null;
			string fundAccount = string.Empty;
			if (!t2UnPacker.IsEmpty)
			{
				fundAccount = t2UnPacker.GetStr("fund_account");
				strategySchemeInfoQryResponse = new StrategySchemeInfoQryResponse
				{
					SchemeNo = t2UnPacker.GetStr("scheme_no"),
					StrategyNo = t2UnPacker.GetInt("strategy_no"),
					DealAmount = t2UnPacker.GetDouble("trade_amount"),
					TwapValue = t2UnPacker.GetDouble("twap_value"),
					VwapValue = t2UnPacker.GetDouble("vwap_value"),
					SchemeStatus = t2UnPacker.GetChar("scheme_status")
				};
			}
			UcfContext.T2.ReleaseT2UnPacker(t2UnPacker);
			if (fundAccount == SecuUser.FundAccount && strategySchemeInfoQryResponse != null && strategySchemeInfoQryResponse.StrategyNo == StrategyInfo.StrategyNo)
			{
				LogHelper.LogInfo(JsonConvert.SerializeObject(strategySchemeInfoQryResponse), "book-maker");
				if (strategySchemesDict.ContainsKey(strategySchemeInfoQryResponse.SchemeNo))
				{
					strategySchemesDict[strategySchemeInfoQryResponse.SchemeNo].DealAmount = strategySchemeInfoQryResponse.DealAmount;
					strategySchemesDict[strategySchemeInfoQryResponse.SchemeNo].Progress = $"{strategySchemeInfoQryResponse.DealAmount}/{strategySchemesDict[strategySchemeInfoQryResponse.SchemeNo].ReportAmount}";
					strategySchemesDict[strategySchemeInfoQryResponse.SchemeNo].TwapValue = strategySchemeInfoQryResponse.TwapValue;
					strategySchemesDict[strategySchemeInfoQryResponse.SchemeNo].VwapValue = strategySchemeInfoQryResponse.VwapValue;
					strategySchemesDict[strategySchemeInfoQryResponse.SchemeNo].SchemeStatus = strategySchemeInfoQryResponse.SchemeStatus;
				}
			}
		}

		/// <summary>
		/// Adds a detail row of the current scheme the first time its SchemeDetailNo is seen. Rows
		/// of other schemes, and repeats of a known detail, are ignored.
		/// </summary>
		private void ReceiveStrategySchemeDetailSubEntrustInfo(byte[] contenbuffer)
		{
			IT2UnPacker t2UnPacker = UcfContext.T2.GetT2UnPacker(contenbuffer);
			string fundAccount = string.Empty;
			StrategySchemeDetailQryResponse strategySchemeDetailQryResponse = null;
			if (!t2UnPacker.IsEmpty)
			{
				fundAccount = t2UnPacker.GetStr("fund_account");
				strategySchemeDetailQryResponse = new StrategySchemeDetailQryResponse
				{
					SchemeNo = t2UnPacker.GetStr("scheme_no"),
					StrategyNo = t2UnPacker.GetInt("strategy_no"),
					SchemeDetailNo = t2UnPacker.GetStr("scheme_detail_no"),
					SchemeCode = t2UnPacker.GetStr("scheme_code"),
					ExchangeType = t2UnPacker.GetStr("exchange_type"),
					ReportAmount = t2UnPacker.GetInt("report_amount"),
					SchemeDetailStatus = t2UnPacker.GetChar("scheme_detail_status"),
					BusinessAmount = t2UnPacker.GetInt("trade_amount"),
					TwapValue = t2UnPacker.GetDouble("twap_value"),
					VwapValue = t2UnPacker.GetDouble("vwap_value"),
					EntrustBS = t2UnPacker.GetChar("entrust_bs")
				};
				// Both amounts are integers here; BusinessAmount 0 and ReportAmount 500 give
				// "0/500".
				strategySchemeDetailQryResponse.Progress = $"{strategySchemeDetailQryResponse.BusinessAmount}/{strategySchemeDetailQryResponse.ReportAmount}";
			}
			UcfContext.T2.ReleaseT2UnPacker(t2UnPacker);
			if (fundAccount == SecuUser.FundAccount && strategySchemeDetailQryResponse != null && strategySchemeDetailQryResponse.StrategyNo == StrategyInfo.StrategyNo)
			{
				LogHelper.LogInfo(JsonConvert.SerializeObject(strategySchemeDetailQryResponse), "book-making");
				if (!strategySchemeDetailsDict.ContainsKey(strategySchemeDetailQryResponse.SchemeDetailNo) && CurrSchemeInfo?.SchemeNo == strategySchemeDetailQryResponse.SchemeNo)
				{
					strategySchemeDetailsDict.Add(strategySchemeDetailQryResponse.SchemeDetailNo, strategySchemeDetailQryResponse);
					StrategySchemeDetailInfos = new ObservableCollection<StrategySchemeDetailQryResponse>(strategySchemeDetailsDict.Values);
				}
			}
		}

		/// <summary>
		/// Updates only SchemeDetailStatus on a detail of the current scheme that is already
		/// stored.
		/// </summary>
		private void ReceiveStrategySchemeDetailStatusInfo(byte[] contenbuffer)
		{
			IT2UnPacker t2UnPacker = UcfContext.T2.GetT2UnPacker(contenbuffer);
			StrategySchemeDetailQryResponse strategySchemeDetailQryResponse = null;
			string fundAccount = string.Empty;
			if (!t2UnPacker.IsEmpty)
			{
				fundAccount = t2UnPacker.GetStr("fund_account");
				strategySchemeDetailQryResponse = new StrategySchemeDetailQryResponse
				{
					SchemeNo = t2UnPacker.GetStr("scheme_no"),
					StrategyNo = t2UnPacker.GetInt("strategy_no"),
					SchemeDetailNo = t2UnPacker.GetStr("scheme_detail_no"),
					SchemeDetailStatus = t2UnPacker.GetChar("scheme_detail_status")
				};
			}
			UcfContext.T2.ReleaseT2UnPacker(t2UnPacker);
			if (fundAccount == SecuUser.FundAccount && strategySchemeDetailQryResponse != null && strategySchemeDetailQryResponse.StrategyNo == StrategyInfo.StrategyNo)
			{
				LogHelper.LogInfo(JsonConvert.SerializeObject(strategySchemeDetailQryResponse), "book-maker");
				if (strategySchemeDetailsDict.ContainsKey(strategySchemeDetailQryResponse.SchemeDetailNo) && CurrSchemeInfo?.SchemeNo == strategySchemeDetailQryResponse.SchemeNo)
				{
					strategySchemeDetailsDict[strategySchemeDetailQryResponse.SchemeDetailNo].SchemeDetailStatus = strategySchemeDetailQryResponse.SchemeDetailStatus;
				}
			}
		}

		/// <summary>
		/// Updates a stored detail of the current scheme from buy and sell totals.
		/// </summary>
		private void ReceiveStrategySchemeDetailSubDealInfo(byte[] contenbuffer)
		{
			IT2UnPacker t2UnPacker = UcfContext.T2.GetT2UnPacker(contenbuffer);
			StrategySchemeDetailQryResponse strategySchemeDetailQryResponse = null;
			string fundAccount = string.Empty;
			if (!t2UnPacker.IsEmpty)
			{
				fundAccount = t2UnPacker.GetStr("fund_account");
				strategySchemeDetailQryResponse = new StrategySchemeDetailQryResponse
				{
					SchemeNo = t2UnPacker.GetStr("scheme_no"),
					StrategyNo = t2UnPacker.GetInt("strategy_no"),
					SchemeDetailNo = t2UnPacker.GetStr("scheme_detail_no"),
					BuyAmount = t2UnPacker.GetInt("buy_amount"),
					SellAmount = t2UnPacker.GetInt("sell_amount"),
					TwapValue = t2UnPacker.GetDouble("twap_value"),
					VwapValue = t2UnPacker.GetDouble("vwap_value"),
					SchemeDetailStatus = t2UnPacker.GetChar("scheme_detail_status")
				};
			}
			UcfContext.T2.ReleaseT2UnPacker(t2UnPacker);
			if (fundAccount == SecuUser.FundAccount && strategySchemeDetailQryResponse != null && strategySchemeDetailQryResponse.StrategyNo == StrategyInfo.StrategyNo)
			{
				LogHelper.LogInfo(JsonConvert.SerializeObject(strategySchemeDetailQryResponse), "book-maker");
				if (strategySchemeDetailsDict.ContainsKey(strategySchemeDetailQryResponse.SchemeDetailNo) && CurrSchemeInfo?.SchemeNo == strategySchemeDetailQryResponse.SchemeNo)
				{
					strategySchemeDetailsDict[strategySchemeDetailQryResponse.SchemeDetailNo].BuyAmount = strategySchemeDetailQryResponse.BuyAmount;
					strategySchemeDetailsDict[strategySchemeDetailQryResponse.SchemeDetailNo].SellAmount = strategySchemeDetailQryResponse.SellAmount;
					// The traded amount is buy plus sell. Buy 200 and sell 100 give 300, and with
					// ReportAmount 500 the next line sets Progress to "300/500".
					strategySchemeDetailsDict[strategySchemeDetailQryResponse.SchemeDetailNo].BusinessAmount = strategySchemeDetailQryResponse.BuyAmount + strategySchemeDetailQryResponse.SellAmount;
					strategySchemeDetailsDict[strategySchemeDetailQryResponse.SchemeDetailNo].Progress = $"{strategySchemeDetailsDict[strategySchemeDetailQryResponse.SchemeDetailNo].BusinessAmount}/{strategySchemeDetailsDict[strategySchemeDetailQryResponse.SchemeDetailNo].ReportAmount}";
					strategySchemeDetailsDict[strategySchemeDetailQryResponse.SchemeDetailNo].TwapValue = strategySchemeDetailQryResponse.TwapValue;
					strategySchemeDetailsDict[strategySchemeDetailQryResponse.SchemeDetailNo].VwapValue = strategySchemeDetailQryResponse.VwapValue;
					strategySchemeDetailsDict[strategySchemeDetailQryResponse.SchemeDetailNo].SchemeDetailStatus = strategySchemeDetailQryResponse.SchemeDetailStatus;
				}
			}
		}

		/// <summary>
		/// Reloads the scheme list for StrategyInfo.StrategyNo. It does not set CurrSchemeInfo on
		/// success; it only updates OldSchemeInfo to the matching row of the fresh result.
		/// </summary>
		public async Task<Reply> StrategySchemeQry()
		{
			OldSchemeInfo = CurrSchemeInfo;
			// The dictionary is replaced before the await, so new-scheme packets that arrive
			// during the query land in the new dictionary, and the ContainsKey check below then
			// skips those schemes.
			strategySchemesDict = new Dictionary<string, StrategySchemeInfoQryResponse>();
			StrategySchemeInfoQryRequest request = new StrategySchemeInfoQryRequest(SecuUser);
			request.StrategyNo = StrategyInfo.StrategyNo;
			Reply<StrategySchemeInfoQryResponse> reply3 = await QueryStrategySchemeInfoAsync(request);
			if (!reply3.HasError && reply3.Result.Count > 0)
			{
				if (OldSchemeInfo != null)
				{
					// IsOldScheme reads OldSchemeInfo, which still holds the snapshot while
					// FirstOrDefault runs; the result replaces it only afterwards.
					OldSchemeInfo = reply3.Result.FirstOrDefault(IsOldScheme);
				}
				foreach (StrategySchemeInfoQryResponse item in reply3.Result)
				{
					// Skips repeated scheme numbers and schemes whose status is 'h'.
					if (!strategySchemesDict.ContainsKey(item.SchemeNo) && item.SchemeStatus != 'h')
					{
						strategySchemesDict.Add(item.SchemeNo, item);
					}
				}
				StrategySchemeInfos = new ObservableCollection<StrategySchemeInfoQryResponse>(strategySchemesDict.Values);
			}
			else
			{
				// Runs on an error or an empty result. Setting CurrSchemeInfo to null goes through
				// its setter, whose callback's null branch empties the detail, entrust and deal
				// lists.
				CurrSchemeInfo = null;
				OldSchemeInfo = null;
				StrategySchemeInfos = new ObservableCollection<StrategySchemeInfoQryResponse>();
			}
			return reply3;
		}

		/// <summary>
		/// Reloads the detail rows of CurrSchemeInfo and returns an empty Reply when no scheme is
		/// selected. On error the dictionary is already reset, but StrategySchemeDetailInfos keeps
		/// its previous rows until the next rebuild.
		/// </summary>
		public async Task<Reply> StrategySchemeDetailQry()
		{
			if (CurrSchemeInfo == null)
			{
				return new Reply();
			}
			strategySchemeDetailsDict = new Dictionary<string, StrategySchemeDetailQryResponse>();
			StrategySchemeDetailQryRequest request = new StrategySchemeDetailQryRequest(SecuUser);
			request.StrategyNo = CurrSchemeInfo.StrategyNo;
			request.SchemeNo = CurrSchemeInfo.SchemeNo;
			Reply<StrategySchemeDetailQryResponse> reply3 = await QueryStrategySchemeDetailAsync(request);
			if (!reply3.HasError)
			{
				foreach (StrategySchemeDetailQryResponse item in reply3.Result)
				{
					// Skips repeated detail numbers and details whose status is 'h'.
					if (!strategySchemeDetailsDict.ContainsKey(item.SchemeDetailNo) && item.SchemeDetailStatus != 'h')
					{
						strategySchemeDetailsDict.Add(item.SchemeDetailNo, item);
					}
				}
				StrategySchemeDetailInfos = new ObservableCollection<StrategySchemeDetailQryResponse>(strategySchemeDetailsDict.Values);
			}
			return reply3;
		}

		/// <summary>
		/// Reloads the entrusts of CurrSchemeInfo. The query rows supply only identity fields, and
		/// GetCompleteStrategySchemeEntrustInfo fills in the rest from
		/// SecuUser.TradeData.EntrustDictionary.
		/// </summary>
		public async Task<Reply> StrategySchemeEntrustQry()
		{
			if (CurrSchemeInfo == null)
			{
				return new Reply();
			}
			// The new table makes rows from a previous scheme disappear even if this query fails.
			entrustsTable = new Dictionary<string, StrategySchemeEntrustQryResponse>();
			StrategySchemeEntrustQryRequest request = new StrategySchemeEntrustQryRequest(SecuUser);
			request.StrategyNo = CurrSchemeInfo.StrategyNo;
			request.SchemeNo = CurrSchemeInfo.SchemeNo;
			Reply<StrategySchemeEntrustQryResponse> reply3 = await QueryStrategySchemeEntrustAsync(request);
			if (!reply3.HasError)
			{
				foreach (StrategySchemeEntrustQryResponse strategySchemeEntrust in reply3.Result)
				{
					StrategySchemeEntrustQryResponse strategySchemeEntrustQryResponse = new StrategySchemeEntrustQryResponse
					{
						InitDate = strategySchemeEntrust.InitDate,
						SchemeNo = strategySchemeEntrust.SchemeNo,
						SchemeDetailNo = strategySchemeEntrust.SchemeDetailNo,
						StrategyNo = strategySchemeEntrust.StrategyNo,
						EntrustNo = strategySchemeEntrust.EntrustNo,
						StockCode = strategySchemeEntrust.StockCode
					};
					// Loads the user's entrusts first when none are cached, because the completion
					// step below reads them.
					if (SecuUser.TradeData.EntrustDictionary.Count == 0)
					{
						await SecuUser.TradeData.QueryEntrustInfo();
					}
					// The lock is taken per row rather than around the loop, because C# does not
					// allow an await inside a lock block.
					lock (entrustsTableLock)
					{
						if (!entrustsTable.ContainsKey(strategySchemeEntrustQryResponse.EntrustNo))
						{
							entrustsTable.Add(strategySchemeEntrustQryResponse.EntrustNo, GetCompleteStrategySchemeEntrustInfo(strategySchemeEntrustQryResponse));
						}
					}
				}
			}
			// Also runs on error, so a failed query leaves EntrustInfos empty because the table
			// was reset above.
			ObservableCollection<StrategySchemeEntrustQryResponse> entrustInfos;
			lock (entrustsTableLock)
			{
				entrustInfos = new ObservableCollection<StrategySchemeEntrustQryResponse>(entrustsTable.Values);
			}
			EntrustInfos = entrustInfos;
			return reply3;
		}

		/// <summary>
		/// Reloads the deals of CurrSchemeInfo in the same way, completing each row from
		/// SecuUser.TradeData.DealDictionary. An error shows a message box, and DealInfos is still
		/// rebuilt, empty in that case.
		/// </summary>
		public async Task<Reply> StrategySchemeDealQry()
		{
			if (CurrSchemeInfo == null)
			{
				return new Reply();
			}
			dealsTable = new Dictionary<DealDictionaryKey, StrategySchemeDealQryResponse>();
			StrategySchemeDealQryRequest request = new StrategySchemeDealQryRequest(SecuUser);
			request.StrategyNo = CurrSchemeInfo.StrategyNo;
			request.SchemeNo = CurrSchemeInfo.SchemeNo;
			Reply<StrategySchemeDealQryResponse> reply3 = await QueryStrategySchemeDealAsync(request);
			if (!reply3.HasError)
			{
				foreach (StrategySchemeDealQryResponse strategySchemeDeal in reply3.Result)
				{
					StrategySchemeDealQryResponse strategySchemeDealQryResponse = new StrategySchemeDealQryResponse
					{
						InitDate = strategySchemeDeal.InitDate,
						SchemeNo = strategySchemeDeal.SchemeNo,
						SchemeDetailNo = strategySchemeDeal.SchemeDetailNo,
						StrategyNo = strategySchemeDeal.StrategyNo,
						EntrustNo = strategySchemeDeal.EntrustNo,
						BusinessId = strategySchemeDeal.BusinessId,
						StockCode = strategySchemeDeal.StockCode
					};
					// Fills the user's deal cache first when it is empty, because
					// GetCompleteStrategySchemeDealInfo reads it.
					if (SecuUser.TradeData.DealDictionary.Count == 0)
					{
						await SecuUser.TradeData.QueryDealInfo();
					}
					DealDictionaryKey key = new DealDictionaryKey(strategySchemeDealQryResponse.EntrustNo, strategySchemeDealQryResponse.BusinessId, strategySchemeDealQryResponse.StockCode);
					if (!dealsTable.ContainsKey(key))
					{
						dealsTable.Add(key, GetCompleteStrategySchemeDealInfo(strategySchemeDealQryResponse));
					}
				}
			}
			else
			{
				MessageBox.Error(reply3.ErrorInfo, "查询历史策略方案信息失败");
			}
			DealInfos = new ObservableCollection<StrategySchemeDealQryResponse>(dealsTable.Values);
			return reply3;
		}

		/// <summary>
		/// Loads the strategy for AlgoType '0' and keeps only the first row. StrategyInfo is reset
		/// first, so an error or an empty result leaves it as an empty object rather than the
		/// previous strategy.
		/// </summary>
		public async Task<Reply> StrategyInfosQry()
		{
			StrategyInfo = new StrategyInfoQryResponse();
			StrategyInfoQryRequest request = new StrategyInfoQryRequest(SecuUser);
			request.AlgoType = '0';
			Reply<StrategyInfoQryResponse> reply3 = await QueryStrategyInfoAsync(request);
			if (!reply3.HasError)
			{
				StrategyInfoQryResponse strategyInfoQryResponse = reply3.Result.FirstOrDefault();
				if (strategyInfoQryResponse != null)
				{
					StrategyInfo = strategyInfoQryResponse;
				}
			}
			return reply3;
		}

		/// <summary>
		/// Queries history rows for StrategyInfo.StrategyNo, passing the integer dates through
		/// unchanged. On error it shows a message box and publishes an empty list.
		/// </summary>
		public async Task QueryHisStrategyScheme(int startDate, int endDate, string schemeNo)
		{
			List<DayTradeStrategyHisFloatIncomeQryResponse> value = new List<DayTradeStrategyHisFloatIncomeQryResponse>();
			DayTradeStrategyHisFloatIncomeQryRequest request = new DayTradeStrategyHisFloatIncomeQryRequest(SecuUser);
			request.StrategyNo = StrategyInfo.StrategyNo;
			request.BeginDate = startDate;
			request.EndDate = endDate;
			request.SchemeNo = schemeNo;
			Reply<DayTradeStrategyHisFloatIncomeQryResponse> reply = await QueryDayTradeStrategyHisFloatIncomeAsync(request);
			if (reply.HasError)
			{
				MessageBox.Error(reply.ErrorInfo, "查询历史策略方案信息失败");
			}
			else
			{
				value = new List<DayTradeStrategyHisFloatIncomeQryResponse>(reply.Result);
			}
			HisStrategySchemeInfos = new ObservableCollection<DayTradeStrategyHisFloatIncomeQryResponse>(value);
		}

		/// <summary>
		/// Like QueryHisStrategyScheme, but it is async void, so callers cannot await it. Rows
		/// whose InitDate is below startDate are dropped even if the server returns them; no filter
		/// is applied against endDate.
		/// </summary>
		public async void QueryHisStrategySchemeDetail(int startDate, int endDate, string schemeNo, string schemeCode)
		{
			List<DayTradeStrategyFloatIncomeQryResponse> value = new List<DayTradeStrategyFloatIncomeQryResponse>();
			DayTradeStrategyFloatIncomeQryRequest request = new DayTradeStrategyFloatIncomeQryRequest(SecuUser);
			request.StrategyNo = StrategyInfo.StrategyNo;
			request.BeginDate = startDate;
			request.EndDate = endDate;
			request.SchemeNo = schemeNo;
			request.SchemeCode = schemeCode;
			Reply<DayTradeStrategyFloatIncomeQryResponse> reply = await QueryDayTradeStrategyFloatIncomeAsync(request);
			if (reply.HasError)
			{
				MessageBox.Error(reply.ErrorInfo, "查询历史策略方案信息失败");
			}
			else
			{
				value = new List<DayTradeStrategyFloatIncomeQryResponse>(from r in reply.Result
				where r.InitDate >= startDate
				select r);
			}
			HisStrategySchemeDetailInfos = new ObservableCollection<DayTradeStrategyFloatIncomeQryResponse>(value);
		}

		/// <summary>
		/// Each helper's QueryData event is routed to one of the four reload methods through the
		/// async void handlers below.
		/// </summary>
		private void CreateQueryTokenHelper()
		{
			queryStrategySchemeInfoHelper = new QueryTokenHelper();
			queryStrategySchemeInfoHelper.QueryData += OnQueryStrategySchemeInfo;
			queryStrategySchemeDetailInfoHelper = new QueryTokenHelper();
			queryStrategySchemeDetailInfoHelper.QueryData += OnQueryStrategySchemeDetailInfo;
			queryStrategySchemeEntrustInfoHelper = new QueryTokenHelper();
			queryStrategySchemeEntrustInfoHelper.QueryData += OnQueryStrategySchemeEntrustInfo;
			queryStrategySchemeDealInfoHelper = new QueryTokenHelper();
			queryStrategySchemeDealInfoHelper.QueryData += OnQueryStrategySchemeDealInfo;
		}

		/// <summary>
		/// The async void wrappers let the Task-returning queries serve as QueryData event
		/// handlers.
		/// </summary>
		private async void OnQueryStrategySchemeInfo()
		{
			await StrategySchemeQry();
		}

		private async void OnQueryStrategySchemeDetailInfo()
		{
			await StrategySchemeDetailQry();
		}

		private async void OnQueryStrategySchemeEntrustInfo()
		{
			await StrategySchemeEntrustQry();
		}

		private async void OnQueryStrategySchemeDealInfo()
		{
			await StrategySchemeDealQry();
		}

		/// <summary>
		/// A null scheme empties the three dependent lists at once; otherwise they are reloaded
		/// from the server.
		/// </summary>
		private void OnCurrSchemeInfoChanged()
		{
			if (CurrSchemeInfo == null)
			{
				StrategySchemeDetailInfos = new ObservableCollection<StrategySchemeDetailQryResponse>();
				EntrustInfos = new ObservableCollection<StrategySchemeEntrustQryResponse>();
				DealInfos = new ObservableCollection<StrategySchemeDealQryResponse>();
			}
			else
			{
				RefreshStrategySchemeInfo();
			}
		}

		/// <summary>
		/// Runs the three queries one after another, and each reads CurrSchemeInfo again when it
		/// starts. An exception is logged and skips the remaining queries; since the method is
		/// async void, the setter does not wait for it.
		/// </summary>
		private async void RefreshStrategySchemeInfo()
		{
			try
			{
				await StrategySchemeDetailQry();
				await StrategySchemeEntrustQry();
				await StrategySchemeDealQry();
			}
			catch (Exception e)
			{
				UcfContext.LogException(e);
			}
		}

		/// <summary>
		/// Fills a scheme entrust row from the user's trade data and returns the same object. An
		/// exact key match is tried first. Failing that, it takes the first key whose part before
		/// '&amp;' equals the number, so "1001" matches "1001&amp;1". With no match, the pair's
		/// Value is null and the row is returned unchanged.
		/// </summary>
		private StrategySchemeEntrustQryResponse GetCompleteStrategySchemeEntrustInfo(StrategySchemeEntrustQryResponse strategySchemeEntrustInfo)
		{
			EntrustQryResponse value;
			if (!SecuUser.TradeData.EntrustDictionary.TryGetValue(strategySchemeEntrustInfo.EntrustNo, out value))
			{
				value = SecuUser.TradeData.EntrustDictionary.Where((KeyValuePair<string, EntrustQryResponse> e) => e.Key.Split('&')[0] == strategySchemeEntrustInfo.EntrustNo).FirstOrDefault().Value;
			}
			if (value != null)
			{
				strategySchemeEntrustInfo.EntrustTime = value.EntrustTime;
				strategySchemeEntrustInfo.EntrustStatus = value.EntrustStatus;
				strategySchemeEntrustInfo.StockName = value.StockName;
				strategySchemeEntrustInfo.EntrustBS = value.EntrustBS;
				strategySchemeEntrustInfo.EntrustPrice = value.EntrustPrice;
				strategySchemeEntrustInfo.EntrustAmount = value.EntrustAmount;
				strategySchemeEntrustInfo.BusinessAmount = value.BusinessAmount;
				strategySchemeEntrustInfo.BusinessPrice = value.BusinessPrice;
				strategySchemeEntrustInfo.BusinessBalance = value.BusinessBalance;
				strategySchemeEntrustInfo.ExchangeType = value.ExchangeType;
				strategySchemeEntrustInfo.EntrustProp = value.EntrustProp;
				strategySchemeEntrustInfo.CancelInfo = value.CancelInfo;
			}
			return strategySchemeEntrustInfo;
		}

		/// <summary>
		/// Same approach for deals. The exact DealDictionaryKey is tried first, then the first key
		/// whose EntrustNo before '&amp;' matches and whose BusinessId and StockCode are equal.
		/// With no match the row is returned unchanged.
		/// </summary>
		private StrategySchemeDealQryResponse GetCompleteStrategySchemeDealInfo(StrategySchemeDealQryResponse strategySchemeDealInfo)
		{
			DealDictionaryKey dealDictionaryKey = new DealDictionaryKey(strategySchemeDealInfo.EntrustNo, strategySchemeDealInfo.BusinessId, strategySchemeDealInfo.StockCode);
			DealQryResponse value;
			if (!SecuUser.TradeData.DealDictionary.TryGetValue(dealDictionaryKey, out value))
			{
				value = SecuUser.TradeData.DealDictionary.Where((KeyValuePair<DealDictionaryKey, DealQryResponse> e) => e.Key.EntrustNo.Split('&')[0] == dealDictionaryKey.EntrustNo && e.Key.BusinessId == dealDictionaryKey.BusinessId && e.Key.StockCode == dealDictionaryKey.StockCode).FirstOrDefault().Value;
			}
			if (value != null)
			{
				strategySchemeDealInfo.StockName = value.StockName;
				strategySchemeDealInfo.EntrustProp = value.EntrustProp;
				strategySchemeDealInfo.EntrustBS = value.EntrustBS;
				strategySchemeDealInfo.BusinessAmount = value.BusinessAmount;
				strategySchemeDealInfo.BusinessPrice = value.BusinessPrice;
				strategySchemeDealInfo.BusinessBalance = value.BusinessBalance;
				strategySchemeDealInfo.BusinessTime = value.BusinessTime;
				strategySchemeDealInfo.ExchangeType = value.ExchangeType;
			}
			return strategySchemeDealInfo;
		}

		/// <summary>
		/// Runs StrategySchemeQry only when the scheme helper's TakeTokenOnce returns true.
		/// </summary>
		private async void QueryStrategySchemeInfoWithToken()
		{
			if (queryStrategySchemeInfoHelper.TakeTokenOnce())
			{
				await StrategySchemeQry();
			}
		}

		/// <summary>
		/// Starts the first scheme query once initialisation has been announced.
		/// </summary>
		private void OnPostInit(PostInitMessage mesg)
		{
			QueryStrategySchemeInfoWithToken();
		}

		/// <summary>
		/// Refreshes a stored entrust row in place when the general trade data reports a change.
		/// Entrusts not in the table are ignored, and EntrustInfos is not rebuilt because it holds
		/// the same row objects.
		/// </summary>
		private void OnSecuEntrustUpdated(SecuEntrustUpdateMessage mesg)
		{
			string entrustNo = mesg.EntrustInfo.EntrustNo;
			lock (entrustsTableLock)
			{
				if (entrustsTable.ContainsKey(entrustNo))
				{
					entrustsTable[entrustNo] = GetCompleteStrategySchemeEntrustInfo(entrustsTable[entrustNo]);
				}
			}
		}

		/// <summary>
		/// This and the wrappers below forward each request to the matching SecuUser.Api call and
		/// return its Reply.
		/// </summary>
		private async Task<Reply<StrategySchemeInfoQryResponse>> QueryStrategySchemeInfoAsync(StrategySchemeInfoQryRequest request)
		{
			return await SecuUser.Api.QueryStrategySchemeInfo(request);
		}

		private async Task<Reply<StrategySchemeDetailQryResponse>> QueryStrategySchemeDetailAsync(StrategySchemeDetailQryRequest request)
		{
			return await SecuUser.Api.QueryStrategySchemeDetail(request);
		}

		private async Task<Reply<StrategySchemeEntrustQryResponse>> QueryStrategySchemeEntrustAsync(StrategySchemeEntrustQryRequest request)
		{
			return await SecuUser.Api.QueryStrategySchemeEntrust(request);
		}

		private async Task<Reply<StrategySchemeDealQryResponse>> QueryStrategySchemeDealAsync(StrategySchemeDealQryRequest request)
		{
			return await SecuUser.Api.QueryStrategySchemeDeal(request);
		}

		private async Task<Reply<StrategyInfoQryResponse>> QueryStrategyInfoAsync(StrategyInfoQryRequest request)
		{
			return await SecuUser.Api.StrategyInfoQry(request);
		}

		private async Task<Reply<DayTradeStrategyFloatIncomeQryResponse>> QueryDayTradeStrategyFloatIncomeAsync(DayTradeStrategyFloatIncomeQryRequest request)
		{
			return await SecuUser.Api.QueryDayTradeStrategyFloatIncome(request);
		}

		private async Task<Reply<DayTradeStrategyHisFloatIncomeQryResponse>> QueryDayTradeStrategyHisFloatIncomeAsync(DayTradeStrategyHisFloatIncomeQryRequest request)
		{
			return await SecuUser.Api.QueryDayTradeStrategyHisFloatIncome(request);
		}

		/// <summary>
		/// Compares against OldSchemeInfo at the time of the call; StrategySchemeQry calls it only
		/// while OldSchemeInfo is non-null.
		/// </summary>
		private bool IsOldScheme(StrategySchemeInfoQryResponse e)
		{
			return e.SchemeNo == OldSchemeInfo?.SchemeNo;
		}
	}
}
