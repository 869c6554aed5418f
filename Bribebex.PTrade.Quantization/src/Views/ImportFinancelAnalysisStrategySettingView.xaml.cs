/*
 * Code-behind for a window derived from CWindow. Its constructor only loads the content defined in
 * the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// ImportFinancelAnalysisStrategySettingView.xaml 的交互逻辑
    /// </summary>
    public partial class ImportFinancelAnalysisStrategySettingView : CWindow
    {
        public ImportFinancelAnalysisStrategySettingView()
        {
            // This must run before anything touches the elements declared in the markup.
            InitializeComponent();
        }
    }
}
