namespace Bribebex.TradeApi
{
    /// <summary>
    /// 场外直接申购请求
    /// </summary>
    public class OTCDirectEntrustRequest : Request
    {
        /// <summary>
        /// Every request takes the user it is sent for, passed on to Request. It mixes switch
        /// fields with share and amount fields, so a single type carries both subscription and
        /// switching.
        /// </summary>
        public OTCDirectEntrustRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 操作员代码
        /// </summary>
        public string OperatorNo { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string OpPassword { get; set; }

        /// <summary>
        /// 产品编号
        /// </summary>
        public string ProdtaNo { get; set; }

        /// <summary>
        /// 产品代码
        /// </summary>
        public string ProdCode { get; set; }

        /// <summary>
        /// 转换到产品编号
        /// </summary>
        public string SwitchProdtaNo { get; set; }

        /// <summary>
        /// 转换到产品代码
        /// </summary>
        public string SwitchProdCode { get; set; }

        /// <summary>
        /// 申购份额
        /// </summary>
        public int EntrustAmount { get; set; }

        /// <summary>
        /// 申购金额
        /// </summary>
        public double EntrustBalance { get; set; }

        /// <summary>
        /// 分红方式
        /// </summary>
        public char DividendWay { get; set; }

        /// <summary>
        /// 配售代码
        /// </summary>
        public string AllotNo { get; set; }

        /// <summary>
        /// 直销业务类型
        /// </summary>
        public string DirectbusiType { get; set; }
    }

    /// <summary>
    /// 操作员信息修改
    /// </summary>
    public class OTCOperatorModRequest : Request
    {
        /// <summary>
        /// Only the operator code and name are carried. The code picks the operator, and there is
        /// no field for password or kind, so those cannot be changed through this request.
        /// </summary>
        public OTCOperatorModRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 操作员代码
        /// </summary>
        public string OperatorNo { get; set; }

        /// <summary>
        /// 操作员姓名
        /// </summary>
        public string OperatorName { get; set; }
    }

    /// <summary>
    /// 操作员删除请求
    /// </summary>
    public class OTCOperatorDelRequest : Request
    {
        /// <summary>
        /// The operator code is the only field, so the operator to delete is chosen by that code
        /// alone.
        /// </summary>
        public OTCOperatorDelRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 操作员代码
        /// </summary>
        public string OperatorNo { get; set; }
    }

    /// <summary>
    /// 操作员登录请求
    /// </summary>
    public class OTCOperatorLoginRequest : Request
    {
        /// <summary>
        /// The operator password travels as plain string properties on the object. Nothing here
        /// masks or clears it after use.
        /// </summary>
        public OTCOperatorLoginRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 操作员代码
        /// </summary>
        public string OperatorNo { get; set; }

        /// <summary>
        /// 操作员密码
        /// </summary>
        public string OpPassword { get; set; }
    }

    /// <summary>
    /// 操作员密码修改请求
    /// </summary>
    public class OTCOperatorModPwdRequest : Request
    {
        /// <summary>
        /// The current password and the new one are both carried. The type sets no rule that they
        /// must differ or be non-empty.
        /// </summary>
        public OTCOperatorModPwdRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 操作员代码
        /// </summary>
        public string OperatorNo { get; set; }

        /// <summary>
        /// 操作员密码
        /// </summary>
        public string OpPassword { get; set; }

        /// <summary>
        /// 新密码
        /// </summary>
        public string NewPassword { get; set; }
    }

    /// <summary>
    /// 操作员添加请求
    /// </summary>
    public class OTCOperatorAddRequest : Request
    {
        /// <summary>
        /// No operator code is set here, unlike modify and delete. OperatorKind is a char, so it
        /// defaults to '\0' when left unset.
        /// </summary>
        public OTCOperatorAddRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 操作员姓名
        /// </summary>
        public string OperatorName { get; set; }

        /// <summary>
        /// 操作员密码
        /// </summary>
        public string OpPassword { get; set; }

        /// <summary>
        /// 操作员类型
        /// </summary>
        public char OperatorKind { get; set; }
    }

    /// <summary>
    /// 交易流水查询请求
    /// </summary>
    public class OTCDirectQryRequest : Request
    {
        /// <summary>
        /// PositionStr is a paging cursor. When a query is repeated with the cursor from the last
        /// page, the results carry on from that point.
        /// </summary>
        public OTCDirectQryRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 操作员代码
        /// </summary>
        public string OperatorNo { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string OpPassword { get; set; }

        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get; set; }
        public string PageRequest { get; set; }
        public string QueryRows { get; set; }
        public char Status { get; set; }
        public char OrderType { get; set; }
        public char PlaceType { get; set; }
        public char OrderWay { get; set; }
        public string CsfcBeginDate { get; set; }
        public string CsfcEndDate { get; set; }
        public string ProdCode { get; set; }
        public string OrderNo { get; set; }
    }

    /// <summary>
    /// 操作员查询请求
    /// </summary>
    public class OTCOperatorQryRequest : Request
    {
        /// <summary>
        /// There are no fields beyond what Request holds, so the query is scoped only by the user
        /// passed in.
        /// </summary>
        public OTCOperatorQryRequest(IUser user) : base(user)
        {
        }
        public string AgencyNo { get; set; }
        public string RealTraderCode { get; set; }
    }
}
