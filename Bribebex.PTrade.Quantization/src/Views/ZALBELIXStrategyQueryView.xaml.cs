/*
 * Keeps this control's two tab headers sized to its width by listening to ActualWidth changes
 * through a property descriptor. The constructor subscribes, Loaded subscribes again and forces a
 * resize, and Unloaded removes the handler. The handler therefore stays attached only while the
 * control is in a tree.
 */
using TORREBEX.Log;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.Quantization.ViewModels;

namespace Bribebex.PTrade.Quantization.Views
{
    public partial class ZALBELIXStrategyQueryView : System.Windows.Controls.UserControl
    {
        public ZALBELIXStrategyQueryView()
        {
            this.InitializeComponent();
            this.LocalNewsControl();
            // Loaded re-adds the handler dropped on Unloaded and applies the current width at
            // once, since a reload may bring no ActualWidth change.
            this.Loaded += (s, e) => { this.LocalNewsControl(); this.SizeChanged(this, EventArgs.Empty); };
            this.Unloaded += (s, e) => this.UnloadNewsControl();
        }

        private void UnloadNewsControl()
        {
            DependencyPropertyDescriptor dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualWidthProperty, typeof(System.Windows.Controls.UserControl));
            if (dependencyPropertyDescriptor != null)
            {
                // A new delegate to the same instance method compares equal to the one added, so
                // this finds and removes it.
                dependencyPropertyDescriptor.RemoveValueChanged(this, new EventHandler(SizeChanged));
            }
        }

        /// <summary>
        /// Same width subscription as the auto trade view, keeping both tab headers sized to this
        /// control.
        /// </summary>
        public void LocalNewsControl()
        {
            // 为控件添加尺寸改变的委托
            DependencyPropertyDescriptor dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualWidthProperty, typeof(System.Windows.Controls.UserControl));
            if (dependencyPropertyDescriptor != null)
            {
                // Removing first means the constructor call followed by Loaded leaves one
                // subscription, not two.
                dependencyPropertyDescriptor.RemoveValueChanged(this, new EventHandler(SizeChanged));
                dependencyPropertyDescriptor.AddValueChanged(this, new EventHandler(SizeChanged));
            }
        }

        /// <summary>
        /// Requires a ZALBELIXStrategyQueryViewModel as DataContext; when IsShowAIStrategy is false
        /// only the first tab takes the full width.
        /// </summary>
        void SizeChanged(object sender, EventArgs e)
        {
            if (((ZALBELIXStrategyQueryViewModel)this.DataContext).IsShowAIStrategy)
            {
                // A 900 wide control gives each tab 450.
                cTabItem1.Width = this.ActualWidth / 2;
                cTabItem2.Width = this.ActualWidth / 2;
            }
            else
            {
                cTabItem1.Width = this.ActualWidth;
            }
        }
    }
}
