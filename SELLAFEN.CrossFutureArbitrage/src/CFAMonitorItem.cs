/*
 * Monitors one cross-futures arbitrage strategy between a group A and a group B of contracts,
 * turning quote snapshots into spreads, chart points and automatic or manual order batches. Init
 * builds the build and close port maps, waits on a background task for the trading sessions all
 * contracts share, then subscribes quotes and calls Run. The quote callback clones each snapshot
 * into a concurrent queue and signals an event. A single DoWork worker drains that queue,
 * refreshes each element's last snapshot, recomputes the spreads and, during continuous trading,
 * sends orders for the first matching scheme. Order responses come back through UpdateResponse and
 * are routed to a port by series number.
 */
using SELLAFEN;
using SELLAFEN.DataCenter;
using TORREBEX.Log;
using QUABERIX.Common.Models;
using QUABERIX.Component;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using ModulusFE;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Common = SELLAFEN.Common;

namespace SELLAFEN.CrossFutureArbitrage
{
 
    /// <summary>
    /// 监控项
    /// </summary>
    public class CFAMonitorItem : Region, IUpdateResponse
    {
		/// <summary>
		/// Supplies the groups, settings, dividers and intervals read throughout this class; the
		/// constructor reads BuildSetting at once, so it must not be null.
		/// </summary>
		public Strategy MonitorStrategy
		{
			get { return GetValue(() => MonitorStrategy); }
			set { SetValue(() => MonitorStrategy, value); }
		}

		//建仓价差曲线名称
		private static readonly string OpenSpreadName = "建仓价差";
		//平仓价差曲线名称
		private static readonly string CloseSpreadName = "平仓价差";

		/// <summary>
		/// Shared with the response handler. DoWork and RunManualEntrust add series numbers to its
		/// SeriesNoToStrategeID table, and ArbitrageHelper_OnArbitrageResponse reads that table
		/// together with FutureKeyToSeriesNo to find which strategy and phase an order belongs to.
		/// </summary>
		private OrderManager OrderManager;

		/// <summary>
		/// Replaced by Run and RunMonitor each time a worker starts. The workers read this field on
		/// every loop pass, so cancelling whichever instance is current stops the running loop. Run
		/// creates the new instance only after the previous DoWork has left its loop.
		/// </summary>
		public CancellationTokenSource cancelTokenSource;

		//是否有工作线程在运行
		private bool enable_jump;

		//行情快照队列
		[JsonIgnore]
		private ConcurrentQueue<QuoteSnapshot> MonitorSpreadQueue =
			new ConcurrentQueue<QuoteSnapshot>();

		//信号事件（单次tick行情触发）
		[JsonIgnore] private AutoResetEvent ARESingal_Quote = new AutoResetEvent(false);

		//时间部分
		//每次运行开始时间
		private DateTime _nowStartTime;
		//每次运行结束时间
		private DateTime _nowEndTime;

        /// <summary>
        /// Set by Init's background task to the close of the last shared session. InitChart uses
        /// its date to place the chart's trade periods when that date is today or later.
        /// </summary>
        public DateTime NowEndTime
        {
            get => _nowEndTime;
            set => _nowEndTime = value;
        }

        /// <summary>
        /// Start of the first shared session on the trading day; LoadData drops stored chart points
        /// at or before this time.
        /// </summary>
        public DateTime NowStartTime
        {
            get => _nowStartTime;
            set => _nowStartTime = value;
        }

		//显示部分

		/// <summary>
		/// 开仓价差(显示)
		/// </summary>
		public double ForwardOpenSpread
		{
			// Written by SetSpreadOnShow on the worker thread. GetMatchOpenOrder compares it with
			// each build scheme's Basis in both arbitrage directions, and it is recorded as the
			// trigger spread of automatic build orders.
			get { return GetValue(() => ForwardOpenSpread); }
			set { SetValue(() => ForwardOpenSpread, value); }
		}


		/// <summary>
		/// 最新价价差(显示)
		/// </summary>
		public double ForwarLastSpread
		{
			// Uses last prices on both sides; it is computed for display and is not read by the
			// matching methods.
			get { return GetValue(() => ForwarLastSpread); }
			set { SetValue(() => ForwarLastSpread, value); }
		}

        /// <summary>
		/// 平仓价差(显示)
		/// </summary>
		public double ForwardCloseSpread
        {
            // Compared by GetMatchCloseOrder with each close scheme's Basis and copied to the
            // manual item as its normal close basis.
            get { return GetValue(() => ForwardCloseSpread); }
            set { SetValue(() => ForwardCloseSpread, value); }
        }

        /// <summary>
        /// 反向开仓价差(显示)
        /// </summary>
        public double ReverseOpenSpread
        {
            // Derived in SetSpreadOnShow from the forward close spread; in this class it is only
            // copied to the manual item.
            get { return GetValue(() => ReverseOpenSpread); }
            set { SetValue(() => ReverseOpenSpread, value); }
        }

        public double ReverseCloseSpread
        {
            get { return GetValue(() => ReverseCloseSpread); }
            set { SetValue(() => ReverseCloseSpread, value); }
        }

        /// <summary>
        /// 套利持有量
        /// </summary>
        public double ArbitrageHoldAmonut
        {
            get { return GetValue(() => ArbitrageHoldAmonut); }
            set { SetValue(() => ArbitrageHoldAmonut, value); }
        }

        /// <summary>
        /// 持仓成本
        /// </summary>
        public double HoldCost
        {
            get { return GetValue(() => HoldCost); }
            set { SetValue(() => HoldCost, value); }
        }

        /// <summary>
        /// 持有市值
        /// </summary>
        public double HoldBalance
        {
            get { return GetValue(() => HoldBalance); }
            set { SetValue(() => HoldBalance, value); }
        }


		/// <summary>
		/// 合约映射表，用于查询行情等操作
		/// </summary>
		public Dictionary<string, string> CodeMap
		{
			// Keys are upper-cased contract codes, as used for subscribing and as carried in
			// snapshot ProdCode. Values are the codes as written in the portfolio, which key
			// AFutuElements, BFutuElements and the port maps. MonitorSubscribe fills it and does
			// not overwrite a code already present.
			get { return GetValue(() => CodeMap); }
			set { SetValue(() => CodeMap, value); }
		}

		/// <summary>
		/// 高频监控的A组投资组合合约元素
		/// </summary>
		public Dictionary<string, FutuElement> AFutuElements
		{
			// Keyed by portfolio code. Each element keeps the contract definition and the latest
			// snapshot that the spread and price methods read.
			get { return GetValue(() => AFutuElements); }
			set { SetValue(() => AFutuElements, value); }
		}

		/// <summary>
		/// 高频监控的B组投资组合合约元素
		/// </summary>
		public Dictionary<string, FutuElement> BFutuElements
		{
			get { return GetValue(() => BFutuElements); }
			set { SetValue(() => BFutuElements, value); }
		}

		/// <summary>
		/// 绑定的方案集合
		/// </summary>
		public ObservableCollection<SchemeItem> BindedSchemeItems
		{
			// Only read through ResetTradeTrigger, which copies it into the two ordered lists;
			// edits here reach the worker only after that method runs again.
			get { return GetValue(() => BindedSchemeItems); }
			set
			{
				SetValue(() => BindedSchemeItems, value);
			}
		}

		/// <summary>
		/// 建仓的方案排好序以存储
		/// </summary>
		public List<SchemeItem> BuildSchemesInOrder
		{
			// Replaced as a whole list by ResetTradeTrigger rather than edited, so the worker's
			// loop walks either the old list or the new one. The list stays empty until that call,
			// so no automatic build orders go out before it.
			get { return GetValue(() => BuildSchemesInOrder); }
			set { SetValue(() => BuildSchemesInOrder, value); }
		}

		public List<SchemeItem> CloseSchemesInOrder
		{
			get { return GetValue(() => CloseSchemesInOrder); }
			set { SetValue(() => CloseSchemesInOrder, value); }
		}

		/// <summary>
		/// 最近一次成功发单的时间
		/// </summary>
		public DateTime OpenLastEntrustTime
		{
			// Stamped after every automatic build attempt that passes the interval check, whether
			// or not orders went out; IsEntrustCanSend measures from this time.
			get { return GetValue(() => OpenLastEntrustTime); }
			set { SetValue(() => OpenLastEntrustTime, value); }
		}

		public DateTime CloseLastEntrustTime
		{
			get { return GetValue(() => CloseLastEntrustTime); }
			set { SetValue(() => CloseLastEntrustTime, value); }
		}

		/// <summary>
		/// 套利方向，正向或反向
		/// </summary>
		public ArbitrageDirections ArbitrageDirection
		{
			// Fixed in the constructor from the build setting. It selects the scheme sort order
			// and the comparison used to match spreads.
			get { return GetValue(() => ArbitrageDirection); }
			set { SetValue(() => ArbitrageDirection, value); }
		}

		


		/// <summary>
		/// 画图的点集合
		/// </summary>
		public List<List<SpreadsInfo>> ChartData
		{
			get
			{
				// Each entry is one time point holding an open-spread and a close-spread value.
				// AddSpreadPoint and Save lock on the list object itself, and LoadData replaces it
				// with a filtered list.
				return GetValue(() => ChartData);
			}
			set
			{
				SetValue(() => ChartData, value);
			}
		}

		/// <summary>
		/// Plain field without change notification. Init's background task writes it, and Run,
		/// InitChart and Save treat null or empty as no known sessions.
		/// </summary>
		private List<TradeSection> _TradeSections = null;

		public List<TradeSection> TradeSections
		{
			get
			{
				return _TradeSections;
			}
			set
			{
				_TradeSections = value;
			}
		}

		public ManualItem BindedManulItem
		{
			// SetButtonValue checks this for null, but DoMonitor writes to it directly, so
			// RunMonitor needs it set.
			get { return GetValue(() => BindedManulItem); }
			set
			{
				SetValue(() => BindedManulItem, value);
			}
		}

		/// <summary>
		/// 是否选定
		/// </summary>
		public bool isSelected
		{
			// Checked when a point is recorded and again when it is drawn, so deselecting between
			// the two skips the drawing but keeps the stored point.
			get { return GetValue(() => isSelected); }
			set { SetValue(() => isSelected, value); }
		}

		public MonitorDetail BuildDetail
		{
			// Created by Init with one PortInfo per group element, keyed by portfolio code. It
			// holds the build directions, live prices and the build-phase order responses, and
			// AutoEntrust takes its ports for both phases.
			get { return GetValue(() => BuildDetail); }
			set
			{
				SetValue(() => BuildDetail, value);
			}
		}

		public MonitorDetail CloseDetail
		{
			get { return GetValue(() => CloseDetail); }
			set
			{
				SetValue(() => CloseDetail, value);
			}
		}

