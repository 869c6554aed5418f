/*
 * UserControl code-behind whose constructor only loads the markup declared in its paired XAML
 * file.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.ProgrammaticT0.Views
{
    /// <summary>
    /// ProgrammaticT0View.xaml 的交互逻辑
    /// </summary>
    public partial class ProgrammaticT0View : UserControl
    {
        public ProgrammaticT0View()
        {
            InitializeComponent();
        }
    }
}
