/*
 * Menu view code-behind that builds its XAML layout, then binds it to a new InstrumentViewModel.
 */
using TORREBEX.WPF.Controls;
using Bribebex.PTrade.Menu.Instrument.ViewModels;
using System.Windows;

namespace Bribebex.PTrade.Menu.Instrument.Views
{
    /// <summary>
    /// InstrumentView.xaml 的互動邏輯
    /// </summary>
    public partial class InstrumentView : HsMenuBase
    {
        /// <summary>
        /// ctor
        /// </summary>
        public InstrumentView()
        {
            InitializeComponent();

            // Each view instance gets its own view model, created after the layout is built.
            this.DataContext = new InstrumentViewModel();
        }
    }

}
