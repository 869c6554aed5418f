/*
 * Code-behind for a view whose content is defined in XAML; the constructor here only loads that
 * markup.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// Interaction logic for MultiStrategyTemplateSetView.xaml
    /// </summary>
    public partial class MultiStrategyTemplateSetView
    {
        public MultiStrategyTemplateSetView()
        {
            // Builds the element tree from the paired XAML, so named elements stay null before
            // this call.
            InitializeComponent();
        }

    }
}
