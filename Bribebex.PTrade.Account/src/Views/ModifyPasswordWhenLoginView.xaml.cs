/*
 * Code-behind for a CWindow-derived window; the constructor does nothing but load the window's
 * XAML content.
 */
using System.Windows;
using Bribebex.PTrade.Account.ViewModels;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Account.Views
{
    /// <summary>
    /// ModifyPasswordWhenLoginView.xaml 的交互逻辑
    /// </summary>
    public partial class ModifyPasswordWhenLoginView : CWindow
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ModifyPasswordWhenLoginView()
        {
            
            // This runs during construction, so named elements exist before any code outside the
            // constructor uses the window.
            InitializeComponent();
        }
    }
}
