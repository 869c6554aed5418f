/*
 * Builds a funds-transfer view for the accounts the user may use, then sends a capital transfer
 * for the selected account and amount. When opened, it sets the titles of two capital query view
 * models, fills an exchange list, and builds the account list. Selecting an account, including the
 * automatic first pick, points both query view models at that account and refreshes them. The
 * allocate command checks the selection and amount, sends the request through the API of the
 * account's user type, and refreshes again on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;
using Bribebex.Core;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.PTrade.Account.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Account.ViewModels
{
    /// <summary>
    /// NonShared gives every import its own instance, so each screen that asks under either
    /// contract name gets separate state.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("CapitalAllocateViewModel", typeof(IPlugin))]
    // The one-key transfer screen's funds tab (OneKeyTransferViewModel) asks for it under this name.
    [Export("FundsGroupUserControl", typeof(IPlugin))]
    public class CapitalAllocateViewModel : Bribebex.PTrade.Core.Plugin
    {
        #region 绑定字段
        /// <summary>
        /// 转账方向
        /// </summary>
        public char TransDirection
        {
            // Starts as '0' from the constructor and is copied unchanged into every transfer
            // request.
            get { return this.GetValue(() => TransDirection); }
            set { this.SetValue(() => TransDirection, value); }
        }
        /// <summary>
        /// 账户信息列表
        /// </summary>
        public ObservableCollection<AccountInfo> AccountInfos
        {
            get { return this.GetValue(() => this.AccountInfos); }
            set { this.SetValue(() => this.AccountInfos, value); }
        }

        /// <summary>
        /// Set only by UpdateParam, and only for the four node types checked there; for any other
        /// node type it keeps its previous value.
        /// </summary>
        public bool IsShowExchangeType
        {
            get { return this.GetValue(() => this.IsShowExchangeType); }
            set { this.SetValue(() => this.IsShowExchangeType, value); }
        }
        public ObservableCollection<ExchangeTypeInfo> ExchangeTypeInfos
        {
            get { return this.GetValue(() => this.ExchangeTypeInfos); }
            set { this.SetValue(() => this.ExchangeTypeInfos, value); }
        }
        /// <summary>
        /// Only stock-account requests read this; margin and option requests leave exchange type
        /// unset.
        /// </summary>
        public ExchangeTypeInfo CurrExchangeType
        {
            get { return this.GetValue(() => this.CurrExchangeType); }
            set { this.SetValue(() => this.CurrExchangeType, value); }
        }

        /// <summary>
        /// 账户信息
        /// </summary>
        public AccountInfo AccountInfo
        {
            get { return this.GetValue(() => AccountInfo); }
            set
            {
                // The callback sets both query view models' account before calling UpdateParam, so
                // the refresh that follows queries the newly chosen account rather than the old
                // one.
                this.SetValue(() => AccountInfo, value, () =>
                {
                    QueryStockCapital.CurrAccount = AccountInfo;
                    QueryClientCapital.CurrAccount = AccountInfo;
                    UpdateParam(null);
                });
            }
        }

        /// <summary>
        /// 划付金额
        /// </summary>
        public double? OccurBalance
        {
            // Null stands for an empty amount; AllocateCommand rejects null as well as zero and
            // negative values.
            get { return this.GetValue(() => OccurBalance); }
            set { this.SetValue(() => OccurBalance, value); }
        }
        /// <summary>
        /// 股东资金
        /// </summary>
        public QueryClientUFTCapitalViewModel QueryStockCapital
        {
            get { return this.GetValue(() => QueryStockCapital); }
            set { this.SetValue(() => QueryStockCapital, value); }
        }
        /// <summary>
        /// 账户资金
        /// </summary>
        public QueryClientCapitalViewModel QueryClientCapital
        {
            get { return this.GetValue(() => QueryClientCapital); }
            set { this.SetValue(() => QueryClientCapital, value); }
        }
        #endregion

        #region 构造方法
        /// <summary>
        /// Creates the collections and both query view models up front, so bindings and the
        /// AccountInfo setter always have objects to work on before OnOpened runs.
        /// </summary>
        public CapitalAllocateViewModel()
        {
            AccountInfos = new ObservableCollection<AccountInfo>();
            TransDirection = '0';
            QueryStockCapital = new QueryClientUFTCapitalViewModel
            {

            };
            QueryClientCapital = new QueryClientCapitalViewModel()
            {
            };
            ExchangeTypeInfos = new ObservableCollection<ExchangeTypeInfo>();
        }
        #endregion

        #region 更新数据
        /// <summary>
        /// The parameter is ignored. Stock capital is refreshed and awaited before client capital,
        /// and the exchange-type check runs only after both finish. Because the method is async
        /// void, callers cannot wait for it, and an exception it throws cannot be caught by them.
        /// </summary>
        public override async void UpdateParam(object param)
        {
            //查询股东资金
           await QueryStockCapital.OnRefresh();
            //查询账户资金
            await QueryClientCapital.OnRefresh();
            if (SecuUser.NodeType == NodeType.PelnolioUserMarketing ||
                SecuUser.NodeType == NodeType.ZenterenUserDevelop ||
                SecuUser.NodeType == NodeType.ZenterenUserTest ||
                SecuUser.NodeType == NodeType.PelnolioUser)
            {
                // For example, two or more capital rows show the exchange selector, and a single
                // row hides it.
                if (this.QueryStockCapital.ClientUFTCapitalInfos.Count >= 2)
                {
                    IsShowExchangeType = true;
                }
                else
                {
                    IsShowExchangeType = false;
                }
            }
        }
        #endregion



        /// <summary>
        /// Titles and exchange types are set before the account list, because selecting the first
        /// account starts a refresh and makes a transfer possible, and a stock transfer reads
        /// CurrExchangeType.
        /// </summary>
        public override void OnOpened()
        {
            UpdateOrderType();
            UpdateExchangeType();
            UpdateAccountInfos();
        }

        #region 命令
        public System.Windows.Input.ICommand AllocateCommand
        {
            get
            {
                // The getter builds a new command each time it is read.
                return new DelegateCommand(async () =>
                {
                    // Both checks return before any request is sent; a missing amount also moves
                    // focus to the amount field.
                    if (AccountInfo == null)
                    {
                        MessageBox.Warn("账户不能为空，请先选择一个账户", "");
                        return;
                    }
                    if (OccurBalance == null || OccurBalance <= 0)
                    {
                        MessageBox.Warn("划付金额必须大于0", "");
                        FocusedElement = FocusedElement.OccurBalance;
                        return;
                    }

                    Reply ret = await Transfer();

                    // On failure the server's error text is shown and the balances are not
                    // refreshed.
                    if (ret.HasError)
                    {
                        MessageBox.Error(ret.ErrorInfo, "发送失败");
                        return;
                    }

                    // UpdateParam is not awaited, so the success message can appear before the
                    // refreshed balances.
                    UpdateParam(null);
                    MessageBox.Success("发送成功", "发送成功");
                });
            }
        }
        #endregion

        private void UpdateOrderType()
        {
            QueryStockCapital.Title = "股东资金";
            QueryClientCapital.Title = "账户资金";
        }

        /// <summary>
        /// 发送划转请求
        /// </summary>
        /// <returns></returns>
        private async Task<Reply> Transfer()
        {
            //节点不同，发送不同的类型，但是请求对象是一样的，Reply<CapitalTransferResponse>
            if (AccountInfo.AccountType == UserType.Secu)
            {
                // The user is found by type and fund account, and the request is built from that
                // user. Every branch sends RMB and falls back to 0 when the amount is null,
                // although the command has already rejected null amounts.
                var user = MultiAccountService.GetUser(UserType.Secu, AccountInfo.Account) as SecuUser;
                CapitalTransferRequest request = new CapitalTransferRequest(user)
                {
                    OccurBalance = this.OccurBalance ?? 0,
                    TransDirection = TransDirection,
                    MoneyType = MoneyTypeEnum.RMB,
                    ExchangeType = CurrExchangeType.ExchangeType
                };
                // The typed reply is returned as the base Reply, so the caller reads only HasError
                // and ErrorInfo.
                Reply<CapitalTransferResponse> ret = await user.Api.CapitalTransfer(request);
                return ret;
            }
            else if (AccountInfo.AccountType == UserType.Credit)
            {
                // Margin requests carry no exchange type, unlike stock requests.
                var user = MultiAccountService.GetUser(UserType.Credit, AccountInfo.Account) as CreUser;
                CapitalTransferRequest request = new CapitalTransferRequest(user)
                {
                    OccurBalance = this.OccurBalance ?? 0,
                    TransDirection = TransDirection,
                    MoneyType = MoneyTypeEnum.RMB
                };
                Reply<CapitalTransferResponse> ret = await user.Api.CapitalTransfer(request);
                return ret;
            }
            else if (AccountInfo.AccountType == UserType.Option)
            {
                // Option requests are built the same way as margin requests.
                var user = MultiAccountService.GetUser(UserType.Option, AccountInfo.Account) as OptionUser;
                CapitalTransferRequest request = new CapitalTransferRequest(user)
                {
                    OccurBalance =this.OccurBalance??0,
                    TransDirection= TransDirection,
                    MoneyType =MoneyTypeEnum.RMB
                };

                Reply<CapitalTransferResponse> ret = await user.Api.CapitalTransfer(request);
                return ret;

            }
            else
            {
                // Any account type other than stock, margin or option gets an error reply with
                // code -1 and no request is sent.
                return new Reply(-1, "不支持的账户类型");
            }
        }
        void UpdateExchangeType()
        {
            // These two display strings are sent as ExchangeType in stock-account requests.
            ExchangeTypeInfos.Add(new ExchangeTypeInfo() { ExchangeType = "沪市" });
            ExchangeTypeInfos.Add(new ExchangeTypeInfo() { ExchangeType = "深市" });
            // Selecting the first entry gives stock transfers an exchange type even if the user
            // never opens the selector.
            CurrExchangeType = ExchangeTypeInfos.First();
        }

        void UpdateAccountInfos()
        {
            // Finds the menu item for this view in the "Gbyw" group; First throws if none matches.
            // That item is then used to check each account's right.
            var config = this.Global.MenuConfig["Gbyw"].Items.First(n => n.GetAttribute("Name") == "CapitalAllocateView");
            List<AccountInfo> accounts = new List<AccountInfo>();
            // Stock, margin and option users are scanned in turn, and only users with the right on
            // that menu item are listed.
            foreach (var user in MultiAccountService.Instance.MultiSecuUsers)
            {
                if (this.HasRight(config, user: user))
                {
                    AccountInfo info = new AccountInfo()
                    {
                        AccountType = UserType.Secu,
                        AccountTypeName = "股票账户",
                        Account = user.FundAccount,
                        AccountName = user.ClientName,
                    };
                    // The node types that enable client capital differ for each account kind. The
                    // margin list below omits PelnolioUser, and the option list accepts only
                    // ZenterenUser.
                    if (user.NodeType == NodeType.ZenterenUser
                        || user.NodeType == NodeType.ZenterenUserMarketing
                        || user.NodeType == NodeType.PelnolioUserMarketing
                        || user.NodeType== NodeType.PelnolioUser
                        || user.NodeType == NodeType.ZenterenUserDevelop
                        || user.NodeType == NodeType.PelnolioUserDevelop)
                    {
                        info.EnableClientCapital = true;
                    }
                    accounts.Add(info);
                }
            }

            foreach (var user in MultiAccountService.Instance.MultiCreUsers)
            {
                if (this.HasRight(config, user: user))
                {
                    AccountInfo info = new AccountInfo()
                    {
                        AccountType = UserType.Credit,
                        AccountTypeName = "两融账户",
                        Account = user.FundAccount,
                        AccountName = user.ClientName,

                    };
                    if (user.NodeType == NodeType.ZenterenUser
                        || user.NodeType == NodeType.PelnolioUserMarketing
                        || user.NodeType == NodeType.ZenterenUserMarketing
                        || user.NodeType == NodeType.ZenterenUserDevelop
                        || user.NodeType == NodeType.PelnolioUserDevelop)
                    {
                        info.EnableClientCapital = true;
                    }
                    accounts.Add(info);
                }
            }

            foreach (var user in MultiAccountService.Instance.MultiOptionUsers)
            {
                if (this.HasRight(config, user: user))
                {
                    AccountInfo info = new AccountInfo()
                    {
                        AccountType = UserType.Option,
                        AccountTypeName = "期权账户",
                        Account = user.FundAccount,
                        AccountName = user.ClientName,

                    };
                    if (user.NodeType == NodeType.ZenterenUser)
                    {
                        info.EnableClientCapital = true;
                    }
                    accounts.Add(info);
                }
            }

            // The list is sorted by the underlying value of AccountType, then by account string,
            // so within one type "1000" comes before "200". The collection is replaced rather than
            // refilled.
            AccountInfos = new ObservableCollection<AccountInfo>(accounts.OrderBy(e => e.AccountType).ThenBy(e => e.Account));
            if (AccountInfos != null && AccountInfos.Count > 0)
            {
                // This assignment runs the setter callback, which starts the first balance
                // refresh. With no permitted accounts, AccountInfo stays null and the command
                // warns that no account is selected.
                AccountInfo = AccountInfos[0];
            }
        }
    }
}
