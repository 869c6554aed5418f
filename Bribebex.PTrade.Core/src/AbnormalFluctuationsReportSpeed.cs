/*
 * Watches the value of orders placed in the last minute and flags when the buy or sell value
 * reaches a configured limit. UpdateEntrustInfos stores a copy of the order list and recomputes
 * the one-minute buy and sell totals and the orders inside the window. RiskCheck tests those
 * stored totals. EntrustRishCheck first recomputes them against the current clock, then tests
 * whether a prospective order would push its side over the limit. The limit is Da001's
 * RiskParameterA, loaded by InitParamDict and expressed in units of 10,000; recalculation and the
 * threshold tests run under the inherited Locker.
 */
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 异常账户行为风控-申报速度异常 
    /// 对1分钟内的委托金额进行监控，若触及本指标的异常交易预警条件则发出预警。
    /// </summary>
    public class AbnormalFluctuationsReportSpeed : AbnormalBehaviorRiskBase
    {
        /// <summary>
        /// 一分钟委托买金额
        /// </summary>
        public double OneMinEntrustBuyBalance { get; set; }

        /// <summary>
        /// 一分钟委托卖金额
        /// </summary>
        public double OneMinEntrustSellBalance { get; set; }

        /// <summary>
        /// 委托信息
        /// </summary>
        private List<Bribebex.TradeApi.EntrustQryResponse> EntrustInfos = new List<Bribebex.TradeApi.EntrustQryResponse>();

        /// <summary>
        /// 初始化
        /// </summary>
        public AbnormalFluctuationsReportSpeed()
        {
            InitParamDict();
        }

        /// <summary>
        /// 初始化参数字典
        /// </summary>
        public override void InitParamDict()
        {
            // RiskIndexType and RiskIndexId tag every result, and the "Da" prefix selects which
            // settings belong to this indicator.
            RiskIndexType = 'D';
            RiskIndexId = "Da";
            ParamDict = new Dictionary<string, RiskSettingQryResponse>();
            // Each setting whose key starts with "Da" is copied in. IsEnable and
            // RiskTriggerWarnModel are overwritten on every match, so the last matching key
            // enumerated decides them. If nothing matches, ParamDict stays empty, and the later
            // "Da001" lookups throw KeyNotFoundException whenever the check is enabled.
            foreach (string key in AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary.Keys)
            {
                if (key.StartsWith(RiskIndexId))
                {
                    IsEnable = AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[key].EnableFlag == '1' ? true : false;
                    RiskTriggerWarnModel = AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[key].RiskTriggerWarnModel;
                    ParamDict.Add(key, AbnormalBehaviorRiskService.AbnormalBehaviorRiskSettingDictionary[key]);
                }
            }
        }

        /// <summary>
        /// 更新委托信息
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="entrustInfos"></param>
        public void UpdateEntrustInfos(string stockCode, List<Bribebex.TradeApi.EntrustQryResponse> entrustInfos)
        {
            LogHelper.LogInfo(string.Format("异常风控日志，执行AbnormalFluctuationsReportSpeed-UpdateEntrustInfos方法，stockCode：{0},IsEnable：{1}",
                    stockCode, this.IsEnable));
            // When disabled, the incoming list is discarded and the totals keep their last values.
            if (!IsEnable) return;
            lock(Locker)
            {
                // The caller's list is copied so later changes to it do not alter the window, and
                // the totals are then recomputed at once against the current clock.
                this.EntrustInfos = new List<TradeApi.EntrustQryResponse>(entrustInfos);
                this.UpdateOneMinInfo(stockCode);
            }
        }

        /// <summary>
        /// 风控检查
        /// </summary>
        /// <param name="stockCode"></param>
        /// <returns></returns>
        public AbnormalBehaviorRiskResult RiskCheck(string stockCode)
        {
            LogHelper.LogInfo(string.Format("异常风控日志，执行AbnormalFluctuationsReportSpeed-RiskCheck方法，stockCode：{0}，IsEnable：{1}，OneMinEntrustBuyBalance：{2}，OneMinEntrustSellBalance：{3}",
                    stockCode, this.IsEnable, this.OneMinEntrustBuyBalance, this.OneMinEntrustSellBalance));
            AbnormalBehaviorRiskResult result = new AbnormalBehaviorRiskResult()
            {
                RiskIndexType = this.RiskIndexType,
                RiskIndexId = this.RiskIndexId,
                RiskTriggerWarnModel = this.RiskTriggerWarnModel,
                ParamDict = this.ParamDict,
                IsTriggered = false,
                TriggerParamDict = new Dictionary<string, string>(),
                EnableAmount = 0,
                TriggerEntrustInfos = new List<TradeApi.EntrustQryResponse>()
            };

            if (!IsEnable) return result;
            lock (Locker)
            {
                // With no order value on either side in the last recomputed window nothing can
                // trigger, so the Da001 lookup is skipped.
                if (OneMinEntrustBuyBalance == 0 && OneMinEntrustSellBalance == 0) return result;

                // RiskParameterA is in units of 10,000; for example, 500 means a threshold of
                // 5,000,000.
                var param = ParamDict["Da001"];
                LogHelper.LogInfo(string.Format("异常风控日志，AbnormalFluctuationsReportSpeed-RiskCheck方法，OneMinEntrustBuyBalance：{0}，OneMinEntrustSellBalance：{1}，param.RiskParameterA * 10000：{2}",
                    OneMinEntrustBuyBalance, OneMinEntrustSellBalance, param.RiskParameterA * 10000));
                // Buy is tested first, so when both sides reach the threshold only the buy side is
                // reported. Reaching the threshold exactly counts as triggered.
                if (OneMinEntrustBuyBalance >= param.RiskParameterA * 10000d)
                {
                    RiskCheckTriggerParam('1');
                    result.IsTriggered = true;
                    result.TriggerParamDict = this.TriggerParamDict;
                    // The result gets its own copy of the order list. The dictionary is handed
                    // over as is, because RiskCheckTriggerParam builds a new one on every trigger
                    // instead of changing the old one.
                    result.TriggerEntrustInfos = new List<TradeApi.EntrustQryResponse>(this.TriggerEntrustInfos);

                    return result;
                }
                else if (OneMinEntrustSellBalance >= param.RiskParameterA * 10000d)
                {
                    RiskCheckTriggerParam('2');
                    result.IsTriggered = true;
                    result.TriggerParamDict = this.TriggerParamDict;
                    result.TriggerEntrustInfos = new List<TradeApi.EntrustQryResponse>(this.TriggerEntrustInfos);

                    return result;
                }
                else
                {
                    return result;
                }
            }
        }

        /// <summary>
        /// 委托风控检查
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="entrustPrice"></param>
        /// <param name="entrustAmount"></param>
        /// <param name="entrustBS"></param>
        /// <returns></returns>
        public AbnormalBehaviorRiskResult EntrustRishCheck(string stockCode, double entrustPrice, double entrustAmount, char entrustBS)
        {
            LogHelper.LogInfo(string.Format("异常风控日志，执行AbnormalFluctuationsReportSpeed-EntrustRishCheck方法，stockCode：{0}，IsEnable：{1}，entrustPrice：{2}",
                    stockCode, this.IsEnable, entrustPrice));
            AbnormalBehaviorRiskResult result = new AbnormalBehaviorRiskResult()
            {
                RiskIndexType = this.RiskIndexType,
                RiskIndexId = this.RiskIndexId,
                RiskTriggerWarnModel = this.RiskTriggerWarnModel,
                ParamDict = this.ParamDict,
                IsTriggered = false,
                TriggerParamDict = new Dictionary<string, string>(),
                EnableAmount = 0,
                TriggerEntrustInfos = new List<TradeApi.EntrustQryResponse>()
            };

            if (!IsEnable) return result;
            lock (Locker)
            {
                // A zero price would break the share-count division below, so such an order passes
                // untriggered.
                if (entrustPrice == 0) return result;
                // The window is recomputed against the current clock, because orders counted at
                // the last UpdateEntrustInfos may have aged out since.
                this.UpdateOneMinInfo(stockCode);

                var param = ParamDict["Da001"];
                // Any direction other than '1' is checked against the sell total.
                var oneMinEntrustBalance = entrustBS == '1' ? OneMinEntrustBuyBalance : OneMinEntrustSellBalance;
                // This is the number of shares the order can still add before its side reaches the
                // threshold. Example: RiskParameterA 100 gives 1,000,000; with 400,000 already
                // bought this minute and a price of 10, balanceLimit is 60,000.
                double balanceLimit = (param.RiskParameterA * 10000d - oneMinEntrustBalance) / entrustPrice;
                LogHelper.LogInfo(string.Format("异常风控日志，AbnormalFluctuationsReportSpeed-EntrustRishCheck方法，entrustBS：{0}，OneMinEntrustBuyBalance：{1}，OneMinEntrustSellBalance：{2}，param.RiskParameterA：{3}，entrustPrice：{4}，balanceLimit：{5}",
                    entrustBS, this.OneMinEntrustBuyBalance, this.OneMinEntrustSellBalance, param.RiskParameterA, entrustPrice, balanceLimit));
                LogHelper.LogInfo(string.Format("异常风控日志，AbnormalFluctuationsReportSpeed-EntrustRishCheck方法，entrustAmount：{0}，balanceLimit：{1}",
                    entrustAmount, balanceLimit));
                // Continuing the example, an order of 50,000 shares passes, while 60,000 or more
                // triggers, because reaching the threshold counts.
                if (entrustAmount < balanceLimit)
                {
                    return result;
                }
                else
                {
                    // The suggested allowable quantity is balanceLimit truncated to int, passed to
                    // Utility.Round with 100 and Floor, and clamped at 0. A side already over the
                    // threshold has a negative balanceLimit and so offers nothing.
                    result.EnableAmount = Math.Max(Utility.Round((int)balanceLimit, 100, RoundType.Floor), 0);
                }
            }

            // The trigger details report the projected one-minute value including this order; in
            // the example, (400,000 + 70,000 × 10) / 10,000 = 110.
            EntrustRiskCheckTriggerParam(entrustPrice, entrustAmount, entrustBS);
            result.IsTriggered = true;
            result.TriggerParamDict = this.TriggerParamDict;
            result.TriggerEntrustInfos = new List<TradeApi.EntrustQryResponse>(this.TriggerEntrustInfos);

            return result;
        }

        /// <summary>
        /// 更新一分钟信息
        /// </summary>
        /// <param name="stockCode"></param>
        private void UpdateOneMinInfo(string stockCode)
        {
            LogHelper.LogInfo(string.Format("异常风控日志，执行AbnormalFluctuationsReportSpeed-UpdateOneMinInfo方法，stockCode：{0}",
                    stockCode));
            // The window start is an integer made of the hour (no leading zero), minutes, seconds
            // and milliseconds. At 9:31:15.250 the start is 9:30:15.250, giving 93015250.
            int beginTime = DateTime.Now.AddMinutes(-1).ToString("Hmmssfff").CastTo<int>(0);
            // The totals and the order list are rebuilt from scratch on every call, not
            // accumulated.
            OneMinEntrustBuyBalance = 0;
            OneMinEntrustSellBalance = 0;
            TriggerEntrustInfos = new List<TradeApi.EntrustQryResponse>();
            foreach (var info in EntrustInfos)
            {
                // EntrustTime is padded to six digits, then given three zero millisecond digits to
                // match beginTime's layout. For example, 93016 becomes 093016000 = 93016000, which
                // is greater than 93015250, so that order counts. Only orders strictly after the
                // window start are included.
                if (info.EntrustTime.ToString().PadLeft(6, '0').PadRight(9, '0').CastTo<int>(0) > beginTime)
                {
                    // Order value is quantity times price. An order whose direction is neither '1'
                    // nor '2' adds to neither total but is still kept in TriggerEntrustInfos.
                    if (info.EntrustBS == '1')
                    {
                        OneMinEntrustBuyBalance += info.EntrustAmount * info.EntrustPrice;
                    }
                    if (info.EntrustBS == '2')
                    {
                        OneMinEntrustSellBalance += info.EntrustAmount * info.EntrustPrice;
                    }
                    TriggerEntrustInfos.Add(info);
                }
            }
            LogHelper.LogInfo(string.Format("异常风控日志，AbnormalFluctuationsReportSpeed-UpdateOneMinInfo方法，beginTime：{0}，OneMinEntrustBuyBalance：{1}，OneMinEntrustSellBalance：{2}",
                beginTime, this.OneMinEntrustBuyBalance, this.OneMinEntrustSellBalance));
        }

        /// <summary>
        /// 风控检查-参数计算
        /// </summary>
        /// <param name="entrustBS"></param>
        private void RiskCheckTriggerParam(char entrustBS)
        {
            this.TriggerParamDict = new Dictionary<string, string>();
            // Any direction other than '1' reports the sell total, converted to units of 10,000 to
            // match RiskParameterA.
            var oneMinBalance = entrustBS == '1' ? OneMinEntrustBuyBalance / 10000d : OneMinEntrustSellBalance / 10000d;
            TriggerParamDict.Add("Da001", string.Format("{0}", oneMinBalance));
        }

        /// <summary>
        /// 委托风控检查-参数计算
        /// </summary>
        /// <param name="entrustPrice"></param>
        /// <param name="entrustAmount"></param>
        /// <param name="entrustBS"></param>
        private void EntrustRiskCheckTriggerParam(double entrustPrice, double entrustAmount, char entrustBS)
        {
            this.TriggerParamDict = new Dictionary<string, string>();
            var oneMinBalance = entrustBS == '1' ? (OneMinEntrustBuyBalance + entrustAmount * entrustPrice) / 10000d : (OneMinEntrustSellBalance + entrustAmount * entrustPrice) / 10000d;
            TriggerParamDict.Add("Da001", string.Format("{0}", oneMinBalance));
        }
    }
}
