/*
 * Code-behind for a WPF user control with no logic here beyond InitializeComponent loading its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// QueryExpertAdvisorView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryExpertAdvisorView : UserControl
    {
        public QueryExpertAdvisorView()
        {
            InitializeComponent();
        }
    }
}
