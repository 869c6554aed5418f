/*
 * UserControl code-behind that adds nothing beyond loading its paired XAML markup.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.ProgrammaticT0.Views
{
    /// <summary>
    /// QueryStrategyView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryStrategyView : UserControl
    {
        public QueryStrategyView()
        {
            // Builds the XAML-declared tree; named elements are unset before it.
            InitializeComponent();
        }
    }
}
