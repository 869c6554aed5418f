/*
 * Code-behind for a plugin page that wraps another plugin. The constructor creates the view model,
 * links it back to this view and makes it the data context. SetParams passes the first parameter
 * on as the hosted plugin.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.PluginContainer.ViewModels;
using TORREBEX.WPF.Core;

namespace Bribebex.PTrade.PluginContainer.Views
{
    /// <summary>
    /// OldPluginContainerView.xaml 的交互逻辑
    /// </summary>
    public partial class OldPluginContainerView : PluginBase
    {
        private OldPluginContainerViewModel _vmInit;
        public OldPluginContainerView()
        {
            InitializeComponent();
            _vmInit = new OldPluginContainerViewModel();
            // The view model writes PluginTitle through this reference, so this link must exist
            // before SetParams runs.
            _vmInit.PluginView = this;
            _vmInit.RegisterEvent();
            this.DataContext = _vmInit;
        }

        public override void SetParams(object[] innerParams)
        {
            // Null or empty parameters are ignored, and items after the first are never read.
            if (innerParams != null && innerParams.Length > 0)
            {
                _vmInit.SetPlugin(innerParams[0]);
            }
        }
    }
}
