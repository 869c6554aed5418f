/*
 * Provides the view model for a plugin that moves money between a bank and a trading account.
 * OnOpened builds the list of accounts the user may use and selects the first. Selecting an
 * account resolves the matching user object, which the query and transfer helpers use to choose
 * which API to call. LoadBankInfo fills the banks and caches every currency per bank, and
 * LoadMoneyType filters that cache for the chosen bank. Transfer checks the inputs before
 * CmdTransfer sends the request. LoadBalance and CmdTransfer both end by publishing an
 * EntrustNoMessage so the transfer-flow view can update.
 */
using DevExpress.Xpf.Core;
using TORREBEX.WPF.Controls;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Messages;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;
using MessageBoxResult = Bribebex.WPF.Core.MessageBoxResult;

namespace Bribebex.PTrade.Account.ViewModels
{
    /// <summary>
    /// NonShared means MEF creates a new instance for each import, so every opened panel keeps its
    /// own selections and passwords.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("BankTransferTradeViewModel", typeof(IPlugin))]
    public class BankTransferTradeViewModel : Bribebex.PTrade.Core.Plugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// The container returns the IGlobal interface, but SystemConfig is read from it later, so
        /// it is cast to the concrete Global.
        /// </summary>
        Global _global = (Global)IoC.Get<IGlobal>();
        /// <summary>
        /// Holds one entry per bank/currency row from the last bank query, for all banks of the
        /// current account. LoadMoneyType filters it by BankNo, and Init replaces it on every
        /// reload.
        /// </summary>
        List<MoneyType> _moneyTypeList;
        /// <summary>
        /// Filled by LoadMoneyTypeName during OnOpened. Only the UserType.Futu branch of
        /// LoadBankInfo reads it.
        /// </summary>
        Dictionary<string, string> _moneyTypeNameDic;
        /// <summary>
        /// Set by OnAccountInfoChanged only for securities, credit and option accounts. When a
        /// UserType.Futu account is selected it keeps its old value, and the Futu branches use
        /// FutuUser instead.
        /// </summary>
        User _user;

        /// <summary>
        /// 是否开启银商转账密码（true：开启）
        /// </summary>
        bool _isBankPasswordEnabled;

        #region Properties


        /// <summary>
        /// Compared only against '1' and '2' below. Direction '1' needs a bank password, and
        /// direction '2' shows the fetchable balance. Each change clears the amount, balance and
        /// passwords through OnTransferDirectionChanged.
        /// </summary>
        public char TransferDirection
        {
            get { return GetValue(() => TransferDirection); }
            set { SetValue(() => TransferDirection, value, () => OnTransferDirectionChanged()); }
        }

        public ObservableCollection<AccountInfo> AccountInfos
        {
            get { return GetValue(() => AccountInfos); }
            set { SetValue(() => AccountInfos, value); }
        }

        /// <summary>
        /// Changing the selection runs OnAccountInfoChanged, which resolves _user. Every later
        /// query depends on that step.
        /// </summary>
        public AccountInfo AccountInfo
        {
            get { return GetValue(() => AccountInfo); }
            set { SetValue(() => AccountInfo, value, () => OnAccountInfoChanged()); }
        }

        public ObservableCollection<BankInfo> BankInfos
        {
            get { return GetValue(() => BankInfos); }
            set { SetValue(() => BankInfos, value); }
        }

        public BankInfo BankInfo
        {
            get { return GetValue(() => BankInfo); }
            set { SetValue(() => BankInfo, value); }
        }

        /// <summary>
        /// Holds only the entries of _moneyTypeList whose BankNo matches the selected BankInfo.
        /// </summary>
        public ObservableCollection<MoneyType> MoneyTypes
        {
            get { return GetValue(() => MoneyTypes); }
            set { SetValue(() => MoneyTypes, value); }
        }

        public MoneyType MoneyType
        {
            get { return GetValue(() => MoneyType); }
            set { SetValue(() => MoneyType, value); }
        }

        public string BankPassword
        {
            get { return GetValue(() => BankPassword); }
            set { SetValue(() => BankPassword, value); }
        }

