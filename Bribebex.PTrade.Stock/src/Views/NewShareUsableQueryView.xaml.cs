/*
 * WPF code-behind for a UserControl whose layout comes entirely from its paired XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// NewShareUsableQueryView.xaml 的交互逻辑
    /// </summary>
    public partial class NewShareUsableQueryView : UserControl
    {
        public NewShareUsableQueryView()
        {
            // Loads the XAML-defined element tree; any x:Name fields stay null until this runs.
            InitializeComponent();
        }
    }
}
