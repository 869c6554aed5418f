/*
 * WPF user control code-behind for the historical algo scheme query view; its layout comes from
 * the paired XAML markup.
 */
using Bribebex.PTrade.Stock.Advance.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoQueryHisSchemeView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoQueryHisSchemeView : UserControl
    {       
        public AlgoQueryHisSchemeView()
        {
            // InitializeComponent loads the markup and assigns named elements, so code touching
            // them must run after this call.
            InitializeComponent();
        }
    }
}