        /// <summary>
        /// (资金密码)
        /// </summary>
        public string FundPassword
        {
            get { return GetValue(() => FundPassword); }
            set { SetValue(() => FundPassword, value); }
        }



        /// <summary>
        /// Transfer rejects null and any value less than or equal to zero. SendBankSecuTransfer
        /// then reads .Value without a further check.
        /// </summary>
        public double? OccurBalance
        {
            get { return GetValue(() => OccurBalance); }
            set { SetValue(() => OccurBalance, value); }
        }

        /// <summary>
        /// Null means no balance is known yet. LoadEnableBalance sets it, and so does
        /// QueryTransferResult when the result status is '2'.
        /// </summary>
        public double? EnableBalance
        {
            get { return GetValue(() => EnableBalance); }
            set { SetValue(() => EnableBalance, value); }
        }

        #endregion

        /// <summary>
        /// Filled by MEF through the contract name. OnOpened and OnAccountInfoChanged call
        /// UpdateGroup and UpdateParam on it without a null check.
        /// </summary>
        [Import("QueryBankTransferFlowViewModel", typeof(IPlugin))]
        public IPlugin QueryBankTransferFlow
        {
            get { return GetValue(() => QueryBankTransferFlow); }
            set { SetValue(() => QueryBankTransferFlow, value); }
        }

        #region Ctor

        public BankTransferTradeViewModel()
            : base()
        {
            // Created before the direction is set, so the list exists before any change callback
            // runs.
            AccountInfos = new ObservableCollection<Bribebex.PTrade.Core.AccountInfo>();
            // Setting this value goes through the setter's change callback, so ResetInput also
            // runs here.
            TransferDirection = '1';
            _isBankPasswordEnabled = ConfigHelper.Read<bool>("银商账户密码管理", false, false);

            // Init gives every bound collection and selection a non-null empty value before the
            // view first reads them.
            Init();
        }


        public override void OnOpened()
        {
            // Passes a group number to the flow plugin before any account is selected. The number
            // is used as it stands.
            this.QueryBankTransferFlow.UpdateGroup(185);

            // Order matters here. Selecting the first account in InitBankTransferTrade sets _user,
            // and LoadBankInfo needs _user and returns at once when no account is selected.
            InitBankTransferTrade();
            LoadBankInfo();
            LoadMoneyTypeName();

            FocusedElement = FocusedElement.OccurBalance;
        }

        public void OnImportsSatisfied()
        {
        }
        #endregion

        #region Commands

        /// <summary>
        /// 证券、信用、期权账户变更
        /// </summary>
        public DelegateCommand AccountSelectionChangedCommand
        {
            get
            {
                return new DelegateCommand(LoadBankInfo);
            }
        }

        /// <summary>
        /// 银行挂钩账户
        /// </summary>
        public DelegateCommand BankSelectionChangedCommand
        {
            get
            {
                return new DelegateCommand(LoadMoneyType);
            }
        }

        public DelegateCommand QueryBalanceCommand
        {
            get
            {
                return new DelegateCommand(LoadBalance);
            }
        }

        public DelegateCommand TransferCommand
        {
            get
            {
                return new DelegateCommand(Transfer);
            }
        }

        #endregion


