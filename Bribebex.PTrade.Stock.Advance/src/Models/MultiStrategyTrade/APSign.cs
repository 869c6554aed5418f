/*
 * Records a sign as a time, a parameter object and six on/off flags, each flag also readable as a
 * 0 or 1 integer. IsEffective tells whether the record matches a given time and parameter set.
 */
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    public class APSign
    {
        /// <summary>
        /// 时间
        /// </summary>
        public int Time { get; set; }

        /// <summary>
        /// 参数
        /// </summary>
        public SignParam SignParam { get; set; }

        /// <summary>
        /// 开启AP或AL提示
        /// </summary>
        public bool Attention { get; set; }
        /// <summary>
        /// Each ...Value property maps its flag to 1 when true and 0 when false, for code that
        /// needs the flags as numbers.
        /// </summary>
        public int AttentionValue { get { return Attention ? 1 : 0; } }

        /// <summary>
        /// 开启AP警告
        /// </summary>
        public bool Attention2 { get; set; }
        public int Attention2Value { get { return Attention2 ? 1 : 0; } }

        /// <summary>
        /// 探底
        /// </summary>
        public bool Bottom { get; set; }
        public int BottomValue { get { return Bottom ? 1 : 0; } }

        /// <summary>
        /// 清探
        /// </summary>
        public bool Clean { get; set; }
        public int CleanValue { get { return Clean ? 1 : 0; } }


        /// <summary>
        /// 手动风险策略
        /// </summary>
        public bool Stage1 { get; set; }
        public int Stage1Value { get { return Stage1 ? 1 : 0; } }

        /// <summary>
        /// 自动风险策略
        /// </summary>
        public bool Stage2 { get; set; }
        public int Stage2Value { get { return Stage2 ? 1 : 0; } }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public APSign()
        {
            // Gives instances built this way a non-null SignParam, because IsEffective calls
            // Equals on it.
            SignParam = new SignParam();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public APSign(int time, SignParam signParam)
        {
            Time = time;
            SignParam = signParam;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEffective(int time, SignParam signParam)
        {
            // Matches only when the times are equal and SignParam's own Equals accepts the given
            // parameters; a record with time 930 never matches a query for 931.
            return time == Time
                && SignParam.Equals(signParam);
        }
    }
}
