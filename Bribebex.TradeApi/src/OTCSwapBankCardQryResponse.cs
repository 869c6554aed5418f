using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 场外期权掉期银行账户绑定状态查询响应
    /// </summary>
    public class OTCSwapBankCardQryResponse : BindableBase, IResponse
    {

        /// <summary>
        /// 银行卡号
        /// </summary>
        public string BankAccount
        {
            // These setters raise no change notification of their own. Bound views only see values
            // assigned before binding, or values that are refreshed through the base class.
            get;

            set;
        }

        /// <summary>
        /// 银行户名
        /// </summary>
        public string BankAccountName
        {
            get;

            set;
        }

        /// <summary>
        /// 分支行名称
        /// </summary>
        public string BankBranchName
        {
            get;

            set;
        }

        /// <summary>
        /// 银联号
        /// </summary>
        public string BankBigpayNo
        {
            get;

            set;
        }
    }
}