        /// <summary>
        /// 银行信息
        /// </summary>
        async void LoadBankInfo()
        {
            // With no permitted account there is nothing to query, and the previous lists stay as
            // they are.
            if (this.AccountInfo == null) return;

            // Clears the banks, currencies and cached money types, so values from the previous
            // account cannot mix with the new reply.
            Init();

            Reply<BankInfoQryResponse> res = await QueryBankInfo();
            if (res.HasError)
            {
                MessageBox.Error("查询银行信息失败：" + res.ErrorInfo, "提示");
                LogHelper.LogInfo(string.Format("查询银行信息失败：{0}", res.ErrorInfo), "银证转账");
                return;
            }

            // An empty reply is only logged, and the collections stay empty from Init.
            if (res.Result.Count > 0)
            {
                // Currency display names come from the system config item "MoneyType", matched on
                // the code in each reply row.
                ConfigItem moneyTypeDic = _global.SystemConfig.GetItem("MoneyType");
                List<BankInfo> bankInfos = new List<BankInfo>();

                res.Result.ForEach(r =>
                {
                    // UserType.Futu accounts on the Futu API record every row as RMB, whatever
                    // currency the reply row has.
                    if (this.AccountInfo.AccountType == UserType.Futu && FutuUser.Api.ApiType == ApiType.Futu)
                    {
                        _moneyTypeList.Add(new MoneyType()
                        {
                            BankNo = r.BankNo,
                            Type = MoneyTypeEnum.RMB,
                            MoneyName = _moneyTypeNameDic[MoneyTypeEnum.RMB],
                        });
                    }
                    else
                    {
                        _moneyTypeList.Add(new MoneyType()
                        {
                            BankNo = r.BankNo,
                            Type = r.MoneyType,
                            MoneyName = moneyTypeDic.Items.Find(x => x.Key == r.MoneyType).Name,
                        });
                    }

                    // Banks are removed as duplicates by BankNo, but currencies are not. For
                    // example, rows (B1,RMB), (B1,USD), (B2,RMB) give three money-type entries and
                    // two banks.
                    if (bankInfos.Count(p => p.BankNo == r.BankNo) <= 0)
                    {
                        bankInfos.Add(new BankInfo()
                        {
                            BankNo = r.BankNo,
                            DisplayBankName = "[" + r.BankNo + "]" + r.BankName,
                            BankAccount = r.BankAccount,
                        });
                    }
                });

                // The collections are replaced on the UI thread because this part runs after an
                // await. The first bank is selected so that BankInfo is never left as the empty
                // placeholder when banks exist.
                Execute.OnUIThread(() =>
                {
                    this.BankInfos = new ObservableCollection<BankInfo>(bankInfos);
                    this.BankInfo = this.BankInfos[0];
                });
            }
            else
            {
                LogHelper.LogInfo("未查询到银行信息", "银证转账");
            }
        }

        /// <summary>
        /// 币种信息
        /// </summary>
        void LoadMoneyType()
        {
            // Until a bank is chosen, MoneyTypes keeps its previous contents.
            if (this.BankInfo == null) return;

            this.MoneyTypes = new ObservableCollection<MoneyType>(this._moneyTypeList.Where(p => p.BankNo == this.BankInfo.BankNo));
        }


        void Transfer()
        {
            // Checks run in order, and the first failure stops the transfer and moves focus. No
            // request is sent until all checks pass.
            if (this.BankInfos.Count == 0)
            {
                MessageBox.Warn("请选择银行信息!", "提示");
                LogHelper.LogInfo("请选择银行信息!", "不允许转账");
                FocusedElement = FocusedElement.MoneyType;
                return;
            }
            if (this.OccurBalance == null || this.OccurBalance <= 0)
            {
                MessageBox.Warn("请输入操作数量!", "提示");
                FocusedElement = FocusedElement.OccurBalance;
                return;
            }

            if (this.TransferDirection == '1')
            {
                if (string.IsNullOrEmpty(this.BankPassword))
                {
                    MessageBox.Warn("请输入银行密码!", "提示");
                    FocusedElement = FocusedElement.MoneyType;
                    return;
                }

                // For direction '1', the fund password is required only when SecuUser.NodeType is
                // 客户. Other node types skip that check.
                if (SecuUser.NodeType == NodeType.客户 && string.IsNullOrEmpty(this.FundPassword))
                {
                    MessageBox.Error("请输入资金密码!", "提示");
                    FocusedElement = FocusedElement.BankPassword;
                    return;
                }
            }
            if (this.TransferDirection == '2')
            {
                if (string.IsNullOrEmpty(this.FundPassword))
                {
                    MessageBox.Error("请输入资金密码!", "提示");
                    FocusedElement = FocusedElement.BankPassword;
                    return;
                }
            }

            CmdTransfer();
        }

