/*
 * Code-behind whose constructor only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
	/// <summary>
	/// ETFEntrustPanelView.xaml 的交互逻辑
	/// </summary>
	public partial class ETFEntrustPanelView : UserControl
	{

        public ETFEntrustPanelView()
        {
            // Instantiates the markup; named elements are null before this.
            InitializeComponent();
        }
    }
}
