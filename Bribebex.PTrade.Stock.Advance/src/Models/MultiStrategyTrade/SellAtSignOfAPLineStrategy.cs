/*
 * Decides whether to act on a quote snapshot from AP line signals, either once per clock minute or
 * on every snapshot, depending on IsCalcuRealTime. Both modes return true when any of the Clean,
 * Stage1 or Stage2 flags is set, and both log the flags. Reset clears the per-minute marker and
 * the pause flag, then stops and disposes APStrategyTimer. Clone copies the settings, including
 * the mode.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Attributes;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    public class SellAtSignOfAPLineStrategy : APSignStrategy
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        [DisplayName("开始时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime BeginTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [DisplayName("结束时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public override DateTime EndTime { get; set; }

        /// <summary>
        /// 是否实时计算AP信号
        /// </summary>
        [DisplayName("实时计算AP信号")]
        [Tooltip("勾选则按实时计算AP信号，不勾选则按分钟计算AP信号。")]
        public bool IsCalcuRealTime { get { return GetValue(() => IsCalcuRealTime); } set { SetValue(() => IsCalcuRealTime, value); } }

        /// <summary>
        /// 委托价格
        /// </summary>
        [DisplayName("委托价格")]
        public override TriggerHandicap EntrustHandicap { get; set; }

        /// <summary>
        /// 上次计算时间
        /// </summary>
        [JsonIgnore]
        private int LastMintue { get; set; }

        #region 控制方法

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            this.StrategyType = StrategyType.SellAtSignOfAPLine;
            EntrustBS = '2';
            BeginTime = DateTime.Today.AddHours(9);
            EndTime = DateTime.Today.AddHours(15);
            EntrustHandicap = TriggerHandicap.BidPrice5;
        }

        /// <summary>
        /// 判断当前行情是否满足当前策略
        /// </summary>
        /// <param name="snapshot"></param>
        /// <returns></returns>
        public override bool Verify(QUABERIX.Common.Models.QuoteSnapshot snapshot)
        {
            #region 判断这分钟之前是否已经计算过AP指标
            // In per-minute mode the snapshot time becomes an HHmm integer, so 10:35:12 becomes
            // 1035; a second snapshot in the same minute returns false without recomputing the
            // signal.
            if (!IsCalcuRealTime)
            {
                var min = snapshot.DataTime.ToString("HHmm").CastTo<int>(0);
                if (min == LastMintue)
                {
                    return false;
                }
                // The minute is stored before the signal is computed, so a minute whose signal is
                // false is not retried by later snapshots in that minute.
                this.LastMintue = min;

                var aplineSign = MultiStrategyTradeService.GetApLineSign(snapshot);
                var verify = aplineSign.Clean || aplineSign.Stage1 || aplineSign.Stage2;
                if (verify)
                {
                    this.LogAction?.Invoke($"{this.StrategyKey} {snapshot.DataTime} AP信号计算[提示]：清风信号[{aplineSign.Clean}] 一阶段逃命[{aplineSign.Stage1}] 二阶段逃命[{aplineSign.Stage2}]");
                }
                else
                {
                    this.LogAction?.Invoke($"{this.StrategyKey} AP信号计算[提示]：清风信号[{aplineSign.Clean}] 一阶段逃命[{aplineSign.Stage1}] 二阶段逃命[{aplineSign.Stage2}]");
                }
                return verify;
            }
            else
            {
                // Real-time mode recomputes the signal on every snapshot, with no per-minute
                // throttling.
                var result = MultiStrategyTradeService.GetRealTimeApData(snapshot);
                var sign = result.Sign;
                // The newest power line entry is logged as JSON; an empty list yields null, which
                // serializes as "null".
                var powerline = result.PowerLineList.LastOrDefault();
                var verify = sign.Clean || sign.Stage1 || sign.Stage2;
                if (verify)
                {
                    this.LogAction?.Invoke($"{this.StrategyKey} {snapshot.DataTime} 实时AP信号计算[提示]：清风信号[{sign.Clean}] 一阶段逃命[{sign.Stage1}] 二阶段逃命[{sign.Stage2}]。" +
                        $"当前计算得到的参数：[{Newtonsoft.Json.JsonConvert.SerializeObject(powerline)}]");
                }
                else
                {
                    this.LogAction?.Invoke($"{this.StrategyKey} 实时AP信号计算[提示]：清风信号[{sign.Clean}] 一阶段逃命[{sign.Stage1}] 二阶段逃命[{sign.Stage2}]。" +
                        $"当前计算得到的参数：[{Newtonsoft.Json.JsonConvert.SerializeObject(powerline)}]");
                }
                return verify;
            }
            
            #endregion
        }

        /// <summary>
        /// 重置策略参数（用于循环触发）
        /// </summary>
        public override void Reset()
        {
            IsPausing = false;
            // Clearing LastMintue lets the next snapshot compute the signal again.
            this.LastMintue = 0;
            // The null-conditional calls let Reset run when no timer exists.
            this.APStrategyTimer?.Stop();
            this.APStrategyTimer?.Dispose();
        }

        public override object Clone()
        {
            // LastMintue is not copied, so the clone computes the signal on its first snapshot.
            return new SellAtSignOfAPLineStrategy
            {
                BeginTime = BeginTime,
                EndTime = EndTime,
                EntrustHandicap = EntrustHandicap,
                IsCalcuRealTime = IsCalcuRealTime,
            };
        }

        #endregion 控制方法
    }
}
