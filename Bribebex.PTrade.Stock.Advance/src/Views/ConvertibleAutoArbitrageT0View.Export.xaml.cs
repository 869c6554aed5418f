/*
 * Code-behind exported by name as an IView for composition; its constructor only loads the XAML
 * layout.
 */
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// ConvertibleAutoArbitrageT0View.xaml 的交互逻辑
    /// </summary>
    [Export("ConvertibleAutoArbitrageT0View", typeof(IView))]
    public partial class ConvertibleAutoArbitrageT0View : IView
    {
        public ConvertibleAutoArbitrageT0View()
        {
            InitializeComponent();
        }
    }
}
