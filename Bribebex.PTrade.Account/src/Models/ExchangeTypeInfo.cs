using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Account.Models
{
    /// <summary>
    /// A market that funds are allocated to.
    /// </summary>
    public class ExchangeTypeInfo : BindableBase
    {
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }
    }
}
