/*
 * Response carrying a single string, PositionStr, which is read and written through the
 * BindableBase GetValue and SetValue helpers.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class MajorShareholderAddResponse : BindableBase, IResponse
    {
        // Properties
        public string PositionStr
        {
            get { return base.GetValue<string>(() => this.PositionStr); }
            set { base.SetValue<string>(() => this.PositionStr, value); }
        }
    }
}