        /// <summary>
        /// 查询可转余额
        /// </summary>
        async void LoadBalance()
        {
            // Clearing first means a failed or pending query leaves the field blank rather than
            // showing an old figure.
            this.EnableBalance = null;

            // For any direction other than '1', only the fetchable balance is looked up.
            if (this.TransferDirection != '1')
            {
                LoadEnableBalance();
                return;
            }

            if (this.BankInfos.Count == 0)
            {
                MessageBox.Error("请选择银行信息!", "提示");
                LogHelper.LogInfo("请选择银行信息!", "不允许转账");
                FocusedElement = FocusedElement.OccurBalance;
                return;
            }

            // The bank password is checked only when the config flag read in the constructor is
            // on.
            if (this._isBankPasswordEnabled && string.IsNullOrEmpty(this.BankPassword))
            {
                MessageBox.Error("请输入银行密码!", "提示");
                LogHelper.LogInfo("请输入银行密码!", "不允许转账");
                return;
            }

            Reply<SerialNoQryResponse> res = await QuerySerialNo();
            if (res.HasError)
            {
                MessageBox.Error(res.ErrorInfo, "提示");
                return;
            }

            // A serial number of -1 means none came back. The user is told to look in the flow
            // list, and the flow list is refreshed instead of polling.
            if (res.Response.SerialNo == -1)
            {
                MessageBox.Info("未获取到转账流水号，请稍后在转账流水中查询!", "提示");
                LoadSerialNo();
            }
            else
            {
                QueryTransferResult(res.Response.SerialNo);
            }
        }

        /// <summary>
        /// 转账
        /// </summary>
        async void CmdTransfer()
        {
            // Marks the view busy from the confirmation dialog until the request finishes. IsIdle
            // is restored whether or not the user confirms.
            this.IsIdle = false;

            if (MessageBox.Confirm("确定转账" + this.OccurBalance.ToString() + "元吗？", "转账确认") == MessageBoxResult.Yes)
            {
                Reply<BankSecuTransferResponse> res = await SendBankSecuTransfer();
                if (res.HasError)
                {
                    MessageBox.Error(res.ErrorInfo, "提示");
                    FocusedElement = FocusedElement.OccurBalance;
                }
                else
                {
                    // Shows the entrust number when the reply includes one, and otherwise shows a
                    // generic message.
                    MessageBox.Info(!string.IsNullOrEmpty(res.Response.EntrustNo)
                        ? string.Format("转账申请已提交，委托编号：{0}", res.Response.EntrustNo)
                        : "转账申请已提交!", "提示");
                    // Only a successful submit refreshes the transfer flow. On an error, focus
                    // goes back to the amount.
                    LoadSerialNo();
                }
            }

            this.IsIdle = true;
        }

        /// <summary>
        /// 查询转账结果（失败时重试）
        /// </summary>
        async void QueryTransferResult(int serialNo)
        {
            Reply<BankTransferQryResponse> res;
            int count = 0;
            // Retries at once with no delay, for up to six calls in total. If all six fail, the
            // sixth error is shown. If the third call succeeds, count is 3 and the loop stops.
            do
            {
                res = await QueryBankTransfer(serialNo);
                count++;
            }
            while (res.HasError && count < 6);

            if (res.HasError)
            {
                MessageBox.Error(res.ErrorInfo, "提示");
                return;
            }

            // The balance field is updated only when the status is '2'. For any other status the
            // flow is still refreshed.
            if (res.Response.BktransStatus == '2')
            {
                this.EnableBalance = res.Response.OccurBalance;
            }
            LoadSerialNo();
        }

        /// <summary>
        /// 查询转账流水
        /// </summary>
        void LoadSerialNo()
        {
            // The message carries the account type, this plugin's GroupId and the fund account, so
            // a subscriber can match the refresh to the right panel and account.
            EntrustNoMessage msg = new EntrustNoMessage() { AccountType = this.AccountInfo.AccountType };
            msg.GroupId = GroupId;
            msg.FundAccount = this.AccountInfo.Account;

            EventAggregator.GetEvent<PubSubEvent<EntrustNoMessage>>().Publish(msg);
        }

        #region Method

        /// <summary>
        /// 属性初始化
        /// </summary>
        private void Init()
        {
            // Each property gets a new empty instance instead of null. This lets the views and
            // later reads of BankInfo.BankNo and MoneyType.Type work before any data arrives.
            BankInfos = new ObservableCollection<BankInfo>();
            BankInfo = new BankInfo();
            _moneyTypeList = new List<MoneyType>();
            MoneyTypes = new ObservableCollection<MoneyType>();
            MoneyType = new MoneyType();
            OccurBalance = null;
            EnableBalance = null;
        }

