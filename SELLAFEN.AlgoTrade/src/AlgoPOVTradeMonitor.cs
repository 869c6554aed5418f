/*
 * Runs a participation-of-volume trading algorithm on top of the step-timer monitor. Init copies
 * the POV setting into an AlgorithmSetting, creates one monitor item per security, builds the list
 * of trigger times and schedules ProcessSingle on the shared timer. Each ProcessSingle run sizes
 * every item's order as a share of the market volume traded since the previous run, using the
 * cumulative totals kept in lastTotalAmounts, places orders and then schedules itself for the next
 * trigger time. RecordStartTotalAmounts, scheduled at the begin time, records the first totals.
 * SuspendToRuning and ModifyParam rebuild the trigger times after a pause or a parameter change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Amib.Threading;
using SELLAFEN.DataCenter;
using QUABERIX.Common.Models;
using TORREBEX.Log;
using QUABERIX.Core;

namespace SELLAFEN.AlgoTrade
{
	public class AlgoPOVTradeMonitor : AlgoStepTimerTradeMonitor
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private AlgoPovSetting tradeSetting;

		/// <summary>
		/// Holds the cumulative snapshot TotalAmount for each stock code as of the last reading.
		/// Each slice's volume is the difference from this value.
		/// </summary>
		private Dictionary<string, long> lastTotalAmounts;

		public AlgoPovSetting TradeSetting
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return tradeSetting;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				tradeSetting = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Init(AlgoSettingBase algoSetting, IList<AlgoSecuritiesDetail> details)
		{
			try
			{
				TradeSetting = (AlgoPovSetting)algoSetting;
				lastTotalAmounts = new Dictionary<string, long>();
				InitAlgorithmSetting();
				InitMonitorItems(details);
				InitTriggerTime();
				CorrectSliceIndex();
				// If the corrected slice index is already at the last trigger time, nothing is
				// scheduled and the algorithm and every item are marked 完成. For example, with 3
				// trigger times and SliceIndex 2, 2 + 1 >= 3.
				if (TradeSetings.SliceIndex + 1 >= TrigerTimes.Count)
				{
					TradeSetings.TradeStatus = AlgoTradeStatus.完成;
					foreach (KeyValuePair<string, AlgoPortfolioMonitorItem> monitorItem in MonitorItems)
					{
						monitorItem.Value.TradeStatus = AlgoTradeStatus.完成;
					}
				}
				else
				{
					try
					{
						if (CanOrder())
						{
							SELLAFENUserContext.Logger.LogDebug(string.Format("当前时间：{0}， 已启动算法委托", DateTime.Now), null);
							// The first ProcessSingle runs at the trigger time that
							// CorrectSliceIndex selected. Later runs are chained from inside
							// ProcessSingle.
							SELLAFENContext.Timer.AddAction(TrigerTimes[TradeSetings.SliceIndex], ProcessSingle, ID + "_单步", null);
							foreach (KeyValuePair<string, AlgoPortfolioMonitorItem> monitorItem in MonitorItems)
							{
								monitorItem.Value.CompareObject.StartOrEndTimeSpan(true);
							}
						}
						else
						{
							base.log.AddLog(string.Format("当前时间：{0}， 开始委托时间大于结束时间，算法委托未启动", DateTime.Now), HSLogLevel.DEBUG);
						}
					}
					catch
					{
						base.log.AddLog(string.Format("当前时间：{0}， 开始委托时间大于结束时间，算法委托未启动", DateTime.Now), HSLogLevel.DEBUG);
					}
				}
			}
			catch (Exception ex)
			{
				SELLAFENUserContext.Logger.LogError("AlgoPOVTradeMonitor_Init:" + ex.ToString(), null);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void InitTriggerTime()
		{
			TrigerTimes = new List<DateTime>();
			// The index starts at -1 and is set by CorrectSliceIndex before any use.
			TradeSetings.SliceIndex = -1;
			DateTime dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, TradeSetings.TriggerBeginTime.Hour, TradeSetings.TriggerBeginTime.Minute, 0);
			// The begin time itself is never a trigger. It only records the starting totals, and
			// only if it has not passed yet. If it has passed, the first ProcessSingle records the
			// totals and places no volume-based order.
			if (dateTime >= DateTime.Now)
			{
				SELLAFENContext.Timer.AddAction(dateTime, RecordStartTotalAmounts, ID + "_单步", null);
			}
			// Trigger times run from one step after the begin time up to and including the end
			// time. For example, a 09:30 begin with a 300-second step gives 09:35, 09:40 and so
			// on, each step added through Utility.AddTradeSeconds.
			dateTime = Utility.AddTradeSeconds(dateTime, TradeSetings.Step);
			while (dateTime <= TradeSetings.TriggerEndTime)
			{
				TrigerTimes.Add(dateTime);
				dateTime = Utility.AddTradeSeconds(dateTime, TradeSetings.Step);
			}
			// This replaces the count that InitAlgorithmSetting estimated with the number of times
			// actually generated.
			TradeSetings.SliceCount = TrigerTimes.Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ProcessSingle()
		{
			try
			{
				// The index is corrected first so that GetNextTriggerTime and the orders use the
				// slice for the current time.
				CorrectSliceIndex();
				TotalWithdraw();
				// When ordering is not allowed, the method returns without rescheduling, so the
				// timer chain ends here.
				if (!CanOrder())
				{
					return;
				}
				foreach (KeyValuePair<string, AlgoPortfolioMonitorItem> monitorItem in MonitorItems)
				{
					monitorItem.Value.CompareObject.StartOrEndTimeSpan(true);
				}
				DateTime? nextTriggerTime = GetNextTriggerTime();
				CalculateStepAmount();
				AutoOrder(nextTriggerTime);
				// With no next trigger time, nothing is rescheduled and every item is marked 完成.
				if (nextTriggerTime.HasValue)
				{
					SELLAFENContext.Timer.AddAction(nextTriggerTime.Value, ProcessSingle, ID + "_单步", null);
					return;
				}

				foreach (KeyValuePair<string, AlgoPortfolioMonitorItem> monitorItem in MonitorItems)
				{
					monitorItem.Value.TradeStatus = AlgoTradeStatus.完成;
				}
			}
			catch (Exception ex)
			{
				base.log.AddLog($"算法ID：{ID}（第{TradeSetings.SliceIndex}次启动）, 启动算法委托时出错", HSLogLevel.DEBUG);
				SELLAFENUserContext.Logger.LogError(ex.ToString(), null);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool CanOrder()
		{
			if (!base.CanOrder())
			{
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void CalculateStepAmount()
		{
			// A participation rate of 10 becomes 0.1.
			double participationRate = TradeSetting.ParticipationRate / 100.0;
			foreach (AlgoPortfolioMonitorItem value in MonitorItems.Values)
			{
				QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(value.StockCode, value.StockMarket);
				if (snapshot == null)
				{
					value.StepAmount = 0;
					continue;
				}
				double stepAmount = 0.0;
				// Only a stock with a previous reading gets a new StepAmount. On its first reading
				// the stock only records the total and keeps its old StepAmount.
				if (lastTotalAmounts.ContainsKey(value.StockCode))
				{
					// For example, a total that grows from 50,000 to 51,200 gives 1,200 × 0.1 ×
					// 100 = 12,000.
					double volumeAmount = ((long)snapshot.TotalAmount - lastTotalAmounts[value.StockCode]) * participationRate * 100.0;
					// The per-cycle limit caps the amount only when it is positive. With a limit
					// of 10,000, the 12,000 becomes 10,000, and with a limit of 0 it stays 12,000.
					stepAmount = ((!(volumeAmount > TradeSetting.UnitCycleCommissionAmountLimit) || TradeSetting.UnitCycleCommissionAmountLimit <= 0) ? volumeAmount : TradeSetting.UnitCycleCommissionAmountLimit);
					// The amount never exceeds what is left to trade. With RemainAmount 8,000, the
					// 10,000 becomes 8,000.
					if (stepAmount > value.RemainAmount)
					{
						stepAmount = value.RemainAmount;
					}
					SELLAFENUserContext.Logger.LogDebug($"算法ID：{ID},股票代码{value.StockCode}, 第{TradeSetings.SliceIndex}次启动（共{TradeSetings.SliceCount}次）当前：{snapshot.TotalAmount}," +
						$"上次{lastTotalAmounts[value.StockCode]}", null);
					value.StepAmount = Utility.Round(stepAmount, TradeSetting.RoundingMethod, 100);
				}
				// The current total becomes the baseline for the next slice, whether or not an
				// amount was computed.
				if (!lastTotalAmounts.ContainsKey(value.StockCode))
				{
					lastTotalAmounts.Add(value.StockCode, (long)snapshot.TotalAmount);
				}
				else
				{
					lastTotalAmounts[value.StockCode] = (long)snapshot.TotalAmount;
				}
				SELLAFENUserContext.Logger.LogDebug($"算法ID：{ID} 股票{value.StockName}计算委托量，时间：{DateTime.Now} 第{TradeSetings.SliceIndex}次启动（共{TradeSetings.SliceCount}次），" +
					$"下单量{value.StepAmount}，待成交量{value.RemainAmount}", null);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override DateTime? GetNextTriggerTime()
		{
			// Returns null once the index reaches the slice count. Otherwise it returns the
			// trigger time at the current index, which becomes the next run of ProcessSingle.
			if (TradeSetings.SliceIndex >= TradeSetings.SliceCount)
			{
				return null;
			}
			return TrigerTimes[TradeSetings.SliceIndex];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override double? GetEntrustPrice(AlgoPortfolioMonitorItem item, out double? limitPrice)
		{
			double? entrustPrice = base.GetEntrustPrice(item, out limitPrice);
			// When the base price is null, this returns null without checking the limit.
			if (!entrustPrice.HasValue)
			{
				return null;
			}
			limitPrice = GetLimitPrice(QuoteHelper.GetSnapshot(item.StockCode, item.StockMarket), TradeSetting.RelativeLimitPrice, TradeSetting.LimitForm, TradeSetting.LimitAmount, TradeSetting.LimitPrice);
			if (!limitPrice.HasValue)
			{
				return entrustPrice;
			}
			// With a non-zero EntrustBS, the price is kept only if the limit is at or below it.
			// With a zero EntrustBS, it is kept only if the limit is at or above it. Otherwise the
			// result is null. For example, with a limit of 10.00 and a price of 10.05, the price
			// is kept only for the non-zero side.
			entrustPrice = ((TradeSetings.EntrustBS != 0) ? ((limitPrice <= entrustPrice) ? entrustPrice : null) : ((limitPrice >= entrustPrice) ? entrustPrice : null));
			
			return entrustPrice;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override int GetEntrustAmount(int amount, AlgoPortfolioMonitorItem monitorItem = null)
		{
			if (monitorItem == null)
			{
				throw new Exception("设置POV单的当前这次委托下的委买、委卖量的代码参数未传进来！");
			}
			// For any handicap other than the two 三档 types, the incoming amount is ignored. The
			// item's StepAmount is rounded, capped by the positive per-cycle limit and rounded
			// again.
			if ((TradeSetting.Handicap != CommissionType.买三档成交额的1 && TradeSetting.Handicap != CommissionType.卖三档成交额的1) || TradeSetting.Handicap == CommissionType.双向盘口成交额)
			{
				int stepAmount = Utility.Round(monitorItem.StepAmount, TradeSetting.RoundingMethod, 100);
				stepAmount = ((stepAmount > TradeSetting.UnitCycleCommissionAmountLimit && TradeSetting.UnitCycleCommissionAmountLimit > 0) ? TradeSetting.UnitCycleCommissionAmountLimit : stepAmount);
				stepAmount = Utility.Round(stepAmount, TradeSetting.RoundingMethod, 100);
				return stepAmount;
			}
			int handicapAmount = (int)ArbitrageHelper.GetTotalHandicapAmout(TradeSetting.Handicap, QuoteHelper.GetSnapshot(monitorItem.StockCode, monitorItem.StockMarket), monitorItem.EntrustBS);
			QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(monitorItem.StockCode, monitorItem.StockMarket);
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("{买盘}");
			foreach (BidOfferInfo bidInfo in snapshot.BidInfos)
			{
				stringBuilder.Append("--" + bidInfo.Amount);
			}
			stringBuilder.Append("--{卖盘}");
			foreach (BidOfferInfo offerInfo in snapshot.OfferInfos)
			{
				stringBuilder.Append("--" + offerInfo.Amount);
			}
			SELLAFENUserContext.Logger.LogDebug($"算法ID：{ID},股票代码{monitorItem.StockCode},  第{TradeSetings.SliceIndex}次启动（共{TradeSetings.SliceCount}次），" +
				$"委买委卖量是{stringBuilder}", null);
			// The ratio is cast to int before the multiplication and the division truncates. For
			// example, ratio 20 with a handicap amount of 30,000 gives 6,000, so an amount of
			// 8,000 becomes 6,000.
			int cappedAmount = Math.Min(amount, (int)TradeSetting.HandicapRatioLimit * handicapAmount / 100);
			cappedAmount = Utility.Round(cappedAmount, TradeSetting.RoundingMethod, 100);
			return base.GetEntrustAmount(cappedAmount, monitorItem);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitAlgorithmSetting()
		{
			TradeSetings = new AlgorithmSetting();
			// Begin and end are today's date at the configured hour and minute, and seconds are
			// dropped.
			TradeSetings.TriggerBeginTime = DateTime.Now.Date.AddHours(TradeSetting.StartTime.Hour).AddMinutes(TradeSetting.StartTime.Minute);
			TradeSetings.TriggerEndTime = DateTime.Now.Date.AddHours(TradeSetting.EndTime.Hour).AddMinutes(TradeSetting.EndTime.Minute);
			TradeSetings.ContineOrderStep = TradeSetting.ContinuousCommissionTime;
			TradeSetings.AlgorithmicType = AlgorithmicType.POV算法;
			// TransactionStatus true means buy and false means sell.
			TradeSetings.EntrustBS = (TradeSetting.TransactionStatus ? EntrustBS.Buy : EntrustBS.Sell);
			TradeSetings.Handicap = TradeSetting.Handicap;
			TradeSetings.NeedStop = false;
			TradeSetings.Offset = TradeSetting.OffsetAmount;
			TradeSetings.Step = Utility.GetSliceSetp(TradeSetting.TimeStep);
			// This is a first estimate. InitTriggerTime replaces it with the real count of trigger
			// times.
			TradeSetings.SliceCount = Utility.GetSliceCount(TradeSetings.TriggerBeginTime, TradeSetings.TriggerEndTime, TradeSetings.Step);
			TradeSetings.WithdrawSpan = TradeSetting.WithdrawalTime;
			TradeSetings.TradeStatus = AlgoTradeStatus.准备;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitMonitorItems(IList<AlgoSecuritiesDetail> details)
		{
			// Without an AlgorithmSetting, the method returns and MonitorItems is left as it was.
			if (TradeSetings == null)
			{
				return;
			}
			MonitorItems = new Dictionary<string, AlgoPortfolioMonitorItem>();
			foreach (AlgoSecuritiesDetail item in details)
			{
				AlgoPortfolioMonitorItem algoPortfolioMonitorItem = new AlgoPortfolioMonitorItem();
				algoPortfolioMonitorItem.AlgorithmicType = AlgorithmicType.POV算法;
				algoPortfolioMonitorItem.EndTime = TradeSetings.TriggerEndTime;
				algoPortfolioMonitorItem.StarteTime = TradeSetings.TriggerBeginTime;
				algoPortfolioMonitorItem.StockCode = item.StockCode;
				algoPortfolioMonitorItem.StockMarket = item.MarketCode;
				algoPortfolioMonitorItem.StockName = item.StockName;
				algoPortfolioMonitorItem.TargetAmount = item.AimAmount;
				algoPortfolioMonitorItem.ID = ((ID != null) ? ID : "");
				algoPortfolioMonitorItem.EntrustBS = TradeSetings.EntrustBS;
				// Each item starts with its whole target amount still to trade.
				algoPortfolioMonitorItem.RemainAmount = item.AimAmount;
				algoPortfolioMonitorItem.TradeStatus = AlgoTradeStatus.准备;
				algoPortfolioMonitorItem.SetCompareObject(TradeSetting.CompRef, AlgorithmicType.POV算法);
				// Items are keyed by stock code, so a code that appears twice makes Add throw.
				MonitorItems.Add(algoPortfolioMonitorItem.StockCode, algoPortfolioMonitorItem);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void SuspendToRuning()
		{
			switch (TradeSetting.ProcessAfterRestart)
			{
			case ProcessType.照常进行:
				// 照常进行 keeps the schedule and only moves the index to the current time.
				CorrectSliceIndex();
				break;
			case ProcessType.暂停相同时间:
			{
				int pauseSeconds = 0;
				int suspendedSeconds;
				// The pause counts as zero when no suspend time was recorded or trading has not
				// begun. A suspend time before the begin time is counted from the begin time.
				if (!TradeSetings.LastSuspendTime.HasValue || DateTime.Now < TradeSetings.TriggerBeginTime)
				{
					suspendedSeconds = 0;
				}
				else
				{
					if (TradeSetings.LastSuspendTime < TradeSetings.TriggerBeginTime)
					{
						TradeSetings.LastSuspendTime = TradeSetings.TriggerBeginTime;
					}
					suspendedSeconds = Utility.GetSeconds(TradeSetings.LastSuspendTime.Value, DateTime.Now);
				}
				pauseSeconds = suspendedSeconds;
				// The end time and every remaining trigger time move later by the pause. For
				// example, a suspend at 10:00 and a resume at 10:05 shift each by 300 seconds.
				TradeSetings.TriggerEndTime = Utility.AddTradeSeconds(TradeSetings.TriggerEndTime, pauseSeconds);
				for (int i = TradeSetings.SliceIndex; i < TradeSetings.SliceCount; i++)
				{
					TrigerTimes[i] = Utility.AddTradeSeconds(TrigerTimes[i], pauseSeconds);
				}
				// The loop runs backwards so that RemoveAt does not shift indexes it has yet to
				// visit. It removes the times for which Utility.IsTradeTime returns null.
				for (int index = TradeSetings.SliceCount - 1; index >= 0; index--)
				{
					if (!Utility.IsTradeTime(TrigerTimes[index]).HasValue)
					{
						TrigerTimes.RemoveAt(index);
					}
				}
				// The end time becomes the last trigger time that remains.
				TradeSetings.TriggerEndTime = TrigerTimes.Last();
				TradeSetings.SliceCount = TrigerTimes.Count;
				CorrectSliceIndex();
				break;
			}
			}
			// Both cases go through OrderAfterSuspend before the next ProcessSingle is scheduled.
			OrderAfterSuspend();
			try
			{
				if (CanOrder())
				{
					log.AddLog($"算法ID,{ID} 该算法在众多算法中被重新启动，可能是由于刚刚启动交易，也可能是暂定后重新启动，本次启动要执行的时间点是{TrigerTimes[TradeSetings.SliceIndex]}", HSLogLevel.INFO);
					SELLAFENContext.Timer.AddAction(TrigerTimes[TradeSetings.SliceIndex], ProcessSingle, ID + "_单步", null);
				}
				else
				{
					log.AddLog(string.Format("当前时间：{0}， 开始委托时间大于结束时间，算法委托未启动", DateTime.Now), HSLogLevel.DEBUG);
				}
			}
			catch
			{
				log.AddLog(string.Format("当前时间：{0}， 开始委托时间大于结束时间，算法委托未启动", DateTime.Now), HSLogLevel.DEBUG);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ModifyParam(AlgoSettingBase algoSetting, string stockcode, AlgoTradeMonitor tradeMonitor = null)
		{
			try
			{
				// The base handler runs first. The old AlgorithmSetting is read from the given
				// monitor, or from this one, before it is replaced.
				base.ModifyParam(algoSetting, stockcode, tradeMonitor);
				tradeMonitor = ((tradeMonitor == null) ? this : tradeMonitor);
				AlgorithmSetting tradeSetings = tradeMonitor.TradeSetings;
				TradeSetting = (AlgoPovSetting)algoSetting;
				TradeSetings = new AlgorithmSetting();
				TradeSetings.TriggerEndTime = DateTime.Now.Date.AddHours(TradeSetting.EndTime.Hour).AddMinutes(TradeSetting.EndTime.Minute);
				TradeSetings.ContineOrderStep = TradeSetting.ContinuousCommissionTime;
				TradeSetings.AlgorithmicType = AlgorithmicType.POV算法;
				TradeSetings.EntrustBS = (TradeSetting.TransactionStatus ? EntrustBS.Buy : EntrustBS.Sell);
				TradeSetings.Handicap = TradeSetting.Handicap;
				TradeSetings.NeedStop = false;
				TradeSetings.Offset = TradeSetting.OffsetAmount;
				TradeSetings.Step = Utility.GetSliceSetp(TradeSetting.TimeStep);
				TradeSetings.SliceCount = Utility.GetSliceCount(TradeSetings.TriggerBeginTime, TradeSetings.TriggerEndTime, TradeSetings.Step);
				TradeSetings.WithdrawSpan = TradeSetting.WithdrawalTime;
				// After a change the algorithm is left in 暂停 state.
				TradeSetings.TradeStatus = AlgoTradeStatus.暂停;
				// Only the slices already reached are kept. For example, SliceIndex 4 keeps the
				// first 4 trigger times, and ModifyTriggerTime then appends the new ones.
				TrigerTimes = ((AlgoStepTimerTradeMonitor)tradeMonitor).TrigerTimes.GetRange(0, tradeSetings.SliceIndex).ToList();
				ModifyTriggerTime();
				CorrectSliceIndex();
				foreach (AlgoPortfolioMonitorItem monitorItem in MonitorItems.Values)
				{
					monitorItem.EndTime = TradeSetings.TriggerEndTime;
					monitorItem.ID = ID.ToString();
					monitorItem.CompareObject.RefType = algoSetting.CompRef;
					monitorItem.TradeStatus = AlgoTradeStatus.暂停;
					monitorItem.StarteTime = TradeSetings.TriggerBeginTime;
					monitorItem.EndTime = TradeSetings.TriggerEndTime;
					foreach (AlgoEntrustInfo item in monitorItem.EntrusDetail)
					{
						// Entrusts still in 准备 or 暂停 become 暂停前暂停. Every entrust then gets a new
						// stop time from the rebuilt trigger list.
						if (item.Status == AlgoTradeStatus.准备 || item.Status == AlgoTradeStatus.暂停)
						{
							item.Status = AlgoTradeStatus.暂停前暂停;
						}
						GetEntrustInfoStopTime(item);
					}
				}
				CloneResponse(tradeMonitor);
			}
			catch (Exception ex)
			{
				SELLAFENUserContext.Logger.LogError(ex.ToString(), null);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void ModifyTriggerTime()
		{
			TradeSetings.SliceIndex = -1;
			TradeSetings.TriggerBeginTime = DateTime.Now.Date.AddHours(TradeSetting.StartTime.Hour).AddMinutes(TradeSetting.StartTime.Minute);
			TradeSetings.TriggerEndTime = DateTime.Now.Date.AddHours(TradeSetting.EndTime.Hour).AddMinutes(TradeSetting.EndTime.Minute);
			DateTime dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, TradeSetings.TriggerBeginTime.Hour, TradeSetings.TriggerBeginTime.Minute, 0);
			int sliceIndex = 0;
			// The grid starts one step after the begin time, the same as in InitTriggerTime.
			dateTime = Utility.AddTradeSeconds(dateTime, TradeSetings.Step * (sliceIndex + 1));
			while (dateTime <= TradeSetings.TriggerEndTime)
			{
				// Only times after the last kept time are appended. For example, with times kept
				// through 10:00, a 09:30 begin and a 300-second step, 09:35 to 10:00 are skipped
				// and 10:05 is added.
				if (TrigerTimes.Count == 0 || dateTime > TrigerTimes.Last())
				{
					TrigerTimes.Add(dateTime);
				}
				dateTime = Utility.AddTradeSeconds(dateTime, TradeSetings.Step);
			}
			TradeSetings.SliceCount = TrigerTimes.Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void GetEntrustInfoStopTime(AlgoEntrustInfo entrustInfo)
		{
			// The stop time is the trigger time of the slice that follows the entrust's slice. If
			// the entrust is in the last slice, the stop time is the last trigger time plus one
			// step. If it is one slice past the end, the stop time is the last trigger time plus
			// two steps. Any other slice goes to the base rule. For example, with SliceCount 10,
			// slice 9 stops at the last time plus one step.
			if (entrustInfo.SliceIndex + 1 < TradeSetings.SliceCount)
			{
				// StopTime is taken from the entrust's own slice.
				entrustInfo.StopTime = TrigerTimes[entrustInfo.SliceIndex + 1];
			}
			else if (entrustInfo.SliceIndex + 1 == TradeSetings.SliceCount)
			{
				entrustInfo.StopTime = Utility.AddTradeSeconds(TrigerTimes.Last(), TradeSetings.Step);
			}
			else if (entrustInfo.SliceIndex + 1 == TradeSetings.SliceCount + 1)
			{
				entrustInfo.StopTime = Utility.AddTradeSeconds(TrigerTimes.Last(), TradeSetings.Step * 2);
			}
			else
			{
				base.GetEntrustInfoStopTime(entrustInfo);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AlgoPOVTradeMonitor()
		{
			// The dictionary exists before Init runs. Init then replaces it with an empty one.
			lastTotalAmounts = new Dictionary<string, long>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RecordStartTotalAmounts()
		{
			foreach (KeyValuePair<string, AlgoPortfolioMonitorItem> monitorItem in MonitorItems)
			{
				// Dictionary.Add throws on a code that is already present, so this has to run
				// before CalculateStepAmount first records that stock.
				lastTotalAmounts.Add(monitorItem.Value.StockCode, (long)QuoteHelper.GetSnapshot(monitorItem.Value.StockCode, monitorItem.Value.StockMarket).TotalAmount);
			}
		}
	}
}
