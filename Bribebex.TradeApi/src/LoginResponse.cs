using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Response DTO filled after a successful login. All members are settable, and only
    /// AgreementInfos gets a value here; the rest keep their type defaults until assigned.
    /// </summary>
    public class LoginResponse : IResponse
    {
        public LoginResponse()
        {
            // Starts as an empty list so callers can iterate or count signed agreements without a
            // null check when the login carries none.
            this.AgreementInfos = new List<AgreementInfoQryResponse>();
        }

        /// <summary>
        /// Dates and times here are plain ints, not DateTime, so they are not checked or converted
        /// on assignment.
        /// </summary>
        public int InitDate { get; set; }
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public string FundAccount { get; set; }
        public string UserToken { get; set; }
        public string OpStation { get; set; }
        /// <summary>
        /// The char flags default to '\0' when unset, which is distinct from any letter code such
        /// as VipFlag 'N'.
        /// </summary>
        public char AssetProp { get; set; }
        public char OrganFlag { get; set; }
        public int CorpRiskLevel { get; set; }
        public int CorpEndDate { get; set; }
        public int BranchNo { get; set; }
        /// <summary>
        /// 口令风险提示，长度范围为 0-128
        /// </summary>
        public string PasswordRiskTips { get; set; }
        /// <summary>
        /// The Last* members hold the previous session's station, IP, MAC and logout/login stamps,
        /// separate from the current OpStation and OpEntrustWay.
        /// </summary>
        public char LastOpEntrsutWay { get; set; }
        public string LastOpStation { get; set; }
        public string LastIP { get; set; }
        public string LastMAC { get; set; }
        public int LastLogoutDate { get; set; }
        public int LastLogoutTime { get; set; }
        public int LastLoginDate { get; set; }
        public int LastLoginTime { get; set; }
        /// <summary>
        /// 用位表示客户最大权限，每一位代表不同的意义，各位代表的意义如下：
        ///bit0（从左到右的顺序）：融资融券权限；
        ///bit1：期权权限；
        ///bit2：查询沪港通列表权限；
        ///bit3：网络服务URL生成权限；
        ///bit4：默认风险测评查询权限；
        ///bit5：上海市场港股通权限；
        ///bit6：网上预受要约权限；
        ///bit7：通用权限可用权限（此标识为1时才能使用1021通用权限查询功能）。
        ///            0：不具有相应权限
        ///            1：具有相应权限
        /// bit0=1:具有融资融券权限，0：不具有
        /// bit1=1: 具有期权权限，0:不具有
        /// bit2=1: 具有沪港通权限，0:不具有
        /// bit3=1: 具有生网络服务URL生成权限，0:不具有
        /// bit4=1: 具有默认风险测评查询权限，0:不具有
        /// bit5=1: 具有上海市场港股通权限，0:不具有
        /// bit6=1: 具有网上预受要约权限，0:不具有
        /// bit7=1: 具有通用权限可用权限，0:不具有
        /// </summary>
        public string ClientRights { get; set; }
        public int SysnodeId { get; set; }
        /// <summary>
        /// 0：单结点主结点；
        ///            1：单节点从结点；
        ///            2：多结点主结点；
        ///            3：多结点从结点
        /// </summary>
        public int NodeType { get; set; }
        public char OpEntrustWay { get; set; }
        /// <summary>
        /// The setter can replace the list with null, so the empty-list guarantee holds only until
        /// it is assigned.
        /// </summary>
        public List<AgreementInfoQryResponse> AgreementInfos { get; set; }
        /// <summary>
        /// I:Inited 系统初始化,B:Busy繁忙,C:Closed系统关闭,R:Ready系统就绪
        /// </summary>
        public char SysStatus { get; set; }
        /// <summary>
        /// 硬件/软件授权信息校验错误号
        /// </summary>
        public int ErrorNo { get; set; }
        /// <summary>
        /// 硬件/软件授权信息校验错误描述
        /// </summary>
        public string ErrorInfo { get; set; }
        /// <summary>
        /// 是否双hub模式
        /// </summary>
        public bool IsTwoHub { get; set; }
        /// <summary>
        /// 分区server id
        /// </summary>
        public int ParttionId { get; set; }
        /// <summary>
        /// 行内定量服务器ID
        /// </summary>
        public string QuantServerId { get; set; }
        /// <summary>
        /// 请求节点的核心系统版本号,证券为五位，公募为八位，金融期货为四位，黄金、银行、贵金属为三位
        /// </summary>
        public string SysVersionNo { get; set; }
        /// <summary>
        /// vip功能开关标识（为true时，VipFlag字段才有效）
        /// </summary>
        public bool IsEnableVipFlag { get; set; }
        /// <summary>
        /// 是否vip标识(N-非vip 用户；Y-VIP用户；）
        /// </summary>
        public char VipFlag { get; set; }
        /// <summary>
        /// 口令复杂度检查标识
        ///Y:开启
        ///N:关闭
        /// </summary>
        public char WeakPwdCheckFlag { get; set; }
    }
}
