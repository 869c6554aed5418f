/*
 * A lighter variant of the trade detail control that holds its trades in a DataSource property and
 * only has the K-chart command. The command gathers, for the chosen stock, the direction of its
 * trades on each date and passes that map, with the stock code and the clicked trade's date, to
 * AIRobotContext to open the chart page.
 */
using ModulusFE;
using ModulusFE.LineStudies;
using System;
using System.Collections.Generic;
using Bribebex.Core;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Bribebex.PTrade.SmartInvest
{
    [TemplatePart(Name = "Part_KLineChart", Type = typeof(QUABERIX.Component.Quote.QuaberixQuoteKLineChart))]
    public class BackTestTradeDetailGridEx : QUABERIX.Core.ComponentBase
    {
        static BackTestTradeDetailGridEx()
        {
            //此样式是的Expander生效
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BackTestTradeDetailGridEx), new FrameworkPropertyMetadata(typeof(BackTestTradeDetailGridEx)));
        }

        public BackTestTradeDetailGridEx()
        {
            // The metadata default is a single collection shared by every instance.
            // SetCurrentValue gives each control its own collection, and a later binding or local
            // value can still replace it.
            SetCurrentValue(DataSourceProperty, new ObservableCollection<TradeDetailModel>());
        }

        /// <summary>
        /// Each instance receives its own default collection in the constructor when it never sets
        /// DataSource.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
      DependencyProperty.Register("DataSource",
      typeof(ObservableCollection<TradeDetailModel>),
      typeof(BackTestTradeDetailGridEx), new PropertyMetadata(new ObservableCollection<TradeDetailModel>()));

        /// <summary>
        /// Gets or sets the Data source
        /// </summary>
        [Browsable(true)]
        [Description("DataSource")]
        public ObservableCollection<TradeDetailModel> DataSource
        {
            get { return (ObservableCollection<TradeDetailModel>)base.GetValue(BackTestTradeDetailGridEx.DataSourceProperty); }
            set
            {
                base.SetValue(BackTestTradeDetailGridEx.DataSourceProperty, value);
            }
        }

        public static readonly DependencyProperty KChartCommandProperty = DependencyProperty.Register("KChartCommand", typeof(ICommand), typeof(BackTestTradeDetailGridEx));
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

            // The command is created again each time the template is applied. The template binds
            // to it with the clicked row's TradeDetailModel as the parameter.
            KChartCommand = new TORREBEX.WPF.Core.RelayCommand<TradeDetailModel>(PART_OnKChartClickEventHandler);
        }

        private void PART_OnKChartClickEventHandler(TradeDetailModel model_)
        {
            Dictionary<string, EntrustDirection> dics = new Dictionary<string, EntrustDirection>();
            TradeDetailModel tdModel = null;
            // Only trades with the same StockCode as the clicked model are counted. For a stock
            // with rows (d1, Sell) and (d1, Buy), the map becomes {d1: Both}.
            int count = DataSource.Count;
            for (int i = 0; i < count; i++)
            {
                tdModel = DataSource[i];
                if (tdModel.StockCode == model_.StockCode)
                {
                    if (dics.ContainsKey(tdModel.Date))
                    {
                        EntrustDirection direction = dics[tdModel.Date];
                        // A date that has reached Both is never changed back. A repeat of the same
                        // direction leaves the entry as it is.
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
    }
}
