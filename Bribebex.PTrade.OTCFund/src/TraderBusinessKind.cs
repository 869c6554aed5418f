namespace Bribebex.PTrade.OTCFund
{
    /// <summary>
    /// Operator kinds that the operator dialog offers, as the OTCOperator.OperatorKind codes the fund
    /// screens tell apart: '0' (the dialog's default, full rights: trades and sets dividends) and '1'.
    /// </summary>
    internal static class TraderBusinessKind
    {
        /// <summary>
        /// 全部权限
        /// </summary>
        internal const char OTCOperatorAllAuthority = '0';

        /// <summary>
        /// 修改下属权限
        /// </summary>
        internal const char ModifySubordinatePermissions = '1';
    }
}
