/*
 * Code-behind for the black block user control; it only loads its XAML layout, with no further
 * logic.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// Interaction logic for ZALBELIXBlackBlockView.xaml
    /// </summary>
    public partial class ZALBELIXBlackBlockView : UserControl
    {
        public ZALBELIXBlackBlockView()
        {
            InitializeComponent();
        }
    }
}
