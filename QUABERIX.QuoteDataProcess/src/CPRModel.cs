using QUABERIX.Core;
using QUABERIX.Common.Models;

namespace QUABERIX.QuoteDataProcess
{
    /// <summary>
    /// CPR返回
    /// </summary>
    public class CPRModel
    {
        /// <summary>
        /// 标的物ID
        /// </summary>
        public string Underlying { get; set; }
        /// <summary>
        /// 品种编码
        /// </summary>
        public string BreedCode { get; set; }
        /// <summary>
        /// 到期日
        /// </summary>
        public int ExpireDate { get; set; }
        /// <summary>
        /// 主力月次月等
        /// </summary>
        public MonthLevelType MonthLevel { get; set; }
        /// <summary>
        /// 月份分级类型
        /// </summary>
        public enum MonthLevelType
        {
            /// <summary>
            /// 其他月份
            /// </summary>
            Other = 0,
            /// <summary>
            /// 主力月份
            /// </summary>
            MainMonth = 1,
            /// <summary>
            /// 次主力月份
            /// </summary>
            SecondaryMonth = 2
        }
    }
}
