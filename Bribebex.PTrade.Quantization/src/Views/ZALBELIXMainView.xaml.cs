/*
 * Persists the main view's grid layout across sessions: the constructor reads stored column widths
 * and row heights from the user config and applies them as pixel sizes, and each SizeChanged
 * handler writes its panel's current actual size back under the same keys and saves the config at
 * once. The button puts back fixed default widths and mostly star-based heights. A key pressed in
 * the market panel is passed, with one shared wizard window, to the keyboard handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUABERIX.Component.Quote;
using Bribebex.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Quantization.Views;

/// <summary>
/// ZALBELIXMainView.xaml 的交互逻辑
/// </summary>
public partial class ZALBELIXMainView : UserControl
{
    #region Members

    /// <summary>
    /// Created once in the constructor, so every key press hands the same window instance to the
    /// keyboard handler.
    /// </summary>
    private CWindow KeyboardWizard;
    /// <summary>
    /// The six size fields are written only by the SizeChanged handlers, and their names are also
    /// the config keys, through nameof. Renaming one of these fields stops previously saved values
    /// from loading.
    /// </summary>
    private double ActualWidth1 = 0;
    private double ActualWidth2 = 0;
    private double ActualWidth3 = 0;
    private double ActualHeight1 = 0;
    private double ActualHeight2 = 0;
    private double ActualHeight3 = 0;

    #endregion
    
    #region Ctor
    public ZALBELIXMainView()
    {
        InitializeComponent();
        this.KeyboardWizard = new CWindow();

        // 修改默认高度
        //initial values for column sizing
        ConfigItem? c1 = QuantizationStatic.UserConfig?.GetItem(nameof(ActualWidth1));
        // Each stored size is applied only when its key exists. A null UserConfig makes every
        // lookup null, which leaves the XAML sizes in place. Values are parsed with the current
        // culture, which matches the ToString used when they were saved. A non-numeric value makes
        // Double.Parse throw out of the constructor.
        if (c1!=null)
        {
            // Stored values become fixed pixel sizes. For example, a saved "812.5" gives column w1
            // a width of 812.5 px, overriding its initial XAML width.
            w1.Width = new GridLength(Double.Parse(c1.Value), GridUnitType.Pixel);
        }
        ConfigItem? c2 = QuantizationStatic.UserConfig?.GetItem(nameof(ActualWidth2));
        if (c2 != null)
        {
            w2.Width = new GridLength(Double.Parse(c2.Value), GridUnitType.Pixel);
        }
        ConfigItem? c3 = QuantizationStatic.UserConfig?.GetItem(nameof(ActualWidth3));
        if (c3 != null)
        {
            w3.Width = new GridLength(Double.Parse(c3.Value), GridUnitType.Pixel);
        }
        // Rows follow the same pattern. h11, h22 and h33 are never restored here and are only set
        // by the button.
        ConfigItem? r1 = QuantizationStatic.UserConfig?.GetItem(nameof(ActualHeight1));
        if (r1 != null)
        {
            h1.Height = new GridLength(Double.Parse(r1.Value), GridUnitType.Pixel);
        }
        ConfigItem? r2 = QuantizationStatic.UserConfig?.GetItem(nameof(ActualHeight2));
        if (r2 != null)
        {
            h2.Height = new GridLength(Double.Parse(r2.Value), GridUnitType.Pixel);
        }
        ConfigItem? r3 = QuantizationStatic.UserConfig?.GetItem(nameof(ActualHeight3));
        if (r3 != null)
        {
            h3.Height = new GridLength(Double.Parse(r3.Value), GridUnitType.Pixel);
        }
    }
    #endregion

    #region Event Handle
    /// <summary>
    /// 左侧行情视图
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void MarketControl_KeyDown(object sender, KeyEventArgs e)
    {
        // Only the pressed key and the shared wizard window are passed on, and the handler decides
        // what the key opens.
        KeyboardWizardHandler.ShowQuaberixQuoteKeyboardWizardWindowHandler(this.KeyboardWizard, e.Key);
    }
    private void MarketControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Any exception while storing or saving is swallowed, so a resize is not interrupted. The
        // size is then simply not persisted for that change.
        try
        {
            if (sender is ContentControl grid)
            {
                // This panel's size is stored as ActualWidth1 and ActualHeight1, which the
                // constructor later applies to column w1 and row h1.
                ActualWidth1 = grid.ActualWidth;
                ActualHeight1 = grid.ActualHeight;
                QuantizationStatic.UserConfig?.SetItem(nameof(ActualWidth1), ActualWidth1.ToString());
                QuantizationStatic.UserConfig?.SetItem(nameof(ActualHeight1), ActualHeight1.ToString());
                // The config is saved on every size change, so continuous resizing writes it
                // repeatedly.
                QuantizationStatic.UserConfigSave();
            }
        }
        catch { }
    }
    /// <summary>
    /// 右侧内容视图（包括config）
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ContainerMiddleControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        try
        {
            if (sender is ContentControl grid)
            {
                // Only the height is kept here, as ActualHeight2 for row h2.
                ActualHeight2 = grid.ActualHeight;
                QuantizationStatic.UserConfig?.SetItem(nameof(ActualHeight2), ActualHeight2.ToString());
                QuantizationStatic.UserConfigSave();
            }
        }
        catch { }
    }

    /// <summary>
    /// 工具区
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void StackPanelContainer_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        try
        {
            if (sender is ContentControl grid)
            {
                // Only the width is kept here, as ActualWidth3 for column w3.
                ActualWidth3 = grid.ActualWidth;
                QuantizationStatic.UserConfig?.SetItem(nameof(ActualWidth3), ActualWidth3.ToString());
                QuantizationStatic.UserConfigSave();
            }
        }
        catch { }
    }
    /// <summary>
    /// 右侧spliter
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void SpliterControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        try
        {
            if (sender is ContentControl grid)
            {
                // This panel supplies both ActualWidth2 for column w2 and ActualHeight3 for row
                // h3, so one resize updates two keys.
                ActualWidth2 = grid.ActualWidth;
                ActualHeight3 = grid.ActualHeight;
                QuantizationStatic.UserConfig?.SetItem(nameof(ActualWidth2), ActualWidth2.ToString());
                QuantizationStatic.UserConfig?.SetItem(nameof(ActualHeight3), ActualHeight3.ToString());
                QuantizationStatic.UserConfigSave();
            }
        }
        catch { }
    }
    #endregion


    // 修改中间块页面配置默认高度
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        // The three columns get default pixel widths of 750, 650 and 510.
        w1.Width = new GridLength(750, GridUnitType.Pixel);
        w2.Width = new GridLength(650, GridUnitType.Pixel);
        w3.Width = new GridLength(510, GridUnitType.Pixel);

        // Rows return to 1* proportional sizing, except h22, which is fixed at 380 px. The config
        // is not written in this method.
        h1.Height = new GridLength(1, GridUnitType.Star);
        h11.Height = new GridLength(1, GridUnitType.Star);
        h2.Height = new GridLength(1, GridUnitType.Star);
        h22.Height = new GridLength(380, GridUnitType.Pixel);
        h3.Height = new GridLength(1, GridUnitType.Star);
        h33.Height = new GridLength(1, GridUnitType.Star);
    }
}
