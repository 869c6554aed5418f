/*
 * Code-behind for a stock selection control that creates its own SelectStockUCViewModel, makes it
 * the DataContext and exposes it through the public vm field.
 */
using QUABERIX.Common.Models;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control
{
    /// <summary>
    /// SelectStockUC.xaml 的交互逻辑
    /// </summary>
    public partial class SelectStockUC : System.Windows.Controls.UserControl
    {
        public SelectStockUCViewModel vm;
        public SelectStockUC()
        {
            InitializeComponent();
            // vm and DataContext hold one instance; assigning vm later does not change
            // DataContext.
            vm = new SelectStockUCViewModel();
            DataContext = vm;
        }
    }
}
