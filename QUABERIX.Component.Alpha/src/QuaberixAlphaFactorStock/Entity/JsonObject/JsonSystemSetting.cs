/*
 * Maps system settings: weight type, position frequency, benchmark code, calculation type and
 * gear, plus a cost ratio. If a reply omits the last two, as the sample does, they stay 0.
 */
using Newtonsoft.Json;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity.JsonObject
{
    /// <summary>
    /// 获取系统设置
    /// 结果：
    ///{
    ///    "factor_weight_type": 1,
    ///    "position_frequency": 1,
    ///    "benchmark_code": "000001.XSHG",
    ///    "factor_calc_type": 1
    ///}
    /// </summary>
    internal class JsonSystemSetting
    {
        public int factor_weight_type { get; set; }
        public int position_frequency { get; set; }
        public string benchmark_code { get; set; }
        public int factor_calc_type { get; set; }
        public int factor_calc_gear { get; set; }
        public int position_cost_ratio { get; set; }
    }
}
