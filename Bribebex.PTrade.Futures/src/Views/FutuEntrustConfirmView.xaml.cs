/*
 * CWindow-based window with no code logic; its constructor only loads the controls declared in
 * XAML.
 */
using System.Windows;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Futures.Views
{
    /// <summary>
    /// FutuEntrustConfirmView.xaml 的交互逻辑
    /// </summary>
    public partial class FutuEntrustConfirmView : CWindow
    {
        public FutuEntrustConfirmView()
        {
            InitializeComponent();
        }
    }
}
