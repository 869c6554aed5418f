/*
 * Code-behind for the MulAccountQueryRefEntrustView user control; its content is declared in XAML
 * and loaded on construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MulAccountQueryRefEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class MulAccountQueryRefEntrustView : UserControl
    {
        /// <summary>
        /// A public parameterless constructor lets XAML create this control.
        /// </summary>
        public MulAccountQueryRefEntrustView()
        {
            // Loads the XAML content.
            InitializeComponent();
        }
    }
}
