using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 融资融券-可转债申购
    /// </summary>
    public partial class MarginNewSharekzzQueryView : UserControl
    {
        public MarginNewSharekzzQueryView()
        {
            InitializeComponent();
        }
    }
}
