using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// The back-test screen's view: the strategy manager (which lists, runs and shows back-tests), and the
    /// detail and compare components that the screen switches to. The screen looks them up by names of its
    /// hidden string table, which no element can carry, so it finds none of them.
    /// </summary>
    public partial class QuantizationBackTestView : UserControl
    {
        public QuantizationBackTestView()
        {
            InitializeComponent();
        }
    }
}
