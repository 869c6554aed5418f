/*
 * A WPF user control with no code logic beyond loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// 回购委托查询
    /// </summary>
    public partial class QuerySecuBprEntrustView : UserControl
    {
        public QuerySecuBprEntrustView()
        {
            // Creates the XAML elements; code touching them must run after this.
            InitializeComponent();
        }


    }
}
