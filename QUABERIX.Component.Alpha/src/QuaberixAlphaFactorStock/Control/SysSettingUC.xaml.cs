/*
 * Settings control that creates a SysSettingUCViewModel, loads it with this control before making
 * it the DataContext, and exposes it as internal so callers such as AlphaTitleUC can reload it.
 */
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.ViewModel;
using System.Windows.Controls;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Control
{
    /// <summary>
    /// SysSettingUC.xaml 的交互逻辑
    /// </summary>
    public partial class SysSettingUC : UserControl
    {
        internal SysSettingUCViewModel vm = null;
        public SysSettingUC()
        {
            InitializeComponent();
            vm = new SysSettingUCViewModel();
            vm.LoadData(this);
            this.DataContext = vm;
        }
    }
}
