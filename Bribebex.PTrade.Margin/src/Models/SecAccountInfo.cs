/*
 * Holds one account with its type and a separate type name, each stored through the base class's
 * GetValue and SetValue.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.Models
{
    public class SecAccountInfo : BindableBase
    {

        public UserType AccountType
        {
            get { return GetValue(() => AccountType); }
            set { SetValue(() => AccountType, value); }
        }

        /// <summary>
        /// AccountTypeName is set independently and is not derived from AccountType here.
        /// </summary>
        public string AccountTypeName
        {
            get { return GetValue(() => AccountTypeName); }
            set { SetValue(() => AccountTypeName, value); }
        }

        public string Account
        {
            get { return GetValue(() => Account); }
            set { SetValue(() => Account, value); }
        }
    }
}