        /// <summary>
        /// 清空输入
        /// </summary>
        private void ResetInput()
        {
            // Does not touch the bank or currency selection, so changing direction keeps the
            // chosen bank.
            OccurBalance = null;
            EnableBalance = null;
            BankPassword = string.Empty;
            FundPassword = string.Empty;
        }

        /// <summary>
        /// 初始化资金类型
        /// </summary>
        void LoadMoneyTypeName()
        {
            // Recreated on each OnOpened. Calling Add on an existing dictionary would throw on
            // duplicate keys.
            this._moneyTypeNameDic = new Dictionary<string, string>();
            _moneyTypeNameDic.Add(MoneyTypeEnum.RMB, "人民币");
            _moneyTypeNameDic.Add(MoneyTypeEnum.HKB, "港币");
            _moneyTypeNameDic.Add(MoneyTypeEnum.USD, "美元");
        }

        void InitBankTransferTrade()
        {
            // Finds the menu entry whose FundAccount attribute is "Deposit_Transfer" and uses it
            // for the permission checks below. First throws InvalidOperationException if there is
            // no such entry.
            var job = (from item in Global.MenuConfig[BankTransferNamesName.CommonXML_MoneyType].Items
                            where item.GetAttribute("FundAccount") == "Deposit_Transfer"
                            select item).First();

            List<AccountInfo> accounts = new List<AccountInfo>();
            // Securities, credit and option users are each included only if HasRight allows the
            // menu entry for that user.
            foreach (var p in MultiAccountService.Instance.MultiSecuUsers)
            {
                if (HasRight(job, null, p))
                {
                    accounts.Add(new AccountInfo()
                    {
                        AccountType = UserType.Secu,
                        AccountTypeName = "证券账户",
                        Account = p.FundAccount,
                        AccountName = p.ClientName,
                    });
                }
            }

            foreach (var p in MultiAccountService.Instance.MultiCreUsers)
            {
                if (HasRight(job, null, p))
                {
                    accounts.Add(new AccountInfo()
                    {
                        AccountType = UserType.Credit,
                        AccountTypeName = "信用账户",
                        Account = p.FundAccount,
                        AccountName = p.ClientName,
                    });
                }
            }

            foreach (var p in MultiAccountService.Instance.MultiOptionUsers)
            {
                if (HasRight(job, null, p))
                {
                    accounts.Add(new AccountInfo()
                    {
                        AccountType = UserType.Option,
                        AccountTypeName = "期权账户",
                        Account = p.FundAccount,
                        AccountName = p.ClientName,
                    });
                }
            }

            // The UserType.Futu account is added whenever FutuUser exists, with no HasRight check
            // and no account name.
            if (FutuUser != null)
            {
                accounts.Add(new AccountInfo()
                {
                    AccountType = UserType.Futu,
                    AccountTypeName = "富途账户",
                    Account = FutuUser.FundAccount,
                });
            }

            // Sorts by account type and then by account number, so the default selection is the
            // first account of the lowest type.
            this.AccountInfos = new ObservableCollection<AccountInfo>(accounts.OrderBy(p => p.AccountType).ThenBy(p => p.Account));

            if (this.AccountInfos.Count > 0)
            {
                // Assigning this runs OnAccountInfoChanged, which resolves _user before OnOpened
                // goes on to LoadBankInfo.
                this.AccountInfo = this.AccountInfos[0];
            }
        }

        /// <summary>
        /// 查询可取金额
        /// </summary>
        async void LoadEnableBalance()
        {
            // With no account selected, the balance shows 0 rather than staying null.
            if (this.AccountInfo == null)
            {
                this.EnableBalance = 0d;
                return;
            }

            // The balance comes from the company service for the selected account's user. For a
            // Futu account that is FutuUser.
            User user = this.AccountInfo.AccountType == UserType.Futu ? FutuUser : _user;
            this.EnableBalance = await CompanyService.Instance.GetCompany(user).GetBankTransferFetchBalance(user);
        }

        void OnTransferDirectionChanged()
        {
            ResetInput();

            if (this.TransferDirection == '2')
            {
                LoadEnableBalance();
            }
        }

