/*
 * Code-behind for a window derived from CWindow, with everything it shows declared in its XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;
using System.Windows.Controls.Primitives;
using System.Runtime.CompilerServices;
using Bribebex.PTrade.Algorithm;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MulOnlineVoteListView.xaml 的交互逻辑
    /// </summary>
    public partial class MulOnlineVoteListView : CWindow
    {

        public MulOnlineVoteListView()
        {
           
            // Builds the window's content from XAML, so any constructor code that uses named
            // elements must follow this call.
            InitializeComponent();
          
        }
    }
}
