/*
 * WPF user control code-behind; its constructor only builds the XAML-defined visual tree.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    public partial class WQuantTradeView : UserControl
    {
        public WQuantTradeView()
        {
            InitializeComponent();
        }
    }
}
