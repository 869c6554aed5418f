/*
 * Window derived from CWindow whose content is defined wholly in its paired XAML markup.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// NewETFTrendOptionManageView.xaml 的交互逻辑
    /// </summary>
    public partial class NewETFTrendOptionManageView : CWindow
    {
        public NewETFTrendOptionManageView()
        {
            // Loads the XAML-declared content; any constructor code touching named elements must
            // come after.
            InitializeComponent();
        }
    }
}
