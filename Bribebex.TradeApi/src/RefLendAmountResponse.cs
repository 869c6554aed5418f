/*
 * Holds the quantity from the reverse-repo lendable-amount query, stored through BindableBase's
 * GetValue and SetValue keyed by the property.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{

	/// <summary>
    /// 逆回购可融数据查询
    /// </summary>
	public class RefLendAmountResponse : BindableBase, IResponse
	{
		/// <summary>
        ///查询数量
        /// </summary>
		public int EnableAmount
		{
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
		}
	}
}
