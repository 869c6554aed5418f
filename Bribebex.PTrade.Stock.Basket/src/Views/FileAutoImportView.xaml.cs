/*
 * Gives the code-behind for the file auto-import view, whose constructor only loads the
 * XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data;
using DevExpress.Xpf.Grid;

namespace Bribebex.PTrade.Stock.Basket.Views
{
    /// <summary>
    /// FileAutoImportView.xaml 的交互逻辑
    /// </summary>
    public partial class FileAutoImportView : UserControl
    {
        public FileAutoImportView()
        {
            InitializeComponent();
        }
    }
}
