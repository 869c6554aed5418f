/*
 * Builds the over-the-counter fund trading screen from plugins resolved through IoC, arranges them
 * into two query group panels, and keeps those panels in step with pushed status messages and
 * entrust-mode changes. When the screen opens, it may subscribe to a status topic and starts an
 * asynchronous load of product parameters into the shared OTCFundService instance. Pushes from the
 * subscription are unpacked into an OTCDirectQryResponse and passed to HandleOTCDirectStatusPush,
 * which refreshes the direct-query panel, entrusts, capital and shares. Mode-change messages add
 * or remove the transfer-relation panel in ProdCodeGroupPanel. The setting read in OnOpened is
 * also checked in InitialPanels, so subscription and direct-mode panels appear together only when
 * terminal config 1009 is also enabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    /// <summary>
    /// 场外基金ViewModel
    /// </summary>
    [Export("OTCFundViewModel", typeof(IScreen)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class OTCFundViewModel : TradePlugin
    {
        /// <summary>
        /// 部件查询组合面板
        /// </summary>
        public IQueryGroupPanel ProdCodeGroupPanel { get => GetValue(() => ProdCodeGroupPanel); set => SetValue(() => ProdCodeGroupPanel, value); }

        /// <summary>
        /// 委托查询面板
        /// </summary>
        public IQueryPlugin EntrustQueryPlugin { get => GetValue(() => EntrustQueryPlugin); set => SetValue(() => EntrustQueryPlugin, value); }

        /// <summary>
        /// 转账关系查询
        /// </summary>
        public IQueryPlugin TransRelaQueryPlugin { get => GetValue(() => TransRelaQueryPlugin); set => SetValue(() => TransRelaQueryPlugin, value); }

        /// <summary>
        /// 交易直连查询
        /// </summary>
        public IQueryPlugin DireectQueryPlugin { get => GetValue(() => DireectQueryPlugin); set => SetValue(() => DireectQueryPlugin, value); }


        ///<summary>构造函数</summary>
        public OTCFundViewModel() : base()
        {
            // The group id is passed through UpdateGroup, which uses null-conditional calls so it
            // works whether or not the panels have been created yet.
            this.UpdateGroup(171);
        }


        /// <summary>
        /// 订阅直连推送
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            // The push subscription is made only when this setting is true; the same setting,
            // together with terminal config 1009, controls whether DireectQueryPlugin is ever
            // created.
            if (SettingService.Read<bool>(@"开启反省委托监视"))
            {
                SubscribeOTCStatusMsg();
            }
            // InitAsync is async void, so OnOpened returns before the product parameter query
            // finishes.
            InitAsync();
        }


        /// <summary>
        /// 设置组件选项组ID
        /// </summary>
        /// <param name="groupId">组ID</param>
        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);
            // Only the entrust panel, the product group panel and the transfer-relation plugin are
            // given the group id here; the other query plugins are not passed it by this method.
            this.EntrustPanel?.UpdateGroup(groupId);
            this.ProdCodeGroupPanel?.UpdateGroup(groupId);
            TransRelaQueryPlugin?.UpdateGroup(groupId);
        }

        /// <summary>
        /// 初始面板
        /// </summary>
        protected override void InitialPanels()
        {
            // Each IoC.Get call casts to the expected interface, so a registration of another type
            // makes the cast throw.
            this.EntrustPanel = (IEntrustPanel)IoC.Get<IPlugin>(@"OTCEntrustPanelViewModel");

            //申购减仓查询组成面板
            this.ProdCodeGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>(@"QueryGroupPanel");
            //计算申购份额查询插件
            IQueryPlugin prodArsPlugin = (IQueryPlugin)IoC.Get<IPlugin>(@"OTCProdArsQryPlugin");
            prodArsPlugin.Title = @"申购减仓计算";
            prodArsPlugin.ShowRefresh = false;
            // The order of Panels.Add calls sets panel order; EntrustModeChangeHandler relies on
            // the first panel added here being prodArsPlugin.
            this.ProdCodeGroupPanel.Panels.Add(prodArsPlugin);
            //计算赎回份额查询插件
            IQueryPlugin prodArsRetPlugin = (IQueryPlugin)IoC.Get<IPlugin>(@"OTCProdArsRetQryPlugin");
            prodArsRetPlugin.Title = @"赎回减仓计算";
            prodArsRetPlugin.ShowRefresh = false;
            this.ProdCodeGroupPanel.Panels.Add(prodArsRetPlugin);
            //单产品基金份额查询插件
            IQueryPlugin singleProdShareQryPlugin = (IQueryPlugin)IoC.Get<IPlugin>(@"QueryOTCShareViewModel");
            singleProdShareQryPlugin.Title = @"单基金份额";
            singleProdShareQryPlugin.ShowRefresh = false;
            this.ProdCodeGroupPanel.Panels.Add(singleProdShareQryPlugin);

            // TransRelaQueryPlugin is created and configured here but not added to any panel;
            // EntrustModeChangeHandler adds it only in BankPCE mode.
            TransRelaQueryPlugin = (IQueryPlugin)IoC.Get<IPlugin>(@"QueryOTCTransRelaViewModel");
            TransRelaQueryPlugin.Title = @"基金转账签约关系";
            TransRelaQueryPlugin.ShowRefresh = false;


            // A second group panel is resolved for the entrust, static profit/loss, order and, in
            // direct mode, direct and adjustment queries.
            this.QueryGroupPanel = (IQueryGroupPanel)IoC.Get<IPlugin>(@"QueryGroupPanel");

            EntrustQueryPlugin = (IQueryPlugin)IoC.Get<IPlugin>(@"OTCEntrustQueryPlugin");
            this.EntrustQueryPlugin.Title = @"委托查询";
            this.EntrustQueryPlugin.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(EntrustQueryPlugin);

            IQueryPlugin staticWinLosPlugin = (IQueryPlugin)IoC.Get<IPlugin>(@"OTCStaticWinLosQryPlugin");
            staticWinLosPlugin.Title = @"静态盈亏查询";
            staticWinLosPlugin.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(staticWinLosPlugin);

            IQueryPlugin orderQueryPlugin = (IQueryPlugin)IoC.Get<IPlugin>(@"OTCOrderQueryPlugin");
            orderQueryPlugin.Title = @"订单查询";
            orderQueryPlugin.ShowRefresh = false;
            this.QueryGroupPanel.Panels.Add(orderQueryPlugin);


            //交易直连模式
            if (SettingService.Read<bool>(@"开启反省委托监视") && TradeHelper.GetTerminalConfig(1009))
            {
                // In direct mode this extra calculation panel is appended to ProdCodeGroupPanel
                // after the three fixed ones, so it never becomes the first panel.
                IQueryPlugin maxTranDetailPlugin = (IQueryPlugin)IoC.Get<IPlugin>(@"OTCMaxTranDetailQryPlugin");
                maxTranDetailPlugin.Title = @"超级终端报盘";
                maxTranDetailPlugin.ShowRefresh = false;
                this.ProdCodeGroupPanel.Panels.Add(maxTranDetailPlugin);

                //交易直连查询
                DireectQueryPlugin = (IQueryPlugin)IoC.Get<IPlugin>(@"QueryOTCDirectViewModel");
                DireectQueryPlugin.Title = @"交易直联";
                DireectQueryPlugin.ShowRefresh = false;
                this.QueryGroupPanel.Panels.Add(DireectQueryPlugin);


                IQueryPlugin adjustQueryPlugin = (IQueryPlugin)IoC.Get<IPlugin>(@"OTCAdjustQueryPlugin");
                adjustQueryPlugin.Title = @"后台再调整";
                adjustQueryPlugin.ShowRefresh = false;
                this.QueryGroupPanel.Panels.Add(adjustQueryPlugin);
            }

        }

        /// <summary>
        /// 开户指令
        /// </summary>
        public ICommand OpenAcctCommand
        {
            // Each read of the property creates a new DelegateCommand bound to the handler.
            get { return new DelegateCommand(OpenAcctCommandHandler); }
        }

        /// <summary>
        /// ICommand客户权益
        /// </summary>
        public ICommand ClientRightsCommand
        {
            get { return new DelegateCommand(ClientRightsCommandHandler); }
        }

        /// <summary>
        /// 开户指令
        /// </summary>
        private void OpenAcctCommandHandler()
        {
            OpenAcctViewModel vm = new OpenAcctViewModel();
            WindowManager.ShowDialog(vm);
        }

        /// <summary>
        /// 客户权益
        /// </summary>
        private async void ClientRightsCommandHandler()
        {
            // The rights query must succeed before anything else is done; an error is shown and
            // the handler stops.
            var clientRights = await this.SecuUser.Api.QueryClientRight(new ClientRightQryRequest(this.SecuUser));
            if (clientRights.HasError)
            {
                MessageBox.Error(clientRights.ErrorInfo, @"温馨提示");
                return;
            }
            // If the returned rights already contain this marker text, the request is treated as
            // already processed and AddClientRight is not called.
            if (clientRights.Response.ClientRights.Contains(@"无APP，增权成功"))
            {
                MessageBox.Info(@"改账户权益已经处理过，5分钟后生效，请耐心等待", @"操作提示");
                return;
            }
            var result = await OTCFundService.Instance.AddClientRight(true);
            if (result.HasError)
            {
                MessageBox.Error(result.ErrorInfo, @"温馨提示");
            }
            else
            {
                MessageBox.Success(@"1、客户权益生效需要5分钟～3天不等，以交易所系统为准。\n2、生效前基金交易所、申购、赎回、定投等交易功能可能会无法进行。", @"操作成功");
            }
        }

        /// <summary>
        /// 订阅反省委托
        /// </summary>
        private void SubscribeOTCStatusMsg()
        {
            try
            {
                //提交订阅请求
                MC2Subscriber sub = MC2SubscriberPool.Instance.GetMC2Subscriber(this.SecuUser);
                //订阅推送回调
                sub.OnPublished += (topic, package, recvdata) =>
                {
                    //检查是否当前client订阅的主题
                    if (recvdata.TopicName == SettingService.Read<string>(@"OTCStatusTopicName"))
                    {
                        // entity stays null when the package is empty, so nothing is logged or
                        // handled for an empty push.
                        OTCDirectQryResponse entity = null;
                        //加载到解包器
                        IT2UnPacker unPacker = UcfContext.T2.GetT2UnPacker(package);
                        // The unpacker is released below whether or not it held data, so it is not
                        // leaked on the empty path.
                        if (!unPacker.IsEmpty)
                        {
                            entity = new OTCDirectQryResponse
                            {
                                FundAccount = unPacker.GetStr(@"FundAccount"),
                                OperatorNo = unPacker.GetStr(@"OperatorNo"),
                                DirectNo = unPacker.GetInt(@"DirectNo"),
                                InitDate = unPacker.GetInt(@"InitDate"),
                                DirectStatus = unPacker.GetChar(@"DirectStatus")
                            };
                        }
                        //释放解包器资源
                        UcfContext.T2.ReleaseT2UnPacker(unPacker);
                        if (entity != null)
                        {
                            LogHelper.LogInfo(JsonConvert.SerializeObject(entity), @"OTC推送返回结果");
                            // The push is forwarded only after being logged as JSON.
                            this.HandleOTCDirectStatusPush(entity);
                        }
                    }
                };

                // The callback is attached before Subscribe is sent, and the topic name is read
                // from settings both here and in the callback, so both use the same topic.
                MC2SubscribeParameter param = new MC2SubscribeParameter();
                param.TopicName = SettingService.Read<string>(@"OTCStatusTopicName");
                param.SetFilter(@"FundAccount", SecuUser.FundAccount);//服务器端过滤资金账户免客户端过滤里
                sub.Subscribe(param, 10000);

            }
            catch (Exception ex)
            {
                // A failure while setting up the subscription is logged and shown as a
                // notification instead of escaping OnOpened.
                TORREBEX.WPF.Core.UcfContext.LogException(ex, null);
                Notification.Error(string.Format("OTC反省委托订阅失败===>{0}", ex.Message));
            }
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // Mode changes reach EntrustModeChangeHandler only when FilterMessage lets them
            // through.
            SubscribeMessage<OTCEntrustModeChangedMessage>(EntrustModeChangeHandler, FilterMessage);
        }

        /// <summary>
        /// 模式切换
        /// </summary>
        /// <param name="message"></param>
        private void EntrustModeChangeHandler(OTCEntrustModeChangedMessage message)
        {
            // The body runs on the UI thread because it changes the panel collection and selection
            // of ProdCodeGroupPanel.
            Execute.OnUIThread(() =>
            {
                // In BankPCE mode the Contains check keeps the transfer-relation panel from being
                // added twice when the same mode arrives again.
                if (message.EntrustMode == EntrustMode.BankPCE)
                {
                    //添加转账关系面板
                    if (!this.ProdCodeGroupPanel.Panels.Contains(this.TransRelaQueryPlugin))
                    {
                        this.ProdCodeGroupPanel.Panels.Add(this.TransRelaQueryPlugin);
                    }
                    //选中添加的面板
                    this.ProdCodeGroupPanel.Select(this.TransRelaQueryPlugin);
                }
                else
                {
                    //获得首个面板
                    IQueryPlugin singlePdrodShareQryPlugin = this.ProdCodeGroupPanel.Panels.FirstOrDefault();
                    //移除转账关系面板
                    if (this.ProdCodeGroupPanel.Panels.Contains(this.TransRelaQueryPlugin))
                    {
                        //选中首个面板
                        this.ProdCodeGroupPanel.Select(singlePdrodShareQryPlugin);
                        //移除
                        this.ProdCodeGroupPanel.Panels.Remove(this.TransRelaQueryPlugin);
                    }
                    //赎回切到申购减仓页面
                    if (message.EntrustMode == EntrustMode.SE || message.EntrustMode == EntrustMode.SR)
                    {
                        //选中首个面板
                        this.ProdCodeGroupPanel.Select(singlePdrodShareQryPlugin);
                    }
                }
            });
        }

        /// <summary>
        /// 直连推送消息处理
        /// </summary>
        /// <param name="ret">消息</param>
        protected virtual async void HandleOTCDirectStatusPush(OTCDirectQryResponse ret)
        {
            // The ?? false makes a null DireectQueryPlugin count as not idle, so no refresh is
            // attempted outside direct mode; a busy plugin is also skipped.
            if (DireectQueryPlugin?.IsIdle ?? false)
            {
                this.DireectQueryPlugin?.OnRefresh();
            }
            //反省成功
            if (ret.DirectStatus == '4')
            {
                //刷新委托
                this.EntrustQueryPlugin?.OnRefresh();
                //刷新可用资金
                await this.SecuUser.TradeData.QueryCapitalInfo();
                //刷新所有基金份额
                await OTCFundService.Instance.RefreshShareInfos();
            }
        }

        /// <summary>
        /// 初始化异步
        /// </summary>
        private async void InitAsync()
        {
            var queryRequest = new ExtProdProdArgQryRequest(this.SecuUser);
            // Settings from this config item override the request defaults only when present and
            // parseable.
            var item = this.Global.SystemConfig.GetItem(@"OTCQuickOrderFundTypeConfig");
            var prodType = item.GetAttribute(@"ProdType");
            if (!string.IsNullOrEmpty(prodType))
            {
                try
                {
                    // char.Parse throws unless the text is exactly one character, e.g. "AB" is
                    // rejected and ProdType keeps the value set by the request constructor.
                    queryRequest.ProdType = char.Parse(prodType);
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            var pageNum = item.GetAttribute(@"QueryRequestNum");
            if (!string.IsNullOrEmpty(pageNum))
            {
                try
                {
                    // A non-numeric or out-of-range value such as "abc" fails int.Parse and leaves
                    // QueryRequestNum unchanged.
                    queryRequest.QueryRequestNum = int.Parse(pageNum);
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            var result = await OTCFundService.Instance.Api.QueryExtProdProdArg(queryRequest);
            // ProdArgInfos is replaced with a new collection only on success; on error the
            // previous value in OTCFundService stays as it was.
            if (!result.HasError)
            {
                //异步初始化解析数据
                OTCFundService.Instance.ProdArgInfos = new ObservableCollection<ExtProdProdArgQryResponse>(result.Result);
            }
        }
    }
}
