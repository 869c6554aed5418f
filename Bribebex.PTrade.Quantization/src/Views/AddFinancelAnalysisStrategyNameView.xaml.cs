/*
 * Window code-behind whose constructor only calls InitializeComponent to build the layout declared
 * in its XAML; any further behavior comes from the CWindow base class or from the markup.
 */
using System.Windows;
using System.Windows.Markup;
using Bribebex.WPF.Controls;
using Bribebex.Core;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Quantization.Models;
using Newtonsoft.Json.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using TORREBEX.WPF.Core;
using TORREBEX.Log;
using DevExpress.Xpf.Core;
using Bribebex.PBOXFAST.Infrastructure.Models;
using Bribebex.PTrade.Quantization;
using Bribebex.PTrade.Quantization.HttpRequest;
using System.Web;

namespace Bribebex.PTrade.Quantization.Views
{
    public partial class AddFinancelAnalysisStrategyNameView : CWindow
    {
        public AddFinancelAnalysisStrategyNameView()
        {
            InitializeComponent();
        }
    }
}
