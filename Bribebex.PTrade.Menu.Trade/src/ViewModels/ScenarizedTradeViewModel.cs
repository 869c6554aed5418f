/*
 * Builds the trade screen's plugin tree from the menu configuration and covers the screen with a
 * mask until an agreement check passes. The constructor picks a menu branch by run mode and swap
 * mode, and FillPlugin turns it recursively into LazyPlugin entries. Leaf entries resolve their
 * plugin only on first use, while branch entries get a nested container at build time. MenuCheck,
 * which the constructor does not call, runs the query-or-sign agreement flow in
 * ExteilgAgreementQry and either lifts the mask or offers a retry through ReloadCommand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Core;
// ReSharper disable BadControlBracesIndent
namespace Bribebex.PTrade.Menu.Trade.ViewModels
{
    /// <summary>
    /// View model for the main trade screen. It builds the plugin tree from the menu configuration,
    /// filtered by rights and run mode, and gates the screen behind an agreement check. It is the
    /// trade plug-in that the trade page (TradeViewModel) asks for.
    /// </summary>
    [Export("TradePluginV2", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class ScenarizedTradeViewModel : Plugin
    {
        /// <summary>
        /// Whether the agreement check is still required; it starts from the "reImportTrans"
        /// setting and is cleared once a check succeeds.
        /// </summary>
        private bool _showTradeMask;

        public ScenarizedTradeViewModel()
        {
            //默认加载 投顾市场
            if (CheckMarketPlugin())
            {
                MarketPlugin = IoC.Get<IPlugin>("Bribebex.PTrade.Menu.Trade.Plugins.RationalMarket.TianJiDaTongPlugin");
                // The market plugin is only created outside the rapid-trading, rapid-building and
                // swap modes that CheckMarketPlugin excludes.
                MarketPlugin.UpdateGroup(100);
            }

            InitMenu();
            // The subscription comes after InitMenu, so Container is already set when OnMessage
            // runs.
            EventAggregator.GetEvent<PubSubEvent<BasketEntrustRAPMeaasge>>().Subscribe(OnMessage);
            _showTradeMask = SettingService.Read<bool>("reImportTrans");
            // The mask is always raised at construction, whatever the setting holds; only
            // MenuCheck lowers it.
            ShowTradeMask = true;
        }

        public IPluginContainer Container
        {
            get => GetValue(() => Container);
            set => SetValue(() => Container, value);
        }

        public IPlugin MarketPlugin
        {
            get => GetValue(() => MarketPlugin);
            set => SetValue(() => MarketPlugin, value);
        }

        public bool IsShowMarketPlugin
        {
            get => GetValue(() => IsShowMarketPlugin);
            set => SetValue(() => IsShowMarketPlugin, value);
        }

        public bool ShowTradeMask
        {
            get => GetValue(() => ShowTradeMask);
            set => SetValue(() => ShowTradeMask, value);
        }

        public bool ShowReload
        {
            get => GetValue(() => ShowReload);
            set => SetValue(() => ShowReload, value);
        }

        public System.Windows.Input.ICommand ReloadCommand
        {//重试
            get
            {
                // Each read builds a new command, which hides the retry button and runs the whole
                // check again.
                return new DelegateCommand(() => 
                {
                    ShowReload = false;
                    MenuCheck();
                });
            }
        }

        void OnMessage(BasketEntrustRAPMeaasge msg)
        {
            // Only top-level plugins are searched, so a CTabID that matches a nested menu entry
            // selects nothing.
            var plugin = Container.Plugins.FirstOrDefault(e => e.Id == msg.CTabID);
            if (plugin != null)
            {
                Container.AttemptSelectedPlugin = plugin;
            }
        }

        void InitMenu()
        {
            var container = IoC.Get<IPluginContainer>("main");
            var config = Global.MenuConfig;
            // In swap mode the market plugin is hidden and the ordinary "menu_broad" branch is
            // used even under the rapid-trading run mode.
            IsShowMarketPlugin = !Global.IsSwapMode;
            ConfigItem item;
            if (Global.RunMode == RunMode.RapidTradingModule && !Global.IsSwapMode)
            {
                item = config["menu_rapidbroad"]["menu_broad"];
            }
            else
            {
                item = config["menu_broad"];
            }
            container.Menus = item.Items;
            // Top-level entries are checked against the MENU_TRADE right key; deeper levels use
            // their parent item's key instead.
            container.Plugins = new System.Collections.ObjectModel.ObservableCollection<LazyPlugin>(FillPlugin(item.Items, Constant.MENU_TRADE));
            container.IsRoot = true;
            Container = container;
        }

        IEnumerable<LazyPlugin> FillPlugin(IEnumerable<ConfigItem> items, string rightKey)
        {
            var plugins = new List<LazyPlugin>();
            foreach (var item in items)
            {
                // In swap mode every level keeps only the item with this one key, so any other
                // branches are dropped together with their children.
                if (Global.IsSwapMode && item.Key != StringResources.EWbtoyXoO(1396))
                {
                    continue;
                }
                if (!HasRight(item, rightKey, null))
                {
                    continue;
                }

                var plugin = new LazyPlugin();
                plugin.Name = item.Name;
                // The Id falls back to the same attribute that names the plugin to resolve, so an
                // item without a key is matched by that value in OnMessage.
                plugin.Id = string.IsNullOrEmpty(item.Key) ? item.GetAttribute(StringResources.EWbtoyXoO(1412)) : item.Key;
                if (item.GetAttribute(StringResources.EWbtoyXoO(1424)) == StringResources.EWbtoyXoO(1456))
                {
                    plugin.NeedQuotation = true;
                }

                string needUser = item.GetAttribute(StringResources.EWbtoyXoO(1468));
                if (string.IsNullOrEmpty(needUser))
                {
                    plugin.NeedUser = default(UserType);
                }
                else
                {
                    // A missing attribute gives the enum default, while a value that is not a
                    // UserType member makes Enum.Parse throw and stops the menu build.
                    plugin.NeedUser = (UserType)Enum.Parse(typeof(UserType), needUser);
                }

                if (!string.IsNullOrEmpty(item.GetAttribute(StringResources.EWbtoyXoO(1412))))
                {
                    // A leaf item's plugin is resolved from IoC only when the Lazy value is first
                    // read, so an unknown name fails at that point and not here.
                    plugin.Plugin = new Lazy<IPlugin>(() => IoC.Get<IPlugin>(item.GetAttribute(StringResources.EWbtoyXoO(1412))));
                }
                else
                {
                    // Items without a plugin attribute are branches: their children are filled
                    // recursively right away, and the nested container is wrapped so that it looks
                    // like a plugin.
                    var subPlugin = IoC.Get<IPluginContainer>("main");
                    subPlugin.Menus = item.Items;
                    subPlugin.Plugins = new System.Collections.ObjectModel.ObservableCollection<LazyPlugin>(FillPlugin(item.Items, item.Key));
                    plugin.Plugin = new Lazy<IPlugin>(() => subPlugin);
                }
                plugins.Add(plugin);
            }
            return plugins;
        }


        /// <summary>
        /// 是否禁用投顾市场
        /// </summary>
        /// <returns></returns>
        bool CheckMarketPlugin()
        {
            if (Global.RunMode == RunMode.RapidTradingModule || Global.RunMode == RunMode.RapidTradingModuleFundsMaint ||
                Global.RunMode == RunMode.RapidBuildingModule || (Global.IsSwapMode))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 置信易协议查询及签署
        /// </summary>
        /// <returns></returns>
        async Task<Reply> ExteilgAgreementQry()
        {
            //信易访问查询
            char agreeType = '0';
            ExteilgAgreementQryRequest exteilgAgreementQryRequest = new ExteilgAgreementQryRequest(SecuUser)
            {
                AgreeType = agreeType
            };
            Reply<ExteilgAgreementQryResponse> exteilgAgreementQryReply = await SecuUser.Api.QueryExteilgAgreement(exteilgAgreementQryRequest);
            // A failed query ends the flow with the server error number and a logged message, and
            // no signing is attempted.
            if (exteilgAgreementQryReply.HasError)
            {
                string errorMessage = $"置信易数据分析-信易访问查询失败({exteilgAgreementQryReply.ErrorInfo})";
                UcfContext.LogError(errorMessage);
                return new Reply(exteilgAgreementQryReply.ErrorNo, errorMessage);
            }
            else if (exteilgAgreementQryReply.Result.Count > 0)
            {
                // If any agreement record already exists, signing is skipped and the query reply
                // itself counts as success.
                return exteilgAgreementQryReply;
            }



            //信易协议签署
            ExteilgTemplateQryRequest exteilgTemplateQryRequest = new ExteilgTemplateQryRequest(SecuUser)
            {
                AgreeType = agreeType
            };
            Reply<ExteilgTemplateQryResponse> exteilgTemplateQryResponse = await SecuUser.Api.QueryExteilgTemplate(exteilgTemplateQryRequest);
            if (exteilgTemplateQryResponse.HasError)
            {
                string errorMessage = $"置信易数据分析-协议模板查询失败({exteilgTemplateQryResponse.ErrorInfo})";
                UcfContext.LogError(errorMessage);
                return new Reply(exteilgTemplateQryResponse.ErrorNo, errorMessage);
            }
            string agreeModelNo = exteilgTemplateQryResponse.Response.AgreeModelNo;

            // A template reply without a model number cannot be signed, so it becomes error -1.
            if (string.IsNullOrEmpty(agreeModelNo))
            {
                string errorMessage = $"置信易数据分析-协议模板未找到";
                UcfContext.LogError(errorMessage);
                return new Reply(-1, errorMessage);
            }

            ExtAssetAgreementSignRequest extAssetAgreementSignRequest = new ExtAssetAgreementSignRequest(SecuUser)
            {
                AgreeModelNo = agreeModelNo,
                AgreeType = agreeType,
                SubRiskFlag = '1'
            };
            // Signing uses the same agreement type '0' as both queries and sets the sub-risk flag
            // to '1'.
            Reply<ExtAssetAgreementSignResponse> extAssetAgreementSignResponse = await SecuUser.Api.SignExtAssetAgreement(extAssetAgreementSignRequest);
            if (extAssetAgreementSignResponse.HasError)
            {
                string errorMessage = $"置信易数据分析-协议签署失败({extAssetAgreementSignResponse.ErrorInfo})";
                UcfContext.LogError(errorMessage);
                return new Reply(extAssetAgreementSignResponse.ErrorNo, errorMessage);
            }

            // Reaching this point means the agreement was just signed, and a plain Reply is
            // returned as the success result.
            return new Reply();
        }

        /// <summary>
        /// Runs as fire-and-forget from the view or from ReloadCommand, and updates the mask flags
        /// when the await finishes.
        /// </summary>
        public async void MenuCheck()
        {
            if (_showTradeMask)
            {
                Reply reply = await ExteilgAgreementQry();
                if (reply.HasError)
                {//失败
                    MessageBox.Error("置信易初始化失败，请检查相关参数及网络状况。代码：" + reply.ErrorInfo, "提示");
                    // On failure the mask stays up and the retry button appears, and
                    // _showTradeMask stays set so that the retry queries again.
                    ShowReload = true;
                }
                else
                {
                    // Clearing the field means any later call skips the server round trip and only
                    // hides the mask.
                    _showTradeMask = false;
                    ShowTradeMask = false;
                }
            }
            else
            {
                ShowTradeMask = false;
            }
        }
    }
}
