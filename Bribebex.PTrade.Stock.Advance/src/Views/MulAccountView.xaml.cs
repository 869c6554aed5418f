namespace Bribebex.PTrade.Stock.Advance.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// MulAccountView.xaml 的交互逻辑
    /// </summary>
    public partial class MulAccountView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MulAccountView" /> class.
        /// </summary>
        public MulAccountView()
        {
            // Builds the control from its XAML; named elements cannot be used before this runs.
            InitializeComponent();
        }
    }
}
