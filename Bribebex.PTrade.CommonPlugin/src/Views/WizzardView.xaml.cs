/*
 * Code-behind for the WizzardView window, a CWindow that only loads its XAML layout when created.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.CommonPlugin.Views
{
    /// <summary>
    /// WizzardView.xaml 的交互逻辑
    /// </summary>
    public partial class WizzardView : Bribebex.WPF.Controls.CWindow
    {
        public WizzardView()
        {
            InitializeComponent();
        }
    }
}
