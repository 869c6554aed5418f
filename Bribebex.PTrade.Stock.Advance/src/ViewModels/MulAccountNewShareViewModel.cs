/*
 * Builds a grid of new-share subscription rows for a group of trading accounts and submits orders
 * for the rows the user ticks. Assigning AccountInfos triggers a refresh. The refresh runs one
 * new-stock query through the view model's own SecuUser and keeps only Sse and Szse stocks. It
 * then crosses that list with each account's purchase quota, so every account whose quota query
 * succeeds gets one row per stock. CurrGroupChanged records the menu id that orders are routed
 * with, swaps in the account list and passes it on to the query plugins the company supplies.
 * Subscribe and BuyOneKey ask for confirmation, then send one entrust per ticked row and show one
 * combined result message.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared means each import creates a fresh instance, so account lists and rows are not
    /// shared between tabs.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("MulAccountNewShareViewModel", typeof(IPlugin))]
	// The multi-account screen (MulAccountViewModel) asks for this tab under 001's Constant.MULACCOUNT_J_NEW_SHARE.
	[Export(Constant.MULACCOUNT_J_NEW_SHARE, typeof(IPlugin))]
	public class MulAccountNewShareViewModel : QueryPlugin
    {
        /// <summary>
        /// Set only by CurrGroupChanged. Order uses it to pick the entrust way and op station, so
        /// it stays 0 until a group has been chosen.
        /// </summary>
        private int _toolMenuId;

        #region 属性

        /// <summary>
        /// Refresh clears and refills these rows. Both order commands read IsChecked from them.
        /// </summary>
        public ObservableCollection<NewShareInfos> NewShareInfos
        {
            get { return GetValue(() => NewShareInfos); }
            set { SetValue(() => NewShareInfos, value); }
        }

        public bool IsAllSelected
        {
	        get { return GetValue(() => IsAllSelected); }
	        set
	        {
		        // After the flag is stored, the callback copies it onto every current row. Ticking
		        // rows one by one never updates this flag.
		        SetValue(() => IsAllSelected, value, () =>
		        {
			        NewShareInfos.ToList().ForEach(a => a.IsChecked = IsAllSelected);
		        });
	        }
        }

	    public List<MulAccountInfo> AccountInfos
	    {
		    get { return GetValue(() => AccountInfos); }
		    set
		    {
			    // Each assignment of a list starts OnRefresh through the setter callback, so
			    // changing the group rebuilds the grid.
			    SetValue(() => AccountInfos, value, async () =>
			    {
				    await OnRefresh();
			    });
			}
	    }

		public MulAccountInfo CurrAccount
		{
			get { return GetValue(() => CurrAccount); }
            set { SetValue(() => CurrAccount, value); }
        }
        
        /// <summary>
        /// QueryNewShareGet, QuerySignNumber and QueryUsableNum are resolved once in the
        /// constructor and handed to the company object in OnOpened and CurrGroupChanged.
        /// </summary>
        public IQueryPlugin QueryNewShareGet
        {
	        get { return GetValue(() => QueryNewShareGet); }
	        set { SetValue(() => QueryNewShareGet, value); }
        }

	    public IQueryPlugin QuerySignNumber
	    {
		    get { return GetValue(() => QuerySignNumber); }
		    set { SetValue(() => QuerySignNumber, value); }
	    }

	    public IQueryPlugin QueryUsableNum
	    {
		    get { return GetValue(() => QueryUsableNum); }
		    set { SetValue(() => QueryUsableNum, value); }
	    }

	    /// <summary>
	    /// Filled in OnOpened from the company's list, so which of the three query plugins appear,
	    /// and in what order, is decided there.
	    /// </summary>
	    public ObservableCollection<IQueryPlugin> Plugins
	    {
		    get { return GetValue(() => Plugins); }
		    set { SetValue(() => Plugins, value); }
	    }

	    public IQueryPlugin Plugin
	    {
		    get { return GetValue(() => Plugin); }
		    // Selecting a plugin refreshes it at once, so switching tabs always shows fresh data.
		    set { SetValue(() => Plugin, value, () => { Plugin.OnRefresh(); }); }
	    }

        /// <summary>
        /// Read from settings only in the constructor and not reread by this class.
        /// </summary>
        public bool IsEnableOneKeyNewStock
        {
            get { return GetValue(() => IsEnableOneKeyNewStock); }
            set { SetValue(() => IsEnableOneKeyNewStock, value); }
        }
        #endregion

        #region 构造

        /// <summary>
        /// The plugins are looked up by their view model type names. The `as` cast yields null if
        /// the resolved part does not implement IQueryPlugin.
        /// </summary>
        public MulAccountNewShareViewModel()
        {
            NewShareInfos = new ObservableCollection<NewShareInfos>();
            Plugins = new ObservableCollection<IQueryPlugin>();
            QueryUsableNum =  IoC.Get<IPlugin>(nameof(MulAccountPurchaseQuotaViewModel)) as IQueryPlugin;
            QueryNewShareGet = IoC.Get<IPlugin>(nameof(MulAccountShareGetQueryViewModel)) as IQueryPlugin;
            QuerySignNumber = IoC.Get<IPlugin>(nameof(MulAccountSignNumberViewModel)) as IQueryPlugin;
            IsEnableOneKeyNewStock = SettingService.Read<bool>(Constant.DEFAULT_CONFIG_IS_ENABLE_ONEKEY_NEWSTOCK);
        }

        /// <summary>
        /// The titles are set on all three plugins, even on any that the company leaves out of the
        /// list.
        /// </summary>
        public override void OnOpened()
        {
            var company = Core.CompanyService.Instance.GetCompany(SecuUser);
            var plugins = company.GetMulAccountNewStockQueryPlugins(QueryUsableNum, QuerySignNumber, QueryNewShareGet);
            Plugins = new ObservableCollection<IQueryPlugin>(plugins);
            QueryUsableNum.Title = "账户新股申购额度";
            QuerySignNumber.Title = "账户新股中签申购额度";
            QueryNewShareGet.Title = "账户可申购的新股";

        }

        #endregion

        /// <summary>
        /// The grid is cleared first so rows from a previous group vanish. Example: two accounts
        /// and three stocks, two Sse and one Szse. If account A's quota has only an Sse entry, its
        /// two Sse rows carry computed amounts and its Szse row falls back to zeros, giving 3 rows.
        /// Account B adds 3 more, for 6 in total.
        /// </summary>
        protected override async Task Refresh()
        {
	        NewShareInfos.Clear();
	        if (AccountInfos.Count == 0)
	        {
		        NewShareInfos = new ObservableCollection<NewShareInfos>();
		        return;
		    }

	        // The stock list is queried once for the whole group, not per account. On error the
	        // grid stays empty, because it was already cleared.
	        var reply = await QueryNewShareReply();
	        if (reply.HasError)
	        {
		        LogHelper.LogError(reply.ErrorInfo);
		        return;
	        }

	        var stocks = reply.Result.Where(r => r.ExchangeType == ExchangeType.Sse || r.ExchangeType == ExchangeType.Szse).ToList();

	        foreach (var accountInfo in AccountInfos)
	        {
		        var purchaseReply = await QueryPurchaseQuotaRes(accountInfo.SecuUser);
		        if (!purchaseReply.HasError)
		        {
			        // Only the first quota record per exchange is kept, so each stock matches at
			        // most one entry and gets exactly one row for this account.
			        var purchaseQuota = purchaseReply.Result
				        .GroupBy(e => e.ExchangeType).Select(e => e.First()).ToList();
			        // With no stocks, nothing is added, though the quota was still queried.
			        if (stocks.Count > 0)
			        {
				        foreach (var stock in stocks)
				        {
					        NewShareInfos info = null;

					        // 结果显示资金账号通过股票对应的交易所类型进行拼接显示
					        foreach (var p in purchaseQuota)
					        {
						        // Subscribe and usable amounts come from company-specific rules
						        // applied to the stock and the matching quota entry.
						        if (p.ExchangeType == stock.ExchangeType)
						        {
							        info = new NewShareInfos
							        {
								        ExchangeType = stock.ExchangeType,
								        StockCode = stock.StockCode,
								        StockName = stock.StockName,
								        PublishPrice = stock.LastPrice,
								        SubscribeAmount = CompanyService.Instance.GetCompany(SecuUser)
									        .GetNewStockSubscribeAmount(stock, p),
								        AmountMax = stock.HighAmount,
								        UseableAmount = CompanyService.Instance.GetCompany(SecuUser)
									        .GetNewStockUseableAmount(stock, p),
								        StockAccount = p.StockAccount,
								        FundAccount = p.FundAccount
							        };
							        // The quota record has no stock account here, so the first
							        // stock account in the account's trade data for that exchange
							        // is used instead. The value is null if there is none.
							        if (string.IsNullOrEmpty(info.StockAccount))
							        {
								        info.StockAccount = accountInfo.SecuUser.TradeData.StockAccountInfos
									        ?.Where(e => e.ExchangeType == info.ExchangeType)?.FirstOrDefault()?.StockAccount;
							        }

							        NewShareInfos.Add(info);
						        }
					        }
					        // No quota entry exists for the stock's exchange, yet the stock still
					        // gets a row for this account. That row has zero amounts and the
					        // account's own fund account.
					        if (info == null)
					        {
						        info = new NewShareInfos
						        {
							        ExchangeType = stock.ExchangeType,
							        StockCode = stock.StockCode,
							        StockName = stock.StockName,
							        PublishPrice = stock.LastPrice,
							        SubscribeAmount = 0,
							        UseableAmount = 0,
							        AmountMax = stock.HighAmount,
							        StockAccount = accountInfo.SecuUser.TradeData.StockAccountInfos
								        ?.Where(e => e.ExchangeType == stock.ExchangeType)?.FirstOrDefault()?.StockAccount,
							        FundAccount = accountInfo.SecuUser.FundAccount,
						        };
						        NewShareInfos.Add(info);
					        }
				        }
			        }
		        }
		        else
		        {
			        // An account whose quota query fails contributes no rows. Other accounts are
			        // still processed.
			        LogHelper.LogError($"账户查询可购新股出错：{purchaseReply.ErrorInfo}");
		        }
	        }
        }
        /// <summary>
        /// 账户查询新股
        /// </summary>
        private async Task<Reply<NewStockQryResponse>> QueryNewShareReply()
        {
	        return await QueryNewShareRes();
        }

	    /// <summary>
	    /// 根据各账户及其资金账号查询注册的交易所
	    /// </summary>
	    private async Task<Reply<PurchaseQuotaQryResponse>> QueryPurchaseQuotaReply()
	    {
		    var purchaseQuotaQryReply = new Reply<PurchaseQuotaQryResponse>();
		    foreach (var accountInfo in AccountInfos)
		    {
			    var reply = await QueryPurchaseQuotaRes(accountInfo.SecuUser);
			    if (!reply.HasError)
			    {
				    purchaseQuotaQryReply.Result.AddRange(reply.Result);
			    }
			    else
			    {
					LogHelper.LogError($"账户查询可购新股出错：{reply.ErrorInfo}");
			    }
			}

		    return purchaseQuotaQryReply;
	    }


	    #region orders

	    /// <summary>
	    /// 批量申购新股
	    /// </summary>
	    public ICommand Subscribe
	    {
		    get
		    {
			    // Every read of the property builds a new command object.
			    return new AsyncCommand(async () =>
			    {
				    if (NewShareInfos == null)
				    {
					    MessageBox.Warn("请先查询新股", "提示");
					    return;
				    }

				    // The ticked rows and the group's accounts are copied once, so the loop below is
				    // not affected by a group switch or grid change while an order is pending.
				    var checkedInfos = NewShareInfos.Where(e => e.IsChecked).ToList();
				    // Rows are matched against this captured list, not against AccountInfos as it
				    // may later be set.
				    var accountInfos = AccountInfos;
				    if (checkedInfos == null || checkedInfos.Count() == 0)
				    {
					    MessageBox.Warn("请先查询新股", "提示");
					    return;
				    }

				    if (MessageBox.Confirm($"你确定要批量申购新股吗?", "确认") == MessageBoxResult.Yes)
				    {
					    var resultMsg = "";

					    foreach (var checkedItem in checkedInfos)
					    {
						    // Each ticked row's FundAccount must equal some account's
						    // SecuUser.FundAccount. The first match is used; with no match,
						    // FirstOrDefault returns null and reading SecuUser throws.
						    var user = accountInfos.Where(e => e.SecuUser.FundAccount == checkedItem.FundAccount).ToList().FirstOrDefault()
							    .SecuUser;
						    // Orders are sent one at a time. A failure is recorded and the loop
						    // moves on to the next row.
						    var reply = await Order(checkedItem, user);
						    if (reply.HasError)
						    {
							    resultMsg += $"股票代码{checkedItem.StockCode}申购失败：{reply.ErrorInfo};\r";
							    continue;
						    }
						    else
						    {
							    resultMsg += $"股票代码{checkedItem.StockCode}申购委托已提交;\r";
						    }


					    }

					    // One message reports every row's outcome after all orders have been sent.
					    MessageBox.Info(resultMsg, UiR.Query);
				    }
			    });
		    }
	    }

	    public ICommand BuyOneKey
	    {
		    get
		    {
			    // Follows the same flow as Subscribe; only the confirmation prompt differs.
			    return new AsyncCommand(async () =>
			    {
				    if (NewShareInfos == null)
				    {
					    MessageBox.Warn("请先查询新股", "提示");
					    return;
				    }

				    var checkedInfos = NewShareInfos.Where(e => e.IsChecked).ToList();
				    var accountInfos = AccountInfos;
				    if (checkedInfos == null || checkedInfos.Count() == 0)
				    {
					    MessageBox.Warn("请先查询新股", "提示");
					    return;
				    }

				    if (MessageBox.Confirm($"该功能仅申购普通新股！\r你确定要批量申购新股吗?", "确认") == MessageBoxResult.Yes)
				    {
					    var resultMsg = "";

					    foreach (var checkedItem in checkedInfos)
					    {
						    var user = accountInfos.Where(e => e.SecuUser.FundAccount == checkedItem.FundAccount).ToList().FirstOrDefault()
							    .SecuUser;
						    var reply = await Order(checkedItem, user);
						    if (reply.HasError)
						    {
							    resultMsg += $"股票代码{checkedItem.StockCode}申购失败：{reply.ErrorInfo};\r";
							    continue;
						    }
						    else
						    {
							    resultMsg += $"股票代码{checkedItem.StockCode}申购委托已提交;\r";
						    }


					    }

					    MessageBox.Info(resultMsg, UiR.Query);
				    }
			    });
		    }
	    }

        #endregion

        #region Data Query


	    public void CurrGroupChanged(List<MulAccountInfo> groupInfo,int toolMenuId)
	    {
		    // The menu id is stored before the accounts are assigned, so later orders use this
		    // group's routing.
		    _toolMenuId = toolMenuId;
		    AccountInfos = groupInfo;
		    // The company is asked again for its plugin list. Each plugin of one of the three
		    // known types receives the group, and plugins of any other type are left untouched.
		    var plugins = CompanyService.Instance.GetCompany(SecuUser)
			    .GetMulAccountNewStockQueryPlugins(QueryUsableNum, QuerySignNumber, QueryNewShareGet);
		    foreach (var plugin in plugins)
		    {
			    if (plugin is MulAccountPurchaseQuotaViewModel)
			    {
				    ((MulAccountPurchaseQuotaViewModel)plugin).AccountInfos = groupInfo;
			    }
			    else if (plugin is MulAccountShareGetQueryViewModel)
			    {
				    ((MulAccountShareGetQueryViewModel)plugin).AccountInfos = groupInfo;
			    }
			    else if (plugin is MulAccountSignNumberViewModel)
			    {
				    ((MulAccountSignNumberViewModel)plugin).AccountInfos = groupInfo;
			    }
		    }
	    }

		/// <summary>
		/// 查询新股
		/// </summary>
		private async Task<Reply<NewStockQryResponse>> QueryNewShareRes()
        {
            // The request is built from the view model's own SecuUser, whichever accounts are in
            // the group.
            NewStockQryRequest req = new NewStockQryRequest(SecuUser);
            return await SecuUser.Api.QueryNewStock(req);
        }

        private async Task<Reply<PurchaseQuotaQryResponse>> QueryPurchaseQuotaRes(SecuUser user)
        {
            // Each account queries its quota with its own user and API.
            PurchaseQuotaQryRequest purchaseQuotaQryRequest = new PurchaseQuotaQryRequest(user);
            return await user.Api.QueryPurchaseQuota(purchaseQuotaQryRequest);
        }

        /// <summary>
        /// 新股申购
        /// </summary>
        private async Task<Reply<EntrustResponse>> Order(NewShareInfos NewStockItem, SecuUser user)
        {
            // The entrust takes the amount from the row's SubscribeAmount and the price from
            // PublishPrice, which is the stock's LastPrice. Entrust way and op station come from
            // the stored menu id and the account.
            EntrustRequest request =
                new EntrustRequest(user)
                {
                    OpEntrustWay =
                        TradeHelper.GetMenuEntrustWay(_toolMenuId, user),
                    ExchangeType = NewStockItem.ExchangeType,
                    StockCode = NewStockItem.StockCode,
                    EntrustAmount = NewStockItem.SubscribeAmount,
                    EntrustPrice = NewStockItem.PublishPrice,
                    EntrustBs = '1',
                    EntrustProp = "0",
                    PtEntrustSrc = TradeMenuId,
                    OpStation = TradeHelper.GetOpStationWithEntrustExtra(_toolMenuId, user)
                };
            return await user.Api.Entrust(request);
        }
        #endregion
    }
}
