/*
 * Provides an abstract base for trade plugins that hold entrust, risk notice, quotation and query
 * group panels as observable properties and pass group and menu updates on to them. The
 * constructor first reads the risk notice setting from the system config and then calls the
 * overridable InitialPanels hook. A subclass must override stockRiskNoticeKey for any notice to
 * load, and builds its panels in InitialPanels. Risk notice text is gathered into
 * RiskNoticeDictionary only when the matching config entry is enabled.
 */
using Bribebex.Core;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Collections.Concurrent;

namespace Bribebex.PTrade.Core
{
    public abstract class TradePlugin : Plugin, ITradePlugin
    {
        /// <summary>
        /// 证券风险提示基础API.GetConfig的Key
        /// </summary>
        protected virtual string stockRiskNoticeKey
        {
            get { return string.Empty; }
        }

        public TradePlugin()
        {
            // The dictionary must exist before InitShowStockRiskNoticePanel adds to it. Both
            // virtual calls below run before any subclass constructor body, so overrides cannot
            // rely on fields that body sets.
            this.RiskNoticeDictionary = new Dictionary<string, string>();

            this.InitShowStockRiskNoticePanel();
            this.InitialPanels();
        }
        /// <summary>
        /// 委托面板
        /// </summary>
        public IEntrustPanel EntrustPanel
        {
            get { return this.GetValue(() => this.EntrustPanel); }
            set { this.SetValue(() => this.EntrustPanel, value); }
        }

        /// <summary>
        /// 证券风险提示面板
        /// </summary>
        public IPlugin StockRiskNoticePanel
        {
            get { return this.GetValue(() => StockRiskNoticePanel); }
            set { this.SetValue(() => StockRiskNoticePanel, value); }
        }

        /// <summary>
        /// 行情面板
        /// </summary>
        public IQuotationPanel QuotationPanel
        {
            get { return this.GetValue(() => QuotationPanel); }
            set { this.SetValue(() => QuotationPanel, value); }
        }

        /// <summary>
        /// 查询组概览
        /// </summary>
        public IQueryGroupPanel QueryGroupPanel
        {
            get { return this.GetValue(() => QueryGroupPanel); }
            set { this.SetValue(() => QueryGroupPanel, value); }
        }

        /// <summary>
        /// 是否显示证券风险提示
        /// </summary>
        public bool ShowStockRiskNoticePanel
        {
            get { return this.GetValue(() => ShowStockRiskNoticePanel); }
            set { this.SetValue(() => ShowStockRiskNoticePanel, value); }
        }

        /// <summary>
        /// 证券风险提示内容字典
        /// </summary>
        /// <remarks>客户端配置格式为JSON：KEY为对应的市场代码，Value为对应的证券风险提示内容</remarks>
        public Dictionary<string,string> RiskNoticeDictionary
        {
            get { return this.GetValue(() => RiskNoticeDictionary); }
            set { this.SetValue(() => RiskNoticeDictionary, value); }
        }

        public override void UpdateGroup(int groupId)
        {
            // The group id goes to the base plugin first, then to each panel; a panel that is
            // still null is skipped by the null-conditional call.
            base.UpdateGroup(groupId);

            this.EntrustPanel?.UpdateGroup(groupId);
            this.StockRiskNoticePanel?.UpdateGroup(groupId);
            this.QuotationPanel?.UpdateGroup(groupId);
            this.QueryGroupPanel?.UpdateGroup(groupId);
        }

        public override void UpdateMenu(int menuid)
        {
            // Only the entrust panel receives menu updates; the other panels are left unchanged.
            base.UpdateMenu(menuid);

            this.EntrustPanel?.UpdateMenu(menuid);
        }

        /// <summary>
        /// 初始化面板
        /// </summary>
        protected virtual void InitialPanels()
        {

        }

        /// <summary>
        /// 是否显示证券风险提示
        /// </summary>
        private void InitShowStockRiskNoticePanel()
        {
            // Each missing step ends the method: no key, no StockRiskNotice node, no child with a
            // matching key, or no enable attribute. In every such case ShowStockRiskNoticePanel is
            // not assigned here.
            if (string.IsNullOrEmpty(this.stockRiskNoticeKey))
                return;

            var configItemRiskNotice = Global.SystemConfig.GetItem("DefaultConfig/StockRiskNotice");
            if (configItemRiskNotice == null)
                return;

            var configItem = configItemRiskNotice.Items.FirstOrDefault(i => i.Key == this.stockRiskNoticeKey);
            if (configItem == null)
                return;

            var enable = configItem.GetAttribute("enable");
            if (enable == null)
                return;

            ShowStockRiskNoticePanel = ObjectHelper.CastTo(enable, false);
            if (ShowStockRiskNoticePanel)
            {
                // When the entry has children, each child's key and value become one entry, so
                // children SH and SZ give two entries. With no children, the entry itself is
                // stored under its own key. Dictionary.Add throws on a repeated key.
                if(configItem.Items.Count>0)
                {
                    foreach(var item in configItem.Items)
                    {
                        this.RiskNoticeDictionary.Add(item.Key, item.Value);
                    }
                }
                else
                {
                    this.RiskNoticeDictionary.Add(configItem.Key, configItem.Value);
                }
      
            }
        }
    }
}
