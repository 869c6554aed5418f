/*
 * Holds the back-test settings kept in memory; the price-adjustment mode list starts empty rather
 * than null, so callers can count it straight away.
 */
namespace Bribebex.PTrade.Quantization.Models
{
    using System.Collections.Generic;

    using Bribebex.PTrade.Core.Quantization.Models;

    public class WQuantBackTestSettingInfo
    {
        public WQuantBackTestSettingInfo()
        {
            this.FqTypeInfos = new List<WQuantFQTypeInfo>();
        }

        /// <summary>
        /// 复权模式信息
        /// </summary>
        public List<WQuantFQTypeInfo> FqTypeInfos { get; set; }
    }
}
