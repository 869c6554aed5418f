/*
 * Represents one market-scope option with an id, a display name and a selection flag, all stored
 * through BindableBase's GetValue and SetValue.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// 市场范围信息
    /// </summary>
    public class MarketData : BindableBase
    {
        /// <summary>
        /// Unlike the factor models, here the caller chooses the initial selection state, so a
        /// market list can be built with some entries already checked.
        /// </summary>
        public MarketData(bool isChecked, string id, string name)
        {
            IsChecked = isChecked;
            MarketID = id;
            MarketName = name;
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked { get { return GetValue(() => IsChecked); } set { SetValue(() => IsChecked, value); } }

        /// <summary>
        /// 市场ID
        /// </summary>
        public string MarketID { get { return GetValue(() => MarketID); } set { SetValue(() => MarketID, value); } }

        /// <summary>
        /// 市场名称
        /// </summary>
        public string MarketName { get { return GetValue(() => MarketName); } set { SetValue(() => MarketName, value); } }
    }
}
