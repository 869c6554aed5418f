using System;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Plain auto-properties with no change notification, so values are expected to be set before
    /// the item is bound.
    /// </summary>
    public class MoneyType : BindableBase
    {
        /// <summary>
        /// 货币类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 货币类型名称
        /// </summary>
        public string MoneyName { get; set; }

        /// <summary>
        /// 银行号
        /// </summary>
        public string BankNo { get; set; }
    }
}