		public CFAMonitorItem(Strategy strategy)
		{
			// Everything the worker touches is created here, so MonitorSubscribe, the quote
			// callback and DoWork can run without further setup. BuildDetail and CloseDetail are
			// not created here, so Init must run before quotes are processed.
			cancelTokenSource = new CancellationTokenSource();
			enable_jump = false;
			MonitorSpreadQueue = new ConcurrentQueue<QuoteSnapshot>();
			AFutuElements = new Dictionary<string, FutuElement>();
			BFutuElements = new Dictionary<string, FutuElement>();
			CodeMap = new Dictionary<string, string>();
			BindedSchemeItems = new ObservableCollection<SchemeItem>();

			BuildSchemesInOrder = new List<SchemeItem>();
			CloseSchemesInOrder = new List<SchemeItem>();
			ChartData = new List<List<SpreadsInfo>>();
			ARESingal_Quote = new AutoResetEvent(false);
			isSelected = false;

			MonitorStrategy = strategy;

			// Only the build setting decides the arbitrage direction. The close setting's
			// OrderDirection sets order sides later but does not change ArbitrageDirection.
			if (MonitorStrategy.BuildSetting.OrderDirection == GroupOrderDirection.Forward)
			{
				ArbitrageDirection = ArbitrageDirections.Forward;
			}
			else
			{
				ArbitrageDirection = ArbitrageDirections.Backward;
			}
		}


		public void AddSchemeItem(SchemeItem item)
		{
			BindedSchemeItems.Add(item);
		}

		public void RemoveSchemeItem(SchemeItem item)
		{
			BindedSchemeItems.Remove(item);
		}

		public void ResetTradeTrigger()
		{
			// Schemes with IsStartEnable set are left out of both lists. Each remaining scheme
			// needs at least two AutoTradeParams: index 0 for build and index 1 for close.
			lock (BindedSchemeItems)
			{
				// Forward: build schemes sorted by descending build Basis, so the first match is
				// the highest threshold still open; close schemes ascending, so the first match is
				// the lowest close Basis. Example: build bases 10, 8, 5 and an open spread of 7
				// pick 10.
				if (ArbitrageDirection == ArbitrageDirections.Forward)
				{
					BuildSchemesInOrder =
					BindedSchemeItems.Where(c => !c.IsStartEnable).OrderByDescending(c => c.AutoTradeParams[0].Basis)
						.ToList();
					CloseSchemesInOrder =
					BindedSchemeItems.Where(c => !c.IsStartEnable).OrderBy(c => c.AutoTradeParams[1].Basis).ToList();
				}
				else
				{
					// Backward mirrors the forward orders: build ascending and close descending,
					// matching the reversed comparisons in the two match methods.
					BuildSchemesInOrder =
					BindedSchemeItems.Where(c => !c.IsStartEnable).OrderBy(c => c.AutoTradeParams[0].Basis).ToList();
					CloseSchemesInOrder =
					BindedSchemeItems.Where(c => !c.IsStartEnable).OrderByDescending(c => c.AutoTradeParams[1].Basis)
						.ToList();
				}
			}
		}

		private void CFAMonitorItem_OnPublishedCall(object sender, QuoteSnapshot snapshot)
		{
			// The worker reads the result of Clone rather than the object passed to the event.
			// Several Set calls before the worker wakes collapse into one wake-up, which is enough
			// because the worker drains the whole queue.
			QuoteSnapshot q = QUABERIX.Common.Models.QuoteSnapshot.Clone(snapshot);
			MonitorSpreadQueue.Enqueue(q);
			ARESingal_Quote.Set();
		}

