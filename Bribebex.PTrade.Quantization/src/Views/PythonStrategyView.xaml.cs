/*
 * Code-behind for the Python strategy user control. The constructor calls InitializeComponent to
 * create the elements declared in the paired XAML, and no other members are defined here.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Bribebex.WPF.Controls;
using System.Media;
using Bribebex.WPF.Core;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using QUABERIX.Common.Models;
using Bribebex.PTrade.Quantization.ViewModels;
using QUABERIX.Tool.CodeEditor;
using TORREBEX.Log;
using Bribebex.PTrade.Quantization.Properties;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// PythonStrategyView.xaml 的交互逻辑
    /// </summary>
    public partial class PythonStrategyView : UserControl
    {
        public PythonStrategyView()
        {
            InitializeComponent();
        }
    }
}
