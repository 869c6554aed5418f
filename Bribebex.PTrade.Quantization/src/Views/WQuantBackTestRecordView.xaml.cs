/*
 * Code-behind whose constructor only builds the controls declared in the matching XAML.
 */
namespace Bribebex.PTrade.Quantization.Views
{
    public partial class WQuantBackTestRecordView
    {
        #region Constructors

        public WQuantBackTestRecordView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