		/// <summary>
		/// 套利请求反馈（收到账户状态）
		/// </summary>
		/// <param name="response"></param>
		private void ArbitrageHelper_OnArbitrageResponse(FutureEntrustQueryResponse response)
		{
			try
			{
				var code = ArbitrageHelper.GetFutureKey(response);
				// The future key is resolved in two steps: first key to series number, then series
				// number to the [strategy ID, phase] pair registered when the order was sent. Keys
				// not registered and responses for other strategies are ignored.
				if (OrderManager.FutureKeyToSeriesNo.ContainsKey(code))
				{
					var strategyInfo = OrderManager.SeriesNoToStrategeID[OrderManager.FutureKeyToSeriesNo[code]];
					if (strategyInfo[0] == MonitorStrategy.StrategyID && response != null)
					{
						PortInfo p = null;
						// The response's contract code is upper-cased to look up its portfolio
						// spelling; an unknown code falls back to the raw contract code, which
						// must then match a port key directly.
						var portCode = CodeMap.ContainsKey(response.ContractCode.ToUpper()) ? CodeMap[response.ContractCode.ToUpper()] : response.ContractCode;
						if (strategyInfo[1] == "建仓")
						{
							// Group A is the side CalculateBS returns for isBuy = true: Buying
							// under a Forward setting and Selling under Backward. Every other
							// combination, such as Buying under Backward, is routed to group B.
							if (response.EntrustBS == EntrustBS.Buying && MonitorStrategy.BuildSetting.OrderDirection == GroupOrderDirection.Forward
								||
								response.EntrustBS == EntrustBS.Selling && MonitorStrategy.BuildSetting.OrderDirection == GroupOrderDirection.Backward
								)
							{
								if (BuildDetail.APortDetail.ContainsKey(portCode))
									p = BuildDetail.APortDetail[portCode];
							}
							else
							{
								if (BuildDetail.BPortDetail.ContainsKey(portCode))
									p = BuildDetail.BPortDetail[portCode];
							}
						}
						else
						{
							// The close phase applies the same rule with the close setting's
							// direction, against CloseDetail.
							if (response.EntrustBS == EntrustBS.Buying && MonitorStrategy.CloseSetting.OrderDirection == GroupOrderDirection.Forward
								||
								response.EntrustBS == EntrustBS.Selling && MonitorStrategy.CloseSetting.OrderDirection == GroupOrderDirection.Backward
								)
							{
								if (CloseDetail.APortDetail.ContainsKey(portCode))
									p = CloseDetail.APortDetail[portCode];
							}
							else
							{
								if (CloseDetail.BPortDetail.ContainsKey(portCode))
									p = CloseDetail.BPortDetail[portCode];
							}
						}
						if (p != null)
						{
							// The lock on the PortInfo orders this replacement against other
							// response threads that touch the same port.
							lock (p)
							{
								ArbitrageHelper.AddOrPeplace(p.Responses, code, response);
								p.Update();
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				SELLAFENUserContext.Logger.LogException(ex);
				SELLAFENUserContext.Logger.LogError("策略应答严重错误：查找套利信息失败" + ArbitrageHelper.GetFutureKey(response) + "," + response.ContractCode);
			}

		}

		/// <summary>
		/// Maps the order's FuturesDirection to a position side: Buy gives Long, Sell gives Short,
		/// and any other value, such as CloseToday, gives BothWay.
		/// </summary>
		private FuturesPositionDirection GetFuturesPositionDirection(FutureEntrustQueryResponse response)
		{
			if (response.FuturesDirection == FuturesDirection.Buy)
			{
				return FuturesPositionDirection.Long;
			}
			else if (response.FuturesDirection == FuturesDirection.Sell)
			{
				return FuturesPositionDirection.Short;
			}
			else
			{
				return FuturesPositionDirection.BothWay;
			}
		}

		/// <summary>
		/// 取消点击任务
		/// </summary>
		public void CancellationTask()
		{
			// Unsubscribing first stops new snapshots from being queued. Cancel marks the worker's
			// current token, and Set wakes a worker blocked in WaitOne so it can leave its loop.
			// Snapshots already queued stay in the queue.
			QuaberixContext.QuoteAdapter.OnPublished -= CFAMonitorItem_OnPublishedCall;
			cancelTokenSource.Cancel();
			ARESingal_Quote.Set();
		}

		/// <summary>
		/// 根据监控策略的组合投资信息订阅行情
		/// </summary>
		public void MonitorSubscribe()
		{
			// Each code is subscribed for snapshots and also fetched once from QuoteHelper. That
			// first snapshot is queued, so the worker can compute spreads without waiting for the
			// first push.
			foreach (var fItem in MonitorStrategy.PortA.PortfolioElementCollection)
			{
				QuaberixContext.QuoteAdapter.Subscribe(fItem.Code.ToUpper(), fItem.Market, this,
					SubscribeType.Snapshot);
				var snap = QuoteHelper.GetSnapshot(fItem.Code.ToUpper(), fItem.Market);
				if (!CodeMap.ContainsKey(fItem.Code.ToUpper()))
				{
					CodeMap.Add(fItem.Code.ToUpper(), fItem.Code);
				}
				// An element is added once per portfolio code. A repeated call keeps the existing
				// element and its snapshot, but still subscribes and queues again.
				if (!AFutuElements.ContainsKey(fItem.Code))
				{
					FutuElement element = new FutuElement()
					{
						Futu = fItem,
						Handicap = MonitorStrategy.BuildSetting.HandicapA,
						LastSnapShot = snap
					};
					AFutuElements.Add(fItem.Code, element);
				}
				MonitorSpreadQueue.Enqueue(snap);
			}

			foreach (var fItem in MonitorStrategy.PortB.PortfolioElementCollection)
			{
				var q = QuoteHelper.GetSnapshot(fItem.Code.ToUpper(), fItem.Market);
				QuaberixContext.QuoteAdapter.Subscribe(fItem.Code.ToUpper(), fItem.Market, this,
					SubscribeType.Snapshot);
				if (!CodeMap.ContainsKey(fItem.Code.ToUpper()))
				{
					CodeMap.Add(fItem.Code.ToUpper(), fItem.Code);
				}
				if (!BFutuElements.ContainsKey(fItem.Code))
				{
					// The element handicap is not read by the spread or order methods in this
					// class, which take handicaps as arguments.
					BFutuElements.Add(fItem.Code, new FutuElement()
					{
						Futu = fItem,
						Handicap = MonitorStrategy.BuildSetting.HandicapB,
						LastSnapShot = q
					});
				}
				MonitorSpreadQueue.Enqueue(q);
			}
		}

		/// <summary>
		/// 初始化绑定到页面的画图
		/// </summary>
		public void InitChart()
		{
			try
			{
				// Load failures are logged and ignored, and the chart is then drawn from whatever
				// ChartData holds.
				LoadData();
			}
			catch (Exception ex)
			{
				SELLAFENUserContext.Logger.LogException(ex);
			}
			// Without sessions the chart is left untouched.
			if (TradeSections == null || TradeSections.Count == 0)
			{
				return;
			}
			
			Application.Current.Dispatcher.Invoke(() =>
			{
				
				var chart = ((CrossFutureArbitrage)Container).Chart;
				// Sessions are stored as minutes from midnight, so they are placed on a concrete
				// date: the end time's date if it is today or later, otherwise today's. Example:
				// OpenMinutes 540 on that date gives 09:00.
				var now = NowEndTime.Date >= DateTime.Now.Date ? NowEndTime : DateTime.Now;
				chart.ClearChart();
				chart.TradePeriods = new TradePeriods();
				foreach (var ts in TradeSections)
				{
					chart.TradePeriods.Add(new TradePeriod(now.Date.AddMinutes(ts.OpenMinutes), now.Date.AddMinutes(ts.CloseMinutes)));
				}
				// The series names are the same constants AddSpreadPoint puts into each
				// SpreadsInfo, and both are keyed by the strategy ID.
				chart.SetSymbol(new List<SpreadSeries>
																	{
																		new SpreadSeries
																		{
																			LineColor = Colors.Blue,
																			Name = OpenSpreadName
																		},
																		new SpreadSeries
																		{
																		
																			LineColor = Colors.Yellow,
																			Name = CloseSpreadName
																		}
																	},
																			  MonitorStrategy.StrategyID);
				chart.YAxisScalePrecision = 4;
				chart.AddPointList(ChartData.ToList(), MonitorStrategy.StrategyID);//为了防止再次显示后又有数据添加
			});
		}

		/// <summary>
		/// 方向转成下单的方向
		/// </summary>
		/// <returns></returns>
		private Common.FutureDirections UpdateDirection(EntrustBS s, FuturesDirection f)
		{
			// In this file FuturesDirection.Buy goes with opening and the other values with
			// closing. So buying with Buy opens long, buying otherwise closes a short today,
			// selling with Buy opens short, and selling otherwise closes a long today.
			// GetNewRequest performs the reverse mapping.
			if (s == EntrustBS.Buying)
			{
				if (f == FuturesDirection.Buy)
				{
					return Common.FutureDirections.Open_Long;
				}
				else return Common.FutureDirections.Close_Today_Short;

			}
			else
			{
				if (f == FuturesDirection.Buy)
				{
					return Common.FutureDirections.Open_Short;
				}
				else return Common.FutureDirections.Close_Today_Long;
			}
		}

		/// <summary>
		/// 初始化建仓和平仓的明细，获取交易时间后订阅行情并运行
		/// </summary>
		public void Init()
		{
			// Builds four port maps keyed by portfolio code: build and close, each with group A
			// and group B. Dictionary.Add throws if a group lists the same code twice.
			BuildDetail = new MonitorDetail();

			List<QuoteCode> codeList = new List<QuoteCode>();
			//A组里的下单项目
			foreach (var f in MonitorStrategy.PortA.PortfolioElementCollection)
			{
				// Group A passes isBuy = true and group B passes false to CalculateDirection, so A
				// takes the buy side under a Forward setting and the sell side under Backward.
				PortInfo port = new PortInfo()
				{
					IsSelected = true,
					Code = f.Code,
					WeightAmount = f.Amount,
					EntrustDirection = CalculateDirection(MonitorStrategy.BuildSetting.OrderDirection, MonitorStrategy.BuildSetting.GroupADirection, true),
					DetailsInfo = f
				};
				BuildDetail.APortDetail.Add(f.Code, port);
				// Only the build loops collect codes for the session query; the close maps use the
				// same contracts.
				codeList.Add(new QuoteCode() { ProdCode = f.Code, MarketCode = f.Market });
			}
			//B组里的下单项目
			foreach (var f in MonitorStrategy.PortB.PortfolioElementCollection)
			{
				PortInfo port = new PortInfo()
				{
					IsSelected = true,
					Code = f.Code,
					WeightAmount = f.Amount,
					EntrustDirection = CalculateDirection(MonitorStrategy.BuildSetting.OrderDirection, MonitorStrategy.BuildSetting.GroupBDirection, false),
					DetailsInfo = f
				};
				BuildDetail.BPortDetail.Add(f.Code, port);
				codeList.Add(new QuoteCode() { ProdCode = f.Code, MarketCode = f.Market });
			}

            CloseDetail = new MonitorDetail();
            foreach(var f in MonitorStrategy.PortA.PortfolioElementCollection)
            {
                PortInfo port = new PortInfo()
                {
                    IsSelected = true,
                    Code = f.Code,
                    WeightAmount = f.Amount,
                    EntrustDirection = CalculateDirection(MonitorStrategy.CloseSetting.OrderDirection, MonitorStrategy.CloseSetting.GroupADirection, true),
                    DetailsInfo = f
                };
                CloseDetail.APortDetail.Add(f.Code, port);
            }

            foreach (var f in MonitorStrategy.PortB.PortfolioElementCollection)
            {
                PortInfo port = new PortInfo()
                {
                    IsSelected = true,
                    Code = f.Code,
                    WeightAmount = f.Amount,
                    EntrustDirection = CalculateDirection(MonitorStrategy.CloseSetting.OrderDirection, MonitorStrategy.CloseSetting.GroupBDirection, false),
                    DetailsInfo = f
                };
                CloseDetail.BPortDetail.Add(f.Code, port);
            }

            //获取交易时间后订阅行情
            Task.Factory.StartNew(() =>
            {
                // With no contracts the session query is skipped, and Run is reached with no
                // sessions.
                if (codeList.Count > 0)
                {
                    // Retries until at least one shared session is known. Any exception, including
                    // an empty result or no overlap, restarts the attempt at once without a delay,
                    // so this task stays in the loop while quotes are unavailable.
                    while (TradeSections == null || TradeSections.Count == 0)
                    {
                        try
                        {
                            var result = QuaberixContext.QuoteAdapter.GetSnapshot(codeList);
                            // The results are read by the same index as codeList, and the latest
                            // InitDate across all contracts sets the trading day.
                            int initDate = result[0].MarketInfo.InitDate;
                            TradeSections = result[0].MarketInfo.TradeSections.ToList();
                            for (int i = 1; i < codeList.Count; i++)
                            {
                                // Sessions are intersected one contract at a time. Example:
                                // [540,615],[630,690] with [570,690] give [570,615],[630,690].
                                TradeSections = OverlayTimeSections(TradeSections, result[i].MarketInfo.TradeSections.ToList());
                                initDate = Math.Max(initDate, result[i].MarketInfo.InitDate);
                            }
                            // Start is the opening minute of the first common section and end is
                            // the closing minute of the last one, both measured from midnight of
                            // the trading day.
                            NowStartTime = initDate.IntToDate().AddMinutes(TradeSections[0].OpenMinutes);
                            NowEndTime = initDate.IntToDate().AddMinutes(TradeSections.LastOrDefault().CloseMinutes);
                        }catch{ }
                    }
                }
                try
                {
                    // Locking on the item keeps the subscribe and Run steps of one Init task from
                    // interleaving with another task that locks the same item.
                    lock (this)
                    {
                        MonitorSubscribe();
                        Run();
                    }
                }
                catch (Exception ex)
                {
                    SELLAFENUserContext.Logger.LogException(ex);
                    ((CrossFutureArbitrage)Container).LogRegion.AddLog("[" + MonitorStrategy.Name + "]" + ex.Message, HSLogLevel.Error);
                }
            });
        }

		/// <summary>
		/// Intersects two sorted session lists with a two-pointer merge. Example: [540,690] and
		/// [570,900] give [570,690]. Overlaps of zero length are dropped, and the list with the
		/// earlier close advances first.
		/// </summary>
		List<TradeSection> OverlayTimeSections(List<TradeSection> first, List<TradeSection> second)
		{
			int i = 0;
			int j = 0;
			List<TradeSection> toReturn = new List<TradeSection>();
			TradeSection add = new TradeSection();
			try
			{
				while (i < first.Count && j < second.Count)
				{
					// The second section opens after the first one closes, so the first section
					// cannot overlap anything later in second, and i advances. The next branch is
					// the mirror case.
					if (second[j].OpenMinutes > first[i].CloseMinutes)
					{
						i++;
					}
					else if (first[i].OpenMinutes > second[j].CloseMinutes)
					{
						j++;
					}
					else
					{
						// The overlap runs from the later open to the earlier close. OpenTime and
						// CloseTime are copied from the same sections as the minute values, so
						// each pair stays consistent.
						var openOne = first[i].OpenMinutes > second[j].OpenMinutes ? first[i] : second[j];
						var closeOne = first[i].CloseMinutes < second[j].CloseMinutes ? first[i] : second[j];
						add = new TradeSection
						{
							OpenMinutes = openOne.OpenMinutes,
							OpenTime = openOne.OpenTime,
							CloseTime = closeOne.CloseTime,
							CloseMinutes = closeOne.CloseMinutes,
						};
						if (add.OpenMinutes < add.CloseMinutes)
						{
							toReturn.Add(add);
						}
						if (first[i].CloseMinutes < second[j].CloseMinutes)
						{
							i++;
						}
						else if (first[i].CloseMinutes > second[j].CloseMinutes)
						{
							j++;
						}
						else
						{
							// Equal closes end both sections at the same minute, so both lists
							// advance.
							i++;
							j++;
						}
					}
				}
			}catch(Exception)
			{

			}
			
			// An exception stops the merge and returns the overlaps found so far; Init treats an
			// empty list as not ready and retries.
			return toReturn;
		}


		/// <summary>
		/// 点击策略时的运行工作
		/// </summary>
		public void Run()
		{
			// Shows a warning but does not stop, so the worker still starts when no sessions are
			// known.
			if (TradeSections == null || TradeSections.Count == 0)
			{
				((QCControl)Container).MessageBox.Show("交易时间非法");
			}
			// Removing the handler before adding it keeps repeated Run calls from stacking
			// subscriptions of this handler.
			QuaberixContext.QuoteAdapter.OnPublished -= CFAMonitorItem_OnPublishedCall;
			QuaberixContext.QuoteAdapter.OnPublished += CFAMonitorItem_OnPublishedCall;
			// Cancelling and then signalling lets an older DoWork loop see the cancellation even
			// when it is blocked on an empty queue.
			cancelTokenSource?.Cancel();
			ARESingal_Quote.Set();

			// If the previous worker has not exited after 100 ms, another Run is scheduled in 0.5
			// s, and no new worker is started until then.
			Thread.Sleep(100);
			if (enable_jump)
			{
				SELLAFENContext.Timer.AddOneTimeAction(TimeSpan.FromSeconds(0.5), delegate (object o) {
				Run();
				});
				return;
			}
			// A fresh token is created only after enable_jump shows that the old loop has exited,
			// so the old worker is gone before this new, uncancelled token exists.
			cancelTokenSource = new CancellationTokenSource();
			// DoWork runs on a task and Run returns at once, apart from the 100 ms sleep above,
			// which blocks the caller on every call.
			Task sleepTask = new Task(() => { DoWork(); });
			sleepTask.Start();
		}
		/// <summary>
		/// 工作线程
		/// </summary>
		private void DoWork()
		{
			// Set at the start, so a Run that follows within 100 ms sees this worker as alive.
			enable_jump = true;
			if (Thread.CurrentThread.Name == null)
				Thread.CurrentThread.Name = Guid.NewGuid().ToString();
			bool success;
			QuoteSnapshot q = new QuoteSnapshot();
			// stopTime stays at DateTime's default, so the series numbers below are the
			// milliseconds elapsed since that default, followed by a suffix that differs between
			// build and close.
			DateTime stopTime = default(DateTime);

			while (!cancelTokenSource.IsCancellationRequested)
			{
				try
				{
					q = new QuoteSnapshot();
					success = MonitorSpreadQueue.TryDequeue(out q);
					if (success)
					{
						// Element snapshots are updated for every dequeued quote, even before all
						// prices are ready, so later ticks see every contract's latest book.
						UpdateSpreadAndSetSpread(q);
						// Nothing is shown, drawn or traded until every A and B contract has a
						// non-zero last price.
						if (!IsAllPriceReady())
						{
							continue;
						}
						SetSpreadOnShow();
						AddSpreadPoint(q);
						SetButtonValue();

						// Spreads and the chart still update outside continuous trading; only
						// order sending is skipped.
						if (q.TradeStatus != QUABERIX.Common.Models.TradeStatus.Continue)
						{
							continue;
						}

						// The build and close checks are independent, so one tick can send both a
						// build batch and a close batch.
						var item = GetMatchOpenOrder();
						SchemeItem item2 = null;

						if (item != null)
						{
							// Each phase is throttled separately, so a build send does not delay a
							// close send.
							if (IsEntrustCanSend(OpenLastEntrustTime))
							{
								string serieNo = ((DateTime.Now - stopTime).TotalMilliseconds).ToString() + "毫秒合成";
								var arbitrageData = new CF_ArbitrageData();
								if (ArbitrageDirection == ArbitrageDirections.Forward)
								{
									arbitrageData.ArbitrageBeforeEntrustSpread = ForwardOpenSpread;
								}
								else
								{
									arbitrageData.ArbitrageBeforeEntrustSpread = ForwardOpenSpread;
								}
								arbitrageData.ArbitrageStrategyName = MonitorStrategy.Name;
								arbitrageData.ArbitrageStrategyID = MonitorStrategy.StrategyID;
								arbitrageData.ArbitrageTriggerTime = DateTime.Now;
								arbitrageData.ArbitrageTriggerSpread = ForwardOpenSpread;
								arbitrageData.SeriesNo = serieNo;
								arbitrageData.Direction = ArbitrageDirection;
								arbitrageData.ArbitrageDirection = Common.ArbitrageDirectionEnum.Entrustd;
								arbitrageData.ArbitrageTradeCategories = Common.ArbitrageTradeCategoriesEnum.Noraml;
								arbitrageData.PortADivider = MonitorStrategy.PortA.BasisDivider;
								arbitrageData.PortBDivider = MonitorStrategy.PortB.BasisDivider;
								arbitrageData.LastAutoResubmitTime = DateTime.Now;
								arbitrageData.ResubmitTime = MonitorStrategy.ResubmitTime;
								arbitrageData.OrderNum = 1;

								//把方案项也绑定到seriesNumber
								try
								{
									// The series number is registered before sending so that
									// responses can be routed back to this strategy's build phase.
									// If Add throws, for example on a series number already
									// present, this tick sends nothing more, and the close check
									// is skipped too.
									OrderManager.SeriesNoToStrategeID.Add(serieNo,
										new List<string>() { MonitorStrategy.StrategyID, "建仓" });
								}
								catch { continue; }



								//将对应的期货代码以及数额合成下单请求
								AutoEntrust("建仓", serieNo, arbitrageData);
								// Stamped even when AutoEntrust returned early without sending, so
								// failed attempts are also spaced by the interval.
								OpenLastEntrustTime = DateTime.Now;
								// Only a send is counted and logged. The scheme counts Multiplier per
								// send; once EntrustedNum reaches TargetNum the scheme stops matching.
								if (arbitrageData.ArbitrageEntrustNumber > 0)
								{
									item.AutoTradeParams[0].EntrustedNum += item.AutoTradeParams[0].Multiplier;
									((CrossFutureArbitrage)Container).LogRegion.AddLog("[" + MonitorStrategy.Name + "]" + "执行建仓套利！套利流水号为" + serieNo + Localization.StringTable.TiVW2LJEJZ(978), HSLogLevel.Info);
								}
							}
							else
							{
								Debug.WriteLine("建仓时不满足发单条件不能发送: " + OpenLastEntrustTime.ToLongDateString());
							}
						}


						item2 = GetMatchCloseOrder();

						if (item2 != null)
						{
							//发出去之前再判断时间
							if (IsEntrustCanSend(CloseLastEntrustTime))
							{
								// Close series numbers differ from build ones only in their
								// suffix.
								string serieNo = ((DateTime.Now - stopTime).TotalMilliseconds).ToString() + "毫秒拆分";
								var arbitrageData = new CF_ArbitrageData();
								if (ArbitrageDirection == ArbitrageDirections.Forward)
								{
									arbitrageData.ArbitrageBeforeEntrustSpread = ForwardCloseSpread;
								}
								else
								{
									arbitrageData.ArbitrageBeforeEntrustSpread = ForwardCloseSpread;
								}
								arbitrageData.ArbitrageStrategyName = MonitorStrategy.Name;
								arbitrageData.ArbitrageStrategyID = MonitorStrategy.StrategyID;
								arbitrageData.ArbitrageTriggerTime = DateTime.Now;
								arbitrageData.ArbitrageTriggerSpread = ForwardCloseSpread;
								arbitrageData.SeriesNo = serieNo;
								arbitrageData.Direction = ArbitrageDirection;
								arbitrageData.ArbitrageDirection = Common.ArbitrageDirectionEnum.Destroy;
								arbitrageData.ArbitrageTradeCategories = Common.ArbitrageTradeCategoriesEnum.Noraml;
								arbitrageData.PortADivider = MonitorStrategy.PortA.BasisDivider;
								arbitrageData.PortBDivider = MonitorStrategy.PortB.BasisDivider;
								arbitrageData.LastAutoResubmitTime = DateTime.Now;
								arbitrageData.ResubmitTime = MonitorStrategy.ResubmitTime;
								arbitrageData.OrderNum = 1;

								try
								{
									// Registers the close phase, so the response handler looks its
									// ports up in CloseDetail.
									OrderManager.SeriesNoToStrategeID.Add(serieNo,
										new List<string>() { MonitorStrategy.StrategyID, "平仓" });
								}
								catch { continue; }

								//将对应的期货代码以及数额合成下单请求
								AutoEntrust("平仓", serieNo, arbitrageData);
								// As on the build side, the time is stamped even when AutoEntrust
								// returned early.
								CloseLastEntrustTime = DateTime.Now;
								if (arbitrageData.ArbitrageEntrustNumber > 0)
								{
									// Close sends count against AutoTradeParams[1], the matched
									// scheme's close parameters.
									item2.AutoTradeParams[1].EntrustedNum += item2.AutoTradeParams[1].Multiplier;
									((CrossFutureArbitrage)Container).LogRegion.AddLog("[" + MonitorStrategy.Name + "]" + "执行平仓套利！套利流水号为" + serieNo + Localization.StringTable.TiVW2LJEJZ(978), HSLogLevel.Info);
								}
							}
							else
							{
								Debug.WriteLine("平仓时不满足发单条件不能发送: " + CloseLastEntrustTime.ToLongDateString());
							}
						}
					}
					else
					{
						// Blocks when the queue is empty until a quote callback or Run sets the
						// event. Run sets it after cancelling so a waiting loop can wake up and
						// see the cancellation.
						ARESingal_Quote.WaitOne();
					}
				}
				catch (Exception ex)
				{
					// An exception in one pass is logged, and the loop goes on with the next
					// snapshot.
					SELLAFENUserContext.Logger.LogException(ex);
				}
			}

			// Cleared only when the loop exits, so Run can tell whether an older worker is still
			// alive.
			enable_jump = false;
		}

        /// <summary>
        /// 将价差显示到手动窗口
        /// </summary>
        public void SetButtonValue()
        {
            if (BindedManulItem != null)
            {
                BindedManulItem.NomalOpenBasis = ForwardOpenSpread;
                BindedManulItem.NomalCloseBasis = ForwardCloseSpread;
                BindedManulItem.ReverseOpenBasis = ReverseOpenSpread;
                BindedManulItem.ReverseCloseBasis = ReverseCloseSpread;
            }
        }

        /// <summary>
        /// 启动单步监视
        /// </summary>
        public void RunMonitor()
        {
            // Starts a display-only loop. It adds the handler and a new token without cancelling a
            // running worker, and DoMonitor does not touch enable_jump, so Run's wait does not
            // cover this loop.
            QuaberixContext.QuoteAdapter.OnPublished += CFAMonitorItem_OnPublishedCall;
            cancelTokenSource = new CancellationTokenSource();
            Task sleepTask = new Task(() => { DoMonitor(); });
            sleepTask.Start();
        }

        /// <summary>
        /// 单步监视线程，只更新价差显示
        /// </summary>
        private void DoMonitor()
        {
            // Runs the same dequeue and spread steps as DoWork, without order matching and without
            // catching exceptions. Any exception, including a null BindedManulItem, ends this
            // loop.
            bool success;
            QuoteSnapshot q = new QuoteSnapshot();
            while (!cancelTokenSource.IsCancellationRequested)
            {
                q = new QuoteSnapshot();
                success = MonitorSpreadQueue.TryDequeue(out q);
                if (success)
                {
                    UpdateSpreadAndSetSpread(q);
                    if (!IsAllPriceReady())
                    {
                        continue;
                    }
                    SetSpreadOnShow();
                    AddSpreadPoint(q);
                    BindedManulItem.NomalOpenBasis = ForwardOpenSpread;
                    BindedManulItem.NomalCloseBasis = ForwardCloseSpread;
                    BindedManulItem.ReverseOpenBasis = ReverseOpenSpread;
                    BindedManulItem.ReverseCloseBasis = ReverseCloseSpread;
                }
                else
                {
                    ARESingal_Quote.WaitOne();
                }
            }
        }

        /// <summary>
        /// 将Common的买卖方向转换成EntrustBS特有的买卖方向
        /// </summary>
        /// <returns></returns>
        private EntrustBS CommEntrustToSelfEntrust(Common.FutureDirections dir)
        {
            // Open long and close-today short both buy; open short and close-today long both sell.
            // Any other direction returns Buying.
            switch (dir)
            {
                case Common.FutureDirections.Open_Long:
                    return EntrustBS.Buying;
                case Common.FutureDirections.Close_Today_Short:
                    return EntrustBS.Buying;
                case Common.FutureDirections.Open_Short:
                    return EntrustBS.Selling;
                case Common.FutureDirections.Close_Today_Long:
                    return EntrustBS.Selling;
                default:
                    return EntrustBS.Buying;
            }
        }

        /// <summary>
        /// 获取期货请求
        /// </summary>
        /// <param name="futureRequest"></param>
        /// <returns></returns>
        private FutureEntrustRequest GetNewRequest(FutureEntrustRequest futureRequest, Common.FutureDirections dir)
        {
            // Changes the passed request in place and returns the same object; a direction outside
            // the four cases leaves it unchanged.
            switch (dir)
            {
                case Common.FutureDirections.Open_Long:
                    futureRequest.EntrustBS = EntrustBS.Buying;
                    futureRequest.FuturesDirection = FuturesDirection.Buy;
                    break;
                case Common.FutureDirections.Close_Today_Short:
                    futureRequest.EntrustBS = EntrustBS.Buying;
                    futureRequest.FuturesDirection = FuturesDirection.Sell;
                    break;
                case Common.FutureDirections.Open_Short:
                    futureRequest.EntrustBS = EntrustBS.Selling;
                    futureRequest.FuturesDirection = FuturesDirection.Buy;
                    break;
                case Common.FutureDirections.Close_Today_Long:
                    futureRequest.EntrustBS = EntrustBS.Selling;
                    futureRequest.FuturesDirection = FuturesDirection.Sell;
                    break;
            }
            return futureRequest;
        }

        /// <summary>
        /// 获取与输入的下单方向相反的下单方向（提供给对极端情况失败的订单进行回滚的方法）
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        private Common.FutureDirections GetOppsiteDirec(Common.FutureDirections dir)
        {
            // Each case undoes the position effect: an open long is undone by closing that long,
            // and a close-today short by opening the short again. Any value not matched above,
            // including Close_Today_Long, maps to Open_Long.
            if (dir == Common.FutureDirections.Open_Long)
            {
                return Common.FutureDirections.Close_Today_Long;
            }
            else if (dir == Common.FutureDirections.Close_Today_Short)
            {
                return Common.FutureDirections.Open_Short;
            }
            else if (dir == Common.FutureDirections.Open_Short)
            {
                return Common.FutureDirections.Close_Today_Short;
            }
            else
            {
                return Common.FutureDirections.Open_Long;
            }
        }

        /// <summary>
        /// 获取方案的下单请求
        /// </summary>
        /// <param name="portfolioElement"></param>
        /// <param name="entrustBS"></param>
        /// <param name="orderDirection"></param>
        /// <param name="tryPrice"></param>
        /// <param name="multiplier"></param>
        /// <returns></returns>
        private List<FutureEntrustRequest> GetTradeItems(PortfolioElement portfolioElement, EntrustBS entrustBS, 
            FuturesOrderDirection orderDirection, double tryPrice, int multiplier = 1)
        {
            //单笔下单请求
            List<FutureEntrustRequest> futureRequest = new List<FutureEntrustRequest>();

            //如果是下平仓仓单（平今或平昨）就需要检查并下两个单
            int multCode = multiplier * portfolioElement.Amount;

            // multCode is the number of lots to trade: multiplier times the element's Amount, so
            // two batches of a 3-lot element give 6. An open sends one request for that total; a
            // close is checked against the holding and may split into two legs.
            FutureHoldInfoQueryResponse response = null;
            //使用 FirstOrDefault 进行查询（在组合投资策略中，组合元素在组合中的数目是很小的，不存在性能瓶颈）
            int todayAmount = 0, yesAmount = 0;
            FuturesDirection fDir1, fDir2;
            fDir1 = fDir2 = FuturesDirection.Buy;
            // Any direction other than Open counts as a close and needs an existing holding.
            if (orderDirection != FuturesOrderDirection.Open)
            {
                //查询该合约的持仓能否满足multCode的数量
                var holdInfos = SELLAFENContext.EntrustData.GetFutuHoldInfos(((QCControl)Container).GetAccount(OptionGroupAccountType.SP), new HashSet<string> { portfolioElement.OrderCode });
                if (holdInfos != null)
                {
                    // The holding used is the first one whose side differs from this order's side,
                    // the position the order reduces. Only that one holding is checked.
                    response = holdInfos.FirstOrDefault(e => e.EntrustBS != entrustBS);
                }

                // Returns null when there is no opposite-side holding or it is smaller than
                // multCode; callers then abort the whole order.
                if (response == null || multCode > response.HoldAmount)
                    return null;

                //图方便就拆成两单发
                if (orderDirection == FuturesOrderDirection.Close_Today)
                {
                    // Close_Today uses today's position first: the first leg is CloseToday and any
                    // remainder goes out as Sell. Example: multCode 5 with TodayEnableAmount 3
                    // gives CloseToday 3 and Sell 2; TodayEnableAmount 7 gives CloseToday 5 alone.
                    fDir1 = FuturesDirection.CloseToday;
                    fDir2 = FuturesDirection.Sell;
                    if (response.TodayEnableAmount > multCode)
                    {
                        todayAmount = multCode;
                        yesAmount = 0;
                    }
                    else
                    {
                        todayAmount = response.TodayEnableAmount;
                        yesAmount = multCode - todayAmount;
                    }
                }
                else
                {
                    // Other closes use the old position first: the first leg is Sell up to
                    // OldEnableAmount, and the rest goes out as CloseToday. Example: multCode 5
                    // with OldEnableAmount 2 gives Sell 2 and CloseToday 3.
                    fDir1 = FuturesDirection.Sell;
                    fDir2 = FuturesDirection.CloseToday;
                    if (response.OldEnableAmount > multCode)
                    {
                        todayAmount = multCode;
                        yesAmount = 0;
                    }
                    else
                    {
                        todayAmount = response.OldEnableAmount;
                        yesAmount = multCode - todayAmount;
                    }
                }
            }
            else
            {
                //如果是开仓的话就不用考虑拆单的问题了
                todayAmount = multCode;
            }

            // Legs of zero lots are skipped. A zero multCode on an open gives an empty list rather
            // than null, so callers add no request for that element.
            if (todayAmount > 0)
            {
                FutureEntrustRequest futureEntuest = new FutureEntrustRequest()
                {
                    ContractCode = portfolioElement.OrderCode,
                    EntrustAmount = todayAmount,
                    EntrustBS = entrustBS,
                    EntrustPrice = tryPrice,
                    ExchangeType = portfolioElement.Market,
                    FuturesDirection = fDir1
                };
                futureRequest.Add(futureEntuest);
            }

            if (yesAmount > 0)
            {
                // multCode minus todayAmount equals yesAmount here.
                FutureEntrustRequest futureEntuest = new FutureEntrustRequest()
                {
                    ContractCode = portfolioElement.OrderCode,
                    EntrustAmount = multCode - todayAmount,
                    EntrustBS = entrustBS,
                    EntrustPrice = tryPrice,
                    ExchangeType = portfolioElement.Market,
                    FuturesDirection = fDir2
                };
                futureRequest.Add(futureEntuest);
            }

            return futureRequest;
        }

        /// <summary>
        /// 买卖盘价反向
        /// </summary>
        /// <param name="handi"></param>
        /// <returns></returns>
        private FutureHandicap TranFutrueHandi(FutureHandicap handi)
        {
            // Swaps the two book sides and maps every other handicap to final_price.
            if (handi == FutureHandicap.FIVE_BUY)
            {
                return FutureHandicap.FIVE_OFR;                
            }
            else if(handi == FutureHandicap.FIVE_OFR)
            {
                return FutureHandicap.FIVE_BUY;
            }
            return FutureHandicap.final_price;
        }

		/// <summary>
		/// 手动下单，在单独的线程中执行
		/// </summary>
		public void ManualEntrust(string buildorclose, ArbitrageDirections Direction, int orderNum, FutureHandicap handicapA, int offsetA, FutureHandicap handicapB, int offsetB)
		{
			// Each call starts its own thread, so two manual orders can be built and sent at the
			// same time.
			Thread thread = new Thread(() => RunManualEntrust(buildorclose, Direction, orderNum, handicapA, offsetA, handicapB, offsetB));
			thread.Start();
		}

		private void RunManualEntrust(string buildorclose, ArbitrageDirections direction, int orderNum, FutureHandicap handicapA, int offsetA, FutureHandicap handicapB, int offsetB)
		{
			// Refuses to trade until every contract has a last price, using the snapshots that the
			// worker keeps up to date.
			if (!IsAllPriceReady())
			{
				((CrossFutureArbitrage)Container).LogRegion.AddLog(Localization.StringTable.TiVW2LJEJZ(966) + MonitorStrategy.Name + Localization.StringTable.TiVW2LJEJZ(4174), HSLogLevel.Info);
				return;
			}

			double sleepTime = ArbitrageHelper.EntrustSleepTime(DateTime.Now);
			// Manual orders are refused when the helper reports a positive wait, or a wait more
			// than 5 below zero.
			if (sleepTime > 0 || sleepTime < -5)
			{
				((CrossFutureArbitrage)Container).LogRegion.AddLog(Localization.StringTable.TiVW2LJEJZ(966) + MonitorStrategy.Name + Localization.StringTable.TiVW2LJEJZ(4206), HSLogLevel.Info);
				return;
			}

			// Manual series numbers are the milliseconds since DateTime's default, with no suffix.
			string serieNo = (DateTime.Now - default(DateTime)).TotalMilliseconds.ToString();
			var abData = new CF_ArbitrageData();
			Common.FutureDirections futureDirectionA, futureDirectionB;
			EntrustBS buyEntrustBS, sellEntrustBS;
			FuturesOrderDirection orderDirA, orderDirB;
			// The direction argument is only recorded on abData. The buy and sell sides and each
			// group's open or close choice come from the build or close setting chosen here.
			if (buildorclose == "建仓")
			{
				var setting = MonitorStrategy.BuildSetting;
				buyEntrustBS = CalculateBS(setting.OrderDirection, true);
				sellEntrustBS = CalculateBS(setting.OrderDirection, false);
				orderDirA = setting.GroupADirection;
				orderDirB = setting.GroupBDirection;
				futureDirectionA = CalculateDirection(setting.OrderDirection, setting.GroupADirection, true);
				futureDirectionB = CalculateDirection(setting.OrderDirection, setting.GroupBDirection, false);
				abData.ArbitrageBeforeEntrustSpread = ForwardOpenSpread;
			}
			else
			{
				var setting = MonitorStrategy.CloseSetting;
				buyEntrustBS = CalculateBS(setting.OrderDirection, true);
				sellEntrustBS = CalculateBS(setting.OrderDirection, false);
				orderDirA = setting.GroupADirection;
				orderDirB = setting.GroupBDirection;
				futureDirectionA = CalculateDirection(setting.OrderDirection, setting.GroupADirection, true);
				futureDirectionB = CalculateDirection(setting.OrderDirection, setting.GroupBDirection, false);
				abData.ArbitrageBeforeEntrustSpread = ForwardCloseSpread;
			}
			abData.ArbitrageStrategyName = MonitorStrategy.Name;
			abData.ArbitrageStrategyID = MonitorStrategy.StrategyID;
			abData.ArbitrageTriggerTime = DateTime.Now;
			abData.ArbitrageTriggerSpread = abData.ArbitrageBeforeEntrustSpread;
			abData.SeriesNo = serieNo;
			abData.Direction = direction;
			abData.ArbitrageDirection = Common.ArbitrageDirectionEnum.Entrustd;
			abData.ArbitrageTradeCategories = Common.ArbitrageTradeCategoriesEnum.Manual;
			abData.PortADivider = MonitorStrategy.PortA.BasisDivider;
			abData.PortBDivider = MonitorStrategy.PortB.BasisDivider;
			abData.OrderNum = orderNum;
			abData.SetContainer(Container);

			// A manual close uses CloseDetail's ports and IsSelected flags and is recorded as
			// Destroy; any other phase uses BuildDetail.
			MonitorDetail detail = BuildDetail;
			if (buildorclose == "平仓")
			{
				detail = CloseDetail;
				abData.ArbitrageDirection = Common.ArbitrageDirectionEnum.Destroy;
			}

			var requestsA = new List<FutureEntrustRequest>();
			foreach (var port in detail.APortDetail.Values)
			{
				if (!port.IsSelected)
				{
					continue;
				}
				// The base price comes from the chosen book side and is shifted by whole ticks.
				// Example: price 3500, offset 2 and PriceTick 0.2 give 3500.4 for a buy and 3499.6
				// for a sell, before clamping.
				double price = ComputeFutureInfoPriceByHandicap(AFutuElements[port.Code].LastSnapShot, handicapA);
				if (PriceOffsetAddOrMinus(buyEntrustBS))
				{
					price += offsetA * port.DetailsInfo.PriceTick;
				}
				else
				{
					price -= offsetA * port.DetailsInfo.PriceTick;
				}
				// The price is clamped into the snapshot's [DownPrice, UpPrice] after the tick
				// offset is applied. A buy is raised by offset × PriceTick and a sell is lowered.
				price = Math.Min((double)AFutuElements[port.Code].LastSnapShot.UpPrice, price);
				price = Math.Max((double)AFutuElements[port.Code].LastSnapShot.DownPrice, price);
				var requests = GetTradeItems(port.DetailsInfo, buyEntrustBS, orderDirA, price, orderNum);
				// One element that cannot be closed aborts the whole manual order: nothing built
				// so far is sent, and no series number is registered.
				if (requests == null)
				{
					((QCControl)Container).LogRegion.AddLog(port.DetailsInfo.OrderCode + Localization.StringTable.TiVW2LJEJZ(940), HSLogLevel.Error);
					return;
				}
				var target = new CF_DealTargetFutu
				{
					PriceTick = port.DetailsInfo.PriceTick,
					Handicap = handicapA,
					HandicapOffset = offsetA,
					Market = port.DetailsInfo.Market,
					AccountID = ((CrossFutureArbitrage)Container).GetAccount(OptionGroupAccountType.SP).AccountID,
					FutuContract = port.Code,
					Multiplier = port.DetailsInfo.Multiplier,
					EntrustDirection = futureDirectionA,
					EntrustPrice = price
				};
				// The target key is the port code plus the side name. For the same setting this
				// matches AutoEntrust's key, because CalculateDirection and CalculateBS give a
				// group the same side.
				abData.FutureTargetA.Add(port.Code + CommEntrustToSelfEntrust(futureDirectionA).ToString(), target);
				requests.ForEach(r =>
				{
					// TargetDealAmount is the sum of the split requests' amounts.
					target.TargetDealAmount += r.EntrustAmount;
					requestsA.Add(r);
				});
			}

			var requestsB = new List<FutureEntrustRequest>();
			foreach (var port in detail.BPortDetail.Values)
			{
				if (!port.IsSelected)
				{
					continue;
				}
				double price = ComputeFutureInfoPriceByHandicap(BFutuElements[port.Code].LastSnapShot, handicapB);
				if (PriceOffsetAddOrMinus(sellEntrustBS))
				{
					price += offsetB * port.DetailsInfo.PriceTick;
				}
				else
				{
					price -= offsetB * port.DetailsInfo.PriceTick;
				}
				price = Math.Min((double)BFutuElements[port.Code].LastSnapShot.UpPrice, price);
				price = Math.Max((double)BFutuElements[port.Code].LastSnapShot.DownPrice, price);
				var requests = GetTradeItems(port.DetailsInfo, sellEntrustBS, orderDirB, price, orderNum);
				if (requests == null)
				{
					((QCControl)Container).LogRegion.AddLog(port.DetailsInfo.OrderCode + Localization.StringTable.TiVW2LJEJZ(940), HSLogLevel.Error);
					return;
				}
				var target = new CF_DealTargetFutu
				{
					PriceTick = port.DetailsInfo.PriceTick,
					Handicap = handicapB,
					HandicapOffset = offsetB,
					Market = port.DetailsInfo.Market,
					FutuContract = port.Code,
					Multiplier = port.DetailsInfo.Multiplier,
					EntrustDirection = futureDirectionB,
					EntrustPrice = price
				};
				abData.FutureTargetB.Add(port.Code + CommEntrustToSelfEntrust(futureDirectionB).ToString(), target);
				requests.ForEach(r =>
				{
					target.TargetDealAmount += r.EntrustAmount;
					requestsB.Add(r);
				});
			}

			// Counts individual requests, so a close split into two legs counts twice.
			abData.ArbitrageEntrustNumber = requestsA.Count + requestsB.Count;
			// Registered before Entrust so that the first responses can already be routed. The
			// phase stored is the buildorclose argument itself, which the response handler
			// compares with the build literal.
			OrderManager.SeriesNoToStrategeID.Add(serieNo, new List<string>() { MonitorStrategy.StrategyID, buildorclose });
			// Invoke waits until the UI thread has added the record, so the orders go out only
			// afterwards.
			Application.Current.Dispatcher.Invoke(() =>
			{
				((CrossFutureArbitrage)Container).CF_ArbitrageInfoMonitorRegion.CF_ArbitrageInfoRegion.AddData(abData);
			});
			// Manual orders pass group A's requests first and run Entrust on this thread, whereas
			// AutoEntrust follows EntrustOrder and starts a task.
			OrderManager.Entrust(requestsA, requestsB, serieNo, MonitorStrategy, this);
			((CrossFutureArbitrage)Container).LogRegion.AddLog(Localization.StringTable.TiVW2LJEJZ(966) + MonitorStrategy.Name + Localization.StringTable.TiVW2LJEJZ(978) + buildorclose + Localization.StringTable.TiVW2LJEJZ(4234) + serieNo, HSLogLevel.Info);
		}

		/// <summary>
		/// 自动下单，根据建仓或平仓设置合成A、B两组的下单请求
		/// </summary>
		/// <param name="buildOrClose"></param>
		/// <param name="seriesNo"></param>
		/// <param name="abData"></param>
		private void AutoEntrust(string buildOrClose, string seriesNo, CF_ArbitrageData abData)
		{
			// Any phase string other than the close literal selects the build setting.
			CF_OrderSetting setting = buildOrClose == "平仓" ? MonitorStrategy.CloseSetting : MonitorStrategy.BuildSetting;

			//A组委托方向
			FuturesOrderDirection orderDirA = setting.GroupADirection;
			//B组委托方向
			FuturesOrderDirection orderDirB = setting.GroupBDirection;

			//买单方向
			EntrustBS buyEntrustBS = CalculateBS(setting.OrderDirection, true);
			//卖单方向
			EntrustBS sellEntrustBS = CalculateBS(setting.OrderDirection, false);

			FutureHandicap handicapA = setting.HandicapA;
			FutureHandicap handicapB = setting.HandicapB;
			// Automatic orders always build from BuildDetail's ports, including for a close.
			MonitorDetail detail = BuildDetail;
			int offsetA = setting.HandicapOffsetA;
			int offsetB = setting.HandicapOffsetB;

			var requestsA = new List<FutureEntrustRequest>();
			foreach (var port in detail.APortDetail.Values)
			{
				if (!port.IsSelected)
				{
					continue;
				}
				double price = ComputeFutureInfoPriceByHandicap(AFutuElements[port.Code].LastSnapShot, handicapA);
				// Group A uses the buy side's offset rule and group B the sell side's. Under a
				// Backward setting buyEntrustBS is Selling, so group A's offset is subtracted.
				if (PriceOffsetAddOrMinus(buyEntrustBS))
				{
					price += offsetA * port.DetailsInfo.PriceTick;
				}
				else
				{
					price -= offsetA * port.DetailsInfo.PriceTick;
				}
				price = Math.Min((double)AFutuElements[port.Code].LastSnapShot.UpPrice, price);
				price = Math.Max((double)AFutuElements[port.Code].LastSnapShot.DownPrice, price);
				// Automatic orders trade one batch with multiplier 1, so each element trades its
				// own Amount.
				var requests = GetTradeItems(port.DetailsInfo, buyEntrustBS, orderDirA, price, 1);
				if (requests == null)
				{
					((QCControl)Container).LogRegion.AddLog(port.DetailsInfo.OrderCode + Localization.StringTable.TiVW2LJEJZ(940), HSLogLevel.Error);
					// This return leaves ArbitrageEntrustNumber unset and sends no orders; DoWork
					// reads that number afterwards to decide whether to count the send.
					return;
				}
				var target = new CF_DealTargetFutu
				{
					PriceTick = port.DetailsInfo.PriceTick,
					Handicap = handicapA,
					HandicapOffset = offsetA,
					Market = port.DetailsInfo.Market,
					FutuContract = port.Code,
					Multiplier = port.DetailsInfo.Multiplier,
					EntrustPrice = price
				};
				// Keyed by port code plus the side name, the same form RunManualEntrust produces
				// for this group.
				abData.FutureTargetA.Add(port.Code + buyEntrustBS.ToString(), target);
				requests.ForEach(r =>
				{
					target.TargetDealAmount += r.EntrustAmount;
					requestsA.Add(r);
				});
			}

			var requestsB = new List<FutureEntrustRequest>();
			foreach (var port in detail.BPortDetail.Values)
			{
				if (!port.IsSelected)
				{
					continue;
				}
				double price = ComputeFutureInfoPriceByHandicap(BFutuElements[port.Code].LastSnapShot, handicapB);
				if (PriceOffsetAddOrMinus(sellEntrustBS))
				{
					price += offsetB * port.DetailsInfo.PriceTick;
				}
				else
				{
					price -= offsetB * port.DetailsInfo.PriceTick;
				}
				price = Math.Min((double)BFutuElements[port.Code].LastSnapShot.UpPrice, price);
				price = Math.Max((double)BFutuElements[port.Code].LastSnapShot.DownPrice, price);
				var requests = GetTradeItems(port.DetailsInfo, sellEntrustBS, orderDirB, price, 1);
				if (requests == null)
				{
					((QCControl)Container).LogRegion.AddLog(port.DetailsInfo.OrderCode + Localization.StringTable.TiVW2LJEJZ(940), HSLogLevel.Error);
					return;
				}
				var target = new CF_DealTargetFutu
				{
					PriceTick = port.DetailsInfo.PriceTick,
					Handicap = handicapB,
					HandicapOffset = offsetB,
					Market = port.DetailsInfo.Market,
					FutuContract = port.Code,
					Multiplier = port.DetailsInfo.Multiplier,
					EntrustPrice = price
				};
				abData.FutureTargetB.Add(port.Code + sellEntrustBS.ToString(), target);
				requests.ForEach(r =>
				{
					target.TargetDealAmount += r.EntrustAmount;
					requestsB.Add(r);
				});
			}

			// Counts individual requests, including both legs of a split close.
			abData.ArbitrageEntrustNumber = requestsA.Count + requestsB.Count;
			// The two branches differ only in which group's requests are sent first.
			if (setting.EntrustOrder == PortfolioEntrustOrder.AFirst)
			{
				Application.Current.Dispatcher.Invoke(() =>
				{
					((CrossFutureArbitrage)Container).CF_ArbitrageInfoMonitorRegion.CF_ArbitrageInfoRegion.AddData(abData);
				});
				// Entrust runs on a separate task, so DoWork moves on before the orders are
				// placed; DoWork has already registered the series number.
				Task.Factory.StartNew(() => OrderManager.Entrust(requestsA, requestsB, seriesNo, MonitorStrategy, this));
			}
			else
			{
				Application.Current.Dispatcher.Invoke(() =>
				{
					((CrossFutureArbitrage)Container).CF_ArbitrageInfoMonitorRegion.CF_ArbitrageInfoRegion.AddData(abData);
				});
				Task.Factory.StartNew(() => OrderManager.Entrust(requestsB, requestsA, seriesNo, MonitorStrategy, this));
			}
		}

		/// <summary>
		/// 获得买卖双边之一
		/// </summary>
		/// <param name="settingDircet"></param>
		/// <param name="isBuy"></param>
		/// <returns></returns>
		private EntrustBS CalculateBS(GroupOrderDirection settingDircet, bool isBuy)
		{
			// Forward: group A (isBuy true) buys and group B sells. Backward swaps the two, so
			// group A sells and group B buys.
			if (settingDircet == GroupOrderDirection.Forward)
			{
				if (isBuy)
				{
					return EntrustBS.Buying;
				}
				else
				{
					return EntrustBS.Selling;
				}
			}
			else
			{
				if (!isBuy)
				{
					return EntrustBS.Buying;
				}
				else
				{
					return EntrustBS.Selling;
				}
			}
		}

		/// <summary>
		/// 得到某一侧的方向
		/// </summary>
		/// <param name="settingDirection"></param>
		/// <param name="bsDirection"></param>
		/// <param name="isBuy"></param>
		/// <returns></returns>
		private Common.FutureDirections CalculateDirection(GroupOrderDirection settingDirection, FuturesOrderDirection bsDirection, bool isBuy)
		{
			// Takes the side by the same rule as CalculateBS and combines it with open or close: a
			// buying side opens long or closes a short today, and a selling side opens short or
			// closes a long today. Any value other than Open counts as a close. Example: Backward,
			// Open, isBuy false gives Open_Long.
			if (settingDirection == GroupOrderDirection.Forward)
			{
				if (isBuy)
				{
					if (bsDirection == FuturesOrderDirection.Open)
						return Common.FutureDirections.Open_Long;
					else return Common.FutureDirections.Close_Today_Short;
				}
				else
				{
					if (bsDirection == FuturesOrderDirection.Open)
						return Common.FutureDirections.Open_Short;
					else return Common.FutureDirections.Close_Today_Long;
				}

			}
			else
			{
				if (!isBuy)
				{
					if (bsDirection == FuturesOrderDirection.Open)
						return Common.FutureDirections.Open_Long;
					else return Common.FutureDirections.Close_Today_Short;
				}
				else
				{
					if (bsDirection == FuturesOrderDirection.Open)
						return Common.FutureDirections.Open_Short;
					else return Common.FutureDirections.Close_Today_Long;
				}
			}
		}

		private bool PriceOffsetAddOrMinus(EntrustBS a)
		{
			// True only for buying, so buy prices move up by the offset and sell prices move down.
			if (a == EntrustBS.Buying)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 记录价差画图点，选中时显示到图上
		/// </summary>
		/// <param name="q"></param>
		private void AddSpreadPoint(QuoteSnapshot q)
		{
			DateTime time;
			// DateTime.MinValue marks a snapshot that carries no time.
			if (q.DataTime == DateTime.MinValue)
			{
				time = DateTime.Now;
			}
			else
			{
				time = q.DataTime;
			}
			// Only points after 09:00 by snapshot time are recorded. A missing DataTime falls back
			// to the local clock.
			int hourMinute = time.Hour * 100 + time.Minute;
			// Example: 09:00 gives 900 and is skipped; 09:01 gives 901 and is kept.
			if (hourMinute > 900)
			{
				// Points store the forward spreads, whichever arbitrage direction is set.
				var info = new List<SpreadsInfo>
				{
					new SpreadsInfo { Name = OpenSpreadName, Value = ForwardOpenSpread, DateTime = time },
					new SpreadsInfo { Name = CloseSpreadName, Value = ForwardCloseSpread, DateTime = time }
				};
				lock (ChartData)
				{
					ChartData.Add(info);
				}
				// Drawing is handed to the container's event queue rather than done on the worker
				// thread.
				if (isSelected)
				{
					((CrossFutureArbitrage)Container).GetEventQueue().AddEvent(0, null, e => ShowChartPoint(info));
				}
			}
		}

		private void ShowChartPoint(List<SpreadsInfo> info)
		{
			try
			{
				// Checked again because the queued event runs later and the item may have been
				// deselected by then.
				if (isSelected)
				{
					var chart = ((CrossFutureArbitrage)Container).Chart;
					chart.Dispatcher.Invoke(() =>
					{
						((CrossFutureArbitrage)Container).Chart.AddPoint(info, MonitorStrategy.StrategyID);
					});
				}
			}
			catch
			{
				// Failures are only written to the console; the point stays in ChartData.
				Console.WriteLine(Localization.StringTable.TiVW2LJEJZ(4258));
			}
		}

		/// <summary>
		/// 距上次发单是否已超过发单间隔
		/// </summary>
		private bool IsEntrustCanSend(DateTime lastTime)
		{
			// Example: SubmitIntervalTime 500 and a last send 300 ms ago give false; at 500 ms or
			// more the result is true. A last time far in the past, such as DateTime's default,
			// passes.
			double interval = (DateTime.Now - lastTime).TotalMilliseconds;
			if (interval >= MonitorStrategy.SubmitIntervalTime)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 找到满足平仓条件的方案
		/// </summary>
		private SchemeItem GetMatchCloseOrder()
		{
			// Forward closes when the close spread has risen to a scheme's Basis; backward closes
			// when it has fallen to it. A scheme is skipped once EntrustedNum reaches TargetNum.
			// Example, forward: close bases 2, 4, 6 and a spread of 5 pick Basis 2.
			if (ArbitrageDirection == ArbitrageDirections.Forward)
			{
				foreach (var item in CloseSchemesInOrder)
				{
					var param = item.AutoTradeParams[1];
					if (ForwardCloseSpread >= param.Basis && param.EntrustedNum < param.TargetNum)
					{
						return item;
					}
				}
			}
			else
			{
				foreach (var item in CloseSchemesInOrder)
				{
					var param = item.AutoTradeParams[1];
					if (ForwardCloseSpread <= param.Basis && param.EntrustedNum < param.TargetNum)
					{
						return item;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// 找到满足建仓条件的方案
		/// </summary>
		private SchemeItem GetMatchOpenOrder()
		{
			// Forward builds when the open spread is at or below a Basis; backward builds when it
			// is at or above. Both directions compare ForwardOpenSpread. Example, forward: bases
			// 10, 8, 5 and a spread of 7 pick 10, then 8 once 10 has reached its target.
			if (ArbitrageDirection == ArbitrageDirections.Forward)
			{
				foreach (var item in BuildSchemesInOrder)
				{
					var param = item.AutoTradeParams[0];
					if (ForwardOpenSpread <= param.Basis && param.EntrustedNum < param.TargetNum)
					{
						return item;
					}
				}
			}
			else
			{
				foreach (var item in BuildSchemesInOrder)
				{
					var param = item.AutoTradeParams[0];
					if (ForwardOpenSpread >= param.Basis && param.EntrustedNum < param.TargetNum)
					{
						return item;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// 所有合约是否都已有最新价
		/// </summary>
		private bool IsAllPriceReady()
		{
			// An empty group passes. A zero last price anywhere fails, which also covers contracts
			// that have not been quoted yet.
			foreach (var f in AFutuElements.Values)
			{
				if (f.LastSnapShot.LastPrice == decimal.Zero)
				{
					return false;
				}
			}
			foreach (var f in BFutuElements.Values)
			{
				if (f.LastSnapShot.LastPrice == decimal.Zero)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 计算显示的价差
		/// </summary>
		public void SetSpreadOnShow()
		{
			// Open spread prices group A at the first offer and group B at the first bid; close
			// spread uses the opposite sides. The reverse spreads are the negated forward ones
			// with open and close swapped, so reverse open = −forward close and reverse close =
			// −forward open.
			ForwardOpenSpread = SnapUpdateSpreadV1(FutureHandicap.FIVE_BUY, FutureHandicap.FIVE_OFR);
			ForwardCloseSpread = SnapUpdateSpreadV1(FutureHandicap.FIVE_OFR, FutureHandicap.FIVE_BUY);
			ForwarLastSpread = SnapUpdateSpreadV1(FutureHandicap.final_price, FutureHandicap.final_price);
			ReverseOpenSpread = -ForwardCloseSpread;
			ReverseCloseSpread = -ForwardOpenSpread;
		}

		private void UpdateSpreadAndSetSpread(QuoteSnapshot q)
		{
			// Snapshots whose ProdCode is not a CodeMap key are ignored. The mapped portfolio code
			// keys the elements and all four port maps, and a code present in both groups updates
			// both.
			if (CodeMap.ContainsKey(q.ProdCode))
			{
				if (AFutuElements.ContainsKey(CodeMap[q.ProdCode]))
				{
					QuoteSnapshot.CopyTo(AFutuElements[CodeMap[q.ProdCode]].LastSnapShot, q);
				}
				if (BFutuElements.ContainsKey(CodeMap[q.ProdCode]))
				{
					QuoteSnapshot.CopyTo(BFutuElements[CodeMap[q.ProdCode]].LastSnapShot, q);
				}

				UpdateDetailInfo(BuildDetail.APortDetail, q);
				UpdateDetailInfo(BuildDetail.BPortDetail, q);

				UpdateDetailInfo(CloseDetail.APortDetail, q);
				UpdateDetailInfo(CloseDetail.BPortDetail, q);
			}
		}

		/// <summary>
		/// 主动获取最新的快照，若使用主动推送的方式可以不用执行本方法
		/// </summary>
		public void GetLastSnap()
		{
			// Pulls one quote per subscribed code instead of waiting for pushes, and updates the
			// same element snapshots and port maps as the worker does. It iterates over a copy of
			// the keys.
			var codes = CodeMap.Keys.ToList();
			foreach (var code in codes)
			{
                // Stops at the first code without a quote, which leaves later codes stale.
                var q = QuaberixContext.QuoteAdapter.GetKeyboradWizard(code, 20).FirstOrDefault();
				if (q == null)
				{
					((CrossFutureArbitrage)Container).LogRegion.AddLog(Localization.StringTable.TiVW2LJEJZ(966) + MonitorStrategy.Name + Localization.StringTable.TiVW2LJEJZ(978) + code + "行情断开！请重新登录", HSLogLevel.Error);
					break;
				}

				if (AFutuElements.ContainsKey(CodeMap[code]))
				{
					QuoteSnapshot.CopyTo(AFutuElements[CodeMap[code]].LastSnapShot, q);
				}

				if (BFutuElements.ContainsKey(CodeMap[code]))
				{
					QuoteSnapshot.CopyTo(BFutuElements[CodeMap[code]].LastSnapShot, q);
				}

				UpdateDetailInfo(BuildDetail.APortDetail, q);
				UpdateDetailInfo(BuildDetail.BPortDetail, q);

				UpdateDetailInfo(CloseDetail.APortDetail, q);
				UpdateDetailInfo(CloseDetail.BPortDetail, q);
			}
		}

		/// <summary>
		/// 更新细节显示框内容
		/// </summary>
		/// <param name="q"></param>
		private void UpdateDetailInfo(Dictionary<string, PortInfo> dict, QuoteSnapshot q)
		{
			// Group A and B elements take the side of the book they will hit: offers for buy-type
			// directions and bids for sell-type ones. An empty side gives an amount of zero.
			if (dict.ContainsKey(CodeMap[q.ProdCode]))
			{
				// Requires q.ProdCode to be a CodeMap key, since the indexer throws otherwise. The
				// first-level amount is cast to int.
				dict[CodeMap[q.ProdCode]].LastPrice = q.LastPrice.ToDouble();
				if (dict[CodeMap[q.ProdCode]].EntrustDirection == Common.FutureDirections.Open_Long
					|| dict[CodeMap[q.ProdCode]].EntrustDirection == Common.FutureDirections.Close_Today_Short
					)
				{
					dict[CodeMap[q.ProdCode]].HandicapAmount = q.OfferInfos.Count > 0 ? (int)q.OfferInfos[0].Amount : 0;
				}
				else
				{
					dict[CodeMap[q.ProdCode]].HandicapAmount = q.BidInfos.Count > 0 ? (int)q.BidInfos[0].Amount : 0;
				}
			}
		}

		/// <summary>
		/// 按A、B两组各自的盘口计算价差
		/// </summary>
		/// <returns></returns>
		private double SnapUpdateSpreadV1(FutureHandicap a, FutureHandicap b)
		{
			// Spread = Σ_A(price × Amount × Multiplier) / A divider − Σ_B(same) / B divider.
			// Example: one A contract at 3500 and one B contract at 3450, each with Amount 1,
			// Multiplier 10 and divider 10, give 3500 − 3450 = 50.
			double spread1 = 0;
			double tempB;
			foreach (var f in AFutuElements.Values)
			{
				spread1 += (ComputePriceByHandicap(f, a));
			}
			// A divider of zero gives an infinite or NaN spread rather than an exception, because
			// this is double division.
			spread1 /= MonitorStrategy.PortA.BasisDivider;

			tempB = 0;
			foreach (var f in BFutuElements.Values)
			{
				tempB += (ComputePriceByHandicap(f, b));
			}
			tempB /= MonitorStrategy.PortB.BasisDivider;

			return spread1 - tempB;
		}

		/// <summary>
		/// 通过盘口计算合约按数量和乘数加权后的价格
		/// </summary>
		/// <param name="element"></param>
		/// <param name="hand"></param>
		/// <returns></returns>
		private double ComputePriceByHandicap(FutuElement element, FutureHandicap hand)
		{
			// Example: price 3500, Amount 2 and Multiplier 10 give 70000.
			double p1 = ComputeFutureInfoPriceByHandicap(element.LastSnapShot, hand);
			var tempC = p1 * element.Futu.Amount * element.Futu.Multiplier;
			return tempC;
		}

		/// <summary>
		/// 通过盘口信息以及盘口方向计算一个合约的价格
		/// </summary>
		/// <param name="s"></param>
		/// <param name="hand"></param>
		/// <returns></returns>
		private double ComputeFutureInfoPriceByHandicap(QuoteSnapshot s, FutureHandicap hand)
		{
			// The last price is the fallback. FIVE_OFR reads the first bid and FIVE_BUY the first
			// offer, each only if that side has a level with a positive price; any other handicap
			// returns the last price.
			double p1 = (double)s.LastPrice;
			switch (hand)
			{
				case FutureHandicap.final_price:
					p1 = (double)s.LastPrice;
					break;
				case FutureHandicap.FIVE_OFR:
					if (s.BidInfos.Count > 0)
					{
						var temppp = (double)s.BidInfos[0].Price;
						if (temppp > 0)
							p1 = temppp;
					}
					break;
				case FutureHandicap.FIVE_BUY:
					if (s.OfferInfos.Count > 0)
					{
						var tempcc = (double)s.OfferInfos[0].Price;
						if (tempcc > 0)
							p1 = tempcc;
					}

					break;
			}
			return p1;
		}

		/// <summary>
		/// 得到一个合约的行情价格，只计算正向
		/// </summary>
		/// <returns></returns>
		private double ComputeFutureInfoPriceByHandicap(QuoteSnapshot s, FutureHandicap hand, ArbitrageDirections ArbitrageDirection)
		{
			// Returns 0 for any direction other than Forward and for handicaps outside the three
			// cases. Unlike the other overload it reads the first level directly with no
			// last-price fallback, so an empty side throws.
			double p1 = 0;
			if (ArbitrageDirection == ArbitrageDirections.Forward)
			{
				switch (hand)
				{
					case FutureHandicap.final_price:
						p1 = (double)s.LastPrice;
						break;
					case FutureHandicap.FIVE_OFR:
						p1 = (double)s.BidInfos[0].Price;
						break;
					case FutureHandicap.FIVE_BUY:
						p1 = (double)s.OfferInfos[0].Price;
						break;
				}
			}

			return p1;

		}

		/// <summary>
		/// 保存策略运行中新产生的数据
		/// </summary>
		public void Save()
		{
			try
			{
				// A null list is replaced with an empty one, and nothing is saved.
				if (ChartData == null)
				{
					ChartData = new List<List<SpreadsInfo>>();
					return;
				}
				lock (ChartData)
				{
					// With no known sessions nothing is saved, so data stored earlier stays as it
					// was.
					if (TradeSections == null || TradeSections.Count == 0 || ChartData == null)
					{
						return;
					}
					// Stored under the SP account's ID, a fixed category, and a key made of a
					// prefix and the strategy ID; LoadData reads the same keys.
					SELLAFENContext.EntrustData.Save(((CrossFutureArbitrage)Container).GetAccount(OptionGroupAccountType.SP).AccountID, Localization.StringTable.TiVW2LJEJZ(684), Localization.StringTable.TiVW2LJEJZ(1016) + MonitorStrategy.StrategyID, ChartData);
				}
			}
			catch (Exception ex)
			{
				SELLAFENUserContext.Logger.LogException(ex);
			}
		}

		public void LoadData()
		{
			// Loads only when ChartData is empty, so points already collected in memory are not
			// replaced by stored ones.
			if (ChartData == null || ChartData.Count == 0)
			{
				// Reads the same account, category and strategy key that Save writes.
				var ls = SELLAFENContext.EntrustData.Load<List<List<SpreadsInfo>>>(((CrossFutureArbitrage)Container).GetAccount(OptionGroupAccountType.SP).AccountID, Localization.StringTable.TiVW2LJEJZ(684), Localization.StringTable.TiVW2LJEJZ(1016) + MonitorStrategy.StrategyID);
				if (ls != null)
				{
					// Only stored points after the current session start are kept. Each point list
					// must be non-empty, since t[0] is read.
					ChartData = ls.Where(t => t[0].DateTime > NowStartTime).ToList();
				}

			}
		}

		public override void SetContainer(IContainer container)
		{
			// base.SetContainer runs first, because the casts that follow read Container.
			base.SetContainer(container);
			OrderManager = ((CrossFutureArbitrage)Container).OrderManagerRegion;
			// OrderManager is only available once the container is set. Automatic and manual
			// entrusts depend on it.
			if (ChartData.Count == 0)
			{
				// ChartData is created in the constructor, so it is not null here.
				LoadData();
			}
		}

		public void UpdateResponse(QueryResponse response)
		{
			// A response of any other type makes this cast throw before the handler's try block.
			ArbitrageHelper_OnArbitrageResponse((FutureEntrustQueryResponse)response);
		}
    }
}
