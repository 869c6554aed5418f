/*
 * Settings control that binds to its own new AlphaWindowsViewModel, so no two instances share view
 * model state.
 */
using QUABERIX.Component.Alpha.Common.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Control
{
    /// <summary>
    /// ForkSettingUC.xaml 的交互逻辑
    /// </summary>
    public partial class ForkSettingUC : UserControl
    {
        public ForkSettingUC()
        {
            InitializeComponent();
            this.DataContext = new AlphaWindowsViewModel();
        }
    }
}
