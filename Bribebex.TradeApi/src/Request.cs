namespace Bribebex.TradeApi
{
    /// <summary>
    /// 请求
    /// </summary>
    public abstract class Request : IRequest
    {
        /// <summary>
        /// 默认构造函数，需要指定交易用户
        /// </summary>
        /// <param name="user">交易/行情用户</param>
        public Request(IUser user)
        {
            // A null user is accepted and leaves every field at its default: null strings, zero
            // numbers and '\0' chars. CombiNo, PtEntrustSrc, RelationName, Relation_Tel,
            // CbpconferId and AgreementId are never copied from the user here, so callers must set
            // them on each request.
            if (user != null)
            {
                this.OpEntrustWay = user.OpEntrustWay;
                this.OpStation = user.OpStation;
                this.BranchNo = user.BranchNo;
                this.ClientId = user.ClientId;
                this.FundAccount = user.FundAccount;
                // The password is copied as given; when serialized to JSON it goes through
                // PasswordJsonConverter rather than the default string writer.
                this.Password = user.Password;
                this.UserToken = user.UserToken;
                this.BrokerId = user.BrokerId;
                this.ClientGuid = user.ClientGuid;
                this.ClientInfo = user.ClientInfo;
                this.ClientIP = user.ClientIP;
                this.ClientMAC = user.ClientMAC;
                this.DiskSerial = user.DiskSerial;
                this.QueryRequestNum = user.QueryRequestNum;
                this.AccountCode = user.AccountCode;
                this.AssetNo = user.AssetNo;
                this.AssetProp = user.AssetProp;
                this.IsEncode = user.IsEncode;
            }
        }

        /// <summary>
        /// 委托方式
        /// </summary>
        public char OpEntrustWay { get; set; }

        /// <summary>
        /// 委托站点
        /// </summary>
        public string OpStation { get; set; }

        /// <summary>
        /// 营业部代码
        /// </summary>
        public int BranchNo { get; set; }

        /// <summary>
        /// 客户代码
        /// </summary>
        public string ClientId { get; set; }
        /// <summary>
        /// 资金账户
        /// </summary>
        public string FundAccount { get; set; }
        /// <summary>
        /// 资产账户
        /// </summary>
        public char AssetProp { get; set; }
        /// <summary>
        /// 交易密码
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(PasswordJsonConverter))]
        public string Password { get; set; }
        /// <summary>
        /// 用户Token
        /// </summary>
        public string UserToken { get; set; }
        /// <summary>
        /// 券商代码
        /// </summary>
        public string BrokerId { get; set; }
        /// <summary>
        /// 客户端GUID
        /// </summary>
        public string ClientGuid { get; set; }
        /// <summary>
        /// 客户端版本
        /// </summary>
        public string ClientInfo { get; set; }
        /// <summary>
        /// 客户端IP
        /// </summary>
        public string ClientIP { get; set; }
        /// <summary>
        /// 客户端Mac地址
        /// </summary>
        public string ClientMAC { get; set; }
        /// <summary>
        /// 客户端硬盘号
        /// </summary>
        public string DiskSerial { get; set; }
        /// <summary>
        /// 查询请求数
        /// </summary>
        public int QueryRequestNum { get; set; }
        /// <summary>
        /// 交易所股东代码
        /// </summary>
        public string AccountCode { get; set; }
        /// <summary>
        /// 席位编号
        /// </summary>
        public string AssetNo { get; set; }
        /// <summary>
        /// 组合编号
        /// </summary>
        public string CombiNo { get; set; }

        /// <summary>
        /// PT算法交易指令来源
        /// </summary>
        public int PtEntrustSrc { get; set; }

        /// <summary>
        /// 总资产联系人姓名
        /// </summary>
        public string RelationName { get; set; }

        /// <summary>
        /// 总资产联系人电话
        /// </summary>
        public string Relation_Tel { get; set; }

        /// <summary>
        /// 总资产联会议编号
        /// </summary>
        public string CbpconferId { get; set; }

        /// <summary>
        /// 加密串
        /// </summary>
        public string IsEncode { get; set; }

        /// <summary>
        /// 账户类型
        /// </summary>
        public string AgreementId { get; set; }

        /// <summary>
        /// 请求名称、请求编号与功能号，由各请求在构造时设定
        /// </summary>
        public string RequestName { get; set; }

        public string RequestNo { get; set; }

        public int FunctionNo { get; set; }

        /// <summary>
        /// 服务名称
        /// </summary>
        public string ServiceName { get; set; }

        /// <summary>
        /// 消息类型
        /// </summary>
        public uint TradeMsgType { get; set; }

        /// <summary>
        /// 各客户已登记的禁用控件，以客户代码为键
        /// </summary>
        protected static readonly System.Collections.Generic.Dictionary<string, object> allDisableControls = new System.Collections.Generic.Dictionary<string, object>();
    }
}
