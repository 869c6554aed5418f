using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using System.Collections.Generic;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 额度分配-交易账号信息
    /// </summary>
    public class QuotaDistributionAccountInfo : BindableBase
    {
        /// <summary>
        /// Both lists are created up front, so a new account never has null lists.
        /// </summary>
        public QuotaDistributionAccountInfo()
        {
            Traders = new List<QuotaDistributionTraderInfo>();
            FareInfos = new List<QuotaDistributionFareInfo>();
        }

        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }

        /// <summary>
        /// 交易密码
        /// </summary>
        public string Password
        {
            get { return GetValue(() => Password); }
            set { SetValue(() => Password, value); }
        }

        /// <summary>
        /// 特计佣规则
        /// </summary>
        public List<QuotaDistributionFareInfo> FareInfos
        {
            // These are plain lists. Assigning a new list raises a change notification, but adding
            // or removing items does not.
            get { return GetValue(() => FareInfos); }
            set { SetValue(() => FareInfos, value); }
        }

        /// <summary>
        /// 当前账号下，可以用于交易的操盘手列表
        /// </summary>
        public List<QuotaDistributionTraderInfo> Traders
        {
            get { return GetValue(() => Traders); }
            set { SetValue(() => Traders, value); }
        }
    }
}
