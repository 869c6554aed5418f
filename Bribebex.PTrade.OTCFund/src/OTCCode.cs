using System;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCFund
{
    /// <summary>
    /// OTC产品组合
    /// </summary>
    public class OTCCode : BindableBase
    {
        /// <summary>
        /// 产品代码
        /// </summary>
        public string ProdtaNo { get { return GetValue(() => ProdtaNo); } set { SetValue(() => ProdtaNo, value); } }
        /// <summary>
        /// 产品子户代码
        /// </summary>
        public string ProdCode { get { return GetValue(() => ProdCode); } set { SetValue(() => ProdCode, value); } }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProdName { get { return GetValue(() => ProdName); } set { SetValue(() => ProdName, value); } }

        /// <summary>
        /// 哈希码
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // A null ProdtaNo or ProdCode hashes as 0. Kept
            // consistent with Equals by hashing the same two fields.
            return (ProdtaNo == null ? 0 : ProdtaNo.GetHashCode()) + (ProdCode == null ? 0 : ProdCode.GetHashCode());
        }

        /// <summary>
        /// 对象相等
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Requires the exact same runtime type, so a subclass instance never equals an
            // OTCCode.
            if (!obj.GetType().Equals(this.GetType()))
            {
                return false;
            }

            OTCCode code = obj as OTCCode;

            // ProdName is ignored: two codes with the same ProdtaNo and ProdCode are equal even if
            // named differently. Null fields compare equal only to null.
            return string.Equals(this.ProdtaNo, code.ProdtaNo) && string.Equals(this.ProdCode, code.ProdCode);
        }
    }
}
