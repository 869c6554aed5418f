/*
 * Request for an OTC swap option exercise signing, holding the operating branch, the swap option
 * number, a password type and the receiving bank account and its name. Properties are plain stored
 * fields, and the user goes to the Request base.
 */
using System;
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// OTC互换业务-期权行权签约申请请求
    /// 
    /// </summary>
    public class OTCSwapTurnToDealSignRequest: Request
    {

        public OTCSwapTurnToDealSignRequest(IUser user)
            : base(user)
        {

        }
        /// <summary>
        /// 操作营业部编码
        /// </summary>		
        private String _opBranchNo;
        public String OpBranchNo
        {
            get
            {
                return _opBranchNo;
            }
            set
            {
                this._opBranchNo = value;
            }
        }

        /// <summary>
        /// 互换期权编号
        /// </summary>		
        private String _optquoteNo;
        public String OptquoteNo
        {
            get
            {
                return _optquoteNo;
            }
            set
            {
                this._optquoteNo = value;
            }
        }

        /// <summary>
        /// 密码类型
        /// </summary>		
        private Char _passwordType;
        /// <summary>
        /// Password type is a single Char; an unset value is '\0', which this class does not
        /// reject.
        /// </summary>
        public Char PasswordType
        {
            get
            {
                return _passwordType;
            }
            set
            {
                this._passwordType = value;
            }
        }

        /// <summary>
        /// 收款银行账户
        /// </summary>		
        private String _bankAccount;
        /// <summary>
        /// Bank account number held as a String, so leading zeros are kept exactly.
        /// </summary>
        public String BankAccount
        {
            get
            {
                return _bankAccount;
            }
            set
            {
                this._bankAccount = value;
            }
        }

        /// <summary>
        /// 收款银行账户名称
        /// </summary>		
        private String _bankAccountName;
        /// <summary>
        /// Account name is set apart from the account number; nothing here checks that they belong
        /// together.
        /// </summary>
        public String BankAccountName
        {
            get
            {
                return _bankAccountName;
            }
            set
            {
                this._bankAccountName = value;
            }
        }
    }
}
