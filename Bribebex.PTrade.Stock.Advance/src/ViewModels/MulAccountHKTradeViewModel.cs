/*
 * Runs a Hong Kong stock order panel for one account picked from a group of accounts, extending
 * EntrustPanel with HK order properties, price levels and tick sizes. The overridden hooks do the
 * work. InitialStockCodeInfo fills instrument fields, steps and defaults for a loaded code.
 * ConfirmEntrust shows a confirm dialog, and Entrust sends the order. Changing the group or the
 * account changes CurrentUser, which the company-service queries and the order request use, and
 * points the entrust and deal query plugins at the selected account. The tick-size table arrives
 * through an event subscription and is read whenever the entrust price changes.
 */
using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;

using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 港股交易面板
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("MulAccountHKTradeViewModel", typeof(Bribebex.PBOXFAST.Infrastructure.IPlugin))]
    public class MulAccountHKTradeViewModel : EntrustPanel, IPartImportsSatisfiedNotification
    {
        #region 成员变量

        private List<HKPriceQryResponse> _HKPriceInfos;          // 替代香港交易所最小报价单位参考表HKPriceInfos
        /// <summary>
        /// The last instrument info given to InitialStockCodeInfo; UpdateEntrustAmountInterval
        /// reads it, so it must be set before that call.
        /// </summary>
        private InputConfirmResponse _currInputConfirm;
        /// <summary>
        /// Price captured by the decrement command just before the price drops;
        /// OnEntrustPriceChanged recomputes the decremented value from it.
        /// </summary>
        private double _entrustPriceTemp;
        /// <summary>
        /// Set by the decrement command and cleared by the next OnEntrustPriceChanged, so only the
        /// first price change after a decrement takes the tick-correction branch.
        /// </summary>
        private bool _actualPrice = false;
        /// <summary>
        /// Explicit trading user; null means CurrentUser falls back to SecuUser.
        /// </summary>
        private Bribebex.PBOXFAST.Infrastructure.User _currentUser;

        #endregion

        #region 公开的属性

        /// <summary>
        /// 组合账户列表信息
        /// </summary>
        public ObservableCollection<MulAccountInfo> AccountInfos
        {
            get { return GetValue(() => AccountInfos); }
            set { SetValue(() => AccountInfos, value); }
        }

        /// <summary>
        /// 当前选中账户
        /// </summary>
        public MulAccountInfo CurrAccountInfo
        {
            get { return GetValue(() => CurrAccountInfo); }
            set
            {
                // RefreshCurrAccountInfo runs as the change callback, so choosing an account also
                // switches the user and the query plugins.
                SetValue(() => CurrAccountInfo, value,
                    RefreshCurrAccountInfo);
            }
        }

        /// <summary>
        /// 报价插件
        /// </summary>
        public Bribebex.PBOXFAST.Infrastructure.IPlugin StockMarket
        {
            get { return GetValue(() => StockMarket); }
            set { SetValue(() => StockMarket, value); }
        }
        /// <summary>
        /// 委托查询
        /// </summary>
        public IQueryPlugin QueryEntrust
        {
            get { return GetValue(() => QueryEntrust); }
            set { SetValue(() => QueryEntrust, value); }
        }

        /// <summary>
        /// 成交查询
        /// </summary>
        public IQueryPlugin QueryDeal
        {
            get { return GetValue(() => QueryDeal); }
            set { SetValue(() => QueryDeal, value); }
        }

        /// <summary>
        /// 查询插件集合
        /// </summary>
        public ObservableCollection<IQueryPlugin> Plugins
        {
            get { return GetValue(() => Plugins); }
            set { SetValue(() => Plugins, value); }
        }

        /// <summary>
        /// 当前查询插件
        /// </summary>
        public IQueryPlugin Plugin
        {
            get { return GetValue(() => Plugin); }
            // Selecting a different query tab triggers OnPluginChanged, which refreshes that
            // plugin.
            set { SetValue(() => Plugin, value, OnPluginChanged); }
        }

        /// <summary>
        /// 档位
        /// </summary>
        public ObservableCollection<ConfigItem> PriceLevelInfos
        {
            get { return GetValue(() => PriceLevelInfos); }
            set { SetValue(() => PriceLevelInfos, value); }
        }

        /// <summary>
        /// 当前档位
        /// </summary>
        public string PriceLevelInfo
        {
            get { return GetValue(() => PriceLevelInfo); }
            // Holds a ConfigItem key that EnableBuyQuery and Entrust pass to int.Parse, so it must
            // be an integer string before either runs.
            set { SetValue(() => PriceLevelInfo, value); }
        }

        /// <summary>
        /// 可用金额
        /// </summary>
        public double EnableBalance
        {
            get { return GetValue(() => EnableBalance); }
            set { SetValue(() => EnableBalance, value); }
        }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public MulAccountHKTradeViewModel()
        {
            _currInputConfirm = new InputConfirmResponse();

            Plugins = new ObservableCollection<IQueryPlugin>();
            // The market and both query plugins must be resolved here, because UpdateGroup below
            // forwards the group id to each of them.
            QueryEntrust = IoC.Get<IQueryPlugin>("MulQueryHKEntrustViewModel");
            QueryDeal = IoC.Get<IQueryPlugin>("MulQueryHKDealViewModel");
            StockMarket = IoC.Get<Bribebex.PBOXFAST.Infrastructure.IPlugin>("StockMarketViewModel");


            // 订阅港股价位表消息，用于计算委托价格变动单位
            SubscribeHKPriceMessage();
            // Forwards a fixed group id to the base panel, the market plugin and both query
            // plugins.
            UpdateGroup(153);
        }

        /// <summary>
        /// 后 当打开时
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            // The query plugins are added only when not yet present, so a second open adds no
            // duplicate tabs.
            if (!Plugins.Contains(QueryEntrust)) Plugins.Add(QueryEntrust);
            if (!Plugins.Contains(QueryDeal)) Plugins.Add(QueryDeal);
        }

        /// <summary>
        /// 导入完成后设置查询插件标题
        /// </summary>
        public void OnImportsSatisfied()
        {
            QueryEntrust.Title = "委托查询";
            QueryDeal.Title = "成交查询";
        }

        /// <summary>
        /// 当前交易用户，未指定时取默认用户
        /// </summary>
        protected override Bribebex.PBOXFAST.Infrastructure.User CurrentUser
        {
            // Null-coalescing lets an empty group or an unset account still trade and query as the
            // default SecuUser.
            get { return _currentUser ?? SecuUser; }
            set { _currentUser = value; }
        }

        /// <summary>
        /// 切换账户组
        /// </summary>
        /// <param name="groupInfo">组内账户</param>
        /// <param name="toolMenuId">菜单编号</param>
        public void CurrGroupChanged(List<MulAccountInfo> groupInfo, int toolMenuId)
        {
            StockCode = "";
            // Sorts the caller's list in place by account, so the first account after sorting
            // becomes the default selection.
            groupInfo.Sort((x, y) => x.Account.CompareTo(y.Account));
            AccountInfos = new ObservableCollection<MulAccountInfo>(groupInfo);
            // Assigning CurrAccountInfo runs RefreshCurrAccountInfo, which sets CurrentUser,
            // clears the code and updates the query plugins for a non-null account.
            CurrAccountInfo = AccountInfos.FirstOrDefault();
            // Covers the empty-group case: CurrAccountInfo is null, the refresh callback does
            // nothing, and setting null here makes CurrentUser fall back to SecuUser.
            CurrentUser = CurrAccountInfo?.SecuUser;
        }

        #region 重写基类方法

        /// <summary>
        /// 分组改变
        /// </summary>
        /// <param name="groupId"></param>
        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);
            StockMarket.UpdateGroup(groupId);
            QueryEntrust.UpdateGroup(groupId);
            QueryDeal.UpdateGroup(groupId);
        }


        /// <summary>
        /// 下单确认对话框
        /// </summary>
        /// <returns></returns>
        protected override bool ConfirmEntrust()
        {
            // The dialog gets a single confirm row for the current account; EntrustAmount.Value
            // throws if no amount is entered, and CurrAccountInfo must be non-null.
            MulAccountEntrustConfirmViewModel vm = new MulAccountEntrustConfirmViewModel();
            MulAccountEntrustConfirmInfo info = new MulAccountEntrustConfirmInfo
            {
                FundAccount = CurrAccountInfo.SecuUser.FundAccount,  // 资金账号
                EntrustBS = EntrustBS,  // 买卖
                ExchangeType = ExchangeType,  // 交易所类型
                StockCode = StockCode,  // 合约代码
                StockName = StockName,  // 合约名称
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,   // 委托价格
                EntrustProp = EntrustProp,   // 委托属性
                EntrustAmount = EntrustAmount.Value,   // 委托数量
                EnableAmount = EnableAmount ?? 0,  // 可用数量
                EntrustBalance = EntrustBalance ?? 0,  // 委托金额
            };

            vm.ConfirmInfos.Add(info);
            // A null or false dialog result both count as not confirmed.
            return WindowManager.ShowDialog(vm, null, true, false) == true;
        }

        /// <summary>
        /// 初始化选项值
        /// </summary>
        protected override void InitialOptions()
        {
            // Entrust properties are built first because InitPriceLevelInfo filters the price
            // levels by the chosen EntrustProp.
            InitialEntrustProps();

            InitPriceLevelInfo();
            QueryEnableBalance();
        }

        /// <summary>
        /// 初始化默认值
        /// </summary>
        protected override void InitialValues()
        {
            base.InitialValues();
            // Amount and price steps stay zero until a stock code is loaded and
            // InitialStockCodeInfo computes real intervals.
            this.EntrustAmountInterval = 0;
            this.EntrustPriceInterval = 0;

        }

        /// <summary>
        /// 初始化委托属性集合
        /// </summary>
        protected override void InitialEntrustProps()
        {
            // Side '1' allows only key "A"; any other side also allows "B". The keys are looked up
            // in the config list with First, which throws if a key is missing there.
            string[] propKeys = EntrustBS == '1'
                ? new[] { "A" }
                : new[] { "A", "B" };
            List<ConfigItem> allProps = Global.SystemConfig["GgwpTradeClient"]["EntrustProps"].Items;

            base.EntrustProps = new ObservableCollection<ConfigItem>(
                propKeys.Select(key => allProps.First(e => e.Key == key)).ToList());
            // Always defaults to the first allowed key, "A", so rebuilding the list also resets
            // the property.
            base.EntrustProp = EntrustProps[0].Key;
        }

        protected override void SetEntrustProp()
        {
        }

        protected override void OnEntrustBSChanged()
        {
            // The property list is rebuilt before the base handler runs, so the base logic sees
            // the list for the new side.
            InitialEntrustProps();
            base.OnEntrustBSChanged();
        } 

        protected override async void OnEntrustPropChanged()
        {
            // 检查合约代码
            if (IsValidCode() && EntrustBS == '2')
            {
                var responseMessage = await this.CheckStockCode(ExchangeType, QuoteCode.ProdCode);
                if (!(responseMessage.HasError))
                {
                    this.InputConfirmResult = responseMessage.Response;

                    // 更新可用申报数量
                    await UpdateEnableSellAmount();

                    SetDefaultEntrustAmount();
                }
            }
            // Runs on every property change, since property "B" narrows the price levels to the
            // single item keyed "1003".
            InitPriceLevelInfo();
        }

        /// <summary>
        /// 检查合约代码
        /// </summary>
        /// <param name="exchangeType">交易所类型</param>
        /// <param name="stockCode">合约代码</param>
        protected override async Task<Reply<InputConfirmResponse>> CheckStockCode(string exchangeType,
            string stockCode)
        {
            // The company is resolved from CurrentUser, so the check uses the selected account's
            // connection and the current EntrustProp.
            return await CompanyService.Instance.
                    GetCompany(CurrentUser).
                        GetHKStockInfo(stockCode, exchangeType, EntrustProp);
        }

        /// <summary>
        /// 初始化合约信息
        /// </summary>
        /// <param name="inputConfirm"></param>
        protected override async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            // Stored before the interval update below, which reads this field instead of the
            // argument.
            _currInputConfirm = inputConfirm;
            // Started without awaiting; it fills EnableBalance when its own query completes.
            QueryEnableBalance();
            SetDefaultPriceLevel();
            this.InputConfirmResult = inputConfirm;
            this.StockName = inputConfirm.StockName;
            this.StockType = inputConfirm.StockType;

            // 更新数量最小单位
            UpdateEntrustAmountUnit();

            // 更新数量最小变动间隔
            UpdateEntrustAmountInterval();

            // 更新价格变动精度
            UpdatePricePrecision();

            // 设置委托价格
            SetDefaultEntrustPrice();

            // 当切换合约时，重新设置委托属性
            System.Windows.Application.Current.Dispatcher.Invoke(() => { InitialEntrustProps(); SetEntrustProp(); });

            // 更新可用申报数量
            await UpdateEnableAmount();

            // 设置默认委托数量 
            SetDefaultEntrustAmount();
        }

        /// <summary>
        /// 更新委托数量最小变动间隔
        /// </summary>
        protected override void UpdateEntrustAmountInterval()
        {
            // This query uses the company for SecuUser, not CurrentUser, and passes the current
            // side because the interval depends on it.
            EntrustAmountInterval = CompanyService.Instance.GetCompany(SecuUser).GetHKEntrustAmountInterval(
                _currInputConfirm, EntrustBS);
        }

        /// <summary>
        /// 可买入数量查询
        /// </summary>
        /// <param name="exchangeType">交易所类型</param>
        /// <param name="stockCode">合约代码</param>
        /// <param name="price">委托价格</param>
        /// <param name="entrustProp">委托属性</param>
        /// <param name="entrustBs">委托买卖</param>
        /// <returns></returns>
        protected override async Task<Reply<EnableBuyQryResponse>> EnableBuyQuery(
            string exchangeType, string stockCode, double price, string entrustProp, char entrustBs)
        {
            var request = new EnableBuyQryRequest(CurrentUser)
            {
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = price,
                EntrustProp = entrustProp,
                EntrustBs = entrustBs,
                MaxPriceLevels = int.Parse(PriceLevelInfo),
                PtEntrustSrc = TradeMenuId
            };

            return await CompanyService.Instance.GetCompany(CurrentUser).GetHKEnableBuyQuery(request);
        }

        /// <summary>
        /// 委托价格改变
        /// </summary>
        protected override void OnEntrustPriceChanged()
        {
            base.OnEntrustPriceChanged();

            // After a decrement, the price to size the tick for is the captured price minus the
            // old interval; otherwise it is the current price, or 0 when empty.
            double changeEntrustPrice = _actualPrice ? _entrustPriceTemp - EntrustPriceInterval : (EntrustPrice ?? 0);
            double newEntrustPriceInterval = CompanyService.Instance.GetCompany(CurrentUser)
                .GetHKEntrustPriceInterval(_HKPriceInfos, changeEntrustPrice);
            if (!_actualPrice)
            {
                EntrustPriceInterval = newEntrustPriceInterval;

            }
            else
            {
                _actualPrice = false;

                // Example with an assumed table: price 10.00 and interval 0.02, decrement gives
                // 9.98; if the table returns 0.01 there, the interval becomes 0.01 and the price
                // is reset to 10.00 − 0.01 = 9.99. The flag is cleared before the assignment, so
                // any re-entry takes the plain branch.
                if (newEntrustPriceInterval != EntrustPriceInterval)
                {
                    EntrustPriceInterval = newEntrustPriceInterval;
                    EntrustPrice = _entrustPriceTemp - EntrustPriceInterval;
                }
            }
        }
        /// <summary>
        /// 委托
        /// </summary>
        /// <returns></returns>
        protected override async Task<Reply> Entrust()
        {
            // An empty price falls back to DefaultEntrustPrice and an empty amount to 0; the level
            // key is parsed as in EnableBuyQuery.
            var request = new EntrustRequest(CurrentUser)
            {
                ExchangeType = ExchangeType,  // 交易所类型
                StockCode = StockCode,      // 股票代码
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,   // 委托价格
                EntrustAmount = EntrustAmount ?? 0,         // 委托数量
                EntrustBs = EntrustBS,      // 委托买卖
                EntrustProp = EntrustProp,  // 委托属性
                MaxPriceLevels = int.Parse(PriceLevelInfo),
                PtEntrustSrc = TradeMenuId
            };

            // 发送委托
            return await ((SecuUser)CurrentUser).Api.HKEntrust(request);
        }

        /// <summary>
        /// 更新委托查询信息
        /// </summary>
        protected override void UpdateEntrustQueryInfo()
        {
            // 刷新可用资金
            QueryEnableBalance();
        }

        /// <summary>
        /// 清空输入
        /// </summary>
        protected override void ClearInput()
        {
            base.ClearInput();
            // Resets the step as InitialValues does, so no interval is left over from the previous
            // instrument.
            this.EntrustAmountInterval = 0;
            // 清空行情面板
            this.PublistQuoteCodeMessage(new QuoteCode());
        }

        #endregion

        #region 事件处理

        /// <summary>
        /// 委托价格 - 按钮事件
        /// </summary>
        public System.Windows.Input.ICommand EntrustPriceDecrementedCommand
        {
            get
            {
                // Each get builds a new command, which only records the state
                // OnEntrustPriceChanged needs to correct the tick after the price drops.
                return new DelegateCommand(() =>
                {
                    _actualPrice = true;
                    _entrustPriceTemp = EntrustPrice.Value;
                });
            }
        }

        /// <summary>
        /// 刷新 - 按钮事件
        /// </summary>
        public System.Windows.Input.ICommand RefreshCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    // With no query tab selected, refresh does nothing.
                    if (Plugin != null)
                    {
                        await Plugin.OnRefresh();
                    }
                });
            }
        }

        /// <summary>
        /// 当前账户改变
        /// </summary>
        private void RefreshCurrAccountInfo()
        {
            if (CurrAccountInfo != null)
            {
                CurrentUser = CurrAccountInfo.SecuUser;
                // Clearing the code drops any instrument loaded for the previous account before
                // the query plugins are switched to the new account.
                StockCode = "";
                QueryEntrust?.UpdateParam(CurrAccountInfo.Account);
                QueryDeal?.UpdateParam(CurrAccountInfo.Account);
            }
        }

        /// <summary>
        /// 查询插件切换
        /// </summary>
        private async void OnPluginChanged()
        {
            await Plugin.OnRefresh();
        }

        /// <summary>
        /// 快捷键消息
        /// </summary>
        private async void OnShortcutMessage(ShortcutMessage msg)
        {
            await HandleShortcut(msg.Shortcut);
        }

        /// <summary>
        /// 配置改变消息
        /// </summary>
        private void OnConfigChanged(ConfigChangedMessage msg)
        {
            // Reacts only to the keyboard-wizard setting and re-reads its stored boolean value.
            if (msg.ConfigName == Constant.IS_QUABERIX_QUOTE_KEYBOARD_WIZARD)
            {
                IsQuaberixQuoteKeyboardWizard = SettingService.Read<bool>(Constant.IS_QUABERIX_QUOTE_KEYBOARD_WIZARD);
            }
        }

        #endregion

        #region 辅助方法

        /// <summary>
        /// 查询港股可用资金
        /// </summary>
        private async void QueryEnableBalance()
        {
            var reply = await CompanyService.Instance.GetCompany(CurrentUser).QueryHKCapital();
            // A failed query or an empty result both show zero available funds.
            if (reply.HasError || reply.Result.Count == 0)
            {
                EnableBalance = 0;
                return;
            }

            // With several capital rows, the row for the current exchange type is used, or the
            // first row if none matches; a single row is used as is.
            CapitalQryResponse capital = reply.Result.Count > 1
                ? (reply.Result.FirstOrDefault(c => c.ExchangeType == ExchangeType) ?? reply.Result.First())
                : reply.Result.First();
            EnableBalance = capital.EnableBalance;
        }

        /// <summary>
        /// 初始化价格档位
        /// </summary>
        private void InitPriceLevelInfo()
        {
            // Property "B" keeps only the level keyed "1003"; any other property gets the full
            // configured list.
            List<ConfigItem> levels = EntrustProp == "B"
                ? Global.SystemConfig["GgwpTradeClient"]["PriceLevels"].Items.Where(i => i.Key == "1003").ToList()
                : Global.SystemConfig["GgwpTradeClient"]["PriceLevels"].Items;

            PriceLevelInfos = new ObservableCollection<ConfigItem>(levels);
            SetDefaultPriceLevel();
        }

        /// <summary>
        /// 设置默认价格档位，竞价时段优先取竞价档位
        /// </summary>
        private void SetDefaultPriceLevel()
        {
            // Time is read as an HHmmss integer, e.g. 09:15:30 becomes 91530; a failed cast gives
            // 0, which falls outside both windows.
            int now = ObjectHelper.CastTo<int>(DateTime.Now.ToString("HHmmss"), 0);
            // The windows are 09:00:00–09:22:00 and 16:01:00–16:10:00 local time, inclusive;
            // inside them the level keyed "1001" is used if present, otherwise the first level.
            if ((now >= 90000 && now <= 92200) || (now >= 160100 && now <= 161000))
            {
                ConfigItem auctionLevel = PriceLevelInfos.FirstOrDefault(i => i.Key == "1001");
                PriceLevelInfo = (auctionLevel ?? PriceLevelInfos[0]).Key;
                return;
            }
            // PriceLevelInfos must be non-empty, or indexing the first item throws.
            PriceLevelInfo = PriceLevelInfos[0].Key;
        }


        /// <summary>
        /// 订阅港股价位表消息
        /// </summary>
        private void SubscribeHKPriceMessage()
        {
            EventAggregator.GetEvent<PubSubEvent<Bribebex.PBOXFAST.Infrastructure.HKPriceMessage>>()
                .Subscribe((e) => 
                {
                    // Each message replaces the whole list with a copy, taken on a background
                    // thread; _HKPriceInfos stays null until the first message arrives.
                    _HKPriceInfos = new List<HKPriceQryResponse>(e.HKPriceInfos);
                }, null, ThreadOption.BackgroundThread);
        }

        #endregion
    }
}
