/*
 * Code-behind that loads its XAML and creates an AddStrategyUCViewModel. It keeps the view model
 * in the public vm field as well as in DataContext, so callers can reach its state directly.
 */
using System.Windows;
using System.Windows.Controls;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.ViewModel;
using TORREBEX.WPF.Controls;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Control
{
    /// <summary>
    /// AddStrategyUC.xaml 的交互逻辑
    /// </summary>
    public partial class AddStrategyUC : UserControl
    {
        public QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.ViewModel.AddStrategyUCViewModel vm;
        public AddStrategyUC()
        {
            InitializeComponent();
            vm = new QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.ViewModel.AddStrategyUCViewModel();
            this.DataContext = vm;
        }

    }
}
