/*
 * Code-behind for a XAML-defined view; its constructor's only work is loading that markup.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// TimeMomentPositionView.xaml 的交互逻辑
    /// </summary>
    public partial class TimeMomentPositionView
    {
        public TimeMomentPositionView()
        {
            // Builds the element tree from the paired XAML and assigns its named fields.
            InitializeComponent();
        }
    }
}
