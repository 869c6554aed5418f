/*
 * Holds one account's type, display names, fund account and a client-capital flag for data
 * binding. Every property keeps its value in the BindableBase store through GetValue and SetValue,
 * keyed by a lambda that names that same property.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 账户信息
    /// </summary>
    public class AccountInfo : BindableBase
    {
        /// <summary>
        /// 账户类型
        /// </summary>
        public UserType AccountType
        {
            get { return GetValue<UserType>(() => AccountType); }
            set { SetValue<UserType>(() => AccountType, value); }
        }

        /// <summary>
        /// 账户名称
        /// </summary>
        public string AccountName
        {
            get { return GetValue<string>(() => AccountName); }
            set { SetValue<string>(() => AccountName, value); }
        }

        /// <summary>
        /// 账户类型
        /// </summary>
        public string AccountTypeName
        {
            // AccountTypeName is a separate string. Nothing here derives it from AccountType, so
            // callers must set both.
            get { return GetValue<string>(() => AccountTypeName); }
            set { SetValue<string>(() => AccountTypeName, value); }
        }

        /// <summary>
        /// 资金账户
        /// </summary>
        public string Account
        {
            get { return GetValue<string>(() => Account); }
            set { SetValue<string>(() => Account, value); }
        }

        /// <summary>
        /// 客户实际资金
        /// </summary>
        public bool EnableClientCapital
        {
            get { return GetValue<bool>(() => EnableClientCapital); }
            set { SetValue<bool>(() => EnableClientCapital, value); }
        }
    }
}
