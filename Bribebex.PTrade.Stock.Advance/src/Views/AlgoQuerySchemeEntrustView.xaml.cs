/*
 * WPF user control code-behind for the algo scheme entrust query view, whose visual content is
 * defined entirely in the paired XAML file.
 */
using Bribebex.PTrade.Stock.Advance.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoQuerySchemeEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoQuerySchemeEntrustView : UserControl
    {
        public AlgoQuerySchemeEntrustView()
        {
            // Instantiates the elements declared in XAML and wires their named fields, which stay
            // unset until this call returns.
            InitializeComponent();
        }
    }
}
