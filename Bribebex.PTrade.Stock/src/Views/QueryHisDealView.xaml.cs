/*
 * WPF user control code-behind that does nothing beyond loading its XAML in the constructor.
 */
using System.Windows.Controls;


namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// QueryHisDealView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryHKHisDealView : UserControl
    {


        public QueryHKHisDealView()
        {
            InitializeComponent();


        }


    }
}
