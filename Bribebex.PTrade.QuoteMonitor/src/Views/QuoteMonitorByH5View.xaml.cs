/*
 * Code-behind for a WPF user control that MEF exports as an IModule under the QuoteMonitorByH5
 * menu id, with the quote monitor view name as title metadata; NonShared creation gives each
 * import a fresh instance.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Bribebex.Core;
using Alnonex.H5.SDK;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Newtonsoft.Json.Linq;

namespace Bribebex.PTrade.QuoteMonitor.Views
{
    /// <summary>
    /// QuoteMonitorByH5View.xaml 的交互逻辑
    /// </summary>
    [ExportMetadata(ModuleProperties.ModuleTitleMetadata, ConstValues.QuoteMonitorViewName)]
    [ExportMetadata(ModuleProperties.ModuleParameterMetadata, null)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(MenuIds.QuoteMonitorByH5, typeof(IModule))]
    public partial class QuoteMonitorByH5View : UserControl
    {
        public QuoteMonitorByH5View()
        {
            InitializeComponent();
        }
    }
}
