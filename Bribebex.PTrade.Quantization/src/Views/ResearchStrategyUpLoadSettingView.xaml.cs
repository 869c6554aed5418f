namespace Bribebex.PTrade.Quantization.Views
{
    using Bribebex.WPF.Controls;

    /// <summary>
    ///     发布策略 - 用户设置界面
    /// </summary>
    public partial class ResearchStrategyUpLoadSettingView : CWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResearchStrategyUpLoadSettingView" /> class.
        /// </summary>
        public ResearchStrategyUpLoadSettingView()
        {
            // Loads the publish-settings dialog layout; named controls are unusable until this
            // call has run.
            this.InitializeComponent();
        }
    }
}
