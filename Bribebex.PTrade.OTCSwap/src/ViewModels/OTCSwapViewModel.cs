/*
 * Builds an OTC swap screen from separately resolved plugins in three areas: contracts, ask prices
 * and underlying assets. The constructor runs InitialPanels. It pulls each plugin from the IoC
 * container by a string key, gives each list plugin a title, hides its refresh button and adds it
 * to that area's group panel. The resulting objects are kept in the properties below through
 * GetValue/SetValue. AddContractCommand opens a separate dialog for adding a contract.
 */
using Microsoft.Win32;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCSwap.ViewModels
{
    /// <summary>
    /// In MEF, NonShared means every import of the "OTCSwapViewModel" contract gets its own
    /// instance, so each instance resolves and holds its own set of panel plugins.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("OTCSwapViewModel", typeof(IScreen))]
    public class OTCSwapViewModel : Plugin
    {
        #region Panel

        /// <summary>
        /// Holds the two contract lists in the order InitialPanels adds them: contract details
        /// first, then application status.
        /// </summary>
        public IQueryGroupPanel ContractGroupPanel 
        { 
            get { return GetValue(() => ContractGroupPanel); } 
            set { SetValue(() => ContractGroupPanel, value); } 
        }
        public IQueryPlugin QueryOTCContractPlugin
        {
            get { return GetValue(() => QueryOTCContractPlugin); }
            set { SetValue(() => QueryOTCContractPlugin, value); }
        }
        public IQueryPlugin QueryOTCContractApplyStatusPlugin 
        {
            get { return GetValue(() => QueryOTCContractApplyStatusPlugin); }
            set { SetValue(() => QueryOTCContractApplyStatusPlugin, value); }
        }

        /// <summary>
        /// Resolved as a plain IPlugin and never added to a group panel, unlike the query plugins.
        /// </summary>
        public IPlugin AddAskPricePlugin
        {
            get { return GetValue(() => AddAskPricePlugin); }
            set { SetValue(() => AddAskPricePlugin, value); }
        }

        public IQueryGroupPanel AskPriceGroupPanel
        {
            get { return GetValue(() => AskPriceGroupPanel); }
            set { SetValue(() => AskPriceGroupPanel, value); }
        }
        public IQueryPlugin QueryAskPricePlugin
        {
            get { return GetValue(() => QueryAskPricePlugin); }
            set { SetValue(() => QueryAskPricePlugin, value); }
        }

        public IPlugin ApplyAssetPlugin
        {
            get { return GetValue(() => ApplyAssetPlugin); }
            set { SetValue(() => ApplyAssetPlugin, value); }
        }

        public IQueryGroupPanel AssetGroupPlugin
        {
            get { return GetValue(() => AssetGroupPlugin); }
            set { SetValue(() => AssetGroupPlugin, value); }
        }
        public IQueryPlugin QueryOTCAssetPlugin
        {
            get { return GetValue(() => QueryOTCAssetPlugin); }
            set { SetValue(() => QueryOTCAssetPlugin, value); }
        }
        public IQueryPlugin QueryOTCAssetApplyPlugin
        {
            get { return GetValue(() => QueryOTCAssetApplyPlugin); }
            set { SetValue(() => QueryOTCAssetApplyPlugin, value); }
        }

        #endregion

        public OTCSwapViewModel()
        {
            // All panels are set up during construction, so a plugin that fails the "as" cast in
            // InitialPanels makes the constructor throw.
            InitialPanels();
        }

        /// <summary>
        /// 添加合约
        /// </summary>
        public ICommand AddContractCommand
        {
            get
            {
                // The getter builds a new DelegateCommand on every read, and each run creates a
                // fresh AddContractViewModel, so no input carries over between dialogs.
                return new DelegateCommand(() =>
                    {
                        var viewModel = new AddContractViewModel();
                        this.WindowManager.ShowDialog(viewModel);
                    });
            }
        }

        #region 初始化panel
        /// <summary>
        /// The "as" casts give null when a resolved plugin does not implement IQueryGroupPanel or
        /// IQueryPlugin, and the next Title or Panels access then throws a NullReferenceException.
        /// Each list plugin gets its Title and ShowRefresh set before it is added to its group
        /// panel.
        /// </summary>
        public void InitialPanels()
        {
            ContractGroupPanel = IoC.Get<IPlugin>("QueryGroupPanel") as IQueryGroupPanel;
            QueryOTCContractPlugin = IoC.Get<IPlugin>("QueryOTCContractViewModel") as IQueryPlugin;
            QueryOTCContractPlugin.Title = "合约明细";
            QueryOTCContractPlugin.ShowRefresh = false;
            ContractGroupPanel.Panels.Add(QueryOTCContractPlugin);

            QueryOTCContractApplyStatusPlugin = IoC.Get<IPlugin>("QueryOTCContractApplyStatusViewModel") as IQueryPlugin;
            QueryOTCContractApplyStatusPlugin.Title = "合约申请信息";
            QueryOTCContractApplyStatusPlugin.ShowRefresh = false;
            ContractGroupPanel.Panels.Add(QueryOTCContractApplyStatusPlugin);

            AddAskPricePlugin = IoC.Get<IPlugin>("AddAskPriceViewModel");
            // Each area makes its own "QueryGroupPanel" request and stores the result in its own
            // property.
            AskPriceGroupPanel = IoC.Get<IPlugin>("QueryGroupPanel") as IQueryGroupPanel;
            QueryAskPricePlugin = IoC.Get<IPlugin>("QueryOTCAskPriceViewModel") as IQueryPlugin;
            QueryAskPricePlugin.Title = "询价列表";
            QueryAskPricePlugin.ShowRefresh = false;
            AskPriceGroupPanel.Panels.Add(QueryAskPricePlugin);

            // Like AddAskPricePlugin, this is kept as a plain IPlugin outside any group panel.
            ApplyAssetPlugin = IoC.Get<IPlugin>("ApplyAssetViewModel");
            AssetGroupPlugin = IoC.Get<IPlugin>("QueryGroupPanel") as IQueryGroupPanel;
            QueryOTCAssetPlugin = IoC.Get<IPlugin>("QueryOTCAssetViewModel") as IQueryPlugin;
            QueryOTCAssetPlugin.Title = "标的资产信息列表";
            QueryOTCAssetPlugin.ShowRefresh = false;
            AssetGroupPlugin.Panels.Add(QueryOTCAssetPlugin);
            // The asset group panel ends up with two lists: asset information first, then asset
            // applications.
            QueryOTCAssetApplyPlugin = IoC.Get<IPlugin>("QueryOTCAssetApplyViewModel") as IQueryPlugin;
            QueryOTCAssetApplyPlugin.Title = "标的资产申请信息";
            QueryOTCAssetApplyPlugin.ShowRefresh = false;
            AssetGroupPlugin.Panels.Add(QueryOTCAssetApplyPlugin);

        }

        #endregion

    }
}
