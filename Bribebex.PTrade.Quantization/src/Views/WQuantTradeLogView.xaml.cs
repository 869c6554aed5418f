/*
 * Code-behind whose constructor only builds the controls declared in the matching XAML.
 */
namespace Bribebex.PTrade.Quantization.Views
{
    public partial class WQuantTradeLogView
    {
        #region Constructors

        public WQuantTradeLogView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
