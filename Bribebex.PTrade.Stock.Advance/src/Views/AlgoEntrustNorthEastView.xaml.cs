/*
 * Code-behind for a CWindow whose content is defined entirely in its XAML.
 */
using System.Windows;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    public partial class AlgoEntrustNorthEastView : CWindow
    {
        public AlgoEntrustNorthEastView()
        {
            this.InitializeComponent();
        }
    }
}