        void OnAccountInfoChanged()
        {
            // Resolves the user object for the selected account type. For UserType.Futu no lookup
            // happens, because the helpers use FutuUser directly.
            if (this.AccountInfo.AccountType == UserType.Secu)
            {
                _user = MultiAccountService.GetUser(UserType.Secu, this.AccountInfo.Account);
            }
            else if (this.AccountInfo.AccountType == UserType.Credit)
            {
                _user = MultiAccountService.GetUser(UserType.Credit, this.AccountInfo.Account);
            }
            else if (this.AccountInfo.AccountType == UserType.Option)
            {
                _user = MultiAccountService.GetUser(UserType.Option, this.AccountInfo.Account);
            }

            // Passes the new account to the flow plugin so that its query follows the selection.
            this.QueryBankTransferFlow.UpdateParam(this.AccountInfo);

            // For direction '2' the fetchable balance is reloaded here, because it belongs to the
            // newly selected account.
            if (this.TransferDirection == '2')
            {
                LoadEnableBalance();
            }
        }

        /// <summary>
        /// 查询银行信息
        /// </summary>
        async Task<Reply<BankInfoQryResponse>> QueryBankInfo()
        {
            // Chooses the API by account type. Types other than Futu, Option and Credit fall
            // through to the securities branch. The API method names differ between user types, so
            // every branch calls its own method.
            if (this.AccountInfo.AccountType == UserType.Futu)
            {
                BankInfoQryRequest request = new BankInfoQryRequest(FutuUser);
                return await FutuUser.Api.BankInfoQuery(request);
            }

            if (this.AccountInfo.AccountType == UserType.Option)
            {
                // Relies on OnAccountInfoChanged having stored an OptionUser in _user for this
                // account type.
                OptionUser optionUser = _user as OptionUser;
                BankInfoQryRequest request = new BankInfoQryRequest(optionUser);
                return await optionUser.Api.BankInfoQuery(request);
            }

            if (this.AccountInfo.AccountType == UserType.Credit)
            {
                CreUser creUser = _user as CreUser;
                BankInfoQryRequest request = new BankInfoQryRequest(creUser);
                return await creUser.Api.QueryBankInfo(request);
            }

            SecuUser secuUser = _user as SecuUser;
            BankInfoQryRequest secuRequest = new BankInfoQryRequest(secuUser);
            return await secuUser.Api.QueryBankInfo(secuRequest);
        }

        /// <summary>
        /// 查询转账流水号
        /// </summary>
        async Task<Reply<SerialNoQryResponse>> QuerySerialNo()
        {
            // Uses the same dispatch as QueryBankInfo. Only the credit and securities requests
            // include the bank password, in the field named BankPasswork.
            if (this.AccountInfo.AccountType == UserType.Futu)
            {
                SerialNoQryRequest request = new SerialNoQryRequest(FutuUser)
                {
                    BankNo = this.BankInfo.BankNo,
                    MoneyType = this.MoneyType.Type,
                };
                return await FutuUser.Api.SerialNoQuery(request);
            }

            if (this.AccountInfo.AccountType == UserType.Option)
            {
                OptionUser optionUser = _user as OptionUser;
                SerialNoQryRequest request = new SerialNoQryRequest(optionUser)
                {
                    BankNo = this.BankInfo.BankNo,
                    MoneyType = this.MoneyType.Type,
                };
                return await optionUser.Api.SerialNoQuery(request);
            }

            if (this.AccountInfo.AccountType == UserType.Credit)
            {
                CreUser creUser = _user as CreUser;
                SerialNoQryRequest request = new SerialNoQryRequest(creUser)
                {
                    BankNo = this.BankInfo.BankNo,
                    MoneyType = this.MoneyType.Type,
                    BankPasswork = this.BankPassword,
                };
                return await creUser.Api.QuerySerialNo(request);
            }

            SecuUser secuUser = _user as SecuUser;
            SerialNoQryRequest secuRequest = new SerialNoQryRequest(secuUser)
            {
                BankNo = this.BankInfo.BankNo,
                MoneyType = this.MoneyType.Type,
                BankPasswork = this.BankPassword,
            };
            return await secuUser.Api.QuerySerialNo(secuRequest);
        }

