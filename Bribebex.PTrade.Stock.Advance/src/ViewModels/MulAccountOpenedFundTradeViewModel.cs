/*
 * Drives a fund-order panel that places one order on every account of the current group. Choosing
 * a fund code fills in its name and type. From the type and exchange the panel derives the order
 * property, the amount step and the summed available balance or shares across the accounts.
 * OnEntrust validates the input and asks for confirmation. Entrust then sends the order to each
 * account in turn and shows one combined report, and two query panels refresh their entrust and
 * deal lists. CurrGroupChanged supplies the account list and menu id that every request uses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// With the NonShared creation policy, each import under either contract name gets its own
    /// instance, with its own accounts and query panels.
    /// </summary>
    [Export("MulAccountOpenedFundTradeViewModel", typeof(IPlugin))]
    // The multi-account screen (MulAccountViewModel) asks for this tab under 001's Constant.MULACCOUNT_J_OPENEDFUND_TRADE.
    [Export(Constant.MULACCOUNT_J_OPENEDFUND_TRADE, typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MulAccountOpenedFundTradeViewModel : EntrustPanel, IPartImportsSatisfiedNotification
    {
        protected override string ERROR_STOCK_CODE { get { return "输入有误,请检查开放式基金代码是否正确！"; } }
        /// <summary>
        /// These override base-class message texts; the word chosen for the amount follows the
        /// current EntrustMode.
        /// </summary>
        protected override string ERROR_ENTRUST_AMOUNT { get { return "输入有误,请检查委托" + (EntrustMode == EntrustMode.Subscribe ? "金额" : EntrustMode == EntrustMode.Purchase ? "份额" : "份额") + "是否正确！"; } }// 取决于申购或者赎回
        protected override string OVER_LIMIT_ENTRUST_AMOUNT { get { return "最大可" + (EntrustMode == EntrustMode.Subscribe ? "金额" : EntrustMode == EntrustMode.Purchase ? "份额" : "份额") + "为："; } }// 取决于申购或者赎回
        /// <summary>
        /// Returning false makes OnEntrust skip CheckPriceLimit.
        /// </summary>
        protected override bool NeedLimitPrice { get { return false; } } // 不需要限价
        protected override FocusedElement CodeValidFocusedElement { get { return FocusedElement.QueryData; } }
        /// <summary>
        /// This fixed price of 1 is sent with every order, and with the purchase and redeem queries
        /// when EntrustPrice is null.
        /// </summary>
        protected override double DefaultEntrustPrice { get { return 1; } }

        /// <summary>
        /// Changing the mode recomputes EntrustProp, sets EntrustBS to '2' for Redeem and '1' for
        /// the other modes, zeroes the amount and recomputes the step. A previously entered amount
        /// therefore never carries over between modes.
        /// </summary>
        public EntrustMode EntrustMode { get { return GetValue(() => EntrustMode); } set { SetValue(() => EntrustMode, value, () => { SetEntrustProp(); EntrustBS = EntrustMode == EntrustMode.Redeem ?'2':'1'; EntrustAmount = 0; UpdateEntrustAmountInterval(); }); } }
        public double? EnableBalance { get { return GetValue(() => EnableBalance); } set { SetValue(() => EnableBalance, value); } }
        public ObservableCollection<MulAccountInfo> AccountInfo { get { return GetValue(() => AccountInfo); } set { SetValue(() => AccountInfo, value); } }
        public MulAccountQueryOFEntrustViewModel QueryEntrust { get { return GetValue(() => QueryEntrust); } set { SetValue(() => QueryEntrust, value); } }
        public MulAccountQueryOFDealViewModel QueryDeal { get { return GetValue(() => QueryDeal); } set { SetValue(() => QueryDeal, value); } }
        public ObservableCollection<IQueryPlugin> Plugins { get { return GetValue(() => Plugins); } set { SetValue(() => Plugins, value); } }
        /// <summary>
        /// Selecting a query tab refreshes it at once; the returned task is not awaited here.
        /// </summary>
        public IQueryPlugin Plugin { get { return GetValue(() => Plugin); } set { SetValue(() => Plugin, value, () => { if (Plugin != null) { Plugin.OnRefresh(); } }); } }
        public MulAccountInfo CurrAccount { get { return GetValue(() => CurrAccount); } set { SetValue(() => CurrAccount, value, () => { CurrAccountChanged(); }); } }
        /// <summary>
        /// Each assignment re-queries the available amounts for the new list. This includes the
        /// empty list set in the constructor.
        /// </summary>
        public List<MulAccountInfo> AccountInfos { get { return GetValue(() => AccountInfos); } set { SetValue(() => AccountInfos, value, async () => { await UpdateEnableAmount(); }); } }

        /// <summary>
        /// A new AsyncCommand is built on every read of this property; it refreshes only the
        /// currently selected query tab.
        /// </summary>
        public ICommand RefreshCommand { get { return new AsyncCommand(async () => { if (Plugin != null) { await Plugin.OnRefresh(); } }); } }

        /// <summary>
        /// Both query panels are created before UpdateGroup runs, because the override below
        /// forwards the group id to each of them.
        /// </summary>
        public MulAccountOpenedFundTradeViewModel()
        {
            Plugins = new ObservableCollection<IQueryPlugin>();
            AccountInfo = new ObservableCollection<MulAccountInfo>();
            AccountInfos = new List<MulAccountInfo>();
            QueryEntrust = new MulAccountQueryOFEntrustViewModel();
            QueryDeal = new MulAccountQueryOFDealViewModel();
            // The imports callback is called by hand, so the query titles are set even when the
            // instance is not built through composition.
            this.OnImportsSatisfied();
            UpdateGroup(161);
        }

        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);
            QueryEntrust.UpdateGroup(groupId);
            QueryDeal.UpdateGroup(groupId);
        }

        /// <summary>
        /// Left empty, so the base class sets no options for this panel.
        /// </summary>
        protected override void InitialOptions()
        {
        }

        /// <summary>
        /// Assigning EntrustMode runs its setter, which already recomputes the step. The step read
        /// from TradeHelper on the next line then replaces that value.
        /// </summary>
        protected override void InitialValues()
        {
            //默认申购
            EntrustMode = EntrustMode.Purchase;
            EntrustAmountInterval = TradeHelper.GetAmountStep("6", "H", SecuUser.NodeType, "");
        }

        /// <summary>
        /// Order matters here: SetEntrustProp reads the StockType just stored, and
        /// UpdateEnableAmount sends the EntrustProp it produced.
        /// </summary>
        protected async override Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            InputConfirmResult = inputConfirm;
            this.StockName = inputConfirm.StockName;
            this.StockType = inputConfirm.StockType;
            SetEntrustProp();
            UpdateEntrustAmountInterval();
            await UpdateEnableAmount();
        }

        /// <summary>
        /// A factor of 0 or a step of 0 leaves the amount unchanged. In Purchase mode the summed
        /// EnableBalance is used, and in Redeem mode EnableAmount; a null value counts as 0. For
        /// example, a factor of 2 passes half of the total to Utility.Round with the step and
        /// RoundType.Down. The Purchase result is then cast to int. Subscribe mode is not handled.
        /// </summary>
        protected override void OnAdjustEntrustRatio(int factor)
        {
            if (factor > 0 && EntrustAmountInterval > 0)
            {
                if (EntrustMode == EntrustMode.Purchase)
                {
                    EntrustAmount = (int)Utility.Round((EnableBalance ?? 0) / factor, EntrustAmountInterval, RoundType.Down);
                }
                else if (EntrustMode == EntrustMode.Redeem)
                {
                    EntrustAmount = Utility.Round((EnableAmount ?? 0) / factor, EntrustAmountInterval, RoundType.Down);
                }
            }
        }

        /// <summary>
        /// Only StockType "23" on exchange "H" gets a separate code for each mode ("8", "2" or
        /// "3"). Every other fund gets "0" for Subscribe and "23" for Purchase and Redeem.
        /// </summary>
        protected override void SetEntrustProp()
        {
            if (StockType == "23" && ExchangeType == "H")
            {
                if (EntrustMode == EntrustMode.Subscribe)
                {
                    EntrustProp = "8";
                }
                else if (EntrustMode == EntrustMode.Purchase)
                {
                    EntrustProp = "2";
                }
                else if (EntrustMode == EntrustMode.Redeem)
                {
                    EntrustProp = "3";
                }
            }
            else
            {
                EntrustProp = EntrustMode == EntrustMode.Subscribe ? "0" : "23";
            }
        }

        /// <summary>
        /// These values are cleared so that amounts from the previous code are not shown against a
        /// new one.
        /// </summary>
        protected override void ClearAuxiliary()
        {
            InputConfirmResult = null;
            EnableAmount = null;
            EnableBalance = null;
        }

        /// <summary>
        /// The &amp;&amp; stops at the first failure, so an invalid code skips the amount check.
        /// </summary>
        protected override bool CheckInput()
        {
            return CheckStockCode() && CheckEntrustAmount();
        }

        protected async override Task OnEntrust()
        {
            //输入校验
            if (CheckInput() == false) return;

            //价格限制
            if (NeedLimitPrice && CheckPriceLimit() == false) return;

            //数量限制
            if (NeedLimitAmount && CheckAmountLimit() == false) return;

            //确认对话框
            if (NeedConfirmEntrust && ConfirmEntrust() == false) return;

            // The guard is tested only after the confirmation dialog, so a second click can still
            // open a dialog before the first order finishes.
            if (IsWaiting)
                return;
            // IsWaiting is reset in the finally block below, even when Entrust throws.
            IsWaiting = true;

            try
            {
                //委托下单
                var reply = await Entrust();

                //设置查询委托
                UpdateEntrustQueryInfo();

                //后续处理
                if (!reply.HasError)
                {
                    // If even one account fails, Entrust marks the whole reply as failed, and the
                    // input is then kept.
                    if (EntrustBS == '1' && NeedAddOptional)
                        AddOptional();

                    if (NeedClearInput && NeedClearCode)
                        ClearCode();
                    else if (NeedClearInput)
                        ClearInput();
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Accounts are handled one after another, and each result line, success or failure, goes
        /// into one shared builder. When at least one account fails, the full text becomes the
        /// reply's error and is shown as an error. Otherwise the same text is shown as a success.
        /// An exception thrown by an Api call ends the loop before any message is shown.
        /// </summary>
        protected override async Task<Reply> Entrust()
        {
            var reply = new Reply();
            var failCount = 0;
            var failInfo = new StringBuilder();
            var successCount = 0;
            foreach (var user in AccountInfos)
            {
                // Funds of type "23" on exchange "H" go through SecuprtEntrust; every other fund
                // uses the plain Entrust call. The two paths build different request types from
                // the same panel values.
                if (StockType == "23" && ExchangeType == "H")
                {
                    var request = new SecuprtEntrustRequest(user.SecuUser)
                    {
                        OpEntrustWay = TradeHelper.GetMenuEntrustWay(_toolMenuId, user.SecuUser),
                        StockCode = StockCode,
                        ExchangeType = ExchangeType,
                        EntrustBS = EntrustBS,
                        EntrustProp = EntrustProp,
                        EntrustPrice = DefaultEntrustPrice,
                        EntrustAmount = EntrustAmount ?? 0,
                        AssetProp = user.SecuUser.AssetProp,
                        PtEntrustSrc = TradeMenuId,
                        OpStation = TradeHelper.GetOpStationWithEntrustExtra(_toolMenuId, user.SecuUser),
                    };
                    var entrustReply = await user.SecuUser.Api.SecuprtEntrust(request);
                    if (entrustReply.HasError)
                    {
                        failCount++;
                        failInfo.AppendLine(string.Format("交易账户：{0}下单失败，原因：{1}", user.SecuUser.FundAccount, entrustReply.ErrorInfo));
                    }
                    else
                    {
                        successCount++;
                        failInfo.AppendLine(string.Format("交易账户：{0}下单成功，委托编号为：{1}", user.SecuUser.FundAccount, GetEntrustNoView(entrustReply.Response.EntrustNo)));
                    }
                }
                else
                {
                    var request = new EntrustRequest(user.SecuUser)
                    {
                        OpEntrustWay = TradeHelper.GetMenuEntrustWay(_toolMenuId, user.SecuUser),
                        ExchangeType = ExchangeType,
                        StockCode = StockCode,
                        EntrustAmount = EntrustAmount ?? 0,
                        EntrustPrice = DefaultEntrustPrice,
                        EntrustBs = EntrustBS,
                        EntrustProp = EntrustProp,
                        PtEntrustSrc = TradeMenuId,
                        OpStation = TradeHelper.GetOpStationWithEntrustExtra(_toolMenuId, user.SecuUser),
                    };
                    var entrustReply = await user.SecuUser.Api.Entrust(request);

                    if (entrustReply.HasError)
                    {
                        failCount++;
                        failInfo.AppendLine(string.Format("交易账户：{0}下单失败，原因：{1}", user.SecuUser.FundAccount, entrustReply.ErrorInfo));
                    }
                    else
                    {
                        successCount++;
                        failInfo.AppendLine(string.Format("交易账户：{0}下单成功，委托编号为：{1}", user.SecuUser.FundAccount, GetEntrustNoView(entrustReply.Response.EntrustNo)));
                    }
                }
            }
            if (failCount > 0)
            {
                reply.SetError(failInfo.ToString());
                SettingService.LoadEntrustFailSound(false);
                MessageBox.Error(reply.ErrorInfo, "委托提示");
            }
            else
            {
                SettingService.LoadEntrustSuccessSound(false);
                MessageBox.Success(failInfo.ToString(), "委托成功");
            }
            return reply;
        }

        /// <summary>
        /// The deal list is refreshed first, then the entrust list; callers cannot await this
        /// method.
        /// </summary>
        protected async override void UpdateEntrustQueryInfo()
        {
            await QueryDeal.OnRefresh();
            await QueryEntrust.OnRefresh();
        }

        public override void OnOpened()
        {
            base.OnOpened();            
            // The two query panels are added only when not yet present, so opening the panel
            // twice adds no duplicate tabs.
            if (!Plugins.Contains(QueryEntrust)) Plugins.Add(QueryEntrust);
            if (!Plugins.Contains(QueryDeal)) Plugins.Add(QueryDeal);
        }

        /// <summary>
        /// Builds one confirmation row per account. For Purchase the row shows the account's
        /// EnableBalance truncated to int; for the other modes it shows EnableAmount. A dialog
        /// result of null counts as a refusal.
        /// </summary>
        protected override bool ConfirmEntrust()
        {
            var confirm = new MulAccountEntrustConfirmViewModel();
            foreach (var item in AccountInfos)
            {
                var info = new MulAccountEntrustConfirmInfo
                {
                    FundAccount = item.SecuUser.FundAccount,
                    EntrustBS = EntrustBS,
                    ExchangeType = ExchangeType,
                    StockCode = QuoteCode.ProdCode,
                    StockName = StockName,
                    EntrustAmount = EntrustAmount ?? 0,
                    EntrustProp = EntrustProp,
                };
                if (EntrustMode == Core.EntrustMode.Purchase)
                {
                    info.EnableAmount = (int)item.EnableBalance;
                }
                else
                {
                    info.EnableAmount = item.EnableAmount;
                }
                confirm.ConfirmInfos.Add(info);
            }
            return WindowManager.ShowDialog(confirm) == true;
        }

        /// <summary>
        /// Nothing is queried unless the code is valid and the mode is Purchase or Redeem. If that
        /// does not hold, or the list is empty, the totals keep their previous values.
        /// </summary>
        protected async override Task UpdateEnableAmount()
        {
            double totalEnableBalance = 0;
            foreach (var user in AccountInfos)
            {
                if (EntrustMode == Core.EntrustMode.Purchase && IsValidCode())
                {
                    var request = new EnableBuyQryRequest(user.SecuUser)
                    {
                        StockCode = StockCode,
                        ExchangeType = ExchangeType,
                        EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                        EntrustProp = EntrustProp,
                        EntrustBs = '1',
                        PtEntrustSrc = TradeMenuId,
                    };
                    // A failed query counts as 0 for that account and shows its own error box. One
                    // failing account out of three therefore yields three-account totals from two
                    // balances and one message.
                    var reply = await user.SecuUser.Api.QueryEnableBuy(request);
                    if (!reply.HasError)
                    {
                        user.EnableBalance = reply.Response.EnableBuyAmount;
                    }
                    else
                    {
                        user.EnableBalance = 0;
                        MessageBox.Error(reply.ErrorInfo, "交易提示");
                    }

                    totalEnableBalance += user.EnableBalance;
                    // The running total is written after each account, so the shown balance grows
                    // while the loop is still awaiting later accounts.
                    EnableBalance = totalEnableBalance;
                }
                else if (EntrustMode == Core.EntrustMode.Redeem && IsValidCode())
                {
                    var request = new EnableBuyQryRequest(user.SecuUser)
                    {
                        StockCode = StockCode,
                        ExchangeType = ExchangeType,
                        EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                        EntrustProp = EntrustProp,
                        EntrustBs = '2',
                        PtEntrustSrc = TradeMenuId,
                    };
                    // A null result from the company service counts as 0. The total is a double
                    // and is truncated to int when stored.
                    user.EnableAmount = (await CompanyService.Instance.GetCompany(user.SecuUser).GetFundRedeemEnableAmount(request)) ?? 0;
                    totalEnableBalance += user.EnableAmount;
                    EnableAmount = (int)totalEnableBalance;
                }
            }
        }

        /// <summary>
        /// The base step applies first. The per-fund unit then replaces it, but only when that unit
        /// is positive and the code appears in the logged-in user's OFCodeInfosDictionary. The
        /// Purchase and Redeem units are truncated to int.
        /// </summary>
        protected override void UpdateEntrustAmountInterval()
        {
            base.UpdateEntrustAmountInterval();
            if (IsValidCode() && SecuUser.TradeData.OFCodeInfosDictionary.TryGetValue(StockCode, out var info))
            {
                if (EntrustMode == EntrustMode.Subscribe)
                {
                    if (info.SubUnit > 0)
                        EntrustAmountInterval = info.SubUnit;
                }
                else if (EntrustMode == EntrustMode.Purchase)
                {
                    if (info.AppUnit > 0)
                        EntrustAmountInterval = (int)info.AppUnit;
                }
                else if (EntrustMode == EntrustMode.Redeem)
                {
                    if (info.RedemptionUnit > 0)
                        EntrustAmountInterval = (int)info.RedemptionUnit;
                }
            }
        }

        public void CurrAccountChanged()
        {
            // A null selection is ignored, so the query panels keep their last account.
            if (CurrAccount == null)
                return;

            QueryEntrust.CurrAccount = CurrAccount;
            QueryDeal.CurrAccount = CurrAccount;
        }

        /// <summary>
        /// 当前行组变化时，查询不回传账户，可统一处理，交易类需传当前账户，所以需重载查询函数
        /// </summary>
        /// <param name="infos"></param>
        /// <param name="toolMenuId"></param>
        public void CurrGroupChanged(List<MulAccountInfo> infos, int toolMenuId)
        {
            // The menu id is stored before the list changes, because every later request reads it
            // to fill OpEntrustWay and OpStation.
            _toolMenuId = toolMenuId;
            WPF.Core.Execute.OnUIThread(() =>
           {
               // Assigning AccountInfos also starts a fresh enable-amount query for the new
               // accounts.
               AccountInfos = infos;
               QueryEntrust.AccountInfos = infos;
               QueryDeal.AccountInfos = infos;
               AccountInfo.Clear();
               // The combined "全部" row always comes first, ahead of the group's own accounts.
               AccountInfo.Add(new MulAccountInfo() { Account = "全部" });
               foreach (var item in AccountInfos)
               {

                   AccountInfo.Add(item);
               }
           });
            // Selects the first row, which is the "全部" entry once the UI-thread block above has
            // run. Through CurrAccountChanged this selection reaches both query panels.
            CurrAccount = AccountInfo.FirstOrDefault();
        }

        /// <summary>
        /// Set only by CurrGroupChanged and left at 0 until then; it is passed to TradeHelper when
        /// each order request is built.
        /// </summary>
        private int _toolMenuId;
        public void OnImportsSatisfied()
        {
            QueryEntrust.Title = "委托查询";
            QueryDeal.Title = "成交查询";
        }
    }
}
