/*
 * Code-behind for a CWindow-derived window whose constructor only builds the content declared in
 * its markup, adding no logic.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors.Settings;
using Bribebex.PTrade.Quantization.ViewModels;

namespace Bribebex.PTrade.Quantization.Views
{
    public partial class MKCStrategyConfigView : Bribebex.WPF.Controls.CWindow
    {
        public MKCStrategyConfigView() 
        {
            InitializeComponent();
        }
    }
}