        /// <summary>
        /// 按流水号查询转账结果
        /// </summary>
        async Task<Reply<BankTransferQryResponse>> QueryBankTransfer(int serialNo)
        {
            // The serial number is sent as a string in the EntrustNo field. ActionIn is set to 0
            // in every branch.
            string entrustNo = serialNo.ToString();

            if (this.AccountInfo.AccountType == UserType.Futu)
            {
                BankTransferQryRequest request = new BankTransferQryRequest(FutuUser) { EntrustNo = entrustNo, ActionIn = 0 };
                return await FutuUser.Api.BankTransferQuery(request);
            }

            if (this.AccountInfo.AccountType == UserType.Option)
            {
                OptionUser optionUser = _user as OptionUser;
                BankTransferQryRequest request = new BankTransferQryRequest(optionUser) { EntrustNo = entrustNo, ActionIn = 0 };
                return await optionUser.Api.BankTransferQuery(request);
            }

            if (this.AccountInfo.AccountType == UserType.Credit)
            {
                CreUser creUser = _user as CreUser;
                BankTransferQryRequest request = new BankTransferQryRequest(creUser) { EntrustNo = entrustNo, ActionIn = 0 };
                return await creUser.Api.QueryBankTransfer(request);
            }

            SecuUser secuUser = _user as SecuUser;
            BankTransferQryRequest secuRequest = new BankTransferQryRequest(secuUser) { EntrustNo = entrustNo, ActionIn = 0 };
            return await secuUser.Api.QueryBankTransfer(secuRequest);
        }

        /// <summary>
        /// 发送银证转账请求
        /// </summary>
        async Task<Reply<BankSecuTransferResponse>> SendBankSecuTransfer()
        {
            // Each branch copies the same inputs into the request. Only the securities branch
            // below also sends the bank account number.
            if (this.AccountInfo.AccountType == UserType.Futu)
            {
                BankSecuTransferRequest request = new BankSecuTransferRequest(FutuUser)
                {
                    BankPassword = this.BankPassword,
                    FundPassword = this.FundPassword,
                    MoneyType = this.MoneyType.Type,
                    BankNo = this.BankInfo.BankNo,
                    OccurBalance = this.OccurBalance.Value,
                    TransferDirection = this.TransferDirection,
                };
                return await FutuUser.Api.BankSecuTransfer(request);
            }

            if (this.AccountInfo.AccountType == UserType.Option)
            {
                OptionUser optionUser = _user as OptionUser;
                BankSecuTransferRequest request = new BankSecuTransferRequest(optionUser)
                {
                    BankPassword = this.BankPassword,
                    FundPassword = this.FundPassword,
                    MoneyType = this.MoneyType.Type,
                    BankNo = this.BankInfo.BankNo,
                    OccurBalance = this.OccurBalance.Value,
                    TransferDirection = this.TransferDirection,
                };
                return await optionUser.Api.BankSecuTransfer(request);
            }

            if (this.AccountInfo.AccountType == UserType.Credit)
            {
                CreUser creUser = _user as CreUser;
                BankSecuTransferRequest request = new BankSecuTransferRequest(creUser)
                {
                    BankPassword = this.BankPassword,
                    FundPassword = this.FundPassword,
                    MoneyType = this.MoneyType.Type,
                    BankNo = this.BankInfo.BankNo,
                    OccurBalance = this.OccurBalance.Value,
                    TransferDirection = this.TransferDirection,
                };
                return await creUser.Api.BankSecuTransfer(request);
            }

            SecuUser secuUser = _user as SecuUser;
            BankSecuTransferRequest secuRequest = new BankSecuTransferRequest(secuUser)
            {
                BankPassword = this.BankPassword,
                FundPassword = this.FundPassword,
                MoneyType = this.MoneyType.Type,
                BankNo = this.BankInfo.BankNo,
                BankAccount = this.BankInfo.BankAccount,
                OccurBalance = this.OccurBalance.Value,
                TransferDirection = this.TransferDirection,
            };
            return await secuUser.Api.BankSecuTransfer(secuRequest);
        }

        #endregion
    }
}
