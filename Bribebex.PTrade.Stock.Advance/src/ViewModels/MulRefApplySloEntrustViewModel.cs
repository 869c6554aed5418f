/*
 * Lets the user apply for a credit line for one security, using one of several logged-in accounts,
 * and shows that account's application history and liabilities in two query panels. OnOpened loads
 * the application modes from the system config and subscribes to multi-account events. BindAccount
 * builds the account list and selects the first account. Choosing a security checks it against the
 * current account's API. A passing check then fills in the name, type, amount unit and step, and
 * queries the available amount. OnEntrust validates the input, may show a confirm dialog, sends
 * the application, then refreshes the related panels and shows the returned service number.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using QUABERIX.Common.Models;
using System.Windows.Input;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using Bribebex.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 多账户融资融券申请授信额度
    /// </summary>
    [Export("MulRefApplySloEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MulRefApplySloEntrustViewModel : Plugin, IPartImportsSatisfiedNotification
    {
        #region Propertys
        /// <summary>
        /// The two query panels added in the constructor; Plugin is whichever one the view has
        /// selected.
        /// </summary>
        public ObservableCollection<IQueryPlugin> Plugins
        {
            get => GetValue(() => Plugins); set => SetValue(() => Plugins, value);
        }

        public IQueryPlugin Plugin
        {
            // Each new selection is refreshed at once through OnPluginChanged.
            get => GetValue(() => Plugin); set => SetValue(() => Plugin, value, OnPluginChanged);
        }

        public IQueryPlugin QueryEntrust
        {
            get => GetValue(() => QueryEntrust); set => SetValue(() => QueryEntrust, value);
        }

        public IQueryPlugin QueryCompact
        {
            get => GetValue(() => QueryCompact); set => SetValue(() => QueryCompact, value);
        }

        /// <summary>
        /// Response of the last successful code check. Null means the current code has not passed a
        /// check, which makes IsValidCode fail.
        /// </summary>
        protected InputConfirmResponse InputConfirmResult { get; set; }

        #region 授信申请模式
        /// <summary>
        /// 授信申请模式
        /// </summary>
        public ObservableCollection<ConfigItem> RefpreapplyModes
        {
            get => GetValue(() => RefpreapplyModes); set => SetValue(() => RefpreapplyModes, value);
        }

        /// <summary>
        /// 授信申请模式
        /// </summary>
        public string RefpreapplyMode
        {
            // The available-amount query carries the mode, so a change re-runs UpdateEnableAmount.
            // That call returns early while no account or valid code exists.
            get => GetValue(() => RefpreapplyMode); set => SetValue(() => RefpreapplyMode, value, OnRefPreapplyModeChanged);
        }

        #region 授信申请期限
        /// <summary>
        /// 授信申请期限
        /// </summary>
        public int RefTerm
        {
            // Not assigned in this class; its value is copied unchanged into the confirm info and
            // the application request.
            get => GetValue(() => RefTerm); set => SetValue(() => RefTerm, value);
        }
        #endregion
        #endregion

        #region 账户属性
        public ObservableCollection<MulAccountInfo> AccountInfos
        {
            get => GetValue(() => AccountInfos); set => SetValue(() => AccountInfos, value);
        }

        public MulAccountInfo CurrAccountInfo
        {
            // Switching account clears the typed code and points both query panels at the new
            // account's number.
            get => GetValue(() => CurrAccountInfo); set => SetValue(() => CurrAccountInfo, value, OnCurrAccountInfoChanged);
        }
        #endregion

        #region 股票相关属性
        public string Text
        {
            // An empty box clears the selection and both amounts. A null SelectedStock alone is
            // enough to make IsValidCode false.
            get => GetValue(() => Text); set => SetValue(() => Text, value, () =>
            {
                if (string.IsNullOrEmpty(value)) ClearInfos();
            });
        }

        public QUABERIX.Common.Models.QuoteCode SelectedStock
        {
            get => GetValue(() => SelectedStock); set => SetValue(() => SelectedStock, value);
        }
        #endregion

        #region 授信申请属性
        /// <summary>
        /// 申请额度幅度
        /// </summary>
        public int EntrustAmountInterval
        {
            get => GetValue(() => EntrustAmountInterval); set => SetValue(() => EntrustAmountInterval, value);
        }

        /// <summary>
        /// 交易市场类型
        /// </summary>
        public string ExchangeType
        {
            get => GetValue(() => ExchangeType); set => SetValue(() => ExchangeType, value);
        }

        /// <summary>
        /// 申请金额
        /// </summary>
        public int? EntrustAmount
        {
            get => GetValue(() => EntrustAmount); set => SetValue(() => EntrustAmount, value);
        }

        /// <summary>
        /// 股票类型
        /// </summary>
        public string StockType
        {
            get => GetValue(() => StockType); set => SetValue(() => StockType, value);
        }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            get => GetValue(() => StockName); set => SetValue(() => StockName, value);
        }

        /// <summary>
        /// 可授信申请额度
        /// </summary>
        public int? EnableAmount
        {
            // Filled from HighAmount of the apply-amount query. It stays null until a code passes
            // its check, and keeps its old value if the query fails.
            get => GetValue(() => EnableAmount); set => SetValue(() => EnableAmount, value);
        }

        /// <summary>
        /// 申请金额单位
        /// </summary>
        public string EntrustAmountUnit
        {
            get => GetValue(() => EntrustAmountUnit); set => SetValue(() => EntrustAmountUnit, value);
        }
        #endregion
        #endregion

        #region Commands
        /// <summary>
        /// Each property read creates a fresh command instance around the handler.
        /// </summary>
        public DelegateCommand EntrustCommand => new DelegateCommand(OnEntrust);
        public DelegateCommand StockCodeChangedCommand => new DelegateCommand(OnStockCodeChanged);
        public DelegateCommand QuoteCodeSelectedCommand => new DelegateCommand(OnQuoteCodeSelected);

        public ICommand RefreshCommand => new AsyncCommand(OnRefreshCommand);
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public MulRefApplySloEntrustViewModel()
        {
            AccountInfos = new ObservableCollection<MulAccountInfo>();
            Plugins = new ObservableCollection<IQueryPlugin>();

            // Both panels are resolved by contract name. They must exist before UpdateGroup below,
            // because the override forwards the group to them.
            QueryEntrust = IoC.Get<IQueryPlugin>("MulAccountQueryRefEntrustViewModel");
            QueryCompact = IoC.Get<IQueryPlugin>("MulAccountQueryRefCompactViewModel");
            Plugins.Add(QueryEntrust);
            Plugins.Add(QueryCompact);

            // Joins group 153 so that messages published with this GroupId reach the panels in the
            // same group.
            UpdateGroup(153);
        }
        #endregion


        #region 事件处理
        /// <summary>
        /// 获取焦点后按Enter响应的命令
        /// </summary>
        private void OnStockCodeChanged()
        {
            // Any edit that makes the text differ from the chosen code drops the selection. For
            // example, selecting 600000 and then deleting a digit to get 60000 clears the
            // selection and amounts.
            if (SelectedStock == null || Text != SelectedStock.ProdCode)
            {
                ClearInfos();
            }
        }

        /// <summary>
        /// 取消焦点后响应的命令
        /// </summary>
        private async void OnQuoteCodeSelected()
        {
            // The code check and every later request go through the current account's API, so
            // nothing can proceed without one.
            if (CurrAccountInfo == null)
            {
                MessageBox.Info($"{Rm.AccountPrompt}，请重新搜索证券！", ConstAppResource.Prompt);
                Text = "";
                return;
            }

            var code = SelectedStock;
            if (code != null)
            {
                // The exchange type is derived from the quote's market code first, because the
                // check, the amount query and the application all send it.
                ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(code.MarketCode);
                // Published before validation, so other views in the group follow the code even
                // when the check then fails.
                PublistQuoteCodeMessage(code);

                // Validation runs against the currently selected account's own API; if it fails,
                // the typed amount and the previous check result are cleared and the code stays so
                // the user can correct it.
                var result = await CheckStockCode(ExchangeType, code.ProdCode);
                if (result.HasError)
                {
                    ClearInput();
                    ClearAuxiliary();
                    MessageBox.Error(result.ErrorInfo, ConstAppResource.Error);
                    FocusedElement = FocusedElement.StockCode;
                    return;
                }
                // Only a passing check stores its response, which is what later makes IsValidCode
                // true.
                await InitialStockCodeInfo(result.Response);
            }
        }

        /// <summary>
        /// 委托
        /// </summary>
        protected async void OnEntrust()
        {
            if ((CurrAccountInfo == null) || (AccountInfos.Count == 0))
            {
                MessageBox.Info($"{Rm.AccountPrompt}，请重新搜索证券！", ConstAppResource.Prompt);
                Text = "";
                return;
            }
            // CheckInput shows its own message and moves focus, so a failure just stops here.
            if (!CheckInput()) return;

            // The confirm dialog appears only when the user setting asks for it; otherwise the
            // application is sent directly.
            if (SettingService.Read<bool>(ConstIdentifier.EntrustConfirm))
            {
                var confirm = new MulAccountEntrustConfirmViewModel() { IsRefApply = true };
                // CheckEntrustAmount rejects only null and zero. A negative amount therefore
                // passes, adds no row, and ends at the "no account" message below.
                if ((EntrustAmount ?? 0) > 0)
                {
                    // EntrustBS is fixed to '1', and the row uses the current account's fund
                    // account.
                    var confirmInfo = new MulAccountEntrustConfirmInfo()
                    {
                        FundAccount = CurrAccountInfo.CreUser.FundAccount,
                        EntrustBS = '1',
                        ExchangeType = ExchangeType,
                        StockCode = SelectedStock.ProdCode,
                        StockName = StockName,
                        EntrustAmount = EntrustAmount ?? 0,
                        RefTerm = RefTerm,
                        RefpreapplyMode = RefpreapplyMode
                    };
                    confirm.ConfirmInfos.Add(confirmInfo);
                }

                if (confirm.ConfirmInfos.Count > 0)
                {
                    var result = WindowManager.ShowDialog(confirm, null, true, false);
                    // The dialog result is a nullable bool; null or false cancels the application.
                    if (result == null || !(bool)result) return;
                }
                else
                {
                    MessageBox.Info("没有可委托账号！", ConstAppResource.Prompt);
                    return;
                }
            }
            var reply = await Entrust();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, ConstAppResource.Error);
                return;
            }

            // On success the order is: notify group views to refresh, set the success sound, show
            // the service number, then run the post-order options and refresh history.
            UpdateEntrustQueryInfo();
            SettingService.LoadEntrustSuccessSound(false);
            NotifyEntrustSuccess(reply);
            await UpdateRefBuyInfo();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <returns></returns>
        private async Task OnRefreshCommand()
        {
            // Refreshes only the selected panel; with none selected the command does nothing.
            if (Plugin != null)
            {
                await Plugin.OnRefresh();
            }
        }
        #endregion

        #region IPartImportsSatisfiedNotification Members

        public void OnImportsSatisfied()
        {
            // Both panels are assigned in the constructor, so they are already set when imports
            // complete.
            QueryEntrust.Title = "授信申请历史";
            QueryCompact.Title = "融资负债";
        }
        #endregion

        #region 方法
        /// <summary>
        /// 检验股票代码
        /// </summary>
        /// <param name="exchangeType"></param>
        /// <param name="stockCode"></param>
        /// <returns></returns>
        protected async Task<Reply<InputConfirmResponse>> CheckStockCode(string exchangeType, string stockCode)
        {
            // Uses CurrAccountInfo without a null check, so callers must guard it as
            // OnQuoteCodeSelected does.
            var request = new RefcodeCheckRequest(CurrAccountInfo.CreUser)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode
            };


            // The account's Api is cast to PTradeApi. The reply carries either an error or an
            // InputConfirmResponse with name and type.
            var reply = await ((PTradeApi)CurrAccountInfo.CreUser.Api).RefStockCodeConfirm(request);
            return reply;
        }

        /// <summary>
        /// 清除辅助
        /// </summary>
        protected void ClearAuxiliary()
        {
            // Resetting the check result forces the user to select and validate a code again
            // before applying.
            InputConfirmResult = null;
            EnableAmount = null;
        }

        /// <summary>
        /// 根据检验股票代码返回的准备信息初始化相关赋
        /// </summary>
        /// <param name="inputConfirm"></param>
        protected async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            // The check result is stored first so that IsValidCode passes inside
            // UpdateEnableAmount. StockType must also be set before the unit and step are computed
            // from it.
            InputConfirmResult = inputConfirm;
            StockName = inputConfirm.StockName;
            StockType = inputConfirm.StockType;

            UpdateEntrustAmountUnit();
            UpdateEntrustAmountInterval();

            await UpdateEnableAmount();
        }

        /// <summary>
        /// 更新申请额度幅度
        /// </summary>
        protected virtual void UpdateEntrustAmountInterval()
        {
            // The step depends on stock type, exchange type and the user's node type; the
            // remaining two arguments are fixed.
            EntrustAmountInterval = TradeHelper.GetAmountStep(StockType, ExchangeType, SecuUser.NodeType, "1", '1');
        }

        protected async Task UpdateEnableAmount()
        {
            // Returns silently, without a message, when there is no account or no validated code.
            if ((CurrAccountInfo == null) || (AccountInfos.Count == 0)) return;
            if (!IsValidCode()) return;

            var request = new RefApplyAmountQryRequest(CurrAccountInfo.CreUser)
            {
                ExchangeType = ExchangeType,
                StockCode = Text,
                RefpreapplyMode = RefpreapplyMode
            };

            var reply = await ((PTradeApi)CurrAccountInfo.CreUser.Api).QueryRefApplyAmount(request);
            if (!reply.HasError)
                EnableAmount = reply.Response.HighAmount;
        }

        public override void UpdateGroup(int groupId)
        {
            // Forwards the group to both panels so their refresh messages match this view's
            // GroupId.
            base.UpdateGroup(groupId);

            QueryCompact.UpdateGroup(groupId);
            QueryEntrust.UpdateGroup(groupId);
        }

        /// <summary>
        /// 清除有效项（即用户输入项）
        /// </summary>
        protected void ClearInput()
        {
            EntrustAmount = null;
        }

        public override void OnOpened()
        {
            base.OnOpened();

            // Modes are loaded before any account is bound. The initial mode change therefore runs
            // before an account exists and makes no query.
            InitialEntrustProps();

            // Both events use the same handler, so an auto-login and an account change both
            // rebuild the account list.
            MultiAccountService.Instance.OnAutoLogined += OnAutoLogined;
            MultiAccountService.Instance.OnMultiAccountChange += OnAutoLogined;
            // Binds at once when auto-login finished before the view opened, because the event
            // will not fire again for it.
            if (Bribebex.PTrade.Core.MultiAccountService.Instance.IsMulAccountAutoLogined) BindAccount();
        }

        public override void OnClosed()
        {
            // Removes the same two handlers added in OnOpened, so a closed view no longer rebinds
            // accounts.
            MultiAccountService.Instance.OnMultiAccountChange -= OnAutoLogined;
            MultiAccountService.Instance.OnAutoLogined -= OnAutoLogined;
        }

        /// <summary>
        /// 广播证券信息
        /// </summary>
        /// <param name="code"></param>
        protected void PublistQuoteCodeMessage(QuoteCode code)
        {
            // Carries the GroupId so that only views in the same group react to the selected code.
            var message = new H5QuoteCodeMessage
            {
                QuoteCode = code,
                GroupId = this.GroupId
            };
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(message);
        }

        /// <summary>
        /// 更新申请金额单位
        /// </summary>
        protected void UpdateEntrustAmountUnit()
        {
            EntrustAmountUnit = TradeHelper.GetAmountUnit(StockType, ExchangeType, SecuUser.NodeType);
        }

        /// <summary>
        /// 初始化委托窗口属性
        /// </summary>
        protected void InitialEntrustProps()
        {
            // The mode list is copied from the node's config items. An empty list makes the index
            // below throw.
            var items = Global.SystemConfig[ConstAppConfig.Node][ConstAppConfig.RefpreapplyModes].Items;
            var modes = new List<ConfigItem>();
            modes = items.Select(c => new ConfigItem() { Key = c.Key, Name = c.Name }).ToList();

            RefpreapplyModes = modes.GoObservableCollection();
            // Selects the first configured mode by default.
            RefpreapplyMode = RefpreapplyModes[0].Key;
        }

        /// <summary>
        /// 输入项检查
        /// </summary>
        /// <returns> True - 正常，False - 不正常</returns>
        protected bool CheckInput()
        {
            // Short-circuits: the amount is checked, with its own message, only after the code is
            // valid.
            return CheckStockCode() && CheckEntrustAmount();
        }

        /// <summary>
        /// 检查申请金额
        /// </summary>
        /// <returns></returns>
        protected bool CheckEntrustAmount()
        {
            if (EntrustAmount is null || EntrustAmount == 0)
            {
                MessageBox.Info("请输入授信申请金额！", ConstAppResource.Prompt);
                FocusedElement = FocusedElement.EntrustAmount;
                return false;
            }

            return true;
        }

        protected bool IsValidCode()
        {
            // Valid only when a security is selected, the box still shows exactly its code, and
            // that code passed the check.
            return !((SelectedStock == null) || (Text != SelectedStock.ProdCode) || (InputConfirmResult == null));
        }

        /// <summary>
        /// 检查合法的股票代码
        /// </summary>
        /// <returns> True - 正常，False - 不正常</returns>
        protected bool CheckStockCode()
        {
            if (!IsValidCode())
            {
                MessageBox.Info("请搜索并选择有效证券代码！", ConstAppResource.Prompt);
                FocusedElement = FocusedElement.StockCode;
                return false;
            }

            return true;
        }

        /// <summary>
        /// 更新融资买入辅助套件（委托查询和资金股份查询）
        /// </summary>
        private async Task UpdateRefBuyInfo()
        {
            // When the setting is on, the applied security is added to the user's optional list.
            if (SettingService.Read<bool>(ConstIdentifier.AutoSelfSelect))
            {
                EventAggregator.GetEvent<PubSubEvent<OptionalStockMessage>>().Publish(new OptionalStockMessage
                {
                    QuoteCode = SelectedStock,
                    EventType = EventType.Add
                });
            }

            bool IsClearText = SettingService.Read<bool>(ConstIdentifier.IsClearStockCode);
            bool IsClearMark = SettingService.Read<bool>(ConstIdentifier.IsClearMark2);

            // Clearing the code takes precedence. Emptying Text also runs ClearInfos, which
            // already nulls the amount.
            if (IsClearText)
            {
                Text = string.Empty;
                FocusedElement = FocusedElement.StockCode;
            }
            else if (IsClearMark)
            {
                EntrustAmount = null;
                FocusedElement = FocusedElement.StockCode;
            }
            // Only the application history is refreshed here; the liability panel is left as it
            // is.
            await QueryEntrust.OnRefresh();
        }

        /// <summary>
        /// 委托
        /// </summary>
        /// <returns></returns>
        protected async Task<Reply> Entrust()
        {
            // The amount falls back to 0 for null, though CheckInput has already rejected null
            // before this point.
            var request = new RefApplySloRequest(CurrAccountInfo.CreUser)
            {
                ExchangeType = ExchangeType,
                StockCode = Text,
                EntrustAmount = EntrustAmount ?? 0,
                RefTerm = RefTerm,
                RefpreapplyMode = RefpreapplyMode
            };

            var reply = await ((PTradeApi)CurrAccountInfo.CreUser.Api).RefApplySloAsync(request);
            return reply;
        }

        /// <summary>
        /// 更新委托查询信息
        /// </summary>
        protected void UpdateEntrustQueryInfo()
        {
            // Mode 1 and Source identify this view to the group's listeners.
            AHStockRefreshMessage Message = new AHStockRefreshMessage { GroupId = GroupId, Source = this, Mode = 1 };
            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Publish(Message);
        }

        protected void NotifyEntrustSuccess(Reply reply)
        {
            // Relies on the reply from Entrust being a Reply<RefApplySloResponse>; the service
            // number shown is its RefpreapplyId.
            var response = (reply as Reply<RefApplySloResponse>).Response;
            MessageBox.Success(string.Format("您的服务申请已成功，服务编号为：{0}，请按资金和证券交易账户匹配表，操作证券账户！", response.RefpreapplyId), "申请成功");
        }
        #endregion

        #region 事件处理
        private void OnAutoLogined()
        {
            BindAccount();
        }

        private void BindAccount()
        {
            var users = MultiAccountService.Instance.MultiCreUsers;
            // Each multi-account user becomes one entry, keyed by its fund account and cast to
            // CreUser.
            var infos = from i in users select new MulAccountInfo { Account = i.FundAccount, CreUser = i as CreUser };
            AccountInfos = new ObservableCollection<MulAccountInfo>(infos);
            // Picking the first entry triggers OnCurrAccountInfoChanged. With no users,
            // CurrAccountInfo becomes null and later actions show the account prompt.
            CurrAccountInfo = AccountInfos.FirstOrDefault();
        }


        private async void OnRefPreapplyModeChanged()
        {
            await UpdateEnableAmount();
        }

        private async void OnPluginChanged()
        {
            await Plugin.OnRefresh();
        }

        /// <summary>
        /// Runs on every account switch, including the first bind, so the panels always query the
        /// current account.
        /// </summary>
        private void OnCurrAccountInfoChanged()
        {
            if (QueryEntrust != null)
            {
                Text = "";
                QueryEntrust.UpdateParam(CurrAccountInfo?.Account);
                QueryCompact.UpdateParam(CurrAccountInfo?.Account);
            }
        }

        private void ClearInfos()
        {
            // The typed text and the stored check result are kept; clearing SelectedStock is what
            // invalidates the code.
            SelectedStock = null;
            EntrustAmount = null;
            EnableAmount = null;
        }
        #endregion
    }
}
