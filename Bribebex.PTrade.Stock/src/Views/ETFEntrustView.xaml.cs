/*
 * Code-behind that holds only the constructor loading this control's XAML-defined content.
 */
using System.Windows;
using Bribebex.WPF.Controls;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// ETF成分股报价交易界面
    /// </summary>
    public partial class ETFEntrustView : UserControl
    {
        #region Ctor

        public ETFEntrustView()
        {
            // Must run before any code reads the elements named in the markup.
            InitializeComponent();
        }
        #endregion
    }
}
