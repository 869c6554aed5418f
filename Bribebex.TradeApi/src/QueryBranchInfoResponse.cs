namespace Bribebex.TradeApi
{
    /// <summary>
    /// 证券分支机构查询
    /// </summary>
    public class QueryBranchInfoResponse : Bribebex.WPF.Core.BindableBase, IResponse
    {
        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount { get { return GetValue(() => FundAccount); } set { SetValue(() => FundAccount, value); } }
        /// <summary>
        /// 二级分支
        /// </summary>
        public string Orgid { get { return GetValue(() => Orgid); } set { SetValue(() => Orgid, value); } }
        /// <summary>
        /// 一级分支
        /// </summary>
        public string BranchNo { get { return GetValue(() => BranchNo); } set { SetValue(() => BranchNo, value); } }
        /// <summary>
        /// 分支机构名称
        /// </summary>
        public string BranchName { get { return GetValue(() => BranchName); } set { SetValue(() => BranchName, value); } }
        /// <summary>
        /// 营业部编码
        /// </summary>
        public string ClientId { get { return GetValue(() => ClientId); } set { SetValue(() => ClientId, value); } }
        /// <summary>
        /// 资产性质
        /// </summary>
        public char AssetProp { get { return GetValue(() => AssetProp); } set { SetValue(() => AssetProp, value); } }
    }
}
