/*
 * Keeps the order actions of each arbitrage batch and the withdraw registrations of their stock
 * and future entrusts, and turns entrust updates into portfolio and monitor updates. AddData fills
 * OrderDic by batch number. AddWithdrawInfo then builds a WithdrawInfo from the stored batch,
 * hands it to the withdraw manager, records it in withdrawDic and subscribes both the manager and
 * this object to that entrust's updates. UpdateResponse maps each update back to its batch through
 * withdrawDic and pushes it to the UI thread. Save persists both dictionaries with a timestamp,
 * and SetContainer either revives or drops the saved registrations based on that timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QUABERIX.Adapter.Quote;
using System.Threading;
using System.Windows;
using QUABERIX.Common.Models;
using SELLAFEN.DataCenter;
using SELLAFEN.Common;
using Newtonsoft.Json;

namespace SELLAFEN.FutureSpotArbitrage
{
	public class OrderActionRegion : Setting, IUpdateResponse
	{
		//股票和期货order在这个字典里
		[JsonIgnore]
		private Dictionary<int, OrderAction> _orderDic;
		/// <summary>
		/// Keyed by batch number. Each OrderAction holds the batch's future order and its per-stock
		/// orders, and the AddWithdrawInfo overloads index it directly, so the batch must be added
		/// through AddData first.
		/// </summary>
		[JsonProperty]
		public Dictionary<int, OrderAction> OrderDic
		{
			get { return _orderDic; }
			set { _orderDic = value; }
		}
		[JsonIgnore]
		private DateTime _saveTime;
		/// <summary>
		/// Save stamps this just before writing. On the next SetContainer it decides whether the
		/// restored withdraw registrations are kept.
		/// </summary>
		public DateTime SaveTime
		{
			get { return _saveTime; }
			set { _saveTime = value; }
		}

		private FutureSpotArbitrage control;
		private AutoResetEvent asyncEvent;
		/// <summary>
		/// Guards withdrawDic, which is touched from UI calls, background tasks and entrust update
		/// callbacks.
		/// </summary>
		private object lockForweVar;

		[JsonIgnore]
		private TimerInvoke timerInvoke { get; set; }

		/// <summary>
		/// Maps every registered WithdrawInfo to its batch number; the batch is what TradeAdapter
		/// resolves to a template ID. It is not created in the constructor, so SetContainer must
		/// run before any method that enumerates it.
		/// </summary>
		[JsonProperty]
		private Dictionary<WithdrawInfo, int> withdrawDic { get; set; }

		/// <summary>
		/// Removes this object's entrust subscriptions when the region closes.
		/// </summary>
		public override void OnClosed()
		{
			//彻底清除所有委托监听
			SELLAFENContext.EntrustData.CancelSubscriber("", this);
		}
		/// <summary>
		/// 构造函数，初始化成员
		/// </summary>
		public OrderActionRegion()
		{
			// withdrawDic stays null here; it is either deserialized or created in
			// PrepareSubscriberObject.
			asyncEvent = new AutoResetEvent(false);
			lockForweVar = new object();
			OrderDic = new Dictionary<int, OrderAction>();
		}

		public override void SetContainer(IContainer container)
		{
			base.SetContainer(container);
			// The container must be the FutureSpotArbitrage control or the cast throws. The
			// control is needed before PrepareSubscriberObject re-registers withdraws, whose
			// callbacks use it.
			control = (FutureSpotArbitrage)Container;

			PrepareSubscriberObject(container);
		}

		/// <summary>
		/// 修改量化的模板停止行为
		/// </summary>
		/// <param name="templateID"></param>
		public void StopAuto(string templateID)
		{
			lock (lockForweVar)
			{
				// Matching entries keep their registration but stop being re-entrusted after a
				// withdraw; StartAuto sets the same flag back to true.
				foreach (var pair in withdrawDic)
				{
					if (control.TradeAdapter.GetTemplateID(pair.Value) == templateID)
					{
						pair.Key.NeedWithdraw = false;
					}
				}
			}
		}
		/// <summary>
		/// 修改量化的模板启动行为
		/// </summary>
		/// <param name="templateID"></param>
		public void StartAuto(string templateID)
		{
			lock (lockForweVar)
			{
				foreach (var pair in withdrawDic)
				{
					if (control.TradeAdapter.GetTemplateID(pair.Value) == templateID)
					{
						pair.Key.NeedWithdraw = true;
					}
				}
			}
		}
		/// <summary>
		/// 增加批次对应的下单信息
		/// </summary>
		/// <param name="orderAction"></param>
		/// <param name="ordertype"></param>
		public void AddData(OrderAction orderAction, OrderTypeEnum ordertype = OrderTypeEnum.BOTH)
		{
			// Validation runs before any merge, so an action that fails it never reaches the
			// dictionary.
			orderAction.CheckMethod();
			// For an existing batch only the chosen legs are replaced, keeping the stored object
			// and its other fields. For example, with FUTURE only futureOrder is swapped and the
			// stock orders stay as they were.
			if (OrderDic.ContainsKey(orderAction.BatchNo))
			{
				switch (ordertype)
				{
					case OrderTypeEnum.FUTURE:
						OrderDic[orderAction.BatchNo].futureOrder = orderAction.futureOrder;
						break;
					case OrderTypeEnum.STOCK:
						OrderDic[orderAction.BatchNo].OrderDic = orderAction.OrderDic;
						break;
					default:
						OrderDic[orderAction.BatchNo].futureOrder = orderAction.futureOrder;
						OrderDic[orderAction.BatchNo].OrderDic = orderAction.OrderDic;
						break;
				}
			}
			else
			{
				OrderDic.Add(orderAction.BatchNo, orderAction);
			}
		}
		/// <summary>
		/// 删除对应的批次
		/// </summary>
		/// <param name="templateID"></param>
		public void ClearTemplate(string templateID)
		{
			// Keys come from a snapshot and the loop runs backwards, so removing entries during
			// the loop does not disturb the indices still to be read.
			var allOrder = OrderDic.ToList();
			for (int i = OrderDic.Count - 1; i >= 0; i--)
			{
				var key = allOrder[i].Key;
				if (OrderDic[key].TemplateID == templateID)
				{
					OrderDic.Remove(key);
				}
			}
		}
		public override void Save()
		{
			string filepath = System.IO.Path.Combine(control.GetRootPath(), "OrderAction.json");
			// The timestamp is set before serialization so the file carries the time
			// PrepareSubscriberObject later compares with 05:00.
			SaveTime = DateTime.Now;
			JsonHelper.Save(this, filepath);
		}
		#region 接口开放
		//由于量化的显示是通过选中的模板显示的。所以这里需要对模板对应的委托进行修改调整。
		void AdjustHandicapSettting(EntrustInfo info, DetailTemplateSetting templateInfo)
		{
			// A template that builds by selling futures (SELL or SELL_ROLL) builds the spot leg by
			// buying, and the opposite holds for a buying template.
			bool isSellDirection = false;
			if (templateInfo.BuildCloseSetting.BuildFutureDirection == FutureDirections.SELL || templateInfo.BuildCloseSetting.BuildFutureDirection == FutureDirections.SELL_ROLL)
			{
				isSellDirection = true;
			}
			if (info is StockEntrustInfo)
			{
				StockEntrustInfo stockInfo = (StockEntrustInfo)info;
				if (stockInfo.response == null) return;
				PerDetailLimitSet limitSet = null;
				// A per-stock limit entry for this code, when present, overrides the template's
				// spot handicap and offset.
				if (templateInfo.DetailLimitSetting.StockList.Count > 0) limitSet = templateInfo.DetailLimitSetting.StockList.FirstOrDefault(e => e.StockCode == info.Code);
				bool isBuild = false;
				// Example: with a SELL template a stock BUY is a build, so it takes the build
				// handicap; a stock SELL in the same template takes the close handicap.
				if (stockInfo.response.EntrustBS == EntrustBS.BUY & isSellDirection || stockInfo.response.EntrustBS == EntrustBS.SELL && !isSellDirection)
				{
					isBuild = true;
				}
				if (isBuild)
				{
					if (limitSet != null)
					{
						stockInfo.handicap = limitSet.BuildHandicap;
						stockInfo.Offset = limitSet.BuildHandicapOffset;
					}
					else
					{
						stockInfo.handicap = templateInfo.BuildCloseSetting.BuildSpotHandicap;
						stockInfo.Offset = templateInfo.BuildCloseSetting.BuildSpotHandicapOffset;
					}
				}
				else
				{
					if (limitSet != null)
					{
						stockInfo.handicap = limitSet.CloseHandicap;
						stockInfo.Offset = limitSet.CloseHandicapOffset;
					}
					else
					{
						stockInfo.handicap = templateInfo.BuildCloseSetting.CloseSpotHandicap;
						stockInfo.Offset = templateInfo.BuildCloseSetting.CloseSpotHandicapOffset;
					}
				}
			}
			if (info is FutureEntrustInfo)
			{
				FutureEntrustInfo futureInfo = (FutureEntrustInfo)info;
				if (futureInfo.response == null) return;
				bool isBuild = false;
				// For the future leg a build is an entrust in the template's own direction, for
				// example a SELL in a SELL template.
				if (futureInfo.response.EntrustBS == EntrustBS.SELL & isSellDirection || futureInfo.response.EntrustBS == EntrustBS.BUY && !isSellDirection)
				{
					isBuild = true;
				}
				if (isBuild)
				{
					futureInfo.futurehandicap = templateInfo.BuildCloseSetting.BuildFutureHandicap;
					futureInfo.Offset = templateInfo.BuildCloseSetting.BuildFutureHandicapOffset;
				}
				else
				{
					futureInfo.futurehandicap = templateInfo.BuildCloseSetting.CloseFutureHandicap;
					futureInfo.Offset = templateInfo.BuildCloseSetting.CloseFutureHandicapOffset;
				}
			}
		}
		/// <summary>
		/// 提供给手工撤单的方法，选中特定的行，然后撤单。
		/// </summary>
		/// <param name="TemplateID"></param>
		/// <param name="codeList"></param>
		/// <param name="direction"></param>
		/// <param name="IsOpenRedeem"></param>
		public void ManualWithdraw(string TemplateID, HashSet<string> codeList, ArbitrageDirectionEnum direction, bool IsOpenRedeem = false)
		{
			// Runs synchronously under the lock, so the withdraw manager is called while
			// withdrawDic cannot change.
			lock (lockForweVar)
			{
				foreach (var pair in withdrawDic)
				{
					if (control.TradeAdapter.GetTemplateID(pair.Value) == TemplateID && codeList.Contains(pair.Key.Code))
					{
						SELLAFENContext.WithdrawManager.ManualWithdraw(pair.Key);
					}
				}
			}
		}
		/// <summary>
		/// 提供给手工展期的方法，选中特定的行，然后展期。
		/// </summary>
		/// <param name="TemplateID"></param>
		/// <param name="codeList"></param>
		/// <param name="direction"></param>
		public void ManulRedeem(string TemplateID, HashSet<string> codeList, ArbitrageDirectionEnum direction)
		{
			// The redeem work runs on a pool thread, so the caller returns at once and the lock is
			// taken off the caller's thread.
			Task.Factory.StartNew(new Action(() =>
			{
				lock (lockForweVar)
				{
					foreach (var pair in withdrawDic)
					{
						if (control.TradeAdapter.GetTemplateID(pair.Value) == TemplateID && codeList.Contains(pair.Key.Code))
						{
							SELLAFENContext.WithdrawManager.ManualRedeem(pair.Key);
						}
					}
				}
			}));
		}
		/// <summary>
		/// 提供给手工撤单展期的方法，选中特定的行，然后执行撤单展期操作。
		/// </summary>
		/// <param name="TemplateID"></param>
		/// <param name="codeList"></param>
		/// <param name="direction"></param>
		public void ManualWithdrawRedeem(string TemplateID, HashSet<string> codeList, ArbitrageDirectionEnum direction)
		{
			// Same selection as ManulRedeem, but each match gets the combined withdraw-and-redeem
			// action.
			Task.Factory.StartNew(new Action(() =>
			{
				lock (lockForweVar)
				{
					foreach (var pair in withdrawDic)
					{
						if (control.TradeAdapter.GetTemplateID(pair.Value) == TemplateID && codeList.Contains(pair.Key.Code))
						{
							SELLAFENContext.WithdrawManager.ManualWithdrawRedeem(pair.Key);
						}
					}
				}
			}));
		}
		#endregion
		#region 委托，撤单，限价监控相关
		/// <summary>
		/// Returns false when an order would sit at the price limit: a buy while the security is
		/// limit-up or a sell while it is limit-down. Otherwise, and for a null info, it returns
		/// true.
		/// </summary>
		bool CheckLimitState(EntrustInfo info)
		{
			try
			{
				if (info != null)
				{
					QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(info.Code, info.Market);
					SecurityStatusEnum state = ArbitrageHelper.SnapshotState(snapshot);
					if (state == SecurityStatusEnum.UP)
					{
						// The market-name test decides whether info is read as a future or a stock
						// entrust before its direction is checked.
						if (info.Market.Contains("\u00007¯9Î<ß$\u00020ª"))
						{
							if (((FutureEntrustInfo)info).response.EntrustBS == EntrustBS.BUY)
							{
								return false;
							}
						}
						else if (((StockEntrustInfo)info).response.EntrustBS == EntrustBS.BUY)
						{
							return false;
						}
					}
					else if (state == SecurityStatusEnum.DOWN)
					{
						if (info.Market.Contains("\u00007¯9Î<ß$\u00020ª"))
						{
							if (((FutureEntrustInfo)info).response.EntrustBS == EntrustBS.SELL)
							{
								return false;
							}
						}
						else if (((StockEntrustInfo)info).response.EntrustBS == EntrustBS.SELL)
						{
							return false;
						}
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				// Any failure is logged and the order is treated as blocked by returning false.
				SELLAFENUserContext.Logger.LogError("\u00070¢" + ex.ToString());
				control.LogRegion.AddLog(string.Format("Rÿ＼L0¢\u0001$ã/ÑOéO\t\u00037\u001cÁ!F>+~\u001e|,AøD\u00188¾\b·ð\rÏâ~M´ŒÍ", OrderDic[info.BatchNo].TemplateName, info.Code), TORREBEX.Log.HSLogLevel.Information);
				return false;
			}
		}
		#endregion
		#region  股票下单关键代码
		public void AddEntrustKey(string key, int batchNo)
		{
			// Spot entrust numbers are stored under the current date number joined with the key.
			// UpdateResponse builds the same form to test whether the key is already present.
			control.TradeAdapter.AddSpotEntrustNo(DateHelper.ToDateNumber(DateTime.Now).ToString() + key, batchNo);
			SELLAFENUserContext.Logger.LogDebug("â÷p{Ýt§vÄxýrì3» T\u0017b06h39dc9-35c8-4bb8-b64a-24458a02212b" + DateHelper.ToDateNumber(DateTime.Now).ToString() + "\u0015\u0001" + key +
						"\u00056" + batchNo.ToString());
		}
		#endregion
		#region  期货下单关键代码
		public void AddFutureKey(string key, int batchNo)
		{
			// Future keys are stored as given, with no date prefix, through the same adapter
			// method as the spot keys.
			control.TradeAdapter.AddSpotEntrustNo(key, batchNo);
			SELLAFENUserContext.Logger.LogDebug("â÷p{Ýt§vÄxýrì3» T\u0017b06h39dc9-35c8-4bb8-b64a-24458a02212b" + key +
						"\u00056" + batchNo.ToString());
		}
		#endregion
		void PrepareSubscriberObject(IContainer container)
		{
			timerInvoke = new TimerInvoke(5, 10);
			if (withdrawDic == null)
			{
				withdrawDic = new Dictionary<WithdrawInfo, int>();
			}
			else//如果超过5点，再开启时，全部视为过期。
			{
				// Registrations saved before 05:00 today are dropped. For example, a save at 22:00
				// yesterday followed by a start at 09:00 today starts empty, while a save at 06:00
				// today is restored.
				if (SaveTime < DateTime.Now.Date.AddHours(5))
				{
					withdrawDic = new Dictionary<WithdrawInfo, int>();
				}
				else
				{
					// Restored entries are bound again to this instance's callbacks and handed
					// back to the withdraw manager.
					foreach (var pair in withdrawDic)
					{
						pair.Key.CanWithdraw = new Func<WithdrawInfo, bool>(CanWithdraw);
						pair.Key.ErrorAction = new Action<WithdrawInfo, QueryResponse>(OnWithdrawError);
						pair.Key.GetLimitPrice = new Func<WithdrawInfo, double>(GetLimitPrice);
						pair.Key.UpdateObject = this;
						pair.Key.FinishEvent = new Action<WithdrawInfo>(OnWithdrawFinish);
						SELLAFENContext.WithdrawManager.AddWithdraw(pair.Key);
					}
				}
			}
		}
		/// <summary>
		/// The manager receives the info before it is recorded here. A second registration of the
		/// same info makes Dictionary.Add throw, after the manager has already taken it.
		/// </summary>
		void RegisterWithdraw(WithdrawInfo info, int batchNo)
		{
			info.ErrorAction = new Action<WithdrawInfo, QueryResponse>(OnWithdrawError);
			info.UpdateObject = this;
			SELLAFENContext.WithdrawManager.AddWithdraw(info);
			lock (lockForweVar)
			{
				withdrawDic.Add(info, batchNo);
			}
		}
		/// <summary>
		/// 是否能执行撤单，需要分开查询。
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		bool CanWithdraw(WithdrawInfo info)
		{
			// A missing snapshot counts as not withdrawable; otherwise the limit check uses the
			// mode that refuses entrusts beyond the price limit.
			QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(info.Code, info.Market);
			if (snapshot == null) return false; else if (ArbitrageHelper.CanEntrust(LimitHandleMode.BeyondLimitNoEntrust, info.EntrustBS, snapshot)) return true; else return false;
		}
		/// <summary>
		/// 返回的限界值是否有效 0 无效 >0 有效 有效时，以这个值进行考量
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		double GetLimitPrice(WithdrawInfo info)
		{
			return double.MaxValue;
		}
		void OnWithdrawError(WithdrawInfo info, Response response)
		{
		}
		/// <summary>
		/// 当添加登记时，需要填写下面几个信息：1.批次[用于上下文查询] 2.key[用于开放方法] 3.是否自动撤单
		/// </summary>
		/// <param name="batchNo"></param>
		/// <param name="key"></param>
		/// <param name="isAuto"></param>
		public void AddWithdrawInfo(int batchNo, string key, bool isAuto, bool needplanish, FutureEntrustResponse response, FutureEntrustRequest request)
		{
			// The batch must already be in OrderDic, or the indexer throws KeyNotFoundException.
			// The future leg of that batch supplies code, direction, handicap and offset, and
			// FutureWithdrawRemedyTime is read as milliseconds.
			OrderAction action = OrderDic[batchNo];
			WithdrawInfo info = new WithdrawInfo(request.EntrustAmount)
			{
				AutoWithdraw = isAuto,
				CanWithdraw = new Func<WithdrawInfo, bool>(CanWithdraw),
				Code = action.futureOrder.Code,
				EndTime = DateTime.MaxValue,
				EntrustBS = action.futureOrder.EntrustBS,
				ErrorAction = new Action<WithdrawInfo, QueryResponse>(OnWithdrawError),
				GetLimitPrice = new Func<WithdrawInfo, double>(GetLimitPrice),
				Handicap = ArbitrageHelper.ConvertFutureHandicap(action.futureOrder.handicap),
				Key = action.BatchNo.ToString(),
				ModelID = "000",
				Acount = new TriggerInfos(control.GetAccount(OptionGroupAccountType.FUTURE)){ ModelId="000", TriggerId="000003", StrategyID=batchNo.ToString()},
				LastResponse = new FutureEntrustQueryResponse()
				{
					SessionId = response.SessionId,
					FrontId = response.FrontId,
					OrderRef = response.OrderRef,
					ContractCode = request.ContractCode,
					EntrustAmount = request.EntrustAmount,
					EntrustStatus = EntrustStatus.WAITINGSEND
				},
				UpdateObject = this,
				MaxWithDrawTimes = 1000,
				Market = action.futureOrder.Market,
				NeedWithdraw = needplanish,
				Offset = action.futureOrder.Offset,
				OffsetType = OffsetType.PERCENT,
				UnderlyingType = UnderlyingTypeEnum.FUTURE,
				WithdrawTimespan = new TimeSpan(0, 0, 0, 0, action.FutureWithdrawRemedyTime)
			};
			// The entrust key is what UpdateResponse later searches EntrustNos for, so an update
			// can be tied to this info.
			info.EntrustNos.TryAdd(key, false);
			info.Response.AddEntrsut(request.EntrustAmount);
			info.FinishEvent = new Action<WithdrawInfo>(OnWithdrawFinish);
			RegisterWithdraw(info, batchNo);
			// Updates for this future entrust go both to the withdraw manager and to this object's
			// UpdateResponse.
			SELLAFENContext.EntrustData.AddSubscriber(
				ArbitrageHelper.GetFutureKey(response),
				new List<IUpdateResponse>() { 
					SELLAFENContext.WithdrawManager, //<==== 透传和撤单管理器
					this//<==== 现货订阅
				},
				EntrustKeyType.TYPE_FUTURE);
		}
		public void AddWithdrawInfo(int batchNo, string key, bool isAuto, bool needplanish, StockEntrustResponse response, StockEntrustRequest request)
		{
			// Both the batch and the stock code must already be stored, or the indexers throw; the
			// stock order supplies handicap and offset.
			OrderAction actionInfo = OrderDic[batchNo];
			StockOrderInfo orderinfo = actionInfo.OrderDic[request.StockCode];
			WithdrawInfo futureinfo = new WithdrawInfo(request.EntrustAmount)
			{
				AutoWithdraw = isAuto,
				Code = request.StockCode,
				EndTime = DateTime.MaxValue,
				EntrustBS = request.EntrustBS,
				CanWithdraw = new Func<WithdrawInfo, bool>(CanWithdraw),
				ErrorAction = new Action<WithdrawInfo, QueryResponse>(OnWithdrawError),
				GetLimitPrice = new Func<WithdrawInfo, double>(GetLimitPrice),
				UpdateObject = this,
				FinishEvent = new Action<WithdrawInfo>(OnWithdrawFinish),
				MaxWithDrawTimes = 1000,
				Handicap = orderinfo.handicap,
				ModelID = "000",
				Acount = new TriggerInfos(control.GetAccount(OptionGroupAccountType.STOCK)){ ModelId="000", TriggerId="000003", StrategyID=batchNo.ToString()},
				Key = actionInfo.BatchNo.ToString(),
				LastResponse = ArbitrageHelper.ConvertStockResponse(response),
				Market = request.ExchangeType,
				NeedWithdraw = needplanish,
				Offset = orderinfo.Offset,
				OffsetType = OffsetType.PERCENT,
				UnderlyingType = UnderlyingTypeEnum.STOCK,
				WithdrawTimespan = new TimeSpan(0, 0, 0, 0, actionInfo.SpotWithdrawRemedyTime)
			};
			// The key is taken from the converted query response, so it has the same form as later
			// updates whose GetEntrustKey is looked up in EntrustNos.
			StockEntrustQueryResponse suredResonse = ArbitrageHelper.ConvertStockResponse(response);
			futureinfo.EntrustNos.TryAdd(suredResonse.GetEntrustKey(), false);
			RegisterWithdraw(futureinfo, batchNo);
			// The spot subscription is keyed by stock code joined with the entrust number.
			SELLAFENContext.EntrustData.AddSubscriber(
				response.StockCode + response.EntrustNo.ToString(),
				new List<IUpdateResponse>() { 
					SELLAFENContext.WithdrawManager, //<==== 透传和撤单管理器
					this//<==== 现货订阅
				},
				EntrustKeyType.TYPE_SPOT);
		}
		void OnWithdrawFinish(WithdrawInfo info)
		{
		}
		public Request GetStockEntrust(WithdrawInfo info)
		{
			int batchNo;
			lock (lockForweVar)
			{
				// The info must be registered, or the indexer throws.
				batchNo = withdrawDic[info];
			}
			// The price comes from the live snapshot with the stored handicap, and the percentage
			// offset is truncated to an int.
			double stockPrice = ArbitrageHelper.GetEntrustPrice(QuoteHelper.GetSnapshot(info.Code, info.Market),info.EntrustBS, info.Handicap, (int)info.Offset);
			// Only the unfilled part is re-entrusted: for example 1000 entrusted with 300 filled
			// gives a request for 700, in the same direction and batch.
			StockEntrustRequest request = new StockEntrustRequest()
			{
				EntrustAmount = info.LastResponse.EntrustAmount - info.LastResponse.BusinessAmount,
				EntrustBS = info.LastResponse.EntrustBS,
				EntrustPrice = stockPrice,
				ExchangeType = info.Market,
				StockCode = info.Code,
				BatchNo = batchNo
			};
			return request;
		}
		/// <summary>
		/// 根据剩余张数判断是否完成
		/// </summary>
		/// <param name="response"></param>
		/// <returns></returns>
		public void UpdateResponse(QueryResponse response)
		{
			WithdrawInfo info;
			int batchNo;
			lock (lockForweVar)
			{
				// Updates whose key matches no registered info are ignored. The batch is read
				// under the lock, and the rest runs outside it.
				info = withdrawDic.Keys.FirstOrDefault(e => e.EntrustNos.ContainsKey(response.GetEntrustKey()));
				if (info == null) return;
				batchNo = withdrawDic[info];
			}

			if (response is StockEntrustQueryResponse)
			{
				StockEntrustQueryResponse entrust = (StockEntrustQueryResponse)response;
				// A spot entrust number is recorded once per day key; repeated updates for the
				// same entrust are skipped by this check.
				string entrustKey = DateHelper.ToDateNumber(DateTime.Now).ToString() + entrust.EntrustNo;
				if (!control.TradeAdapter.FutureToSpotDict.ContainsKey(entrustKey))
				{
					AddEntrustKey(entrust.EntrustNo.ToString(), batchNo);
				}
				string templateID = control.TradeAdapter.GetTemplateID(batchNo);
				// Portfolio and monitor objects are updated on the UI thread; Invoke blocks this
				// thread until that work is done.
				Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					TemplateItem item = new TemplateItem();
					if (control.TemplateRegion.TryGetValue(templateID, out item))
					{
						item.PortfolioInfo.EntrustDeal(entrust);
					}
					control.ArbitrageMonitorRegion.ArbitrageInfoRegion.DataApi_SecuEntrustReturn(entrust);
				}));
			}
			else
			{
				FutureEntrustQueryResponse entrust = (FutureEntrustQueryResponse)response;
				// Future keys are recorded again on every update, with no presence check.
				AddFutureKey(entrust.GetEntrustKey(), batchNo);

				string templateID = control.TradeAdapter.GetTemplateID(batchNo);
				Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					TemplateItem item = new TemplateItem();
					if (control.TemplateRegion.TryGetValue(templateID, out item))
					{
						item.PortfolioInfo.EntrustDeal(entrust);
					}
					control.ArbitrageMonitorRegion.ArbitrageInfoRegion.DataApi_FutuEntrustReturn(entrust);
				}));
			}
		}
		public void UpdateErrorResponse(ErrorResponse error)
		{
		}
	}
}
