/*
 * Code-behind for a WPF user control whose only code loads the layout declared in its XAML.
 */
namespace Bribebex.PTrade.Quantization.Views
{
    using ICSharpCode.AvalonEdit;
    using System.Windows.Controls;

    /// <summary>
    ///     查询策略超市 - 策略运行日志
    /// </summary>
    public partial class QueryStrategyMallLogView : UserControl
    {
        public QueryStrategyMallLogView()
        {
            // Without this call, the XAML-declared elements are never created and the control
            // shows nothing.
            InitializeComponent();
        } 
     }
}
