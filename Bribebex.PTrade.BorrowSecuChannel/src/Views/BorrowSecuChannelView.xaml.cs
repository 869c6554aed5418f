/*
 * Code-behind for a WPF UserControl whose layout is defined entirely in its paired XAML markup.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.BorrowSecuChannel.Views
{
    /// <summary>
    /// Interaction logic for BorrowSecuChannelView.xaml
    /// </summary>
    public partial class BorrowSecuChannelView : UserControl
    {
        public BorrowSecuChannelView()
        {
            // Loads the markup; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
