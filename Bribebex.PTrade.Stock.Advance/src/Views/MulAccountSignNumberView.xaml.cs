namespace Bribebex.PTrade.Stock.Advance.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// MulAccountSignNumberView.xaml 的交互逻辑
    /// </summary>
    public partial class MulAccountSignNumberView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MulAccountSignNumberView" /> class.
        /// </summary>
        public MulAccountSignNumberView()
        {
            // Loads the controls declared in MulAccountSignNumberView.xaml; fields for named
            // elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
