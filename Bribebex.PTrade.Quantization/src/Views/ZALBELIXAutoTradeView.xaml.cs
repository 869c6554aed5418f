/*
 * Keeps a user control's tab headers sized to its width. A value-changed handler on ActualWidth
 * gives two tabs half the width each when the bound view model shows AI trade; otherwise the first
 * tab takes the full width. The handler is attached in the constructor, removed on Unloaded and
 * attached again on Loaded. This way it is not left registered while the control is unloaded, and
 * a reloaded control is resized at once.
 */
using TORREBEX.Log;
using QUABERIX.Component.Quote;
using QUABERIX.Engine.QFormula;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.Quantization.ViewModels;
using DevExpress.Xpf.Grid;
using Bribebex.WPF.Controls;
using ICSharpCode.AvalonEdit;

namespace Bribebex.PTrade.Quantization.Views
{
    public partial class ZALBELIXAutoTradeView : System.Windows.Controls.UserControl
    {
        public ZALBELIXAutoTradeView()
        {
            this.InitializeComponent();
            this.LocalNewsControl();
        }

        public void LocalNewsControl()
        {
            // 为控件添加尺寸改变的委托
            DependencyPropertyDescriptor dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualWidthProperty, typeof(System.Windows.Controls.UserControl));
            if (dependencyPropertyDescriptor != null)
            {
                dependencyPropertyDescriptor.AddValueChanged(this, new EventHandler(SizeChanged));
                // Removing a freshly made delegate works because delegates compare equal by target
                // and method, so it matches the one registered earlier.
                this.Unloaded += (s, e) => dependencyPropertyDescriptor.RemoveValueChanged(this, new EventHandler(SizeChanged));
                this.Loaded += (s, e) =>
                {
                    // Removing first keeps the handler from being registered twice, since the
                    // constructor already attached it before the first Loaded.
                    dependencyPropertyDescriptor.RemoveValueChanged(this, new EventHandler(SizeChanged));
                    dependencyPropertyDescriptor.AddValueChanged(this, new EventHandler(SizeChanged));
                    // Runs the sizing right away, because the width may not change after a reload
                    // and the handler would otherwise not fire.
                    SizeChanged(this, EventArgs.Empty);
                };
            }
        }

        /// <summary>
        /// Assumes DataContext is already a ZALBELIXAutoTradeViewModel; any other or null context
        /// throws here. With AI trade shown, a 1000 wide view gives each tab 500.
        /// </summary>
        void SizeChanged(object sender, EventArgs e)
        {
            if (((ZALBELIXAutoTradeViewModel)this.DataContext).IsShowAITrade)
            {
                cTabItem1.Width = this.ActualWidth / 2;
                cTabItem2.Width = this.ActualWidth / 2;
            }
            else
            {
                // Only the first tab is resized here; the second keeps whatever width it last had.
                cTabItem1.Width = this.ActualWidth;
            }
        }
    }
}
