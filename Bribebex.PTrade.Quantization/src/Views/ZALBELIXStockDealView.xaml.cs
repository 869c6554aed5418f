/*
 * Keeps the first tab item as wide as the whole stock deal view by watching the view's ActualWidth
 * while it is loaded.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views;

/// <summary>
/// ZALBELIXStockDealView.xaml 的交互逻辑
/// </summary>
public partial class ZALBELIXStockDealView : UserControl
{
    public ZALBELIXStockDealView()
    {
        InitializeComponent(); 
        this.LocalControl();
    }
    /// <summary>
    /// ActualWidth is a read-only dependency property, so its changes are observed through its
    /// property descriptor. A null descriptor leaves the tab width unsynced.
    /// </summary>
    public void LocalControl()
    {
        // 保持和上一层大小一致
        DependencyPropertyDescriptor? dpd = DependencyPropertyDescriptor
        .FromProperty(
            FrameworkElement.ActualWidthProperty,
            typeof(UserControl)
        );
        if (dpd!=null)
        {
            // The handler stays attached while this control is loaded.
            dpd.AddValueChanged(this, OnActualWidthSizeChanged);
            this.Loaded += (s, e) =>
            {
                // Removing before adding keeps exactly one subscription, whether or not Unloaded
                // ran before this load. The direct call then syncs the width immediately.
                dpd.RemoveValueChanged(this, OnActualWidthSizeChanged);
                dpd.AddValueChanged(this, OnActualWidthSizeChanged);
                OnActualWidthSizeChanged(this, EventArgs.Empty);
            };
            // Detaching on unload stops the descriptor from holding a reference to this control.
            this.Unloaded += (s, e) => dpd.RemoveValueChanged(this, OnActualWidthSizeChanged);
        }
    }

    private void OnActualWidthSizeChanged(object? sender, EventArgs e)
    {
        // This copies the current width across, so a view 900 px wide gets a 900 px tab item.
        this.cTabItem1.Width= this.ActualWidth;
    }
}
