using Bribebex.Debug;
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    ///  [47487]fa.conbexe.宏汇组合行权响应
    /// </summary>
    public class OptionCombExerciseResponse : Response
    {
        /// <summary>
        /// 初始日期
        /// </summary>		
		public int InitDate
		{
			// These are plain auto-properties, so an unset InitDate reads as 0, EntrustNo as null,
			// and the other ints as 0.
			get;set;
		}
        /// <summary>
        /// 合同序号
        /// </summary>		
		public string EntrustNo
		{
			// EntrustNo is kept as a string, so treat it as text rather than converting it to a
			// number.
			get;set;
		}
        /// <summary>
        /// 批号
        /// </summary>		
		public int BatchNo
		{
			get;set;
		}
        /// <summary>
        /// 委托时间
        /// </summary>		
		public int EntrustTime
		{
			get;set;
		}

    }

}
