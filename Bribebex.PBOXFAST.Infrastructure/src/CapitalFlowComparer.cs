using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 资金流水对比器
    /// </summary>
    public class CapitalFlowComparer : IEqualityComparer<CapitalFlowQryResponse>
    {
        /// <summary>
        /// 相等则移除
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)] // 防止 net pdb 代理，从而无法获取正确的方法名
        public bool Equals(CapitalFlowQryResponse x, CapitalFlowQryResponse y)
        {
            // Two records count as the same flow when both serial number and business flag match.
            // Other fields are ignored, so Distinct or Except treat such records as duplicates.
            return x.SerialNo == y.SerialNo && x.BusinessFlag == y.BusinessFlag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] // 防止 net pdb 代理，从而无法获取正确的方法名
        public int GetHashCode(CapitalFlowQryResponse obj)
        {
            // The hash is built from the same two fields as Equals, so equal records always hash
            // alike.
            return new { obj.SerialNo, obj.BusinessFlag }.GetHashCode();
        }
    }
}
