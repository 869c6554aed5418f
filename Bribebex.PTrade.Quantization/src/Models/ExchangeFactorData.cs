/*
 * Describes one selectable trading factor: an id, a display name and a selection flag, each stored
 * through BindableBase's GetValue and SetValue.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// 交易因子信息
    /// </summary>
    public class ExchangeFactorData : BindableBase
    {
        public ExchangeFactorData(string id,string name)
        {
            // Every new factor starts unselected, because the constructor has no parameter for the
            // initial selection state.
            IsChecked = false;
            FactorID = id;
            FactorName = name;
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked { get { return GetValue(() => IsChecked); } set { SetValue(() => IsChecked, value); } }

        /// <summary>
        /// 因子Id
        /// </summary>
        public string FactorID { get { return GetValue(() => FactorID); } set { SetValue(() => FactorID, value); } }

        /// <summary>
        /// 因子名
        /// </summary>
        public string FactorName { get { return GetValue(() => FactorName); } set { SetValue(() => FactorName, value); } }
    }
}
