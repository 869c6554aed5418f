/*
 * Tracks abnormal-trading risk for one stock across the trading day by passing market and account
 * data to nine rule objects and reporting what they find. UpdateSnapshot works out the phase from
 * each quote snapshot and stores it in TradeStatusIndex. UpdateEntrustInfos, UpdateDealInfos and
 * CheckEntrustRisk read that index to choose which rules to feed and check, so until a snapshot
 * arrives only the monitor-pool rule is ever checked. When a rule triggers, OnSaveRiskTrigger
 * builds one record per key of the rule's ParamDict and sends them through the user's API without
 * blocking, and OnAbnormalBehaviorRisk carries the result to subscribers. CheckEntrustRisk is the
 * pre-trade path: it only asks the rules whether a proposed order would trigger and returns the
 * first hit. AbnormalBehaviorRiskBase holds the state every rule shares, including the
 * HasTriggered flag this class uses to hold back repeat alerts.
 */
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Per-stock risk state: routes quote snapshots, order and fill updates to one rule object per
    /// trading phase, records each triggered rule and raises OnAbnormalBehaviorRisk. StockCode and
    /// ExchangeType must be set before the first update, since every check and saved record uses
    /// them.
    /// </summary>
    public class AbnormalBehaviorInfo
    {
        /// <summary>
        /// Raised synchronously on the thread that called the update method, right after the save
        /// for the same rule has been started. A handler that throws propagates out of that update
        /// call and skips every check after it in that call. CheckEntrustRisk never raises it.
        /// </summary>
        public event AbnormalBehaviorDelegate OnAbnormalBehaviorRisk;
        /// <summary>
        /// Handlers receive a message that wraps the same AbnormalBehaviorRiskResult object the
        /// rule's RiskCheck returned.
        /// </summary>
        public delegate void AbnormalBehaviorDelegate(AbnormalBehaviorRiskTriggerMessage obj);
        /// <summary>
        /// Used only to build save requests and to reach the API that stores them.
        /// </summary>
        private SecuUser secuUser;

        /// <summary>
        /// Passed to every rule call, used as the monitor-pool key and copied into every saved
        /// record. Nothing here checks it, so whatever value is set reaches the rules as it is.
        /// </summary>
        public string StockCode;
        /// <summary>
        /// Read only when building saved records; no rule call receives it.
        /// </summary>
        public string ExchangeType;

        /// <summary>
        /// 交易状态
        /// 0：未初始化
        /// 1：盘中集合竞价
        /// 2：连续交易
        /// 3：收盘集合竞价
        /// 4：已收盘
        /// </summary>
        private int TradeStatusIndex { get; set; }

        /// <summary>
        /// 开盘集合竞价虚假申报
        /// </summary>
        private OpenCallAuctionFalseReport OpenCallAuctionFalseReport { get; set; }
        /// <summary>
        /// 开盘集合竞价大幅拉抬压低
        /// </summary>
        private OpenCallAuctionLiftToPullDown OpenCallAuctionLiftToPullDown { get; set; }
        /// <summary>
        /// 连续竞价虚假申报
        /// </summary>
        private ContinuousAuctionFalseReport ContinuousAuctionFalseReport { get; set; }
        /// <summary>
        /// 连续竞价封板时虚假申报
        /// </summary>
        private ContinuousAuctionLimitFalseReport ContinuousAuctionLimitFalseReport { get; set; }
        /// <summary>
        /// 连续竞价大幅拉抬压低
        /// </summary>
        private ContinuousAuctionLiftToPullDown ContinuousAuctionLiftToPullDown { get; set; }
        /// <summary>
        /// 欲封未封
        /// </summary>
        private ContinuousAuctionKeepLimit ContinuousAuctionKeepLimit { get; set; }
        /// <summary>
        /// 收盘集合竞价大幅拉抬压低
        /// </summary>
        private CloseCallAuctionLiftToPullDown CloseCallAuctionLiftToPullDown { get; set; }
        /// <summary>
        /// 打开涨停或跌停
        /// </summary>
        private CloseCallAuctionKeepLimit CloseCallAuctionKeepLimit { get; set; }
        /// <summary>
        /// 盘中股价大幅显著异常波动
        /// </summary>
        private AbnormalFluctuationsReportSpeed AbnormalFluctuationsReportSpeed { get; set; }

        /// <summary>
        /// Creates one instance of each of the nine rules, so every rule keeps its own state for
        /// this stock for the object's lifetime. No method in this class resets or recreates them.
        /// </summary>
        public AbnormalBehaviorInfo()
        {
            // The cast throws InvalidCastException if the container's IGlobal is not a Global, so
            // construction fails before any rule is created.
            secuUser = ((Global)IoC.Get<IGlobal>()).SecuUser;

            // Each rule's base constructor also resolves SecuUser from the container and starts
            // with empty TriggerEntrustInfos and TriggerParamDict.
            OpenCallAuctionFalseReport = new OpenCallAuctionFalseReport();
            OpenCallAuctionLiftToPullDown = new OpenCallAuctionLiftToPullDown();
            ContinuousAuctionFalseReport = new ContinuousAuctionFalseReport();
            ContinuousAuctionLimitFalseReport = new ContinuousAuctionLimitFalseReport();
            ContinuousAuctionLiftToPullDown = new ContinuousAuctionLiftToPullDown();
            ContinuousAuctionKeepLimit = new ContinuousAuctionKeepLimit();
            CloseCallAuctionLiftToPullDown = new CloseCallAuctionLiftToPullDown();
            CloseCallAuctionKeepLimit = new CloseCallAuctionKeepLimit();
            AbnormalFluctuationsReportSpeed = new AbnormalFluctuationsReportSpeed();
        }
        /// <summary>
        /// Holds the newest continuous-trading snapshot so that the first closing-auction snapshot
        /// can hand it to CloseCallAuctionKeepLimit as the end-of-continuous state.
        /// </summary>
        private QuoteSnapshot LastContinuousSnapshot;

        /// <summary>
        /// Sets the phase from the snapshot and runs only that phase's rules. In this method an
        /// alert fires once per run of triggered checks: HasTriggered blocks repeats until a
        /// non-triggering check clears it.
        /// </summary>
        public void UpdateSnapshot(QuoteSnapshot snapshot)
        {
            // Logs the phase as it stood before this snapshot; the closing log line shows the
            // phase after it.
            LogHelper.LogInfo(string.Format("异常风控日志，执行AbnormalBehaviorInfo-UpdateSnapshot方法，代码：{0}，TradeStatusIndex：{1}",StockCode, TradeStatusIndex));

            // Sets phase 1 for any call-auction snapshot, so the open-auction rules are the ones
            // fed here.
            if (snapshot.TradeStatus == TradeStatus.CallAuction)//盘中集合竞价
            {
                // The phase follows only the latest snapshot. A call-auction snapshot that arrives
                // after a Closed one moves the index from 4 back to 1, and a later Closed snapshot
                // then passes the early-return test again.
                TradeStatusIndex = 1;

                // Both rules get the snapshot before either is checked, so each check sees this
                // snapshot.
                OpenCallAuctionFalseReport.UpdateSnapshot(snapshot);
                OpenCallAuctionLiftToPullDown.UpdateSnapshot(snapshot);

                AbnormalBehaviorRiskResult OpenCallAuctionFalseReportResult = OpenCallAuctionFalseReport.RiskCheck(StockCode);
                // Example: across four snapshots that trigger, trigger, do not trigger, then
                // trigger, alerts fire on the first and fourth only.
                if (OpenCallAuctionFalseReportResult.IsTriggered)
                {
                    // HasTriggered may already be true because UpdateEntrustInfos set it. That
                    // suppresses this snapshot's alert even though no snapshot alert has fired
                    // yet.
                    if (!OpenCallAuctionFalseReport.HasTriggered)
                    {
                        OpenCallAuctionFalseReport.HasTriggered = true;

                        // Called before the event is raised. The save builds its records
                        // synchronously up to its first await, so they capture the rule's
                        // TriggerParamDict as it is at this moment.
                        OnSaveRiskTrigger(OpenCallAuctionFalseReport);

                        AbnormalBehaviorRiskTriggerMessage message = new AbnormalBehaviorRiskTriggerMessage() { AbnormalBehaviorRiskResult = OpenCallAuctionFalseReportResult };
                        OnAbnormalBehaviorRisk?.Invoke(message);
                    }
                }
                else
                {
                    OpenCallAuctionFalseReport.HasTriggered = false;
                }
                AbnormalBehaviorRiskResult OpenCallAuctionLiftToPullDownResult = OpenCallAuctionLiftToPullDown.RiskCheck(StockCode);
                if (OpenCallAuctionLiftToPullDownResult.IsTriggered)
                {
                    if (!OpenCallAuctionLiftToPullDown.HasTriggered)
                    {
                        OpenCallAuctionLiftToPullDown.HasTriggered = true;

                        OnSaveRiskTrigger(OpenCallAuctionLiftToPullDown);

                        AbnormalBehaviorRiskTriggerMessage message = new AbnormalBehaviorRiskTriggerMessage() { AbnormalBehaviorRiskResult = OpenCallAuctionLiftToPullDownResult };
                        OnAbnormalBehaviorRisk?.Invoke(message);
                    }
                }
                else
                {
                    OpenCallAuctionLiftToPullDown.HasTriggered = false;
                }
            }
            else if (snapshot.TradeStatus == TradeStatus.ClosedCallAuction)//收盘集合竞价
            {
                // ClosedCallAuction alone is not enough. The snapshot must be at or after 14:57
                // today and must have a zero price at BidInfos[1]. Otherwise it is handled as
                // continuous trading. BidInfos needs at least two entries, or this throws.
                bool IsCloseCallAuction = false;
                // Compared with the local machine's date through DateTime.Today. Example: 14:56:59
                // today goes to the continuous branch; 14:57:00 today with BidInfos[1].Price 0
                // goes to phase 3; a snapshot stamped with an earlier date always fails the time
                // test.
                DateTime snapshotTime = snapshot.DataTime;
                if (snapshotTime >= DateTime.Today.AddHours(14).AddMinutes(57) && snapshot.BidInfos[1].Price == 0)
                {
                    IsCloseCallAuction = true;
                }
                if (IsCloseCallAuction)
                {
                    // Set per snapshot. A later ClosedCallAuction snapshot that fails the test
                    // drops back to phase 2 and becomes the new LastContinuousSnapshot, and the
                    // next passing snapshot hands that one over, so UpdateContinuousEndSnapshot
                    // can run more than once.
                    TradeStatusIndex = 3;

                    // Handed over only once: it is cleared right after, so later closing-auction
                    // snapshots do not overwrite the continuous end state.
                    if (LastContinuousSnapshot != null)
                    {
                        CloseCallAuctionKeepLimit.UpdateContinuousEndSnapshot(LastContinuousSnapshot);
                        LastContinuousSnapshot = null;
                    }
                    // The end-of-continuous snapshot is handed over before this first
                    // closing-auction snapshot, so CloseCallAuctionKeepLimit receives them in time
                    // order.
                    CloseCallAuctionLiftToPullDown.UpdateSnapshot(snapshot);
                    CloseCallAuctionKeepLimit.UpdateSnapshot(snapshot);

                    // CloseCallAuctionLiftToPullDown is the only rule checked in this branch; the
                    // keep-limit rule waits for the Closed snapshot.
                    AbnormalBehaviorRiskResult CloseCallAuctionLiftToPullDownResult = CloseCallAuctionLiftToPullDown.RiskCheck(StockCode);
                    if (CloseCallAuctionLiftToPullDownResult.IsTriggered)
                    {
                        if (!CloseCallAuctionLiftToPullDown.HasTriggered)
                        {
                            CloseCallAuctionLiftToPullDown.HasTriggered = true;

                            OnSaveRiskTrigger(CloseCallAuctionLiftToPullDown);

                            AbnormalBehaviorRiskTriggerMessage message = new AbnormalBehaviorRiskTriggerMessage() { AbnormalBehaviorRiskResult = CloseCallAuctionLiftToPullDownResult };
                            OnAbnormalBehaviorRisk?.Invoke(message);
                        }
                    }
                    else
                    {
                        CloseCallAuctionLiftToPullDown.HasTriggered = false;
                    }
                }
                else//连续交易
                {
                    // Snapshots that fail the closing-auction test fall through to here and keep
                    // the continuous rules running.
                    TradeStatusIndex = 2;
                    LastContinuousSnapshot = snapshot;

                    // All four continuous rules are updated before any is checked. The checks
                    // below run independently, so one snapshot can save and alert for several
                    // rules, each with its own request and event.
                    ContinuousAuctionFalseReport.UpdateSnapshot(snapshot);
                    ContinuousAuctionLimitFalseReport.UpdateSnapshot(snapshot);
                    ContinuousAuctionLiftToPullDown.UpdateSnapshot(snapshot);
                    ContinuousAuctionKeepLimit.UpdateSnapshot(snapshot);

                    // Each rule keeps its own HasTriggered, so one rule clearing does not re-arm
                    // another.
                    AbnormalBehaviorRiskResult ContinuousAuctionFalseReportResult = ContinuousAuctionFalseReport.RiskCheck(StockCode);
                    if (ContinuousAuctionFalseReportResult.IsTriggered)
                    {
                        if (!ContinuousAuctionFalseReport.HasTriggered)
                        {
                            ContinuousAuctionFalseReport.HasTriggered = true;

                            OnSaveRiskTrigger(ContinuousAuctionFalseReport);

                            AbnormalBehaviorRiskTriggerMessage message = new AbnormalBehaviorRiskTriggerMessage() { AbnormalBehaviorRiskResult = ContinuousAuctionFalseReportResult };
                            OnAbnormalBehaviorRisk?.Invoke(message);
                        }
                    }
                    else
                    {
                        ContinuousAuctionFalseReport.HasTriggered = false;
                    }

                    AbnormalBehaviorRiskResult ContinuousAuctionLimitFalseReportResult = ContinuousAuctionLimitFalseReport.RiskCheck(StockCode);
                    if (ContinuousAuctionLimitFalseReportResult.IsTriggered)
                    {
                        if (!ContinuousAuctionLimitFalseReport.HasTriggered)
                        {
                            ContinuousAuctionLimitFalseReport.HasTriggered = true;

                            OnSaveRiskTrigger(ContinuousAuctionLimitFalseReport);

                            AbnormalBehaviorRiskTriggerMessage message = new AbnormalBehaviorRiskTriggerMessage() { AbnormalBehaviorRiskResult = ContinuousAuctionLimitFalseReportResult };
                            OnAbnormalBehaviorRisk?.Invoke(message);
                        }
                    }
                    else
                    {
                        ContinuousAuctionLimitFalseReport.HasTriggered = false;
                    }

                    AbnormalBehaviorRiskResult ContinuousAuctionLiftToPullDownResult = ContinuousAuctionLiftToPullDown.RiskCheck(StockCode);
                    if (ContinuousAuctionLiftToPullDownResult.IsTriggered)
                    {
                        if (!ContinuousAuctionLiftToPullDown.HasTriggered)
                        {
                            ContinuousAuctionLiftToPullDown.HasTriggered = true;

                            OnSaveRiskTrigger(ContinuousAuctionLiftToPullDown);

                            AbnormalBehaviorRiskTriggerMessage message = new AbnormalBehaviorRiskTriggerMessage() { AbnormalBehaviorRiskResult = ContinuousAuctionLiftToPullDownResult };
                            OnAbnormalBehaviorRisk?.Invoke(message);
                        }
                    }
                    else
                    {
                        ContinuousAuctionLiftToPullDown.HasTriggered = false;
                    }

                    AbnormalBehaviorRiskResult ContinuousAuctionKeepLimitResult = ContinuousAuctionKeepLimit.RiskCheck(StockCode);
                    if (ContinuousAuctionKeepLimitResult.IsTriggered)
                    {
                        if (!ContinuousAuctionKeepLimit.HasTriggered)
                        {
                            ContinuousAuctionKeepLimit.HasTriggered = true;

                            OnSaveRiskTrigger(ContinuousAuctionKeepLimit);

                            AbnormalBehaviorRiskTriggerMessage message = new AbnormalBehaviorRiskTriggerMessage() { AbnormalBehaviorRiskResult = ContinuousAuctionKeepLimitResult };
                            OnAbnormalBehaviorRisk?.Invoke(message);
                        }
                    }
                    else
                    {
                        ContinuousAuctionKeepLimit.HasTriggered = false;
                    }
                }
            }
            else if (snapshot.TradeStatus == TradeStatus.Closed)
            {
                // Runs the closed-market check once. Later Closed snapshots return early, before
                // the closing log line.
                if (TradeStatusIndex == 4)
                {
                    return;
                }
                // Set before the check, so a second Closed snapshot takes the early return even if
                // the check or an event handler below throws.
                TradeStatusIndex = 4;

                // This rule is only read here, after the close. It is fed the continuous end
                // snapshot, the closing-auction snapshots and this closed snapshot.
                CloseCallAuctionKeepLimit.UpdateSnapshot(snapshot);

                // If no snapshot passed the closing-auction test, UpdateContinuousEndSnapshot was
                // never called. In that case this rule has only its orders, and any snapshots fed
                // earlier, to go on.
                AbnormalBehaviorRiskResult CloseCallAuctionKeepLimitResult = CloseCallAuctionKeepLimit.RiskCheck(StockCode);
                if (CloseCallAuctionKeepLimitResult.IsTriggered)
                {
                    // No HasTriggered guard here; the early return above already limits this to
                    // one alert.
                    CloseCallAuctionKeepLimit.HasTriggered = true;

                    OnSaveRiskTrigger(CloseCallAuctionKeepLimit);

                    AbnormalBehaviorRiskTriggerMessage message = new AbnormalBehaviorRiskTriggerMessage() { AbnormalBehaviorRiskResult = CloseCallAuctionKeepLimitResult };
                    OnAbnormalBehaviorRisk?.Invoke(message);
                }
            }
            // Also reached for a TradeStatus other than the three tested, which leaves the phase
            // and every rule untouched.
            LogHelper.LogInfo(string.Format("异常风控日志，结束AbnormalBehaviorInfo-UpdateSnapshot方法，代码：{0}，TradeStatusIndex：{1}", StockCode, TradeStatusIndex));
        }

        /// <summary>
        /// Feeds order records to the current phase and to every later phase (&lt;= comparisons),
        /// so later-phase rules already hold the day's orders when their phase begins. Unlike
        /// UpdateSnapshot, a triggered check here saves and alerts every time, even if HasTriggered
        /// is already set.
        /// </summary>
        public void UpdateEntrustInfos(List<EntrustQryResponse> entrustInfos)
        {
            // The phase logged here is the one the last snapshot set; this method never changes
            // it.
            LogHelper.LogInfo(string.Format("异常风控日志，执行AbnormalBehaviorInfo-UpdateEntrustInfos方法，代码：{0}，TradeStatusIndex：{1}", StockCode, TradeStatusIndex));

            #region 集合竞价
            // Example: at phase 2 the open-auction rules are skipped while the continuous and
            // closing rules are fed. At phase 0 all seven phase rules listed below are fed; at
            // phase 4 none are.
            if (TradeStatusIndex <= 1)
            {
                OpenCallAuctionFalseReport.UpdateEntrustInfos(StockCode, entrustInfos);
                OpenCallAuctionLiftToPullDown.UpdateEntrustInfos(StockCode, entrustInfos);
            }
            #endregion

            #region 连续竞价
            // ContinuousAuctionLiftToPullDown is not fed orders here. It gets snapshots from
            // UpdateSnapshot and fills from UpdateDealInfos.
            if (TradeStatusIndex <= 2)
            {
                ContinuousAuctionFalseReport.UpdateEntrustInfos(StockCode, entrustInfos);
                ContinuousAuctionLimitFalseReport.UpdateEntrustInfos(StockCode, entrustInfos);
                ContinuousAuctionKeepLimit.UpdateEntrustInfos(StockCode, entrustInfos);
            }
            #endregion

            #region 收盘集合竞价
            if (TradeStatusIndex <= 3)
            {
                CloseCallAuctionLiftToPullDown.UpdateEntrustInfos(StockCode, entrustInfos);
                CloseCallAuctionKeepLimit.UpdateEntrustInfos(StockCode, entrustInfos);
            }
            #endregion

            #region 盘中股价大幅显著异常波动
            // Fed in every phase, but only for stocks in the service's monitor pool.
            if (AbnormalBehaviorRiskService.AbnormalBehaviorRiskMonitorStockDictionary.ContainsKey(StockCode))
            {//判断监控池里是否存在该证券，存在需要对该证券进行盘中股价大幅显著异常波动风控， 风控均需要通过委托流水来计算
                // Fed even at phase 4. In this class its result is read only through
                // CheckEntrustRisk; it is never saved or raised as an event.
                AbnormalFluctuationsReportSpeed.UpdateEntrustInfos(StockCode, entrustInfos);
            }
            #endregion

            // Phase 0 (no snapshot yet) and phase 4 feed data but run no checks.
            if (TradeStatusIndex == 1)
            {
                #region 集合竞价风控检查
                // A trigger here also sets HasTriggered, which then mutes the next snapshot-path
                // alert for the same rule until a non-triggering check clears it. Example: two
                // order updates in a row that both trigger give two save requests and two events.
                AbnormalBehaviorRiskResult OpenCallAuctionFalseReportResult = OpenCallAuctionFalseReport.RiskCheck(StockCode);
                if (OpenCallAuctionFalseReportResult.IsTriggered)
                {
                    OpenCallAuctionFalseReport.HasTriggered = true;

                    OnSaveRiskTrigger(OpenCallAuctionFalseReport);

                    AbnormalBehaviorRiskTriggerMessage message = new AbnormalBehaviorRiskTriggerMessage() { AbnormalBehaviorRiskResult = OpenCallAuctionFalseReportResult };
                    OnAbnormalBehaviorRisk?.Invoke(message);
                }
                else
                {
                    OpenCallAuctionFalseReport.HasTriggered = false;
                }

                AbnormalBehaviorRiskResult OpenCallAuctionLiftToPullDownResult = OpenCallAuctionLiftToPullDown.RiskCheck(StockCode);
                if (OpenCallAuctionLiftToPullDownResult.IsTriggered)
                {
                    OpenCallAuctionLiftToPullDown.HasTriggered = true;

                    OnSaveRiskTrigger(OpenCallAuctionLiftToPullDown);

                    AbnormalBehaviorRiskTriggerMessage message = new AbnormalBehaviorRiskTriggerMessage() { AbnormalBehaviorRiskResult = OpenCallAuctionLiftToPullDownResult };
                    OnAbnormalBehaviorRisk?.Invoke(message);
                }
                else
                {
                    OpenCallAuctionLiftToPullDown.HasTriggered = false;
                }
                #endregion
            }
            else if(TradeStatusIndex==2)
            {
                #region 连续竞价风控检查
                // ContinuousAuctionLiftToPullDown is left out of these checks because it receives
                // no orders in this method.
                AbnormalBehaviorRiskResult ContinuousAuctionFalseReportResult = ContinuousAuctionFalseReport.RiskCheck(StockCode);
                if (ContinuousAuctionFalseReportResult.IsTriggered)
                {
                    ContinuousAuctionFalseReport.HasTriggered = true;

                    OnSaveRiskTrigger(ContinuousAuctionFalseReport);

                    AbnormalBehaviorRiskTriggerMessage message = new AbnormalBehaviorRiskTriggerMessage() { AbnormalBehaviorRiskResult = ContinuousAuctionFalseReportResult };
                    OnAbnormalBehaviorRisk?.Invoke(message);
                }
                else
                {
                    ContinuousAuctionFalseReport.HasTriggered = false;
                }

                AbnormalBehaviorRiskResult ContinuousAuctionLimitFalseReportResult = ContinuousAuctionLimitFalseReport.RiskCheck(StockCode);
                if (ContinuousAuctionLimitFalseReportResult.IsTriggered)
                {
                    ContinuousAuctionLimitFalseReport.HasTriggered = true;

                    OnSaveRiskTrigger(ContinuousAuctionLimitFalseReport);

                    AbnormalBehaviorRiskTriggerMessage message = new AbnormalBehaviorRiskTriggerMessage() { AbnormalBehaviorRiskResult = ContinuousAuctionLimitFalseReportResult };
                    OnAbnormalBehaviorRisk?.Invoke(message);
                }
                else
                {
                    ContinuousAuctionLimitFalseReport.HasTriggered = false;
                }

                AbnormalBehaviorRiskResult ContinuousAuctionKeepLimitResult = ContinuousAuctionKeepLimit.RiskCheck(StockCode);
                if (ContinuousAuctionKeepLimitResult.IsTriggered)
                {
                    ContinuousAuctionKeepLimit.HasTriggered = true;

                    OnSaveRiskTrigger(ContinuousAuctionKeepLimit);

                    AbnormalBehaviorRiskTriggerMessage message = new AbnormalBehaviorRiskTriggerMessage() { AbnormalBehaviorRiskResult = ContinuousAuctionKeepLimitResult };
                    OnAbnormalBehaviorRisk?.Invoke(message);
                    // Returning here skips the closing log line. It is the last check in this
                    // branch, so no other check is skipped.
                    return;
                }
                else
                {
                    ContinuousAuctionKeepLimit.HasTriggered = false;
                }
                #endregion
            }
            else if(TradeStatusIndex==3)
            {
                #region 尾盘集合竞价风控检查
                // CloseCallAuctionKeepLimit is fed orders here but only checked after the close in
                // UpdateSnapshot.
                AbnormalBehaviorRiskResult CloseCallAuctionLiftToPullDownResult = CloseCallAuctionLiftToPullDown.RiskCheck(StockCode);
                // Each triggering order update sends a new save and event for this rule.
                if (CloseCallAuctionLiftToPullDownResult.IsTriggered)
                {
                    CloseCallAuctionLiftToPullDown.HasTriggered = true;

                    OnSaveRiskTrigger(CloseCallAuctionLiftToPullDown);

                    AbnormalBehaviorRiskTriggerMessage message = new AbnormalBehaviorRiskTriggerMessage() { AbnormalBehaviorRiskResult = CloseCallAuctionLiftToPullDownResult };
                    OnAbnormalBehaviorRisk?.Invoke(message);
                }
                else
                {
                    CloseCallAuctionLiftToPullDown.HasTriggered = false;
                }
                #endregion
            }

            LogHelper.LogInfo(string.Format("异常风控日志，结束AbnormalBehaviorInfo-UpdateEntrustInfos方法，代码：{0}，TradeStatusIndex：{1}", StockCode, TradeStatusIndex));
        }

        /// <summary>
        /// Only ContinuousAuctionLiftToPullDown uses fills, and only during continuous trading.
        /// Fills in other phases are dropped, not stored.
        /// </summary>
        public void UpdateDealInfos(List<DealQryResponse> dealInfos)
        {
            // Logged before the phase test, so fills that are dropped still leave both log lines.
            LogHelper.LogInfo(string.Format("异常风控日志，执行AbnormalBehaviorInfo-UpdateDealInfos方法，代码：{0}，TradeStatusIndex：{1}", StockCode, TradeStatusIndex));

            if (TradeStatusIndex == 2)
            {
                #region 连续竞价
                // Fills are handed over before the check, so the check sees this batch.
                ContinuousAuctionLiftToPullDown.UpdateDealInfos(StockCode, dealInfos);

                AbnormalBehaviorRiskResult ContinuousAuctionLiftToPullDownResult = ContinuousAuctionLiftToPullDown.RiskCheck(StockCode);
                if (ContinuousAuctionLiftToPullDownResult.IsTriggered)
                {
                    // Same unguarded pattern as UpdateEntrustInfos: every batch of fills that
                    // triggers saves and alerts. Setting the flag also mutes this rule's next
                    // alert from UpdateSnapshot.
                    ContinuousAuctionLiftToPullDown.HasTriggered = true;

                    OnSaveRiskTrigger(ContinuousAuctionLiftToPullDown);

                    AbnormalBehaviorRiskTriggerMessage message = new AbnormalBehaviorRiskTriggerMessage() { AbnormalBehaviorRiskResult = ContinuousAuctionLiftToPullDownResult };
                    OnAbnormalBehaviorRisk?.Invoke(message);
                }
                else
                {
                    ContinuousAuctionLiftToPullDown.HasTriggered = false;
                }
                #endregion
            }
            LogHelper.LogInfo(string.Format("异常风控日志，结束AbnormalBehaviorInfo-UpdateDealInfos方法，代码：{0}，TradeStatusIndex：{1}", StockCode, TradeStatusIndex));
        }

        /// <summary>
        /// Checks a prospective order against the rules of the current phase, in a fixed order, and
        /// returns the first triggered result. After the phase rules, the monitor-pool rule is
        /// checked in every phase. These checks do not save or raise events.
        /// </summary>
        public AbnormalBehaviorRiskResult CheckEntrustRisk(double entrustPrice, int entrustAmount, char entrustBS)
        {
            // Logs the proposed order in full before any rule sees it.
            LogHelper.LogInfo(string.Format("异常风控日志，执行AbnormalBehaviorInfo-CheckEntrustRisk方法，代码：{0}，价格：{1}，委托数量：{2}，买卖方向：{3}，TradeStatusIndex：{4}",StockCode, entrustPrice, entrustAmount, entrustBS, TradeStatusIndex));

            // Example: in phase 2, an order that both ContinuousAuctionFalseReport and
            // ContinuousAuctionKeepLimit would flag returns the false-report result, and the
            // keep-limit check is never run.
            if (TradeStatusIndex == 1)//集合竞价
            {
                AbnormalBehaviorRiskResult result;
                result = OpenCallAuctionFalseReport.EntrustRiskCheck(StockCode, entrustPrice, entrustAmount, entrustBS);
                if (result.IsTriggered)
                {
                    return result;
                }

                result = OpenCallAuctionLiftToPullDown.EntrustRiskCheck(StockCode, entrustPrice, entrustAmount, entrustBS);
                if (result.IsTriggered)
                {
                    return result;
                }
            }
            else if (TradeStatusIndex == 2)//连续竞价
            {
                AbnormalBehaviorRiskResult result;
                result = ContinuousAuctionFalseReport.EntrustRiskCheck(StockCode, entrustPrice, entrustAmount, entrustBS);
                if (result.IsTriggered)
                {
                    return result;
                }

                result = ContinuousAuctionLimitFalseReport.EntrustRiskCheck(StockCode, entrustPrice, entrustAmount, entrustBS);
                if (result.IsTriggered)
                {
                    return result;
                }

                result = ContinuousAuctionLiftToPullDown.EntrustRiskCheck(StockCode, entrustPrice, entrustAmount, entrustBS);
                if (result.IsTriggered)
                {
                    return result;
                }

                result = ContinuousAuctionKeepLimit.EntrustRiskCheck(StockCode, entrustPrice, entrustAmount, entrustBS);
                if (result.IsTriggered)
                {
                    return result;
                }
            }
            else if (TradeStatusIndex==3) //尾盘集合竞价
            {
                AbnormalBehaviorRiskResult result;
                // In phase 3 CloseCallAuctionKeepLimit is asked first, so its result wins when
                // both closing rules would trigger.
                result = CloseCallAuctionKeepLimit.EntrustRiskCheck(StockCode, entrustPrice, entrustAmount, entrustBS);
                if (result.IsTriggered)
                {
                    return result;
                }

                result = CloseCallAuctionLiftToPullDown.EntrustRiskCheck(StockCode, entrustPrice, entrustAmount, entrustBS);
                if (result.IsTriggered)
                {
                    return result;
                }
            }

            // Reached in every phase when no phase rule triggered. In phases 0 and 4 this is the
            // only check.
            if (AbnormalBehaviorRiskService.AbnormalBehaviorRiskMonitorStockDictionary.ContainsKey(StockCode))
            {//判断监控池里是否存在该证券，存在需要对该证券进行盘中股价大幅显著异常波动风控， 风控均需要通过委托流水来计算
                AbnormalBehaviorRiskResult result;
                result = AbnormalFluctuationsReportSpeed.EntrustRishCheck(StockCode, entrustPrice, entrustAmount, entrustBS);
                if (result.IsTriggered)
                {
                    return result;
                }
            }
            // Reached only when nothing triggered; every early return above skips this line.
            LogHelper.LogInfo(string.Format("异常风控日志，结束AbnormalBehaviorInfo-CheckEntrustRisk方法，代码：{0}，价格：{1}，委托数量：{2}，买卖方向：{3}，TradeStatusIndex：{4}", StockCode, entrustPrice, entrustAmount, entrustBS, TradeStatusIndex));
            // Non-triggered result with empty collections and EnableAmount 0, so callers can read
            // its members without null checks.
            return new AbnormalBehaviorRiskResult { IsTriggered = false, TriggerParamDict = new Dictionary<string, string>(), EnableAmount = 0, TriggerEntrustInfos = new List<EntrustQryResponse>() };
        }

        /// <summary>
        /// async void: the caller cannot await or catch failures, and alerts are raised without
        /// waiting for the save. Builds one record per configured detail key of the rule.
        /// </summary>
        private async void OnSaveRiskTrigger(AbnormalBehaviorRiskBase riskInfo)
        {
            // The catch covers record building and the awaited save. Parse errors, missing keys
            // and API failures are logged here and never reach the update method that started the
            // save.
            try
            {
                // RiskIndexType and RiskIndexId are read from the rule at call time.
                LogHelper.LogInfo(string.Format("异常风控日志，执行AbnormalBehaviorInfo-OnSaveRiskTrigger方法，代码：{0}，RiskIndexType：{1}，RiskIndexId：{2}",StockCode, riskInfo.RiskIndexType, riskInfo.RiskIndexId));

                // An empty ParamDict gives an empty list, and the save request is still sent with
                // it.
                List<AbnormalBehaviorRiskTriggerInfo> riskTriggerInfos = new List<AbnormalBehaviorRiskTriggerInfo>();

                // One record per key, in ParamDict's enumeration order. TriggerParamDict must hold
                // every one of these keys.
                foreach (var key in riskInfo.ParamDict.Keys)
                {
                    AbnormalBehaviorRiskTriggerInfo riskTriggerInfo = new AbnormalBehaviorRiskTriggerInfo();

                    // Stock identity comes from this object, not from the rule.
                    riskTriggerInfo.StockCode = StockCode;
                    riskTriggerInfo.ExchangeType = ExchangeType;

                    riskTriggerInfo.RiskIndexType = riskInfo.RiskIndexType;
                    riskTriggerInfo.RiskIndexId = riskInfo.RiskIndexId;
                    riskTriggerInfo.RiskIndexDetailId = key;

                    // Description and parameters A–D are copied from the rule's ParamDict entry
                    // for this key. The ParameterXTrigger fields below come from TriggerParamDict
                    // instead.
                    riskTriggerInfo.RiskIndexDescription = riskInfo.ParamDict[key].RiskIndexDescription;
                    riskTriggerInfo.RiskParameterA = riskInfo.ParamDict[key].RiskParameterA;
                    riskTriggerInfo.RiskParameterB = riskInfo.ParamDict[key].RiskParameterB;
                    riskTriggerInfo.RiskParameterC = riskInfo.ParamDict[key].RiskParameterC;
                    riskTriggerInfo.RiskParameterD = riskInfo.ParamDict[key].RiskParameterD;

                    // The trigger text is split on the full-width comma "，" into up to four values,
                    // for parameters A–D. Example: "1.5，200" gives A=1.5, B=200, C=D=0. A value count
                    // outside 1–4 records all zeros. double.Parse uses the current culture and throws
                    // on non-numeric text. If a ParamDict key is missing from TriggerParamDict, the
                    // lookup throws KeyNotFoundException.
                    string[] triggerParams = riskInfo.TriggerParamDict[key].Split(new string[] { "，" }, StringSplitOptions.RemoveEmptyEntries);
                    // RemoveEmptyEntries shifts values left when one is blank. Example: "1.5，，200"
                    // gives two entries, so 200 is stored as B, not C.
                    switch (triggerParams.Length)
                    {
                        case 1:
                            double ParameterATrigger = 0;
                            if (!string.IsNullOrEmpty(triggerParams[0]))
                            {
                                ParameterATrigger = double.Parse(triggerParams[0]);
                            }
                            riskTriggerInfo.ParameterATrigger = ParameterATrigger;

                            riskTriggerInfo.ParameterBTrigger = 0;

                            riskTriggerInfo.ParameterCTrigger = 0;

                            riskTriggerInfo.ParameterDTrigger = 0;

                            break;
                        case 2:
                            double ParameterATrigger2 = 0;
                            if (!string.IsNullOrEmpty(triggerParams[0]))
                            {
                                ParameterATrigger2 = double.Parse(triggerParams[0]);
                            }
                            double ParameterBTrigger2 = 0;
                            if (!string.IsNullOrEmpty(triggerParams[1]))
                            {
                                ParameterBTrigger2 = double.Parse(triggerParams[1]);
                            }
                            riskTriggerInfo.ParameterATrigger = ParameterATrigger2;
                            riskTriggerInfo.ParameterBTrigger = ParameterBTrigger2;

                            riskTriggerInfo.ParameterCTrigger = 0;

                            riskTriggerInfo.ParameterDTrigger = 0;
                            break;
                        case 3:
                            double ParameterATrigger3 = 0;
                            if (!string.IsNullOrEmpty(triggerParams[0]))
                            {
                                ParameterATrigger3 = double.Parse(triggerParams[0]);
                            }
                            double ParameterBTrigger3 = 0;
                            if (!string.IsNullOrEmpty(triggerParams[1]))
                            {
                                ParameterBTrigger3 = double.Parse(triggerParams[1]);
                            }
                            double ParameterCTrigger3 = 0;
                            if (!string.IsNullOrEmpty(triggerParams[2]))
                            {
                                ParameterCTrigger3 = double.Parse(triggerParams[2]);
                            }
                            riskTriggerInfo.ParameterATrigger = ParameterATrigger3;
                            riskTriggerInfo.ParameterBTrigger = ParameterBTrigger3;
                            riskTriggerInfo.ParameterCTrigger = ParameterCTrigger3;

                            riskTriggerInfo.ParameterDTrigger = 0;
                            break;
                        // Example: "1，2，3，4" stores A=1, B=2, C=3, D=4.
                        case 4:
                            double ParameterATrigger4 = 0;
                            if (!string.IsNullOrEmpty(triggerParams[0]))
                            {
                                ParameterATrigger4 = double.Parse(triggerParams[0]);
                            }
                            double ParameterBTrigger4 = 0;
                            if (!string.IsNullOrEmpty(triggerParams[1]))
                            {
                                ParameterBTrigger4 = double.Parse(triggerParams[1]);
                            }
                            double ParameterCTrigger4 = 0;
                            if (!string.IsNullOrEmpty(triggerParams[2]))
                            {
                                ParameterCTrigger4 = double.Parse(triggerParams[2]);
                            }
                            double ParameterDTrigger4 = 0;
                            if (!string.IsNullOrEmpty(triggerParams[3]))
                            {
                                ParameterDTrigger4 = double.Parse(triggerParams[3]);
                            }
                            riskTriggerInfo.ParameterATrigger = ParameterATrigger4;
                            riskTriggerInfo.ParameterBTrigger = ParameterBTrigger4;
                            riskTriggerInfo.ParameterCTrigger = ParameterCTrigger4;
                            riskTriggerInfo.ParameterDTrigger = ParameterDTrigger4;
                            break;
                        // An empty trigger string, or one made only of separators, gives zero
                        // entries and lands here. Five or more values also land here, and none of
                        // them is kept.
                        default:
                            riskTriggerInfo.ParameterATrigger = 0;

                            riskTriggerInfo.ParameterBTrigger = 0;

                            riskTriggerInfo.ParameterCTrigger = 0;

                            riskTriggerInfo.ParameterDTrigger = 0;
                            break;
                    }

                    // Records are added only after parsing succeeds. A throw for any key skips the
                    // save below, so records already built for earlier keys are lost too.
                    riskTriggerInfos.Add(riskTriggerInfo);
                }
                // Sends all detail records of this rule in one request.
                RiskTriggerInfoSaveRequest request = new RiskTriggerInfoSaveRequest(secuUser) { AbnormalBehaviorRiskTriggerInfos = riskTriggerInfos };

                // This is the first await. Everything above it ran synchronously inside the
                // caller's update method, before the event was raised.
                Reply reply = await SaveRiskTrigger(request);

                LogHelper.LogInfo(string.Format("异常风控日志，结束AbnormalBehaviorInfo-OnSaveRiskTrigger方法，代码：{0}，RiskIndexType：{1}，RiskIndexId：{2}", StockCode, riskInfo.RiskIndexType, riskInfo.RiskIndexId));
            }
            catch (Exception ex)
            {
                // Written with LogInfo and the full exception text. The save is not retried, so a
                // failed save leaves no stored record for that trigger.
                LogHelper.LogInfo(string.Format("异常风控日志，AbnormalBehaviorInfo-OnSaveRiskTrigger方法异常，代码：{0}，RiskIndexType：{1}，RiskIndexId：{2}，异常：{3}", StockCode, riskInfo.RiskIndexType, riskInfo.RiskIndexId, ex));
            }
        }
        /// <summary>
        /// Awaits the API call through the class's secuUser; any exception from the API surfaces at
        /// the await in OnSaveRiskTrigger and is caught there.
        /// </summary>
        private async Task<Reply> SaveRiskTrigger(RiskTriggerInfoSaveRequest request)
        {
            return await secuUser.Api.SaveRiskTriggerInfo(request);
        }
    }
}
