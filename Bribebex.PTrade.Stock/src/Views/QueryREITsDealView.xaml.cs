using System.Windows;
using Bribebex.PTrade.Stock.ViewModels;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// Interaction logic for QueryREITsDealView.xaml
    /// </summary>
    public partial class QueryREITsDealView
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryREITsDealView()
        {
            // Builds gridDetail inside container1; code that looks these up must use these names
            // rather than grid or container.
            InitializeComponent();
        }
    }
}
