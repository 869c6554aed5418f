/*
 * Code-behind for a CWindow; the constructor only calls InitializeComponent to build the
 * XAML-declared content, and the class defines no other members.
 */
using DevExpress.Xpf.Grid;
using Bribebex.Core;
using Bribebex.WPF.Controls;
using System.Windows;

namespace Bribebex.PTrade.Shell.Views
{
    /// <summary>
    /// AbnormalBehaviorRiskWithdrawView.xaml 的交互逻辑
    /// </summary>
    public partial class AbnormalBehaviorRiskWithdrawView : CWindow
    {
        public AbnormalBehaviorRiskWithdrawView()
        {
            InitializeComponent();
        }
    }
}
