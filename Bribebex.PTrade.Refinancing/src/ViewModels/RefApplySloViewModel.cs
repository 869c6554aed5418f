/*
 * Exported by name as a plugin, this view model builds its panels in InitialPanels. It sets the
 * trade menu id and creates a refinancing entrust panel. It also fills a query group panel,
 * resolved from the container, with two query plugins, each given a title key and refresh turned
 * off.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Refinancing.ViewModels
{
    /// <summary>
    /// NonShared makes the container create a new instance for each request instead of reusing one.
    /// </summary>
    [Export("RefApplySloViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class RefApplySloViewModel : TradePlugin
    {
        public RefApplySloViewModel()
        {
            UpdateGroup(192);
        }

        /// <summary>
        /// 初始化工作都放在InitialPanels里面
        /// </summary>
        protected override void InitialPanels()
        {
            this.TradeMenuId = int.Parse(Constant.MENU_TRADE);
            EntrustPanel = new RefApplySloEntrustViewModel();
            this.QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanelViewModel") as IQueryGroupPanel;

            var preExpireQuery = IoC.Get<IPlugin>("RefQueryPreExpireViewModel") as IQueryPlugin;
            preExpireQuery.Title = "TranslationReferAll";
            preExpireQuery.ShowRefresh = false;
            // Panels are added in order, so the pre-expire query comes before the report query.
            QueryGroupPanel.Panels.Add(preExpireQuery);

            var reportQuery = IoC.Get<IPlugin>("RefQueryReportViewModel") as IQueryPlugin;
            reportQuery.Title = "TranslationReferReport";
            reportQuery.ShowRefresh = false;
            QueryGroupPanel.Panels.Add(reportQuery);
        }    
    }
}
