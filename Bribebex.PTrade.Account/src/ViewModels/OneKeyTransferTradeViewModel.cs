/*
 * Drives a bank and securities transfer form. On open it lists the securities and credit fund
 * accounts the user has rights to and selects the first one. It also resolves the matching user,
 * whose API serves every later query. Choosing an account reloads that account's banks and money
 * types, and a version counter drops late replies. Choosing a bank filters the cached money types.
 * Transfer checks the input, asks for confirmation and then submits. QueryBalance reads the fund
 * balance for direction '2', or gets a serial number and polls the transfer result for direction
 * '1'. When a transfer or result query succeeds, an EntrustNoMessage is published so that other
 * panels can refresh.
 */
using System.Windows.Input;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.WPF.Controls;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure.Messages;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
namespace Bribebex.PTrade.Account.ViewModels
{
    /// <summary>
    /// 一键式转账交易
    /// </summary>
    [Export("OneKeyTransferTradeViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    // The one-key transfer screen's bank tab (OneKeyTransferViewModel) asks for it under this name.
    [Export("AAB", typeof(IPlugin))]
    public class OneKeyTransferTradeViewModel : Bribebex.PTrade.Core.Plugin
    {
        /// <summary>
        /// Supplies the system config whose money type dictionary turns the currency codes in bank
        /// replies into display names.
        /// </summary>
        private Global global;
        /// <summary>
        /// Holds every (bank, money type) pair from the last bank info reply. InitialViewData
        /// replaces it with a new list, and BankSelectionChanged filters it by the chosen bank.
        /// </summary>
        private List<MoneyType> virtualmoney;
        /// <summary>
        /// The user behind the selected account. Each request method checks for SecuUser and
        /// otherwise casts to CreUser, so this must be set before any query runs.
        /// </summary>
        private User curAccountUser;
        /// <summary>
        /// Goes up by one on each account selection. A reply whose captured version no longer
        /// matches is dropped. For example, select A (version 1) and then B (version 2) before A's
        /// reply arrives: A's reply sees 1 != 2 and returns.
        /// </summary>
        private int bankQueryVersion;

        public OneKeyTransferTradeViewModel()
        {
            global = (Global)IoC.Get<IGlobal>();
            AccountInfos = new ObservableCollection<AccountInfo>();
            // '1' is bank to fund, which needs the bank password. '2' is fund to bank, which needs
            // the trade password.
            TransferDirection = '1';

            // Sets empty lists and placeholder bank and money type objects, so bindings and the
            // BankInfos.Count checks have objects to read before any account is loaded.
            InitialViewData();
        }

        /// <summary>
        /// 通道打开时执行
        /// </summary>
        public override void OnOpened()
        {
            // Rebuilding the list selects the first account, and its setter runs AccSelChanged.
            InitialAccountInfos();

            // AccSelChanged does not load banks, so the user is resolved here first and then the
            // bank query runs with it.
            if (AccountInfo != null)
            {
                curAccountUser = MultiAccountService.GetUser(AccountInfo.AccountType, AccountInfo.Account);
                AccountSelectionChanged();
            }
            FocusedElement = FocusedElement.ControlContent;
        }

        #region 属性
        /// <summary>
        /// 获取或设置转账方向
        /// </summary>
        public char TransferDirection
        {
            get { return GetValue(() => TransferDirection); }
            // A direction change runs InitialModel, which clears both amounts and, for '2',
            // reloads the fund balance.
            set { SetValue(() => TransferDirection, value, InitialModel); }
        }

        /// <summary>
        /// 获取或设置资金账号
        /// </summary>
        public ObservableCollection<AccountInfo> AccountInfos
        {
            get { return GetValue(() => AccountInfos); }
            set { SetValue(() => AccountInfos, value); }
        }

        /// <summary>
        /// 获取或设置单一账号
        /// </summary>
        public AccountInfo AccountInfo
        {
            get { return GetValue(() => AccountInfo); }
            // AccSelChanged resolves the new user, updates the flow view and, for direction '2',
            // reloads the balance. Bank data is reloaded only by AccountSelectionChanged.
            set { SetValue(() => AccountInfo, value, AccSelChanged); }

        }

        /// <summary>
        /// 获取或设置银行列表
        /// </summary>
        public ObservableCollection<BankInfo> BankInfos
        {
            get { return GetValue(() => BankInfos); }
            set { SetValue(() => BankInfos, value); }
        }
        /// <summary>
        /// 获取或设置选中银行
        /// </summary>
        public BankInfo BankInfo
        {
            get { return GetValue(() => BankInfo); }
            set { SetValue(() => BankInfo, value); }
        }

        /// <summary>
        /// 获取或设置银行币种列表
        /// </summary>
        public ObservableCollection<MoneyType> MoneyTypes
        {
            get { return GetValue(() => MoneyTypes); }
            set { SetValue(() => MoneyTypes, value); }
        }

        /// <summary>
        /// 获取或设置选中币种
        /// </summary>
        public MoneyType MoneyType
        {
            get { return GetValue(() => MoneyType); }
            set { SetValue(() => MoneyType, value); }
        }

        /// <summary>
        /// 获取或设置银行密码
        /// </summary>
        public string BankPassword
        {
            get { return GetValue(() => BankPassword); }
            set { SetValue(() => BankPassword, value); }
        }

        /// <summary>
        /// 获取或设置交易密码
        /// </summary>
        public string FundPassword
        {
            get { return GetValue(() => FundPassword); }
            set { SetValue(() => FundPassword, value); }
        }

        /// <summary>
        /// 转账金额
        /// </summary>
        public double? OccurBalance
        {
            get { return GetValue(() => OccurBalance); }
            set { SetValue(() => OccurBalance, value); }
        }

        /// <summary>
        /// 可用余额
        /// </summary>
        public double? EnableBalance
        {
            get { return GetValue(() => EnableBalance); }
            set { SetValue(() => EnableBalance, value); }
        }


        /// <summary>
        /// 获取或设置当前选中银证流水视图
        /// </summary>
        [Import("QueryBankTransferFlowViewModel", typeof(Bribebex.PBOXFAST.Infrastructure.IPlugin))]
        public IPlugin QueryBankTransferFlow
        {
            // Filled by MEF composition. AccSelChanged passes each newly selected account to it
            // through UpdateParam.
            get { return GetValue(() => QueryBankTransferFlow); }
            set { SetValue(() => QueryBankTransferFlow, value); }
        }

        #endregion

        #region 命令
        /// <summary>
        /// 获取账户选择改变命令
        /// </summary>
        public DelegateCommand AccountSelectionChangedCommand
        {
            // Each read returns a new DelegateCommand wrapping the private handler.
            get { return new DelegateCommand(AccountSelectionChanged); }
        }

        /// <summary>
        /// 获取银行选择改变命令
        /// </summary>
        public DelegateCommand BankSelectionChangedCommand
        {
            get { return new DelegateCommand(BankSelectionChanged); }
        }

        /// <summary>
        /// 获取查询命令
        /// </summary>
        public DelegateCommand QueryBalanceCommand
        {
            get { return new DelegateCommand(QueryBalance); }
        }
        /// <summary>
        /// 获取转账命令
        /// </summary>
        public DelegateCommand TransferCommand
        {
            get { return new DelegateCommand(Transfer); }
        }
        #endregion
        #region 私有方法
        /// <summary>
        /// 账户选择改变
        /// </summary>
        private async void AccountSelectionChanged()
        {
            // Clears the previous account's banks and money types first, so they are not shown
            // while the new query is pending.
            InitialViewData();
            int version = ++bankQueryVersion;
            var response = await QueryAccountBankInfo();
            // A newer selection started while this query was awaiting, so this reply is discarded.
            if (version != bankQueryVersion) return;
            if (response.HasError)
            {
                MessageBox.Error($"查询账户银行信息失败，原因：{response.ErrorInfo}", "提示");
                LogHelper.LogInfo($"查询账户银行信息失败，原因：{response.ErrorInfo}");
            }
            else
            {
                // On an empty reply only a log line is written. BankInfos stays empty, so Transfer
                // and QueryBalance refuse to proceed.
                if (response.Result.Count > 0)
                {
                    var moneyTypeDic = global.SystemConfig.GetItem(Constant.MODULE_MONEY_TYPE);
                    var bankInfos = new List<BankInfo>();
                    // Every row adds a money type entry, but a bank is added once per BankNo. Rows
                    // (B1,0), (B1,1), (B2,0) give three virtualmoney entries and banks B1 and B2,
                    // shown as "[B1] name".
                    response.Result.ForEach(r =>
                    {
                        virtualmoney.Add(new MoneyType() { BankNo = r.BankNo, Type = r.MoneyType, MoneyName = moneyTypeDic.Items.Find(x => x.Key == r.MoneyType).Name });
                        if (bankInfos.Count(p => p.BankNo == r.BankNo) <= 0)
                        {
                            bankInfos.Add(new BankInfo() { BankNo = r.BankNo, DisplayBankName = $"[{ r.BankNo }] {r.BankName}" });
                        }
                    });
                    //查询银行项去重
                    Execute.OnUIThread(() =>
                    {
                        // Checked again because another account selection may have run before this
                        // UI-thread callback.
                        if (version != bankQueryVersion) return;
                        BankInfos = new ObservableCollection<BankInfo>(bankInfos);
                        // Setting BankInfo does not fill MoneyTypes. That happens when
                        // BankSelectionChangedCommand runs.
                        BankInfo = BankInfos[0];  
                    });
                }
                else
                {
                    LogHelper.LogInfo("查询账户银行信息为空");
                }
            }
        }

        /// <summary>
        /// 选择银行改变
        /// </summary>
        private void BankSelectionChanged()
        {
            // Leaves MoneyTypes unchanged when no bank is selected.
            if (BankInfo == null) return;//未选择银行
            MoneyTypes = new ObservableCollection<MoneyType>(virtualmoney.Where(e => e.BankNo == BankInfo.BankNo));
        }

        /// <summary>
        /// 转账
        /// </summary>
        private void Transfer()
        {
            // The checks run in order: a bank exists, the amount is positive, then the password
            // for the current direction. The first failure shows a message and moves focus to the
            // field concerned.
            if (BankInfos.Count == 0)
            {
                MessageBox.Warn("拒绝转账，没有银行可以转账!", "提示");
                LogHelper.LogInfo("拒绝转账，没有银行可以转账!");
                FocusedElement = FocusedElement.BankInfo;
                return;
            }

            // Rejects both an empty amount and zero or negative amounts, so SubmitTransfer can
            // read OccurBalance.Value.
            if (OccurBalance == null || OccurBalance <= 0)
            {
                MessageBox.Warn("请输入转账金额!", "提示");
                FocusedElement = FocusedElement.ControlContent;
                return;
            }
            // Only the password for the chosen direction is required. SubmitTransfer sends the
            // other one as empty.
            if (TransferDirection == '1' && string.IsNullOrEmpty(BankPassword))
            {
                MessageBox.Warn("请输入银行密码!", "提示");
                FocusedElement = FocusedElement.BankInfo;
                return;
            }
            if (TransferDirection == '2' && string.IsNullOrEmpty(FundPassword))
            {
                MessageBox.Error("必须输入交易密码!", "提示");
                FocusedElement = FocusedElement.BankInfo;
                return;
            }
            // Submission happens inside TransferBalance, after the user confirms.
            TransferBalance();

        }

        /// <summary>
        /// 查询余额
        /// </summary>
        private async void QueryBalance()
        {
            // Cleared first, so a failed or pending query never leaves the previous balance on
            // screen.
            EnableBalance = null;
            if (TransferDirection == '1')//银行至资金
            {
                if (BankInfos.Count == 0)
                {
                    MessageBox.Error("拒绝转账，没有银行可以转账!", "提示");
                    LogHelper.LogInfo("拒绝转账，没有银行可以转账!");
                    FocusedElement = FocusedElement.ControlContent;
                    return;
                }
                else
                {
                    // Direction '1': a serial number is requested for the selected bank and money
                    // type, then the transfer result is queried by that number.
                    var response = await QuerySerialNo();
                    if (response.HasError)
                    {
                        MessageBox.Error(response.ErrorInfo, "提示");
                        return;
                    }
                    else
                    {
                        QueryBankTransfer(response.Response.SerialNo);
                    }
                }
            }
            else
            {
                // Direction '2' needs no bank round trip. The fund account's withdrawable balance
                // is read directly.
                QuerySecuCapitalInfo(); //资金至银行查询资金可用余额
            }
        }

        /// <summary>
        /// 初始化视图数据
        /// </summary>
        private void InitialViewData()
        {
            // New collections and placeholder objects replace the old ones, and both amounts are
            // cleared.
            BankInfos = new ObservableCollection<BankInfo>();
            BankInfo = new BankInfo();
            virtualmoney = new List<MoneyType>();
            MoneyTypes = new ObservableCollection<MoneyType>();
            MoneyType = new MoneyType();
            OccurBalance = null;
            EnableBalance = null;
        }

        /// <summary>
        /// 初始化有权限的资金账户列表
        /// </summary>
        private void InitialAccountInfos()
        {
            // First throws if the Trade menu has no item named OneKeyTransferTrade. That item
            // supplies the rights checked by HasRight.
            var menuItem = Global.MenuConfig["Trade"].Items.First(i => i.GetAttribute("Name") == "OneKeyTransferTrade");
            var accountInfos = new List<AccountInfo>();
            foreach (User user in MultiAccountService.Instance.MultiSecuUsers)
            {
                // Only users who pass the rights check for this menu item are offered as accounts.
                if (HasRight(menuItem, null, user))
                {
                    accountInfos.Add(new AccountInfo() { AccountType = UserType.Secu, AccountTypeName = "证券账户", Account = user.FundAccount, EnableClientCapital = true, AccountName = user.ClientName });
                }
            }
            foreach (User user in MultiAccountService.Instance.MultiCreUsers)
            {
                if (HasRight(menuItem, null, user))
                {
                    accountInfos.Add(new AccountInfo() { AccountType = UserType.Credit, AccountTypeName = "信用账户", Account = user.FundAccount, EnableClientCapital = true, AccountName = user.ClientName });
                }
            }
            // Sorted by AccountType, then by Account. If the list is empty, AccountInfo is not set
            // here.
            AccountInfos = new ObservableCollection<AccountInfo>(accountInfos.OrderBy(a => a.AccountType).ThenBy(a => a.Account));
            if (AccountInfos.Count > 0)
            {
                AccountInfo = AccountInfos[0];
            }
        }

        /// <summary>
        /// 查询资金账户余额
        /// </summary>    
        private async void QuerySecuCapitalInfo()
        {
            // With no resolved user nothing is queried, and EnableBalance keeps its current value.
            if (curAccountUser != null)
            {
                if (curAccountUser is SecuUser)
                {
                    var user = (SecuUser)curAccountUser;
                    // A securities user refreshes its cached capital info, then FetchBalance is
                    // read from that cache.
                    await user.TradeData.QueryCapitalInfo();
                   
                    EnableBalance = user.TradeData.CapitalInfo.FetchBalance;

                }
                else if (curAccountUser is CreUser)
                {
                    var user = (CreUser)curAccountUser;
                    var response = await user.Api.QueryCapital(new CapitalQryRequest(user));
                    // A credit user queries capital directly. The balance is taken from the first
                    // row, or null when no row is returned.
                    EnableBalance = response.Result.FirstOrDefault()?.FetchBalance;
                }
            }
        }

        /// <summary>
        /// 查询账户银行信息
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<BankInfoQryResponse>> QueryAccountBankInfo()
        {
            // The request is the same for both user types. Only the user's type and API differ.
            if (curAccountUser is SecuUser)
            {
                SecuUser user = (SecuUser)curAccountUser;
                BankInfoQryRequest request = new BankInfoQryRequest(user);
                return await user.Api.QueryBankInfo(request);
            }
            else
            {
                CreUser user = (CreUser)curAccountUser;
                BankInfoQryRequest request = new BankInfoQryRequest(user);
                return await user.Api.QueryBankInfo(request);
            }
        }

        /// <summary>
        /// 查询转账流水号
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<SerialNoQryResponse>> QuerySerialNo()
        {
            if (curAccountUser is SecuUser)
            {
                SecuUser user = (SecuUser)curAccountUser;
                // Reads BankInfo and MoneyType as they currently are on the form, so the serial
                // number matches the selected bank and currency.
                SerialNoQryRequest request = new SerialNoQryRequest(user) { BankNo = BankInfo.BankNo, MoneyType = MoneyType.Type };
                return await user.Api.QuerySerialNo(request);
            }
            else
            {
                CreUser user = (CreUser)curAccountUser;
                SerialNoQryRequest request = new SerialNoQryRequest(user) { BankNo = BankInfo.BankNo, MoneyType = MoneyType.Type };
                return await user.Api.QuerySerialNo(request);
            }
        }

        /// <summary>
        /// 查询转账结果
        /// </summary>
        private async void QueryBankTransfer(int serialNo)
        {
            // Up to 6 attempts, retrying only while the reply has an error. Errors on tries 1 to 5
            // and success on try 6 proceeds. Six errors show the last error.
            int queryCount = 0; //查询次数
            Reply<BankTransferQryResponse> response;
            do
            {
                response = await QueryBankTransferResult(serialNo);
                queryCount++;
            } while (response.HasError && queryCount < 6); //未超过最大次数时重试

            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo, "提示");
                return;
            }
            // The balance is replaced only on status '2'. On any other status the field stays
            // null, because QueryBalance cleared it, but other panels are still notified.
            // The query fills its rows only (Result): the one asked for is the first.
            var result = response.Result.FirstOrDefault();
            if (result?.BktransStatus == '2') //转账成功
            {
                EnableBalance = result.OccurBalance;
            }
            // The message is published whatever the transfer status is, as long as the query
            // itself succeeded.
            SendValue();
        }

        /// <summary>
        /// 查询单次转账结果
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<BankTransferQryResponse>> QueryBankTransferResult(int serialNo)
        {
            if (curAccountUser is SecuUser)
            {
                SecuUser user = (SecuUser)curAccountUser;
                // The serial number is sent as the entrust number, as a string, with ActionIn 0.
                var request = new BankTransferQryRequest(user) { EntrustNo = serialNo.ToString(), ActionIn = 0 };
                return await user.Api.QueryBankTransfer(request);
            }
            else
            {
                CreUser user = (CreUser)curAccountUser;
                BankTransferQryRequest request = new BankTransferQryRequest(user) { EntrustNo = serialNo.ToString(), ActionIn = 0 };
                return await user.Api.QueryBankTransfer(request);
            }
        }

        /// <summary>
        /// 银证转账
        /// </summary>
        private async void TransferBalance()
        {
            // 转账防止重复
            IsIdle = false;
            // IsIdle was cleared before the prompt to block repeated submits. If the user
            // declines, nothing is sent and IsIdle is restored.
            if (MessageBox.Confirm($"即将转账: {OccurBalance} 元，确认继续吗？", "系统提示") == MessageBoxResult.Yes)
            {
                var response = await SubmitTransfer();
                if (response.HasError)
                {
                    MessageBox.Error(response.ErrorInfo, "提示");
                    FocusedElement = FocusedElement.ControlContent;
                }
                else
                {
                    // The success message shows GetEntrustNoView's result for the returned entrust
                    // number.
                    string entrustNoView = GetEntrustNoView(response.Response.EntrustNo);
                    MessageBox.Info($"转账成功，委托编号:{entrustNoView}", "提示");
                    SendValue();
                }
            }
            //转账防止重复
            IsIdle = true;
        }

        /// <summary>
        /// 提交一键转账
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<BankSecuTransferResponse>> SubmitTransfer()
        {
            // Sends only the password for the current direction. OccurBalance.Value relies on
            // Transfer having rejected a null amount.
            if (curAccountUser is SecuUser)
            {
                SecuUser user = (SecuUser)curAccountUser;
                BankSecuTransferRequest request = new BankSecuTransferRequest(user)
                {
                    BankPassword = TransferDirection == '1' ? BankPassword : string.Empty,
                    FundPassword = TransferDirection == '1' ? string.Empty : FundPassword,
                    MoneyType = MoneyType.Type,
                    BankNo = BankInfo.BankNo
                };
                request.OccurBalance = OccurBalance.Value;
                request.TransferDirection = TransferDirection;
                return await user.Api.OneKeyTransfer(request);
            }
            else
            {
                CreUser user = (CreUser)curAccountUser;
                BankSecuTransferRequest request = new BankSecuTransferRequest(user)
                {
                    BankPassword = TransferDirection == '1' ? BankPassword : string.Empty,
                    FundPassword = TransferDirection == '1' ? string.Empty : FundPassword,
                    MoneyType = MoneyType.Type,
                    BankNo = BankInfo.BankNo
                };
                request.OccurBalance = OccurBalance.Value;
                request.TransferDirection = TransferDirection;
                return await user.Api.OneKeyTransfer(request);
            }
        }

        /// <summary>
        /// 发送值
        /// </summary>
        private void SendValue()
        {
            // Carries the account type, this plugin's GroupId and the fund account, so subscribers
            // can refresh data for the matching account and group.
            EntrustNoMessage entrustNoMessage = new EntrustNoMessage()
            {
                AccountType = AccountInfo.AccountType,
                GroupId = this.GroupId,
                FundAccount = AccountInfo.Account
            };
            this.EventAggregator.GetEvent<PubSubEvent<EntrustNoMessage>>().Publish(entrustNoMessage);
        }

        /// <summary>
        /// 账户改变
        /// </summary>
        private void AccSelChanged()
        {
            // Runs on every AccountInfo change, including the first selection made by
            // InitialAccountInfos.
            curAccountUser = MultiAccountService.GetUser(AccountInfo.AccountType, AccountInfo.Account);
            QueryBankTransferFlow?.UpdateParam(AccountInfo);
            // Only direction '2' shows a fund balance that depends on the account alone. Direction
            // '1' waits for an explicit balance query.
            if (TransferDirection == '2') QuerySecuCapitalInfo();
        }

        /// <summary>
        /// 清空金额
        /// </summary>
        private void InitializeMoney()
        {
            // Clears both the entered amount and the shown balance.
            OccurBalance = null;
            EnableBalance = null;
        }

        /// <summary>
        /// 转账方向改变
        /// </summary>
        private void InitialModel()
        {
            InitializeMoney();
            // After the clear, direction '2' reloads the fund balance at once. Direction '1'
            // leaves it empty until QueryBalance runs.
            if (TransferDirection == '2') QuerySecuCapitalInfo();
        }

        #endregion
    }
}
