#region

using System.Xml.Serialization;

#endregion

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Operator record for the swap desk; OperatorKind holds the role codes listed on that
    /// property, and OpPassword is kept as a plain string.
    /// </summary>
    public class OTCOperator
    {
        /// <summary>
        /// 操作员编号
        /// </summary>
        public string OperatorNo { get; set; }

        /// <summary>
        /// 操作员姓名
        /// </summary>
        public string OperatorName { get; set; }

        /// <summary>
        /// 操作员类型 1:交易员 ,2:信用风控管理员, 3:操作管理员（可以绕过信用风控), 0:管理下的子账户
        /// </summary>
        public char OperatorKind { get; set; }

        /// <summary>
        /// 操作员密码
        /// </summary>
        public string OpPassword { get; set; }
    }
}
