/*
 * Shows a titled data grid panel for one chart type. The constructor stores the type through the
 * forwarding property, so the base value matches. The Loaded handler then shows the type's enum
 * description as the title. Scroll_SizeChanged shows or hides a scroll bar by its current width.
 */
using QUABERIX.Component.Alpha.Common.Enums;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.Common.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control
{
    /// <summary>
    /// SimpleDataGridUC.xaml 的交互逻辑
    /// </summary>
    public partial class SimpleDataGridUC : SimplePlugin
    {
        /// <summary>
        /// This hides the base SimplePlugin.ChartPluginType and forwards to it, so reads through a
        /// SimplePlugin reference get the same value.
        /// </summary>
        public new QUABERIX.Component.Alpha.Common.Enums.ChartPluginType ChartPluginType { get { return base.ChartPluginType; } set { base.ChartPluginType = value; } }
        public SimpleDataGridUC(QUABERIX.Component.Alpha.Common.Enums.ChartPluginType chartPluginType)
        {
            InitializeComponent();
            this.ChartPluginType = chartPluginType;
            Loaded += SimpleDataGridUC_Loaded;

        }
        void SimpleDataGridUC_Loaded(object sender, RoutedEventArgs e)
        {
            PART_TitleBtn.Content = QUABERIX.Component.Alpha.Common.Helper.EnumHelper.GetDescription(ChartPluginType);
        }

        private void Scroll_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A sender that is not a ScrollBar is ignored.
            var scorll = sender as ScrollBar;
            if (scorll == null) return;
            // Example: a width of 570 hides the bar and 569.9 shows it. A Hidden bar still takes
            // part in layout, so later size changes still reach this check.
            if (scorll.ActualWidth >= 570)
            {
                scorll.Visibility = Visibility.Hidden;
            }
            else
            {
                scorll.Visibility = Visibility.Visible;
            }
        }
    }
}
