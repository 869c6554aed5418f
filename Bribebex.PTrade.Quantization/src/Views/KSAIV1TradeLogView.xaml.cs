using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// Interaction logic for KSAIV1TradeLogView.xaml
    /// </summary>
    public partial class KSAIV1TradeLogView : UserControl
    {
        /// <summary>
        /// Hosts the AvalonEdit editor named TradeLog; this file adds nothing beyond loading the
        /// markup.
        /// </summary>
        public KSAIV1TradeLogView()
        {
            InitializeComponent();
        }
    }
}
