/*
 * Window based on CWindow; the constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PBOXFAST.Login.Views
{
    /// <summary>
    /// SettlementConfirmView.xaml 的交互逻辑
    /// </summary>
    public partial class SettlementConfirmView : CWindow
    {
        public SettlementConfirmView()
        {
            InitializeComponent();
        }
    }
}
