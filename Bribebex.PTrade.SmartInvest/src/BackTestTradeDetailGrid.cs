/*
 * A templated WPF control that lists backtest trades in a DataGrid grouped by security. It has
 * commands to expand or collapse every group and to open a K-line chart for one stock. Setting
 * TradeDetails clears the chart's stock key and, once the grid template part exists, rebinds the
 * grid; OnApplyTemplate also binds it, so the data and the template may arrive in either order.
 * Trade markers drawn on the chart are tracked by key in symbolKeyCollection, so the next draw can
 * remove them before adding its own.
 */
using ModulusFE;
using ModulusFE.LineStudies;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// Both parts are looked up by these names. The grid part is fetched in OnApplyTemplate; the
    /// chart field is only read, through null checks, in this class.
    /// </summary>
    [TemplatePart(Name = "Part_KLineChart", Type = typeof(QUABERIX.Component.Quote.QuaberixQuoteKLineChart))]
    [TemplatePart(Name = "Part_DataGrid", Type = typeof(DataGrid))]
    public class BackTestTradeDetailGrid : QUABERIX.Core.ComponentBase
    {
        static BackTestTradeDetailGrid()
        {
            //此样式是的Expander生效
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BackTestTradeDetailGrid), new FrameworkPropertyMetadata(typeof(BackTestTradeDetailGrid)));
        }

        private System.Windows.Controls.DataGrid PART_DataGrid = null;
        internal QUABERIX.Component.Quote.QuaberixQuoteKLineChart PART_KLineChart;
        /// <summary>
        /// Holds the chart keys of the buy and sell markers from the last DrawTradeDetail call, so
        /// that call can remove them before drawing new ones.
        /// </summary>
        private List<string> symbolKeyCollection;
        public BackTestTradeDetailGrid()
        {
            symbolKeyCollection = new List<string>();
        }

        /// <summary>
        /// Registered under the name "TradeDetails". The change callback runs for bindings and
        /// styles as well as for the CLR setter, which WPF bindings bypass.
        /// </summary>
        public static DependencyProperty ItemsSourceProperty = DependencyProperty.Register("TradeDetails", typeof(ObservableCollection<TradeDetailModel>), typeof(BackTestTradeDetailGrid), new PropertyMetadata(OnTradeDetailsChanged));

        private static void OnTradeDetailsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BackTestTradeDetailGrid grid = (BackTestTradeDetailGrid)d;
            // Clearing the stock key drops whatever stock the chart showed for the old trade list.
            if (grid.PART_KLineChart != null)
            {
                grid.PART_KLineChart.StockCodeKey = null;
            }
            // Before the template is applied the grid part is still null, so binding waits for
            // OnApplyTemplate.
            if (grid.PART_DataGrid != null)
            {
                grid.BindTradeDetails();
            }
        }

        /// <summary>
        /// Binds the grid to TradeDetails and groups its rows by SecurityFullName, so each
        /// security gets one expandable group. If TradeDetails is still null, the default view is
        /// null and grouping is added later, when the collection is set.
        /// </summary>
        private void BindTradeDetails()
        {
            this.PART_DataGrid.ItemsSource = this.TradeDetails;
            CollectionView view = (CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(this.PART_DataGrid.ItemsSource);
            if (view != null && !HasSecurityGrouping(view))
            {
                view.GroupDescriptions.Add(new PropertyGroupDescription("SecurityFullName"));
            }
        }

        /// <summary>
        /// The default view belongs to the collection, not to the grid. Rebinding the same
        /// collection reuses that view and its groups, so this check stops a second identical
        /// SecurityFullName grouping from being added.
        /// </summary>
        private static bool HasSecurityGrouping(CollectionView view_)
        {
            foreach (GroupDescription existing in view_.GroupDescriptions)
            {
                PropertyGroupDescription pgd = existing as PropertyGroupDescription;
                if (pgd != null && pgd.PropertyName == "SecurityFullName")
                {
                    return true;
                }
            }
            return false;
        }
        public ObservableCollection<TradeDetailModel> TradeDetails
        {
            get { return (ObservableCollection<TradeDetailModel>)GetValue(ItemsSourceProperty); }
            set
            {
                // This clearing repeats the change callback's work. It also runs when the same
                // collection is set again, because then no change is raised.
                SetValue(ItemsSourceProperty, value);

                if (PART_KLineChart != null)
                {
                    PART_KLineChart.StockCodeKey = null;
                }
            }
        }

        public static DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(BackTestTradeDetailGrid));
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set
            {
                SetValue(IsExpandedProperty, value);
            }
        }

        public static DependencyProperty ExpandAllCommandProperty = DependencyProperty.Register("ExpandAllCommand", typeof(ICommand), typeof(BackTestTradeDetailGrid));
        public ICommand ExpandAllCommand
        {
            get { return (ICommand)GetValue(ExpandAllCommandProperty); }
            set
            {
                SetValue(ExpandAllCommandProperty, value);
            }
        }

        public static DependencyProperty CollapseAllCommandProperty = DependencyProperty.Register("CollapseAllCommand", typeof(ICommand), typeof(BackTestTradeDetailGrid));
        public ICommand CollapseAllCommand
        {
            get { return (ICommand)GetValue(CollapseAllCommandProperty); }
            set
            {
                SetValue(CollapseAllCommandProperty, value);
            }
        }

        public static readonly DependencyProperty KChartCommandProperty = DependencyProperty.Register("KChartCommand", typeof(ICommand), typeof(BackTestTradeDetailGrid));
        public ICommand KChartCommand
        {
            get { return (ICommand)GetValue(KChartCommandProperty); }
            set
            {
                SetValue(KChartCommandProperty, value);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.PART_DataGrid = this.GetTemplateChild("Part_DataGrid") as DataGrid;
            // The grid is bound when the template is applied, and again whenever TradeDetails
            // changes.
            BindTradeDetails();

            // Setting IsExpanded to the value it already has raises no change notification.
            // Setting it to false first makes the final true always reach the group expanders
            // bound to it, even if it was true before.
            ExpandAllCommand = new TORREBEX.WPF.Core.RelayCommand(() =>
            {
                this.IsExpanded = false;
                this.IsExpanded = true;
            });

            // The same toggle in reverse: true first, so the final false always raises a change.
            CollapseAllCommand = new TORREBEX.WPF.Core.RelayCommand(() =>
            {
                this.IsExpanded = true;
                this.IsExpanded = false;
            });

            // The command parameter is the row's TradeDetailModel, passed in from the template.
            KChartCommand = new TORREBEX.WPF.Core.RelayCommand<TradeDetailModel>(PART_OnKChartClickEventHandler);           
        }

        private void PART_OnKChartClickEventHandler(TradeDetailModel model_)
        {
            // Maps each trade date of the chosen stock to its direction. Dates that have both a
            // buy and a sell become Both.
            Dictionary<string, EntrustDirection> dics = new Dictionary<string, EntrustDirection>();
            TradeDetailModel tdModel = null;
            int count = TradeDetails.Count;
            for (int i = 0; i < count; i++)
            {
                tdModel = TradeDetails[i];
                if (tdModel.StockCode == model_.StockCode)
                {
                    // Example for stock A with rows (d1, Buy), (d1, Sell), (d2, Sell): the result
                    // is {d1: Both, d2: Sell}. Once a date is Both it stays Both, and rows of
                    // other stocks are skipped.
                    if (dics.ContainsKey(tdModel.Date))
                    {
                        EntrustDirection direction = dics[tdModel.Date];
                        if (direction != EntrustDirection.Both && direction != tdModel.Direction)
                        {
                            dics[tdModel.Date] = EntrustDirection.Both;
                        }
                    }
                    else
                    {
                        dics.Add(tdModel.Date, tdModel.Direction);
                    }
                }
            }

            AIRobotContext.OpenStockQuoteKChart(model_.StockCode, dics, model_.Date);//为了保证数据服务能获取可用的回验数据，使用OpenStockQuoteKChart方法创建页面。
        }

        void symbols_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //清除
            if (PART_KLineChart != null)
            {
                // Clearing the symbol resets the chart when the symbol list changes.
                PART_KLineChart.Symbol = string.Empty;
            }
        }      

        private void Part_DataGrid_SelectionChanged(object sender, EventArgs e)
        {
            if (this.PART_DataGrid == null)
            {
                return;
            }

            // A null SelectedItem, or a selection that is not a TradeDetailModel, draws nothing
            // and leaves the existing markers in place.
            TradeDetailModel clickedModel = this.PART_DataGrid.SelectedItem as TradeDetailModel;
            if (clickedModel == null)
            {
                return;
            }

            //绘制买卖图标
            this.DrawTradeDetail(clickedModel);
        }

        /// <summary>
        /// 该方法以绘制买卖动作提示图标
        /// </summary>
        /// <param name="clickedModel_"></param>
        private void DrawTradeDetail(TradeDetailModel clickedModel_)
        {
            // Any missing piece (no trades, no model, no chart, or no panels) ends the draw early,
            // before the old markers are removed.
            if (this.TradeDetails == null || this.TradeDetails.Count == 0)
            {
                return;
            }

            if (clickedModel_ == null)
            {
                return;
            }

            if (this.PART_KLineChart.Chart == null)
            {
                return;
            }

            if (this.PART_KLineChart.Chart.PanelsCount <= 0)
            {
                return;
            }

            if (this.symbolKeyCollection == null)
            {
                this.symbolKeyCollection = new List<string>();
            }

            // Removing the previous markers first means the chart only shows trades for the stock
            // clicked last.
            this.symbolKeyCollection.ForEach((key) => { PART_KLineChart.Chart.RemoveObject(key); });

            this.symbolKeyCollection.Clear();

            double price;
            LineStudy studyObject;
            SymbolType symbolType;
            foreach (var v in this.TradeDetails)
            {
                if (v.StockCode != clickedModel_.StockCode)
                {
                    continue;
                }

                //在K线图上绘制买卖动作符号
                price = double.Parse(v.Price);
                // Markers are shifted away from the trade price so they do not cover the candle.
                // For a price of 10.00, a sell marker sits at 11.10 and a buy marker at 8.90. Any
                // other direction, such as Both, keeps the unshifted price and draws a Buy symbol.
                symbolType = SymbolType.Buy;
                if (v.Direction == EntrustDirection.Sell)
                {
                    symbolType = SymbolType.Sell;
                    price = price*1.11; 
                }
                else if (v.Direction == EntrustDirection.Buy)
                {
                    symbolType = SymbolType.Buy;
                    price = price*0.89; 
                }

                // Every marker gets a new Guid key, is placed on panel 0 and is 10 by 10 in size.
                studyObject = this.PART_KLineChart.Chart.CreateSymbolObject(symbolType, Guid.NewGuid().ToString(), 0, new Size(10, 10));
                // The start and end points are the same date index and price, so the marker is
                // placed at a single point on the trade's date.
                studyObject.SetXYValues(this.PART_KLineChart.Chart.GetTimeStampIndex(DateTime.Parse(v.Date)), price, this.PART_KLineChart.Chart.GetTimeStampIndex(DateTime.Parse(v.Date)), price);

                // The key is stored so that the next call can remove this marker.
                this.symbolKeyCollection.Add(studyObject.Key);
            }

        }


                
    }
}
