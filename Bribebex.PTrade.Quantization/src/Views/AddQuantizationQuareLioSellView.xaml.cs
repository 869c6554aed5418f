/*
 * Defines a second dialog window derived from CWindow, built the same way. Its constructor only
 * loads the window's XAML markup, so everything the user sees and does comes from that markup and
 * from the CWindow base class.
 */
using System.Windows;
using System.Windows.Markup;
using Bribebex.WPF.Controls;
using Bribebex.Core;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Core;
using Bribebex.PTrade.Quantization.Models;
using TORREBEX.Log;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors.Settings;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Models;
using static Bribebex.WPF.Controls.CWindow;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Web;
using Microsoft.Win32;
using DevExpress.Xpf.Core;

namespace Bribebex.PTrade.Quantization.Views
{
    public partial class AddQuantizationQuareLioSellView : CWindow
    {

        /// <summary>
        /// This window's XAML declares no content, so construction only runs InitializeComponent
        /// and then shows an empty CWindow.
        /// </summary>
        public AddQuantizationQuareLioSellView()
        {
            // This call builds the elements declared in the XAML and wires them to this instance.
            // Reading those elements or setting their properties before this call would find them
            // unset.
            InitializeComponent();
        }

    }
}
