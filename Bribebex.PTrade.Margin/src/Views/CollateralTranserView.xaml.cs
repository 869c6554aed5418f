/*
 * Code-behind with no logic of its own; the constructor only builds the XAML-declared interface.
 */
namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 担保品划入划出
    /// </summary>
    public partial class CollateralTranserView
    {
        #region 构造函数
        public CollateralTranserView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
