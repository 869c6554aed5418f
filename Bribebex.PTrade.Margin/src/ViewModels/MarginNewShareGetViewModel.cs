/*
 * Loads the new shares and new bonds that can be subscribed into two observable collections, and
 * lets the user subscribe to one row or to all eligible rows at once. OnOpened subscribes to
 * InitDataMessage, sets RegisteFlag and calls OnRefresh, and every later InitDataMessage calls
 * OnRefresh again. OnRefresh clears IsIdle, reloads shares and then bonds, and sets IsIdle back,
 * which is what CanRefresh reports to RefreshCommand. Share rows merge a new-stock query made
 * through SecuUser with a margin purchase-quota query made through CreUser. Both subscribe paths
 * pass the rows through StarMarketConfirmValid and then send each one through EntrustNewStock,
 * which reads RegisteFlag, so OnOpened must have run before any subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Margin.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// NonShared makes the composition container build a separate instance for each import, so each
    /// opened panel keeps its own collections and flags.
    /// </summary>
    [Export("MarginNewShareGetViewModel", typeof (IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarginNewShareGetViewModel : MarginEntrustPanel
    {
        /// <summary>
        /// 可申购新股
        /// </summary>
        public ObservableCollection<MarginNewShareInfos> NewShareInfos
        {
            get { return GetValue(() => NewShareInfos); }
            set { SetValue(() => NewShareInfos, value); }
        }

        /// <summary>
        /// 可申购新债
        /// </summary>
        public ObservableCollection<MarginNewShareInfos> NewBondInfos
        {
            get { return GetValue(() => NewBondInfos); }
            set { SetValue(() => NewBondInfos, value); }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public bool IsAllSelected
        {
            get { return GetValue(() => IsAllSelected); }
            // The callback given to SetValue copies the new value into IsChecked of every row
            // currently in NewShareInfos; rows in NewBondInfos are not touched.
            set { SetValue(() => IsAllSelected, value, () => { NewShareInfos.ToList().ForEach(s => s.IsChecked = IsAllSelected); }); }
        }

        /// <summary>
        /// 一键新股开关
        /// </summary>
        public bool IsEnableOneKeyNewStock
        {
            get { return GetValue(() => IsEnableOneKeyNewStock); }
            set { SetValue(() => IsEnableOneKeyNewStock, value); }
        }

        /// <summary>
        /// 是否支持新债
        /// </summary>
        public bool IsSupportNewBond
        {
            get { return GetValue(() => IsSupportNewBond); }
            set { SetValue(() => IsSupportNewBond, value); }
        }

        /// <summary>
        /// Both collections start empty so bindings and the IsAllSelected callback have a
        /// collection before the first load replaces them.
        /// </summary>
        public MarginNewShareGetViewModel()
        {
            NewShareInfos = new ObservableCollection<MarginNewShareInfos>();
            NewBondInfos = new ObservableCollection<MarginNewShareInfos>();
            // Read once here from the "EnableOneKeyNewStock" setting; OnRefresh does not read it
            // again.
            IsEnableOneKeyNewStock = SettingService.Read<bool>("EnableOneKeyNewStock");
            IsSupportNewBond = CompanyService.Instance.GetCompany(SecuUser).IsSupportNewBond();
        }

        /// <summary>
        /// async void, so the panel does not wait for the first refresh to finish.
        /// </summary>
        public override async void OnOpened()
        {
            // Handled on the UI thread because OnRefresh replaces the bound collections and adds
            // rows to them.
            SubscribeMessage<InitDataMessage>(data => OnInitDataMessage(data), null, ThreadOption.UIThread);
            // The boolean setting becomes the char '1' or '0' that EntrustNewStock sends as
            // RegisteSureFlag.
            RegisteFlag = SettingService.Read<bool>("RegisteFlag") ? '1' : '0';
            await OnRefresh();
        }

        /// <summary>
        /// 认购
        /// </summary>
        public ICommand Subscribe
        {
            // Each get builds a new command; the parameter is the row to subscribe, and it may be
            // null.
            get { return new AsyncCommand<MarginNewShareInfos>(OnSubscribe); }
        }

        /// <summary>
        /// 一键新股
        /// </summary>
        public ICommand BuyOneKey
        {
            // The string parameter chooses the list: "新股" selects the share rows, and any other
            // value selects the bond rows.
            get { return new AsyncCommand<string>(OnBuyOneKey); }
        }

        public ICommand RefreshCommand
        {
            // Enabled only while CanRefresh sees IsIdle, so a refresh cannot start while another
            // is still loading.
            get { return new AsyncCommand(OnRefresh, CanRefresh); }
        }

        /// <summary>
        /// For "新股", only share rows with SubscribeAmount &gt; 0 are kept; for example, share
        /// amounts of 1000, 0 and 500 give two orders. Bond rows are all taken with no amount
        /// filter.
        /// </summary>
        private async Task OnBuyOneKey(string type)
        {
            List<MarginNewShareInfos> shares = new List<MarginNewShareInfos>();
            if (type == "新股")
            {
                shares = NewShareInfos.Where(i => i.SubscribeAmount > 0).ToList();
            }
            else
            {
                shares = NewBondInfos.ToList();
            }
            if (shares.Count() == 0)
                MessageBox.Info("没有有效的新股新债可申购！", "提示");
            else
            {
                // Every chosen row is checked in one call; if it returns false, the whole batch
                // stops before the confirmation is shown.
                if (!NewShareSubscribeHelper.StarMarketConfirmValid(shares.Select(item => new NewStockQryResponse
                {
                    StockCode = item.StockCode,
                    ExchangeType = item.ExchangeType,
                    StkcodeCtrlStr = item.StkcodeCtrlStr,
                }).ToList()))
                    return;
                // The confirmation appears only when NeedConfirmEntrust is set; otherwise orders
                // go out at once.
                if (NeedConfirmEntrust && MessageBox.Confirm("您确认申购所有有效的新股新债吗？", "确认") != MessageBoxResult.Yes)
                    return;
                string msg = string.Empty;
                // Orders are awaited one at a time, and a failed order does not stop the rest. The
                // result lines are collected and shown in a single message at the end.
                foreach (var share in shares)
                {
                    var response = await EntrustNewStock(share);
                    if (response.HasError)
                        msg += string.Format("证券代码:{0} {1} 申购失败!\n", share.StockCode, response.ErrorInfo);
                    else
                        msg += string.Format("证券代码:{0} 申购成功!\n", share.StockCode);
                }
                MessageBox.Info(msg, "提示");
            }
        }

        /// <summary>
        /// Unlike OnBuyOneKey, this always asks for confirmation, whatever NeedConfirmEntrust says.
        /// It does not check SubscribeAmount, so a row with zero is still sent.
        /// </summary>
        private async Task OnSubscribe(MarginNewShareInfos newShareInfo)
        {
            if (newShareInfo == null)
            {
                MessageBox.Warn("请选择新股", "警告");
                return;
            }
            if (!NewShareSubscribeHelper.StarMarketConfirmValid(new List<NewStockQryResponse>()
                        {
                            new NewStockQryResponse()
                            {
                                StockCode = newShareInfo.StockCode,
                                ExchangeType = newShareInfo.ExchangeType,
                                StkcodeCtrlStr = newShareInfo.StkcodeCtrlStr,
                            }
                        }))
                return;
            if (MessageBox.Confirm("您确定要申购新股吗", "确认") == MessageBoxResult.Yes)
            {
                string msg = "";
                var response = await EntrustNewStock(newShareInfo);
                if (response.HasError)
                    msg += "证券代码:" + newShareInfo.StockCode + " " + response.ErrorInfo + "失败!";
                else
                    msg += "证券代码:" + newShareInfo.StockCode + "申购成功!";
                MessageBox.Info(msg, "提示");
            }
        }

        /// <summary>
        /// Shares are loaded first and then bonds, one after the other. IsIdle stays false for both
        /// loads.
        /// </summary>
        public async Task OnRefresh()
        {
            IsIdle = false;
            await LoadNewShares();
            await LoadNewBonds();
            IsIdle = true;
        }

        private async Task LoadNewShares()
        {
            // A new collection instance is assigned, not cleared, so the property setter runs. If
            // the query fails, the list stays empty.
            NewShareInfos=new ObservableCollection<MarginNewShareInfos>();
            Reply<NewStockQryResponse> newShareResponse = await QueryNewStock("");
            if (newShareResponse.HasError)
            {
                LogHelper.LogError(newShareResponse.ErrorInfo);
                return;
            }
            Reply<PurchaseQuotaQryResponse> quotaResponse = await QueryPurchaseQuota();
            // Grouping by ExchangeType keeps only the first quota record for each exchange type,
            // so each new stock can match at most one quota.
            List<PurchaseQuotaQryResponse> purchaseQuotas = quotaResponse.Result.GroupBy(e => e.ExchangeType).Select(e => e.First()).ToList();

            // Only stocks whose ExchangeType is "1" or "0" become rows; stocks with any other
            // exchange type are dropped.
            if (newShareResponse.Result.Any(r => r.ExchangeType == "1" || r.ExchangeType == "0"))
            {
                foreach (var newShareInfo in newShareResponse.Result.Where(r => r.ExchangeType == "1" || r.ExchangeType == "0"))
                {
                    MarginNewShareInfos info = null;
                    // The amounts come from company-specific calculations on the stock together
                    // with the matching quota record, both looked up through CreUser.
                    foreach (var e in purchaseQuotas)
                    {
                        if (e.ExchangeType == newShareInfo.ExchangeType)
                        {
                            info = new MarginNewShareInfos
                            {
                                ExchangeType = newShareInfo.ExchangeType,
                                StockCode = newShareInfo.StockCode,
                                StockName = newShareInfo.StockName,
                                PublishPrice = newShareInfo.LastPrice,
                                SubscribeAmount = CompanyService.Instance.GetCompany(CreUser).GetNewStockSubscribeAmount(newShareInfo, e),
                                AmountMax = newShareInfo.HighAmount,
                                UseableAmount = CompanyService.Instance.GetCompany(CreUser).GetNewStockUseableAmount(newShareInfo, e),
                                StkcodeCtrlStr = newShareInfo.StkcodeCtrlStr,
                            };
                            NewShareInfos.Add(info);
                        }
                    }
                    // If no quota record has this exchange type, the stock is still listed, but
                    // with both amounts at zero, so the "新股" one-key path skips it.
                    if (info == null)
                    {
                        info = new MarginNewShareInfos
                        {
                            ExchangeType = newShareInfo.ExchangeType,
                            StockCode = newShareInfo.StockCode,
                            StockName = newShareInfo.StockName,
                            PublishPrice = newShareInfo.LastPrice,
                            SubscribeAmount = 0,
                            AmountMax = newShareInfo.HighAmount,
                            UseableAmount = 0,
                            StkcodeCtrlStr = newShareInfo.StkcodeCtrlStr,
                        };
                        NewShareInfos.Add(info);
                    }
                }
            }
        }

        private async Task LoadNewBonds()
        {
            NewBondInfos = new ObservableCollection<MarginNewShareInfos>();
            // The bond list comes from the company helper for SecuUser with SubStockType "bond",
            // not from QueryNewStock.
            var newBondReply = await CompanyService.Instance.GetCompany(SecuUser).QueryNewBond(new NewStockQryRequest(SecuUser)
            {
                SubStockType = "bond",
            });
            if (newBondReply.HasError)
            {
                UcfContext.LogError(newBondReply.ErrorInfo);
                return;
            }
            // Every returned bond is kept, whatever its exchange type. SubscribeAmount is set to
            // HighAmount, the same value as AmountMax, and UseableAmount is left unset.
            foreach (var newBondInfo in newBondReply.Result)
            {
                MarginNewShareInfos info = new MarginNewShareInfos
                {
                    ExchangeType = newBondInfo.ExchangeType,
                    StockCode = newBondInfo.StockCode,
                    StockName = newBondInfo.StockName,
                    PublishPrice = newBondInfo.LastPrice,
                    SubscribeAmount = newBondInfo.HighAmount,
                    AmountMax = newBondInfo.HighAmount,
                    StkcodeCtrlStr = newBondInfo.StkcodeCtrlStr,
                };
                NewBondInfos.Add(info);
            }
        }

        /// <summary>
        /// The new-stock query goes through SecuUser.Api, while the quota query and the orders go
        /// through CreUser.Api.
        /// </summary>
        private async Task<Reply<NewStockQryResponse>> QueryNewStock(string subStockType)
        {
            NewStockQryRequest request = new NewStockQryRequest(SecuUser)
            {
                SubStockType = subStockType,
            };
            // LoadNewShares passes an empty SubStockType here.
            return await SecuUser.Api.QueryNewStock(request);
        }

        private async Task<Reply<PurchaseQuotaQryResponse>> QueryPurchaseQuota()
        {
            PurchaseQuotaQryRequest request = new PurchaseQuotaQryRequest(CreUser);
            return await CreUser.Api.QueryMarginPurchaseQuota(request);
        }

        /// <summary>
        /// The order quantity is the row's SubscribeAmount, and the price is PublishPrice, which
        /// holds the LastPrice returned by the query. The side, property and type codes are fixed
        /// for every subscription.
        /// </summary>
        private async Task<Reply<EntrustResponse>> EntrustNewStock(MarginNewShareInfos NewStockItem)
        {
            var request = new MarginEntrustRequest(CreUser)
            {
                ExchangeType = NewStockItem.ExchangeType,
                StockCode = NewStockItem.StockCode,
                EntrustAmount = NewStockItem.SubscribeAmount,
                EntrustPrice = NewStockItem.PublishPrice,
                EntrustBs = '1',
                EntrustProp = "0",
                EntrustType = '9',
                AssetProp = CreUser.AssetProp,
                RegisteSureFlag = RegisteFlag,
                CompactId = CompactId,
                PtEntrustSrc = TradeMenuId,
            };
            return await CreUser.Api.MarginEntrust(request);
        }

        /// <summary>
        /// The message content is ignored; any InitDataMessage triggers a full reload.
        /// </summary>
        private async void OnInitDataMessage(InitDataMessage message)
        {
            await OnRefresh();
        }

        private bool CanRefresh()
        {
            return IsIdle;
        }
    }
}
