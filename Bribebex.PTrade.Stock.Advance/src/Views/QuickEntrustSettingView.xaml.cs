namespace Bribebex.PTrade.Stock.Advance.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using Bribebex.WPF.Controls;

    /// <summary>
    /// QuickEntrustSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class QuickEntrustSettingView : CWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QuickEntrustSettingView" /> class.
        /// </summary>
        public QuickEntrustSettingView()
        {
            // Loads QuickEntrustSettingView.xaml into this window; named controls are null until
            // this call completes.
            InitializeComponent();
        }
    }
}
