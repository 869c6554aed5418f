/*
 * Sets up the direct-sales fund trading screen: the constructor records whether the logged-in OTC
 * operator is a trade operator (kind '0'), and InitialPanels pulls named plugins from IoC into a
 * left panel for product lookups and a bottom panel for order queries. Trade operators also get an
 * entrust panel and a customer custody-relation query. Status pushes for direct orders pass
 * through HandleOTCDirectStatusPush, which drops other operators' pushes for trade operators
 * before the base class handles them.
 */
namespace Bribebex.PTrade.OTCFund.ViewModels
{
    using System.Collections.Concurrent;
    using System.ComponentModel.Composition;
    using Bribebex.WPF.Core;
    using System.Windows;

    using Bribebex.PBOXFAST.Infrastructure;

    using Bribebex.PTrade.Core;
    using Bribebex.TradeApi;
    using DevExpress.Xpf.Grid;

    /// <summary>
    /// NonShared makes each import of the "OTCFundDirectViewModel" screen a new instance, so every
    /// opened screen builds its own panels and operator flag.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("OTCFundDirectViewModel", typeof(IScreen))]
    public class OTCFundDirectViewModel : OTCFundViewModel
    {
        #region 公共属性

        /// <summary>
        /// 交易操作员
        /// </summary>
        public bool IsTradeOperator
        {
            get { return this.GetValue(() => IsTradeOperator); }
            set { this.SetValue(() => IsTradeOperator, value); }
        }
        #endregion

        public OTCFundDirectViewModel()
        {
            // Set once at construction from the current operator, so changing operators later does
            // not update the flag or the push filter that relies on it.
            this.IsTradeOperator = this.Global.OTCOperator.OperatorKind == '0';
        }

        /// <summary>
        /// 初始化区域插件
        /// </summary>
        protected override void InitialPanels()
        {
            //左侧栏 -编码
            this.ProdCodeGroupPanel = IoC.Get<IPlugin>("QueryGroupPanel") as IQueryGroupPanel;
            // The left panel lists its three lookups in the order they are added: product code,
            // audit date, then unit value.
            var queryCode = IoC.Get<IPlugin>("QueryOTCProdCodeViewModel") as IQueryPlugin; ;
            queryCode.Title = "产品代码";
            queryCode.ShowRefresh = false;
            ProdCodeGroupPanel.Panels.Add(queryCode);

            var queryProd = IoC.Get<IPlugin>("QueryOTCProdInfoByUVViewModel") as IQueryPlugin; ;
            queryProd.Title = "审核日期";
            queryProd.ShowRefresh = false;
            ProdCodeGroupPanel.Panels.Add(queryProd);

            var queryUitValue = IoC.Get<IPlugin>("QueryOTCUnitValueViewModel") as IQueryPlugin;
            queryUitValue.Title = "产品单位净值";
            queryUitValue.ShowRefresh = false;
            ProdCodeGroupPanel.Panels.Add(queryUitValue);

            //下侧栏 - 单据查询
            this.QueryGroupPanel = IoC.Get<IPlugin>("QueryGroupPanel") as IQueryGroupPanel;

            // Kept in a property rather than a local, unlike most plugins here, so other code can
            // reach the direct-application query later.
            this.DireectQueryPlugin = IoC.Get<IPlugin>("QueryOTCDirectViewModel") as IQueryPlugin;
            this.DireectQueryPlugin.Title = "直销申请查询";
            this.DireectQueryPlugin.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(this.DireectQueryPlugin);

            var queryDirectTransfer = IoC.Get<IPlugin>("QueryOTCDirectTranViewModel") as IQueryPlugin;
            queryDirectTransfer.Title = "转托管查询";
            queryDirectTransfer.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(queryDirectTransfer);

            // The entrust query is also kept in a property for later access.
            EntrustQueryPlugin = IoC.Get<IPlugin>("QueryOTCDirectEntrustViewModel") as IQueryPlugin;
            EntrustQueryPlugin.Title = "委托查询";
            EntrustQueryPlugin.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(EntrustQueryPlugin);

            var queryHisDirect = IoC.Get<IPlugin>("QueryOTCHisDirectViewModel") as IQueryPlugin;
            queryHisDirect.Title = "申请历史查询";
            queryHisDirect.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(queryHisDirect);

            var queryHisTrans = IoC.Get<IPlugin>("QueryOTCHisTransferViewModel") as IQueryPlugin;
            queryHisTrans.Title = "转托管历史查询";
            queryHisTrans.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(queryHisTrans);

            // Same test as IsTradeOperator; for other operator kinds the entrust panel and
            // custody-relation plugin are left unset here.
            if (this.Global.OTCOperator.OperatorKind == '0')
            {
                //右侧栏 - 客户托管关系
                this.EntrustPanel = IoC.Get<IPlugin>("OTCEntrustPanelViewModel") as IEntrustPanel;

                // This plugin is not added to either group panel; it is only assigned to
                // TransRelaQueryPlugin.
                this.TransRelaQueryPlugin = IoC.Get<IPlugin>("QueryOTCTransRelaViewModel") as IQueryPlugin;
                this.TransRelaQueryPlugin.Title = "客户托管关系";
                this.TransRelaQueryPlugin.ShowRefresh = false;
            }
        }

        /// <summary>
        /// 商品直销
        /// </summary>
        /// <param name="ret"></param>
        protected override void HandleOTCDirectStatusPush(OTCDirectQryResponse ret)
        {
            // A trade operator only reacts to pushes carrying its own OperatorNo; for every other
            // operator kind, all pushes reach the base handler.
            if (this.IsTradeOperator && ret.OperatorNo != this.Global.OTCOperator.OperatorNo)
                return ;

            base.HandleOTCDirectStatusPush(ret);
        }
    }
}
