/*
 * Shows the current user's margin capital record in a query view. Opening the view subscribes to
 * init-data messages on the UI thread and then refreshes. Both the refresh and init paths query
 * capital info and keep the first cached record, but only refresh reports a failed query in an
 * error box.
 */
namespace Bribebex.PTrade.Margin.ViewModels
{
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;

    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Controls;
    using Bribebex.WPF.Core;
    /// <summary>
    /// NonShared makes the container build a new instance for each import, so every opened view
    /// keeps its own capital state.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryMarginCapitalViewModel", typeof(IPlugin))]
    public class QueryMarginCapitalViewModel : QueryPlugin, IQueryCapitalPlugin
    {
        public CapitalQryResponse CapitalInfo
        {
            get { return GetValue(() => CapitalInfo); }

            set { SetValue(() => CapitalInfo, value); }
        }


        public QueryMarginCapitalViewModel()
        {
        }
        public override async void  OnOpened()
        {
            SubscribeMessage<InitDataMessage>(OnInitDataMessage,null, ThreadOption.UIThread);
            await OnRefresh();
        }



        /// <summary>
        /// 刷新
        /// </summary>
        protected override async Task Refresh()
        {

            var result = await CreUser.TradeData.QueryCapitalInfo();

            if (result.HasError)
            {
                Bribebex.WPF.Core.MessageBox.Error(result.ErrorInfo, global::PTrade.Margin.Resources.MarginResource.QueryError);
              
            }
            else
            {
                // FirstOrDefault sets CapitalInfo to null when a successful query returns no
                // records.
                CapitalInfo = CreUser.TradeData.CapitalInfos.FirstOrDefault();
            }

        }

        protected override async Task HandleInit()
        {
            var result = await CreUser.TradeData.QueryCapitalInfo();
            // A failed query here keeps the previous CapitalInfo and shows no message.
            if (!result.HasError)
            {
                CapitalInfo = CreUser.TradeData.CapitalInfos.FirstOrDefault();
            }
        }

        private async void OnInitDataMessage(InitDataMessage message)
        {
            await OnHandleInit();
        }
    }
}
