/*
 * Lets the user move a cash amount for a selected securities account to or from a fixed exchange
 * type, while showing that account's capital. OnOpened sets the capital panel's title and builds
 * the account list. Picking the first account runs the AccountInfo setter callback, which points
 * QueryStockCapital at that account and refreshes it. AllocateCommand checks the input, sends a
 * CapitalTransferRequest through the user's Api, reports the reply and refreshes the capital again
 * on success.
 */
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using System.Windows.Input;
using System.Windows.Controls;

namespace Bribebex.PTrade.Account.ViewModels
{
    /// <summary>
    /// Each import gets a fresh instance, exported under this name as an IPlugin.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ExchangeTypeAllocateViewModel", typeof(IPlugin))] 
    public class ExchangeTypeAllocateViewModel : Plugin
    {
        #region Property

        /// <summary>
        /// 划转方向
        /// 0:入金
        /// 1:出金
        /// </summary>
        public char TransDirection
        {
            get { return GetValue(() => TransDirection); }
            set { SetValue(() => TransDirection, value); }
        }
        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(()=>ExchangeType); }
            set { SetValue(()=>ExchangeType,value); }
        }
        /// <summary>
        /// 交易账号
        /// </summary>
        public ObservableCollection<AccountInfo> AccountInfos
        {
            get { return GetValue(() => AccountInfos); }
            set { SetValue(() => AccountInfos, value); }
        }
        /// <summary>
        /// 当前账号信息
        /// </summary>
        public AccountInfo AccountInfo
        {
            get { return GetValue(() => AccountInfo); }
            set 
            {
                // The callback passed to SetValue keeps the capital panel in step with the
                // selected account.
                SetValue(() => AccountInfo, value, () =>
                {
                    // CurrAccount must be set before QueryCapital runs, or the refresh would query
                    // the previously selected account.
                    this.QueryStockCapital.CurrAccount = this.AccountInfo;
                    QueryCapital();
                }); 
            }
        }
        /// <summary>
        /// 划转金额
        /// </summary>
        public double? OccurBalance
        {
            get { return GetValue(() => OccurBalance); }
            set { SetValue(() => OccurBalance, value); }
        }
        /// <summary>
        /// 资金查询ViewModel
        /// </summary>
        public QueryClientUFTCapitalViewModel QueryStockCapital
        {
            get { return GetValue(()=>QueryStockCapital); }
            set { SetValue(()=>QueryStockCapital,value); }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// AccountInfos stays empty until OnOpened fills it; direction '0' is the inbound case per
        /// the property's own doc.
        /// </summary>
        public ExchangeTypeAllocateViewModel()
        {
            this.AccountInfos =  new ObservableCollection<AccountInfo>();
            this.QueryStockCapital = new QueryClientUFTCapitalViewModel();
            this.TransDirection = '0';
            this.ExchangeType = "沪港通";
        }
        #endregion

        #region Override Method

        /// <summary>
        /// The param is ignored; an update only refreshes capital for the current account.
        /// </summary>
        public override void UpdateParam(object param)
        {
            QueryCapital();
        }

        public override void OnOpened()
        {
            InitQueryCapitalTitle();
            // Runs after the title is set; selecting the first account inside it triggers the
            // first capital refresh.
            LoadQueryCapitalList();
        }
        #endregion
        #region Command

        /// <summary>
        /// 划转命令
        /// </summary>
        public ICommand AllocateCommand
        {
            get
            {
                // A new DelegateCommand is built on every get of the property.
                return new DelegateCommand(async () =>
                {
                    if (this.AccountInfo == null)
                    {
                        MessageBox.Warn("请选择一个证券账户", "划转");
                        return;
                    }
                    // Null, 0 or a negative amount such as -5 is rejected, and focus moves to the
                    // amount input.
                    if (this.OccurBalance == null || this.OccurBalance <= 0)
                    {
                        MessageBox.Warn("划转金额必须大于0", "划转");
                        this.FocusedElement = FocusedElement.XXGC_WTJE;
                        return;
                    }

                    // Allocate reads AccountInfo and OccurBalance at this moment, after
                    // validation.
                    var reply = await Allocate();
                    if (reply.HasError)
                    {
                        MessageBox.Error(reply.ErrorInfo, "出错");
                    }
                    else
                    {
                        MessageBox.Success("划转申请发送成功！", "划转");
                        // Refreshing after success lets the panel show the capital after the
                        // transfer.
                        QueryCapital();
                    }
                });
            }
        }
        #endregion

        #region Method
        private void InitQueryCapitalTitle()
        {
            this.QueryStockCapital.Title = "总仓位";
        }

        /// <summary>
        /// As async void, callers cannot await the refresh and go on at once.
        /// </summary>
        private async void QueryCapital()
        {
            await this.QueryStockCapital.OnRefresh();
        }

        private void LoadQueryCapitalList()
        {
            //加载所有账户资金信息
            var settingItem = Global.MenuConfig["Setting"].Items.First(m => m.GetAttribute("Key") == "B338BBA2D1ADC6E2");

            var list = new List<AccountInfo>();
            foreach (var user in MultiAccountService.Instance.MultiSecuUsers)
            {
                // Users that fail the right check for the setting item are left out.
                if (this.HasRight(settingItem, null, user))
                {
                    // Only users whose TradeData holds more than one CapitalInfos entry are
                    // listed.
                    if ((user as SecuUser).TradeData.CapitalInfos.Count > 1)
                    {
                        list.Add(new AccountInfo 
                        {
                            AccountType = UserType.Secu,
                            AccountTypeName = "港股账号",

                            Account = user.FundAccount,
                            AccountName = user.ClientName
                        });
                    }
                }
            }
            // The collection is replaced whole, sorted by account type and then by account number.
            this.AccountInfos = new ObservableCollection<AccountInfo>(list.OrderBy(e => e.AccountType).ThenBy(e => e.Account));
            if (this.AccountInfos != null && this.AccountInfos.Count > 0)
            {
                // Assigning here fires the setter callback; with no eligible users nothing is
                // selected and no refresh happens.
                this.AccountInfo = this.AccountInfos[0];
            }
        }
        private async Task<Reply> Allocate()
        {
            // Finds the securities user again by the selected account number.
            var user = MultiAccountService.GetUser(UserType.Secu, this.AccountInfo.Account) as SecuUser;
            
            var req = new CapitalTransferRequest(user);
            // The ?? 0 fallback is not reached through the command, which already requires a
            // positive amount.
            req.OccurBalance = this.OccurBalance ?? 0;
            req.TransDirection = this.TransDirection;
            req.MoneyType = "0";
            req.ExchangeType = this.ExchangeType;

            // The reply goes back to AllocateCommand, which checks HasError.
            var reply = await user.Api.USTExchangeTransfer(req);
            return reply;
        }
        
        #endregion

    }
}
