/*
 * Describes one plugin entry: identity, display name, contract, and flags for quotation-time
 * dependence, required user type and copy support, with the plugin itself created lazily.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using System;

namespace Bribebex.PTrade.Core
{
    public class LazyPlugin : BindableBase
    {
        public string Id { get; set; }

        public string Name
        {
            get { return GetValue(() => Name); }
            set { SetValue(() => Name, value); }
        }

        /// <summary>
        /// Lazy&lt;IPlugin&gt; builds the plugin only on the first read of Value.
        /// </summary>
        public Lazy<IPlugin> Plugin { get; set; }

        public string Contract { get; set; }

        /// <summary>
        /// 指示该功能是否依赖可交易时间
        /// </summary>
        public bool NeedQuotation { get; set; }

        public UserType NeedUser { get; set; }

        public bool EnableCopy { get; set; }
    }
}
