/*
 * A WPF user control with no logic of its own beyond loading its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// 逆回购查询
    /// </summary>
    public partial class QueryReverseRepoView : UserControl
    {
        public QueryReverseRepoView()
        {
            // Named XAML elements stay null until this call has run.
            InitializeComponent();
        }
    }
}
