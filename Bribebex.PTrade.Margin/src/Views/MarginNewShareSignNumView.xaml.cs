/*
 * Code-behind for a WPF user control whose constructor only loads the layout declared in its
 * paired XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 融资融券-新股中签
    /// </summary>
    public partial class MarginNewShareSignNumView : UserControl
    {
        /// <summary>
        /// 构造
        /// </summary>
        public MarginNewShareSignNumView()
        {
            // The XAML build generates this call, which builds the control's elements; without it
            // the control renders empty.
            this.InitializeComponent();
        }
    }
}
