/*
 * Runs the flash-order tool: the constructor builds a query group of four query plugins, and
 * opening the view starts a background wait that marks the tool ready once the user's trade data
 * is initialized. AddNewTradeCommand opens separate flash-order panel windows, up to a limit
 * tracked by a counter on Global. The Setting shortcut or SimpleSettingCommand opens the
 * quick-entrust settings dialog, after which open panel windows pick up changed buy and sell
 * shortcuts. Closing the tool calls OnClosed on each query panel before the base close.
 */
using Bribebex.PTrade.Algorithm;
using System;
using System.ComponentModel.Composition;
using System.Data;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using System.Windows;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using System.Windows.Input;
using System.Windows.Controls;
using MessageBox = Bribebex.WPF.Core.MessageBox;
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 通用闪电委托界面
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("NewFastTradeViewModel", typeof(IPlugin))]
    public class NewFastTradeViewModel : ToolPlugin
    {
        /// <summary>
        /// 初始化查询信息
        /// </summary>
        public string InitTip
        {
            get { return this.GetValue(() => this.InitTip); }
            set { this.SetValue(() => this.InitTip, value); }
        }

        /// <summary>
        /// 查询插件
        /// </summary>
        public IQueryGroupPanel QueryPlugins
        {
            get { return this.GetValue(() => this.QueryPlugins); }
            set { this.SetValue(() => this.QueryPlugins, value); }
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        public NewFastTradeViewModel()
        {
            // IsReady stays false until OnOpened sees the trade data initialized; the query
            // plugins are built here, so they exist before the view is opened.
            this.InitTip = "初始化交易信息...";
            this.IsReady = false;
            BuildQueryPlugins();
        }


        /// <summary>
        /// 显示打开事件
        /// </summary>
        public override void OnOpened()
        {
            // Polls on a thread-pool thread once a second, so OnOpened returns at once; InitTip
            // and IsReady are set from that thread when the flag turns true, and polling continues
            // for as long as it stays false.
            Task.Run(() =>
            {
                // 等待交易数据初始化完成
                while (!this.SecuUser.TradeData.TradeDataInitialized) Task.Delay(1000).Wait();
              
                this.InitTip = "交易数据初始化完成";
                this.IsReady = true;
            });
        }

        /// <summary>
        /// 芯片关闭事件
        /// </summary>
        public override void OnClosed()
        {
            if (this.QueryPlugins != null)
            {
                foreach (var item in this.QueryPlugins.Panels)
                {
                    item.OnClosed();
                }
            }
            base.OnClosed();
        }


        /// <summary>
        /// 注册消息
        /// </summary>
        protected override void RegisterMessages()
        {
        }

        /// <summary>
        /// 处理快捷键
        /// </summary>
        /// <param name="shortcut"></param>
        /// <returns></returns>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            switch (shortcut.Key)
            {
                // The Setting key is consumed here and reported as handled without reaching the
                // base handler; every other key goes to the base.
                case "Setting":
                    this.SimpleSetting();
                    return true;
                default:
                    bool handled = await base.HandleShortcut(shortcut);
                    return handled;
            }
        }



        #region 命令


        /// <summary>
        /// 增加新的交易
        /// </summary>
        public ICommand AddNewTradeCommand
        {
            get { return new DelegateCommand(AddNewTrade); }
        }

        /// <summary>
        /// 委托工具条设置
        /// </summary>
        public ICommand SimpleSettingCommand
        {
            get { return new DelegateCommand(SimpleSetting); }
        }

        #endregion


        #region 方法

        /// <summary>
        /// 快速委托设置
        /// </summary>
        private void SimpleSetting()
        {

            QuickEntrustSettingViewModel model = new QuickEntrustSettingViewModel();
            model.UpdateGroup(191);
            bool? result = this.WindowManager.ShowDialog(model);
            // Only an explicit confirmation (true) triggers the refresh; false, or null from a
            // dialog closed without a result, skips it.
            if (result == true)
            { //如果有快捷键被修改，需更新刷新（自身设置的快捷键修改界面无需此刷新，只需浮窗更新快捷键，由此可看出浮窗的通用性）
                foreach (Window instance in Application.Current.Windows)
                {
                    if (instance.Name == "FastTradePanel")
                    {
                        try
                        {
                            // If the DataContext is not IViewAware, this cast yields null and the
                            // property access below throws; if it is another view model, the cast
                            // itself throws; both land in the catch, which logs and moves on to
                            // the next window.
                            var item = (FastTradePanelViewModel)(instance.DataContext as IViewAware);
                           
                            // Each shortcut value is read again from ShortcutService and written
                            // to the panel only when it differs from what the panel holds.
                            if (item.BuyEntrustShortcutValue !=  Bribebex.PTrade.Core.ShortcutService.ShortcutRead("BuyEntrust ").Value)
                            {
                                item.BuyEntrustShortcutValue = Bribebex.PTrade.Core.ShortcutService.ShortcutRead("BuyEntrust ").Value;
                            }
                            if (item.SellEntrustShortcutValue != Bribebex.PTrade.Core.ShortcutService.ShortcutRead("SellEntrust ").Value)
                            {
                                item.SellEntrustShortcutValue = Bribebex.PTrade.Core.ShortcutService.ShortcutRead("SellEntrust ").Value;
                            }
                        }
                        catch (Exception ex)
                        {
                            Bribebex.PBOXFAST.Infrastructure.LogHelper.LogException(ex);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 增加新的交易
        /// </summary>
        private void AddNewTrade()
        {
            // Counts 0 to 4 allow another window, so the fifth open takes the counter from 4 to 5
            // and a sixth is refused with a message; this method only ever increments the counter.
            if (this.Global.FastTradeOpenedCount < 5)
            {
                this.Global.FastTradeOpenedCount += 1;
                // The window's group is the time down to the second, month first (ten digits
                // stay within an int).
                int  time =int.Parse( System.DateTime.Now.ToString("MMddHHmmss"));
                
                var vm = new FastTradePanelViewModel(time);
                this.WindowManager.ShowWindow(vm);
                return;
            }
            MessageBox.Info("最多同时打开5个闪电下单对话框");
        }


        /// <summary>
        /// 构建查询插件
        /// </summary>
        private void BuildQueryPlugins()
        {
            // The container comes from the IoC registry; the four plugins built below are added to
            // its Panels in the order entrust, deal, position, bank transfer.
            this.QueryPlugins = IoC.Get<IPlugin>("QueryGroupPanel") as IQueryGroupPanel;
            //今日委托
            IQueryPlugin entrust = IoC.Get<IPlugin>(Constant.PLUGIN_QUERY_STOCK_ENTRUST) as IQueryPlugin;
            entrust.Title = "今日委托";
            entrust.ShowRefresh = false; 
            
            // Drops rows whose ExchangeType is "1B" or "1C"; the deal and position plugins below
            // apply the same test.
            entrust.Filter = o =>
            {
                EntrustQryResponse response = o as EntrustQryResponse;
                return response.ExchangeType != "1B" && response.ExchangeType != "1C";
            };

            // Only the entrust and position plugins receive this tool's TradeMenuId; the deal and
            // bank transfer plugins are not given one here.
            entrust.TradeMenuId = this.TradeMenuId;
            //今日成交
            IQueryPlugin deal = IoC.Get<IPlugin>(Constant.PLUGIN_QUERY_STOCK_DEAL) as IQueryPlugin;
            deal.Title = "今日成交";
            deal.ShowRefresh = false; 
            deal.Filter = o =>
            {
                DealQryResponse response = o as DealQryResponse;
                return response.ExchangeType != "1B" && response.ExchangeType != "1C";
            };

            //当前持仓
            IQueryPlugin position = IoC.Get<IPlugin>(Constant.TOOL_CHIGU) as IQueryPlugin;
            position.Title = "当前持仓";
            position.ShowRefresh = false;
            position.Filter = o =>
            {
                PositionQryResponse response = o as PositionQryResponse;
                return response.ExchangeType != "1B" && response.ExchangeType != "1C";
            };

            position.TradeMenuId = this.TradeMenuId;

            //资金流水
            IQueryPlugin binding = IoC.Get<IPlugin>("QueryBankTransferFlowViewModel") as IQueryPlugin;
            binding.Title = "资金流水";
            // Unlike the other three plugins, this one is given no Filter here.
            binding.ShowRefresh = false; 

            this.QueryPlugins.Panels.Add(entrust);
            this.QueryPlugins.Panels.Add(deal);
            this.QueryPlugins.Panels.Add(position);
            this.QueryPlugins.Panels.Add(binding);
            #region 辅助功能

            (this.QueryPlugins as IPlugin)?.UpdateGroup(191);

            #endregion
        }

        #endregion
    }
}
