namespace Bribebex.PTrade.Quantization.Views
{
    using QUABERIX.Common.Models;
    using QUABERIX.Component.Quote;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Bribebex.WPF.Controls;
    using Bribebex.WPF.Core;

    /// <summary>
    /// 行情模板界面
    /// </summary>
    public partial class RSIStrategyMainView : UserControl
    {
        /// <summary>
        /// 间隔窗体
        /// </summary>
        private CWindow cwindow = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="RSIStrategyMainView" /> class.
        /// </summary>
        public RSIStrategyMainView()
        {
            // Layout must load first so the market control exists before its KeyDown handler can
            // fire.
            this.InitializeComponent();
            // One window is created per view and reused as the owner on every key press, instead
            // of building one each time.
            this.cwindow = new CWindow();
        }

        /// <summary>
        /// The Market control_ key down.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The e. </param>
        private void MarketControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Each key press goes to the quote keyboard lookup with an empty starting text, so the
            // lookup begins from the pressed key alone.
            KeyboardWizardHandler.ShowQuaberixQuoteKeyboardWizardWindowHandler(this.cwindow, e.Key, string.Empty, false);
        }
    }
}
