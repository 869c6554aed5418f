/*
 * Code-behind for the Python file dialog window, which derives from CWindow. Its constructor just
 * loads the paired XAML through InitializeComponent.
 */
using DevExpress.Xpf.Editors;
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.Quantization.ViewModels;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// PythonFileDialogView.xaml 的交互逻辑
    /// </summary>
    public partial class PythonFileDialogView : CWindow
    {
        public PythonFileDialogView()
        {
            InitializeComponent();
        }
    }
}
