/*
 * Keeps the tab headers of a user control sized to its current width. A listener on
 * ActualWidthProperty is attached in the constructor and re-attached on each load. It splits the
 * width evenly, into halves for two tab items and thirds for three others.
 */
using System;
using System.Windows;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using System.Windows.Controls;
using QUABERIX.Tool.CodeEditor.Controls;
using System.Windows.Controls.Primitives;
using DevExpress.Xpf.Grid;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PTrade.Quantization.ViewModels;
using Newtonsoft.Json.Linq;
using QRCoder;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using CsvHelper.Configuration;
using CsvHelper;
using DevExpress.Xpf.Charts;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// 잚꼇꿜학渴놔욜쫙
    /// </summary>
    public partial class ZALBELIXHistoryQueryView : UserControl
    {
        /// <summary>
        /// 포절쫙
        /// </summary>
        public ZALBELIXHistoryQueryView()
        {
            InitializeComponent();
            // Must come after InitializeComponent, because the width handler writes to the tab
            // item fields that the XAML creates.
            LocalNewsControl();
        }

        /// <summary>
        /// 밍쉔芚澗윱좆
        /// </summary>
        public void LocalNewsControl()
        {
            //蜀땡돨효닸잚욱（속횐）粧昑
            var descriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(UserControl.ActualWidthProperty,
                typeof(UserControl));
            if (descriptor != null)
            {
                // AddValueChanged keeps a strong reference to this control from the descriptor, so
                // the handler is detached on unload and attached again on load.
                descriptor.AddValueChanged(this, new EventHandler(OnActualWidthChanged));
                Unloaded += (s, e) => descriptor.RemoveValueChanged(this, new EventHandler(OnActualWidthChanged));
                Loaded += (s, e) =>
                {
                    // Removing before adding avoids a duplicate subscription on the first load,
                    // when the constructor's handler is still attached.
                    descriptor.RemoveValueChanged(this, new EventHandler(OnActualWidthChanged));
                    descriptor.AddValueChanged(this, new EventHandler(OnActualWidthChanged));
                    // Applies the widths at once, because the control may already have its size on
                    // load and then no change event fires.
                    OnActualWidthChanged(this, EventArgs.Empty);
                };
            }
        }

        private void OnActualWidthChanged(object sender, System.EventArgs e)
        {
            // Example: with ActualWidth 600, these two tabs get 300 each and the three below get
            // 200 each, so each group spans the full width.
            cTabItem1.Width = ActualWidth / 2;
            cTabItem2.Width = ActualWidth / 2;

            cTabItem11.Width = ActualWidth / 3;
            cTabItem22.Width = ActualWidth / 3;
            cTabItem33.Width = ActualWidth / 3;
        }
    }
}
