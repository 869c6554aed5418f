/*
 * Shows a titled chart whose drawing surface depends on the chart type passed to the constructor.
 * The constructor sets both this class's and the base's ChartPluginType. It then points plotView
 * at the inline PART_PlotView for 类别分布, or at the heat map control's plot view for the four heat
 * map and test types. The Loaded handler puts the type's enum description on the title button.
 * SetPlotModel and ClearMapUC always act on heatMapUC, showing or hiding its scroll viewer.
 */
using QUABERIX.Common.Controls;
using QUABERIX.Common.Models;
using QUABERIX.Component.Alpha.Common.Enums;
using QUABERIX.Component.Alpha.Common.ViewModel;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Controls;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control
{
    /// <summary>
    /// SimpleChartUC.xaml 的交互逻辑
    /// </summary>
    public partial class SimpleChartUC : SimplePlugin
    {
        /// <summary>
        /// This hides the base SimplePlugin.ChartPluginType. Code holding a SimplePlugin reference
        /// reads the base value, which this constructor sets to the same chart type.
        /// </summary>
        public new QUABERIX.Component.Alpha.Common.Enums.ChartPluginType ChartPluginType { get; set; }
        /// <summary>
        /// Stays null for any chart type not listed in the switch below.
        /// </summary>
        public OxyPlot.Wpf.PlotView plotView;
        ColorAxisUC colorAxisUC;
        public SimpleChartUC(QUABERIX.Component.Alpha.Common.Enums.ChartPluginType chartPluginType)
        {
            InitializeComponent();
            this.ChartPluginType = chartPluginType;
            base.ChartPluginType = chartPluginType;
            switch (ChartPluginType)
            {
                case ChartPluginType.类别分布:
                    this.heatMapUC.Visibility = Visibility.Collapsed;
                    this.PART_PlotView.Visibility = Visibility.Visible;
                    plotView = PART_PlotView;
                    break;
                case ChartPluginType.相关性分析热力图:
                case ChartPluginType.T检验热力图:
                case ChartPluginType.单因子分析热图:
                case ChartPluginType.单因子检验:
                    // The heat map types collapse the inline view, so its default tracker template
                    // is cleared along with it.
                    this.PART_PlotView.DefaultTrackerTemplate = null;

                    this.heatMapUC.Visibility = Visibility.Visible;
                    this.PART_PlotView.Visibility = Visibility.Collapsed;

                    plotView = heatMapUC.PART_PlotViewMap;

                    break;
            }


            // The title is set at load time using the ChartPluginType stored above.
            Loaded += SimpleChartUC_Loaded;
        }

        void SimpleChartUC_Loaded(object sender, RoutedEventArgs e)
        {
            PART_TitleBtn.Content = QUABERIX.Component.Alpha.Common.Helper.EnumHelper.GetDescription(ChartPluginType);
        }

        /// <summary>
        /// Targets heatMapUC even for 类别分布, so a model passed here goes to the heat map and not to
        /// the inline plot view.
        /// </summary>
        public void SetPlotModel(PlotModel model)
        {
            heatMapUC.ScrollViewer.Visibility = Visibility.Visible;
            heatMapUC.SetPlotModel(model);
        }
        /// <summary>
        /// Hidden keeps the scroll viewer's layout space, and SetPlotModel makes it visible again.
        /// The axis item sources and the color axis are removed so the next model starts empty.
        /// </summary>
        public void ClearMapUC()
        {
            heatMapUC.AxisXItemSouces.Clear();
            heatMapUC.AxisYItemSouces.Clear();
            heatMapUC.RemoveColorAxis();
            heatMapUC.ScrollViewer.Visibility = Visibility.Hidden;
        }
    }
}
