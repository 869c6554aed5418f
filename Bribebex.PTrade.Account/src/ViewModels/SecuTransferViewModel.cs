/*
 * A view model for transferring a quantity of one security for a chosen account. When the window
 * opens, it titles the two child query view models and builds the account list from security and
 * credit users that pass a rights check, then selects the first account. Choosing an account
 * passes it to both child queries and refreshes them. Choosing a stock looks up its details and
 * caches the reply in stockInfo. AllocateCommand sends a transfer only while that cached reply
 * exists and the typed text still equals the selected stock's code, so clearing stockInfo is what
 * blocks a stale transfer.
 */
using DevExpress.Xpf.Grid;
using QUABERIX.Common.Models;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Account.ViewModels
{
    /// <summary>
    /// MEF creates a new instance for each import because of NonShared, so every opened window
    /// holds its own account, stock and amount state.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("SecuTransferViewModel", typeof(IPlugin))]
    public class SecuTransferViewModel : Plugin
    {
        /// <summary>
        /// Emptying the text drops the cached stock details, so AllocateCommand refuses to proceed
        /// until a stock is selected again.
        /// </summary>
        public string Text
        {
            get { return GetValue(() => Text); }
            set
            {
                SetValue(() => Text, value,
                () =>
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        ClearStockInfo();
                    }
                });
            }
        }

        public QuoteCode SelectedStock
        {
            get { return GetValue(() => SelectedStock); }
            set { SetValue(() => SelectedStock, value); }
        }


        /// <summary>
        /// The character is copied unchanged into the transfer request; the constructor starts it
        /// at '0'.
        /// </summary>
        public char TransDirection
        {
            get { return GetValue(() => TransDirection); }
            set { SetValue(() => TransDirection, value); }
        }

        public ObservableCollection<AccountInfo> AccountInfos
        {
            get { return GetValue(() => AccountInfos); }
            set { SetValue(() => AccountInfos, value); }
        }

        /// <summary>
        /// The change callback points both child query models at the new account and reloads them,
        /// so the child views always follow the selected account.
        /// </summary>
        public AccountInfo AccountInfo
        {
            get { return GetValue(() => AccountInfo); }
            set
            {
                SetValue(() => AccountInfo, value,
                () => {
                    QueryClientUFTStock.CurrAccount = AccountInfo;
                    QueryClientStock.CurrAccount = AccountInfo;
                    Refresh();
                });
            }
        }

        /// <summary>
        /// Nullable so an empty input box can bind; AllocateCommand rejects null and values of zero
        /// or below before Transfer reads it.
        /// </summary>
        public int? OccurAmount
        {
            get { return GetValue(() => OccurAmount); }
            set { SetValue(() => OccurAmount, value); }
        }

        public QueryClientUFTStockViewModel QueryClientUFTStock
        {
            get { return GetValue(() => QueryClientUFTStock); }
            set { SetValue(() => QueryClientUFTStock, value); }
        }

        public QueryClientStockViewModel QueryClientStock
        {
            get { return GetValue(() => QueryClientStock); }
            set { SetValue(() => QueryClientStock, value); }
        }

        /// <summary>
        /// The child view models must exist before OnOpened, because SetTitles and LoadAccounts
        /// (through the AccountInfo setter) write to them.
        /// </summary>
        public SecuTransferViewModel()
        {
            AccountInfos = new ObservableCollection<AccountInfo>();
            TransDirection = '0';
            QueryClientUFTStock = new QueryClientUFTStockViewModel();
            QueryClientStock = new QueryClientStockViewModel();
        }

        /// <summary>
        /// 窗口打开时
        /// </summary>
        public override void OnOpened()
        {
            SetTitles();
            LoadAccounts();
        }

        /// <summary>
        /// 证券代码输入变化时命令
        /// </summary>
        public ICommand StockCodeTextChangedCommand
        {
            get
            {
                // Compares the typed text with the selected stock's code. For example, selected
                // "ABC" with text "AB" clears the cached details, which keeps a half-edited code
                // from being transferred.
                return new DelegateCommand(() =>
                {
                    if (SelectedStock == null ||Text != SelectedStock.ProdCode)
                    {
                        ClearStockInfo();
                    }
                });
            }
        }

        /// <summary>
        /// 证券代码选择时命令
        /// </summary>
        public ICommand StockCodeSelectedCommand
        {
            get
            {
                // The exchange type is derived from the selected stock's market code before the
                // lookup runs.
                return new DelegateCommand(async () =>
                {
                    //查询证券信息
                    var reply = await GetStockInfo(SelectedStock.ProdCode, MarketExchangeTypeHelper.MarketCodeToExchangeType(SelectedStock.MarketCode));
                    if (reply.HasError)
                    {
                        // Error 101015 only clears the cached details and keeps the text. Other
                        // errors show the message and empty the text, which also clears the
                        // details through the Text setter. In both cases focus returns to the code
                        // box.
                        if (reply.ErrorNo == 101015)
                        {
                            ClearStockInfo();
                        }
                        else
                        {
                            MessageBox.Error(reply.ErrorInfo, "操作提示");
                            Text = string.Empty;
                        }

                        FocusedElement = FocusedElement.StockCode;
                    }
                    else
                    {
                        // Caching the reply is what later allows AllocateCommand to pass its stock
                        // check; the child queries then get the new code and reload.
                        stockInfo = reply.Response;
                        SetQueryStockCode();
                        Refresh();
                    }
                });
            }
        }



        /// <summary>
        /// 划拨命令
        /// </summary>
        public ICommand AllocateCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                    {
                        // The checks run in order, and the first one that fails shows a warning,
                        // moves focus where relevant and stops the command.
                        if (AccountInfo == null)
                        {
                            MessageBox.Warn("请选择委托账户!", "操作提示");
                            return;
                        }

                        // stockInfo is required because Transfer reads the exchange type from it
                        // rather than from the selected stock.
                        if (SelectedStock == null || Text != SelectedStock.ProdCode || stockInfo == null)
                        {
                            MessageBox.Warn("请输入正确的证券代码!", "操作提示");
                            FocusedElement = FocusedElement.StockCode;
                            return;
                        }

                        if (OccurAmount == null || OccurAmount <= 0)
                        {
                            MessageBox.Warn("请输入正确的划拨数量!", "操作提示");
                            FocusedElement = FocusedElement.Amount;
                            return;
                        }

                        // A refresh follows whether or not the transfer reply reports an error, so
                        // both child lists reload after every attempt.
                        var reply = await Transfer();
                        if (reply.HasError)
                        {
                            MessageBox.Error(reply.ErrorInfo, "操作提示");
                        }
                        else
                        {
                            MessageBox.Success("成功发送划拨请求!", "成功");
                        }
                        Refresh();
                    });
            }
        }


        /// <summary>
        /// 清除证券代码信息
        /// </summary>
        private void ClearStockInfo()
        {
            stockInfo = null;
        }

        /// <summary>
        /// 设置Title
        /// </summary> 
        private void SetTitles()
        {
            QueryClientUFTStock.Title = "查询中签流通股";
            QueryClientStock.Title = "查询可用股份";
        }

        /// <summary>
        /// 设置查询视图的证券代码
        /// </summary>
        private void SetQueryStockCode()
        {
            QueryClientUFTStock.StockCode = SelectedStock.ProdCode;
            QueryClientStock.QuoteCode = SelectedStock;
        }

        /// <summary>
        /// 载入资金账户信息
        /// </summary>
        private void LoadAccounts()
        {
            // Finds the menu item whose function-code attribute matches the transfer code. LINQ
            // First throws if there is none. That item is the rights context passed to HasRight
            // for every user below.
            var funcCodeConfig = Global.MenuConfig[ConfigConstants.SECUTRANSFER_MENUCONFIG].Items.First(r => r.GetAttribute(ConfigConstants.FUNCCODE_ATTRIBUTE) == FunCodes.SECUTRANSFER_FUNCCODE);
            List<AccountInfo> managerItemSource = new List<AccountInfo>();

            foreach (SecuUser secuUser in MultiAccountService.Instance.MultiSecuUsers)
            {
                if (HasRight(funcCodeConfig, null, secuUser))
                {
                    AccountInfo accountInfo = new AccountInfo
                    {
                        AccountType = UserType.Secu,
                        AccountTypeName = "证券账户",
                        Account = secuUser.FundAccount,
                        AccountName = secuUser.ClientName,
                    };

                    // Only Counter and CFCServer node types set EnableClientCapital; other types
                    // leave it at its default.
                    if (secuUser.NodeType == NodeType.Counter || secuUser.NodeType == NodeType.CFCServer)
                    {
                        accountInfo.EnableClientCapital = true;
                    }  

                    managerItemSource.Add(accountInfo);
                }
            }

            // Credit users get the same rights check and flag rule as security users but a
            // different type and type name.
            foreach (CreUser creUser in MultiAccountService.Instance.MultiCreUsers)
            {
                if (HasRight(funcCodeConfig, null, creUser))
                {
                    AccountInfo accountInfo = new AccountInfo
                    {
                        AccountType = UserType.Credit,
                        AccountTypeName = "资金账户",
                        Account = creUser.FundAccount,
                        AccountName = creUser.ClientName,
                    };

                    if (creUser.NodeType == NodeType.Counter || creUser.NodeType == NodeType.CFCServer)
                    {
                        accountInfo.EnableClientCapital = true;
                    } 
                    managerItemSource.Add(accountInfo);
                }
            }

            // Sorts by account type, then by account number. Assigning the first entry runs the
            // AccountInfo setter, which updates and refreshes the child queries.
            AccountInfos = new ObservableCollection<AccountInfo>(managerItemSource.OrderBy(r => r.AccountType).ThenBy(r => r.Account));
            if (AccountInfos != null && AccountInfos.Count > 0)
            {
                AccountInfo = AccountInfos[0];
            }
        }

        /// <summary>
        /// Holds the details from the last successful stock lookup. It is null when there is none,
        /// and AllocateCommand and Transfer rely on it being null in that case.
        /// </summary>
        private InputConfirmResponse stockInfo = null;
        /// <summary>
        /// The request is built from the plugin's SecuUser property, not from the selected account,
        /// so the lookup does not depend on which account is chosen.
        /// </summary>
        private async Task<Reply<InputConfirmResponse>> GetStockInfo(string stockCode, string exchangeType = "")
        {
            var request = new InputConfirmRequest(SecuUser)
            {
                EntrustProp = EntrustPropConstants.PURCHASEORSALECONFIRM,
                StockCode = stockCode,
                ExchangeType = exchangeType
            };
            return await CompanyService.Instance.GetCompany(SecuUser).GetStockInfo(request);
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        private async void Refresh()
        {
            await QueryClientUFTStock.OnRefresh();
            await QueryClientStock.OnRefresh();
        }

        /// <summary>
        /// 划拨
        /// </summary>
        /// <returns></returns>
        private async Task<Reply> Transfer()
        {
            // Picks the user by account type and number and sends the request through that user's
            // own Api. Both branches fill the same fields: amount, direction, exchange type from
            // stockInfo, and code from the selected stock.
            if (AccountInfo.AccountType == UserType.Secu)
            {
                SecuUser secuUser = MultiAccountService.GetUser(UserType.Secu, AccountInfo.Account) as SecuUser;
                SecuTransferRequest request = new SecuTransferRequest(secuUser)
                {
                    OccurAmount = OccurAmount ?? 0,
                    TransDirection = TransDirection,
                    ExchangeType = stockInfo.ExchangeType,
                    StockCode = SelectedStock.ProdCode
                };
                return await secuUser.Api.SecuTransfer(request);
            }
            else if (AccountInfo.AccountType == UserType.Credit)
            {
                CreUser creUser = MultiAccountService.GetUser(UserType.Credit, AccountInfo.Account) as CreUser;
                SecuTransferRequest request = new SecuTransferRequest(creUser)
                {
                    OccurAmount = OccurAmount ?? 0,
                    TransDirection = TransDirection,
                    ExchangeType = stockInfo.ExchangeType,
                    StockCode = SelectedStock.ProdCode
                };
                return await creUser.Api.SecuTransfer(request);
            }
            // Any other account type returns a failed Reply with code -1 without calling any API.
            return new Reply(-1, "未找到有委托权限的账户!");
        }

    }
}
