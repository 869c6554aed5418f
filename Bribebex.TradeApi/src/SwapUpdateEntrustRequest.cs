/*
 * Defines the request that modifies a swap entrust, plus three response shapes. The responses are
 * an entrust-withdraw result with a list of statuses, an open-set update result, and a browser
 * login result with a token and identity numbers. The request passes an IUser to the base Request,
 * and its properties are left for the caller to assign. Two responses keep values in private
 * fields and derive from BindableBase, while AlgoUpdateOpenSetResponse derives from Response
 * instead.
 */
using TORREBEX.Communication;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Every property starts at null or 0, and the constructor sets none of them, so the caller
    /// assigns each one it needs.
    /// </summary>
    public class SwapUpdateEntrustRequest : Request
    {
        #region Constructors
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="user"></param>
        public SwapUpdateEntrustRequest(IUser user)
            : base(user)
        {
        }
        #endregion

        #region Properties
        /// <summary>
		///合同代码
		/// </summary>
        public string ContractId { get; set; } = null;

        /// <summary>
		///修改类型
		/// </summary>
        public int OrderType { get; set; } = 0;

        /// <summary>
		///修改掛单价格
		/// </summary>
        public double EntrustPrice { get; set; } = 0;

        /// <summary>
		///修改參考价格
		/// </summary>
        public string EntrustReference { get; set; } = null;

        /// <summary>
		///修改算法参数
		/// </summary>
        public string AlgoParam { get; set; } = null;

        /// <summary>
		///委托序号
		/// </summary>
        public string OrderId { get; set; } = null;

        /// <summary>
		///追踪方式
		/// </summary>
        public string TouchMode { get; set; } = null;

        #endregion
    }

    /// <summary>
    /// ErrorNo is an int here, unlike the string ErrorNo of QueryAccountAllProfitRespnse.
    /// </summary>
    public class AlgoEntrustWithdrawResponse : BindableBase, IResponse
    {
        #region Private Fields
        private int errorNo = 0;
        private string errorInfo;
        #endregion

        #region Constructors
        public AlgoEntrustWithdrawResponse()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        ///错误号
        /// </summary>
        public int ErrorNo
        {
            get => this.errorNo;
            set
            {
                this.errorNo = value;
            }
        }
        /// <summary>
        ///错误原因
        /// </summary>
        public string ErrorInfo
        {
            get => this.errorInfo;
            set
            {
                this.errorInfo = value;
            }
        }
        #endregion
        /// <summary>
        /// This list has no initializer, so it stays null until assigned, and code that reads it
        /// should handle null before iterating.
        /// </summary>
        public System.Collections.Generic.List<AlgoEntrustWithdrawStatus> AlgoEntrustWithdrawObj { get; set; }
    }

    /// <summary>
    /// Unlike the other responses in this file, this one inherits from Response and adds only a
    /// return message.
    /// </summary>
    public class AlgoUpdateOpenSetResponse : Response
    {
        public AlgoUpdateOpenSetResponse()
        {
        }
        public string RetMessage { get; set; }
    }

    public class CYZTBrowserLoginResponse : BindableBase, IResponse
    {
        #region Private Fields
        private int errorNo = 0;
        private string errorInfo;
        /// <summary>
        /// The token is held as a string exactly as assigned, with no parsing or expiry tracking in
        /// this class.
        /// </summary>
        private string accessToken;
        /// <summary>
        /// Operator, investment unit, business date and company are all int, so each reads 0 until
        /// it is set.
        /// </summary>
        private int operatorNo = 0;
        private int investunitId = 0;
        private int businessDate = 0;
        private int companyId = 0;
        #endregion

        #region Constructors
        public CYZTBrowserLoginResponse()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        ///错误号
        /// </summary>
        public int ErrorNo
        {
            get => this.errorNo;
            set
            {
                this.errorNo = value;
            }
        }
        /// <summary>
        ///错误原因
        /// </summary>
        public string ErrorInfo
        {
            get => this.errorInfo;
            set
            {
                this.errorInfo = value;
            }
        }
        /// <summary>
        ///访问令牌
        /// </summary>
        public string AccessToken
        {
            get => this.accessToken; 
            set
            {
                this.accessToken = value;
            }
        }
        /// <summary>
        ///中转操作员
        /// </summary>
        public int OperatorNo
        {
            get => this.operatorNo; 
            set
            {
                this.operatorNo = value;
            }
        }
        /// <summary>
        ///投资单元号
        /// </summary>
        public int InvestunitId
        {
            get => this.investunitId; 
            set
            {
                this.investunitId = value;
            }
        }
        /// <summary>
        ///业务日期
        /// </summary>
        public int BusinessDate
        {
            get => this.businessDate; 
            set
            {
                this.businessDate = value;
            }
        }
        /// <summary>
        ///公司编码
        /// </summary>
        public int CompanyId
        {
            get => this.companyId; 
            set
            {
                this.companyId = value;
            }
        }
        #endregion
        /// <summary>
        /// This auto-property sits outside the region and is independent of ErrorInfo.
        /// </summary>
        public string RetMessage { get; set; }
    }
}
