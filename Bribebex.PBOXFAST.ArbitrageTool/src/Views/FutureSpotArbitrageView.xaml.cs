/*
 * Code-behind for a UserControl that answers two routed events. It fills ETF code queries from a
 * fixed list and signals that the query is complete, and it marks account requests as handled
 * without supplying an account.
 */
using System.Windows;
using System.Windows.Controls;
using SELLAFEN;
using System.Runtime.ExceptionServices;
using SELLAFEN.DataCenter.ServiceModel;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PBOXFAST.ArbitrageTool.Views
{
    /// <summary>
    /// FutureSpotArbitrageView.xaml 的交互逻辑
    /// </summary>
    public partial class FutureSpotArbitrageView : UserControl
    {
        public FutureSpotArbitrageView()
        {
            InitializeComponent();
        }

        private void OnRelatedEtfCodeQuery(object sender, RoutedEventArgs e)
        {
            // Routed events of any other type make the cast yield null, and they are then ignored.
            var eventArgs = e as QueryEventArgs<ETFCodeQueryRequest, ETFCodeQueryResponse>;
            if (eventArgs != null)
            {
                eventArgs.Result.Add(new ETFCodeQueryResponse { StockCode = "510050", FundCode = "500050" });
                eventArgs.Result.Add(new ETFCodeQueryResponse { StockCode = "510300", FundCode = "500300" });
                // Set comes after both Add calls, so the list is complete before QueryEvent is
                // signalled.
                eventArgs.QueryEvent.Set();
            }
        }



        private void qcControl_AccountNeedEvent(object sender, SELLAFEN.AccountNeedEventArgs e)
        {
            // Marking the event handled is the whole response; no account is set here.
            e.Handled = true;
        }
    }
}
