/*
 * WPF user control code-behind for the algo scheme deal view; its visual layout lives in the
 * matching XAML markup.
 */
using Bribebex.PTrade.Stock.Advance.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoSchemeDealView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoSchemeDealView : UserControl
    {
        public AlgoSchemeDealView()
        {
            // Parses the compiled markup into this control's children; it must run before the
            // control's named elements are used.
            InitializeComponent();
        }
    }
}
