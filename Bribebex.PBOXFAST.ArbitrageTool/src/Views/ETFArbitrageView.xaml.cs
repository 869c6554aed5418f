/*
 * Code-behind for a WPF UserControl with no handlers of its own. The constructor calls
 * InitializeComponent to build the XAML content and connect any events declared there.
 */
using System.Windows;
using System.Windows.Controls;
using SELLAFEN;
using System.Runtime.ExceptionServices;
using SELLAFEN.DataCenter.ServiceModel;
using Bribebex.PBOXFAST.Infrastructure;
namespace Bribebex.PBOXFAST.ArbitrageTool.Views
{
    /// <summary>
    /// ETFArbitrageView.xaml 的交互逻辑
    /// </summary>
    public partial class ETFArbitrageView : UserControl
    {
        public ETFArbitrageView()
        {
            InitializeComponent();
        }
    }
}
