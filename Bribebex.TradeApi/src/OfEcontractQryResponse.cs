/*
 * Describes one record returned by an off-exchange electronic contract query. It covers the
 * application and generation dates, the client and account identifiers, the product, and the
 * contract's generation and review statuses. Unlike a class with its own fields, every property
 * stores and fetches its value through the GetValue and SetValue members it inherits from
 * Response. Each call passes a lambda that refers to the property itself. The class therefore
 * holds no state of its own, and how values are stored or defaulted is decided by that base class.
 */
using System;
using TORREBEX.Communication;
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 场外电子合同查询返回
    /// </summary>
    public class OfEcontractQryResponse : Response
    {
        /// <summary>
        /// 申请日期
        /// </summary>
        /// 
        public int InitDate
        {
            // The lambda names the property it sits in, so the reference passed to the base class
            // follows any rename of InitDate without a string to update. Every other property in
            // the class repeats this pattern with its own name.
            get { return this.GetValue(() => InitDate); }
            set { this.SetValue(() => InitDate, value); }
        }

        /// <summary>
        /// 合同生成日期
        /// </summary>
        /// 
        public int EcontractDate
        {
            get { return this.GetValue(() => EcontractDate); }
            set { this.SetValue(() => EcontractDate, value); }
        }

        /// <summary>
        /// 合同生成时间
        /// </summary>
        /// 
        public int EcontractTime
        {
            get { return this.GetValue(() => EcontractTime); }
            set { this.SetValue(() => EcontractTime, value); }
        }

        /// <summary>
        /// 网点编码
        /// </summary>
        /// 
        public int BranchNo
        {
            // BranchNo is typed as int while the account identifiers below are strings, so a
            // caller comparing or joining them must convert one side.
            get { return this.GetValue(() => BranchNo); }
            set { this.SetValue(() => BranchNo, value); }
        }

        /// <summary>
        /// 客户号(Char[8])
        /// </summary>
        /// 
        public string ClientId
        {
            get { return this.GetValue(() => ClientId); }
            // This setter does not check the Char[8] length from the summary; a longer value is
            // handed to SetValue as it is.
            set { this.SetValue(() => ClientId, value); }
        }

        /// <summary>
        /// 资金账号
        /// </summary>
        /// 
        public string FundAccount
        {
            get { return this.GetValue(() => FundAccount); }
            set { this.SetValue(() => FundAccount, value); }
        }

        /// <summary>
        /// 产品账号
        /// </summary>
        /// 
        public string ProdAccount
        {
            get { return this.GetValue(() => ProdAccount); }
            set { this.SetValue(() => ProdAccount, value); }
        }

        /// <summary>
        /// 交易账号
        /// </summary>
        /// 
        public string TransAccount
        {
            get { return this.GetValue(() => TransAccount); }
            set { this.SetValue(() => TransAccount, value); }
        }

        /// <summary>
        /// 证件类型
        /// </summary>
        /// 
        public char IdKind
        {
            // IdKind is kept as a single raw char and is not mapped to any enum here, so callers
            // compare it against character codes themselves.
            get { return this.GetValue(() => IdKind); }
            set { this.SetValue(() => IdKind, value); }
        }

        /// <summary>
        /// 证件代码(Char[24])
        /// </summary>
        /// 
        public string IdNo
        {
            get { return this.GetValue(() => IdNo); }
            set { this.SetValue(() => IdNo, value); }
        }

        /// <summary>
        /// 客户名称(Char[64])
        /// </summary>
        /// 
        public string ClientName
        {
            get { return this.GetValue(() => ClientName); }
            set { this.SetValue(() => ClientName, value); }
        }

        /// <summary>
        /// 客户类型
        /// </summary>
        /// 
        public char ClientType
        {
            get { return this.GetValue(() => ClientType); }
            set { this.SetValue(() => ClientType, value); }
        }

        /// <summary>
        /// 产品代码
        /// </summary>
        /// 
        public string ProdCode
        {
            get { return this.GetValue(() => ProdCode); }
            set { this.SetValue(() => ProdCode, value); }
        }

        /// <summary>
        /// 产品名称(char*32)
        /// </summary>
        /// 
        public string ProdtaNo
        {
            get { return this.GetValue(() => ProdtaNo); }
            set { this.SetValue(() => ProdtaNo, value); }
        }

        /// <summary>
        /// 专业投资者标识
        /// </summary>
        /// 
        public char SubRiskFlag
        {
            get { return this.GetValue(() => SubRiskFlag); }
            set { this.SetValue(() => SubRiskFlag, value); }
        }

        /// <summary>
        /// 委托方式
        /// </summary>
        /// 
        public char OpEntrustWay
        {
            get { return this.GetValue(() => OpEntrustWay); }
            set { this.SetValue(() => OpEntrustWay, value); }
        }

        /// <summary>
        /// 收费类型
        /// </summary>
        /// 
        public char ChargeType
        {
            get { return this.GetValue(() => ChargeType); }
            set { this.SetValue(() => ChargeType, value); }
        }

        /// <summary>
        /// 合同编号(Char[32])
        /// </summary>
        /// 
        public string EcontractId
        {
            get { return this.GetValue(() => EcontractId); }
            set { this.SetValue(() => EcontractId, value); }
        }

        /// <summary>
        /// 合同生成状态
        /// </summary>
        /// 
        public char EcontractStatus
        {
            // The contract generation status and the two review statuses that follow are
            // independent char properties; nothing in this class checks that their combination is
            // consistent.
            get { return this.GetValue(() => EcontractStatus); }
            set { this.SetValue(() => EcontractStatus, value); }
        }

        /// <summary>
        /// 投行标识
        /// </summary>
        /// 
        public char OfriskFlag
        {
            get { return this.GetValue(() => OfriskFlag); }
            set { this.SetValue(() => OfriskFlag, value); }
        }

        /// <summary>
        /// 托管审核状态
        /// </summary>
        /// 
        public char TrusteeCheckStatus
        {
            get { return this.GetValue(() => TrusteeCheckStatus); }
            set { this.SetValue(() => TrusteeCheckStatus, value); }
        }

        /// <summary>
        /// 管理人审核状态
        /// </summary>
        /// 
        public char ManagerCheckStatus
        {
            get { return this.GetValue(() => ManagerCheckStatus); }
            set { this.SetValue(() => ManagerCheckStatus, value); }
        }

        /// <summary>
        /// 合同生成版本(Char[8])
        /// </summary>
        /// 
        public string EcontractVersion
        {
            get { return this.GetValue(() => EcontractVersion); }
            set { this.SetValue(() => EcontractVersion, value); }
        }

        /// <summary>
        /// 回退原因(Char[128])
        /// </summary>
        /// 
        public string Remark
        {
            // Stored as given, with no trimming or Char[128] length check in this class.
            get { return this.GetValue(() => Remark); }
            set { this.SetValue(() => Remark, value); }
        }

        /// <summary>
        /// 持仓串(Char[128])
        /// </summary>
        /// 
        public string PositionStr
        {
            // PositionStr shares its name with the property in the special-product response, but
            // is documented there as Char[500] and here as Char[128]. The two classes share no
            // code, so each length note applies only to its own class.
            get { return this.GetValue(() => PositionStr); }
            set { this.SetValue(() => PositionStr, value); }
        }
    }
}
