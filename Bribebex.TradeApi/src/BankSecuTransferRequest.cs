using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    ///     银证转账请求
    /// </summary>
    public class BankSecuTransferRequest : Request
    {
        /// <summary>
        ///     构造一个银证转账请求。
        /// </summary>
        /// <param name="user">交易账户</param>
        public BankSecuTransferRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        ///     银行密码
        /// </summary>
        public string BankPassword
        {
            // Held as a plain string for the life of the object.
            get;
            set;
        }

        /// <summary>
        ///     资金密码
        /// </summary>
        public string FundPassword
        {
            get;
            set;
        }

        /// <summary>
        ///     币种.人民币"0" 5-离岸人民币(目前仅支持返回人民币“0“)
        /// </summary>
        public string MoneyType
        {
            // String "0" for renminbi; the summary says only "0" is currently returned, even
            // though 5 is listed.
            get;
            set;
        }

        /// <summary>
        ///     银行编号
        /// </summary>
        public string BankNo
        {
            get;
            set;
        }

        /// <summary>
        ///     备用 银行网点编号(4位)
        /// </summary>
        public string BankBranchID
        {
            // Expected to be four characters per the summary; length is not checked here.
            get;
            set;
        }

        /// <summary>
        ///     金额
        /// </summary>
        public double OccurBalance
        {
            // A double amount, so a value such as 0.1 is not exact.
            get;
            set;
        }

        /// <summary>
        ///     转账方向 1-银行转帐资金，2-资金转帐证券，3-证券转帐资金,4-资金转帐银行
        /// </summary>
        public char TransferDirection
        {
            // Char '1' to '4'; '1' bank to fund and '4' fund to bank are the bank-side directions,
            // '2' and '3' move between fund and securities.
            get;
            set;
        }

        /// <summary>
        ///     银行帐户(注：借据号)
        /// </summary>
        public string BankAccount
        {
            get;
            set;
        }
    }
}
