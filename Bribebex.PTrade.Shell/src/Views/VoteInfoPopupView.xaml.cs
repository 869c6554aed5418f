/*
 * Code-behind for the vote information popup window; its constructor only loads the XAML-defined
 * layout.
 */
using System.Windows.Controls;
using Bribebex.WPF.Controls;
using DevExpress.Mvvm.UI;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Shell.Views
{
    public partial class VoteInfoPopupView : CWindow
    {
        /// <summary>
        /// 弹出投票信息窗口 主构造方法
        /// </summary>
        public VoteInfoPopupView()
        {
            InitializeComponent();
        }
    }
}
