/*
 * Partial class based on CWindow. Its constructor only loads the XAML markup, so this view's
 * content and bindings are defined there.
 */
using System.Windows;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using System.Windows.Controls;
using QUABERIX.Tool.CodeEditor.Controls;
using Bribebex.WPF.Controls;
using Bribebex.PTrade.Quantization.Models;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// 菉샙잚謹욜쫙
    /// </summary>
    public partial class ZALBELIXCustomFactorView : CWindow
    {
        public ZALBELIXCustomFactorView()
        {
            InitializeComponent();
        }
    }
}
