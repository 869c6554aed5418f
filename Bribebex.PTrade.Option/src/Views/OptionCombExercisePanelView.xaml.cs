/*
 * Code-behind for the combination exercise panel user control; its constructor only loads the XAML
 * layout.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Option.Views
{
    /// <summary>
    /// OptionCombExercisePanelView.xaml 的交互逻辑
    /// </summary>
    public partial class OptionCombExercisePanelView : UserControl
    {
        public OptionCombExercisePanelView()
        {
            this.InitializeComponent();
        }
    }
}
