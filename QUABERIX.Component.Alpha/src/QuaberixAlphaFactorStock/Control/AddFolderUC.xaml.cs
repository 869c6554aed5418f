/*
 * Code-behind for a user control that loads its XAML and binds to a fresh AlphaWindowsViewModel,
 * with no other logic.
 */
using QUABERIX.Component.Alpha.Common.ViewModel;
using System.Windows.Controls;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Control
{
    /// <summary>
    /// AddFolderUC.xaml 的交互逻辑
    /// </summary>
    public partial class AddFolderUC : UserControl
    {
        public AddFolderUC()
        {
            InitializeComponent();
            this.DataContext = new AlphaWindowsViewModel();

        }

    }
}
