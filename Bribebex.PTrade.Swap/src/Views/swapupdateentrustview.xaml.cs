/*
 * Window code-behind for the modify-order dialog, built on CWindow; the constructor only loads its
 * XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Bribebex.PTrade.Swap.ViewModels;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Swap.Views
{
    /// <summary>
    /// 改单业务窗口
    /// </summary>
    public partial class SwapUpdateEntrustView : CWindow
    {
        public SwapUpdateEntrustView()
        {
            InitializeComponent();
        }
    }
}
