/*
 * Import control that creates its own AlphaWindowsViewModel as DataContext, so every instance
 * starts with a separate view model.
 */
using QUABERIX.Component.Alpha.Common.ViewModel;
using System.Windows.Controls;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Control
{
    /// <summary>
    /// ImportStockUC.xaml 的交互逻辑
    /// </summary>
    public partial class ImportStockUC : UserControl
    {
        public ImportStockUC()
        {
            InitializeComponent();
            this.DataContext = new AlphaWindowsViewModel();
        }

    }
}
