/*
 * Filters imported basket component entrusts and drills into their fills and algorithm scheme
 * records. OnQuery filters the in-memory basketImportEntrustBag by quote number, fund account and
 * stock code into BasketComponentInfos. OnDealQuery resolves the account for a chosen row through
 * CurrentUser, keeps it in the user field, and copies that entrust's fills from the account's
 * local deal dictionary. OnAlgoEntrustQuery and OnAlgoDealQuery reuse that stored user to call the
 * trade API, so they return early until a deal query has stored a SecuUser. Four IsShow flags
 * decide which detail panel is visible, and each query sets at least its own flag.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public class BasketAutoImportQueryViewModel : Plugin
    {

        /// <summary>
        /// Creates the bag and the deal and scheme collections, so the detail lists can be cleared
        /// or rebound without null checks. BasketComponentInfos is not created here and stays null
        /// until the first OnQuery.
        /// </summary>
        public BasketAutoImportQueryViewModel()
        {
            this.basketImportEntrustBag = new ConcurrentBag<BasketImportEntrustInfo>();
            this.BasketImportDealInfos = new ObservableCollection<BasketImportDealInfo>();
            this.SchemeDetailInfos = new ObservableCollection<QuerySchemeInsInfoResponse>();
            this.SchemeEntrustInfos = new ObservableCollection<QueryAlgoEntrustResponse>();
            this.SchemeDealInfos = new ObservableCollection<QueryAlgoDealResponse>();
        }

        /// <summary>
        /// Account from the latest OnDealQuery whose CurrentUser lookup returned non-null. The two
        /// algo queries read it, so they depend on a deal query having run first. A failed lookup
        /// leaves the previous value in place.
        /// </summary>
        private User user;
        /// <summary>
        /// Backing field for IsWindowShow. That property reads and writes it directly, unlike the
        /// other properties, which go through GetValue/SetValue.
        /// </summary>
        private bool isWindowShow=false;



        /// <summary>
        /// The flag is set after the base open logic has run.
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            this.IsWindowShow = true;
        }

        /// <summary>
        /// The flag is cleared before base.OnClosed runs, so it is already false during the base
        /// close logic.
        /// </summary>
        public override void OnClosed()
        {
            this.IsWindowShow = false;
            base.OnClosed();
        }

       

        #region Properties

        public bool IsWindowShow
        {
            get
            {
                return isWindowShow;
            }
            set
            {
                isWindowShow = value;
            }
        }

        /// <summary>
        /// The only source OnQuery filters. A ConcurrentBag can be added to from other threads
        /// while a query enumerates it; the enumeration reads a snapshot, so items added during a
        /// query show up only in the next one.
        /// </summary>
        public ConcurrentBag<BasketImportEntrustInfo> basketImportEntrustBag
        {
            get; set;
        }

        /// <summary>
        /// Matched against BasketImportEntrustInfo.QuoteNo in OnQuery; empty or null means no
        /// filter on this field.
        /// </summary>
        public string QuoteNo
        {
            get
            {
                return GetValue((() => QuoteNo));
            }
            set
            {
                SetValue((() => QuoteNo), value);
            }
        }

        /// <summary>
        /// 客户号
        /// </summary>
        public string FundAccount
        {
            get
            {
                return GetValue(() => FundAccount);
            }
            set
            {
                SetValue((() => FundAccount), value);
            }
        }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            get
            {
                return GetValue((() => StockCode));
            }
            set
            {
                SetValue((() => StockCode), value);
            }
        }

        /// <summary>
        /// 篮子成分股导入记录
        /// </summary>
        public ObservableCollection<BasketImportEntrustInfo> BasketComponentInfos
        {
            get
            {
                return GetValue((() => BasketComponentInfos));
            }
            set
            {
                SetValue((() => BasketComponentInfos), value);
            }
        }

        /// <summary>
        /// 篮子成分股成交记录
        /// </summary>
        public ObservableCollection<BasketImportDealInfo> BasketImportDealInfos
        {
            get
            {
                return GetValue((() => BasketImportDealInfos));
            }
            set
            {
                SetValue((() => BasketImportDealInfos), value);
            }
        }

        /// <summary>
        /// True only while the component fill panel is shown. Each drill-down that turns on one
        /// panel turns this one off, except the two algo queries, which set only their own flag.
        /// </summary>
        public bool IsShowBasketImportDeal
        {
            get
            {
                return GetValue((() => IsShowBasketImportDeal));
            }
            set
            {
                SetValue((() => IsShowBasketImportDeal), value);
            }
        }
        /// <summary>
        /// 方案明细信息
        /// </summary>
        public ObservableCollection<QuerySchemeInsInfoResponse> SchemeDetailInfos
        {
            get
            {
                return GetValue((() => SchemeDetailInfos));
            }
            set
            {
                SetValue((() => SchemeDetailInfos), value);
            }
        }

        public bool IsShowSchemeDetailInfo
        {
            get
            {
                return GetValue((() => IsShowSchemeDetailInfo));
            }
            set
            {
                SetValue((() => IsShowSchemeDetailInfo), value);
            }
        }

        /// <summary>
        /// 方案委托信息
        /// </summary>
        public ObservableCollection<QueryAlgoEntrustResponse> SchemeEntrustInfos
        {
            get
            {
                return GetValue((() => SchemeEntrustInfos));
            }
            set
            {
                SetValue((() => SchemeEntrustInfos), value);
            }
        }

        public bool IsShowSchemeEntrustInfo
        {
            get
            {
                return GetValue((() => IsShowSchemeEntrustInfo));
            }
            set
            {
                SetValue((() => IsShowSchemeEntrustInfo), value);
            }
        }

        public ObservableCollection<QueryAlgoDealResponse> SchemeDealInfos
        {
            get
            {
                return GetValue((() => SchemeDealInfos));
            }
            set
            {
                SetValue((() => SchemeDealInfos), value);
            }
        }

        public bool IsShowSchemeDealInfo
        {
            get
            {
                return GetValue((() => IsShowSchemeDealInfo));
            }
            set
            {
                SetValue((() => IsShowSchemeDealInfo), value);
            }
        }

        #endregion

        #region Command
        /// <summary>
        /// These are expression-bodied properties, so each read builds a new command object; none
        /// of them is cached.
        /// </summary>
        public ICommand QueryCommand => new DelegateCommand(OnQuery);

        public ICommand DealQueryCommand => new DelegateCommand<BasketImportEntrustInfo>(OnDealQuery);

        /// <summary>
        /// Both algo commands take the scheme detail row and run the async handler, which returns
        /// early when no SecuUser is stored in the user field.
        /// </summary>
        public ICommand AlgoEntrustQueryCommand => new AsyncCommand<QuerySchemeInsInfoResponse>(OnAlgoEntrustQuery);

        public ICommand AlgoDealQueryCommand => new AsyncCommand<QuerySchemeInsInfoResponse>(OnAlgoDealQuery);
        #endregion

        #region Method

        public void OnQuery()
        {
            // Joining the three inputs gives an empty string only when all three are null or
            // empty. For example, QuoteNo "", FundAccount null and StockCode "600000" give
            // "600000", so the query runs with only the stock code filter. A whitespace-only value
            // still passes this check and is matched literally.
            if (string.IsNullOrEmpty($"{this.QuoteNo}{this.FundAccount}{this.StockCode}"))
            {
                MessageBox.Info("请输入一个过滤条件", "提示");
                return;
            }
            // Each clause below passes when its input is empty, so only the fields the user filled
            // in narrow the result. StockCode is compared with ComponentCode, not with a field
            // named StockCode.
            List< BasketImportEntrustInfo> updateList = new List<BasketImportEntrustInfo>();
            //过滤
            updateList = (from b in this.basketImportEntrustBag
                          where
                          (string.IsNullOrEmpty(this.QuoteNo) || b.QuoteNo == this.QuoteNo)
                          &&
                          (string.IsNullOrEmpty(this.StockCode) || b.ComponentCode == this.StockCode)
                          &&
                          (string.IsNullOrEmpty(this.FundAccount) || b.FundAccount == this.FundAccount)
                          select b).ToList();

            // A new collection is bound rather than the old one being refilled, so the view gets
            // one property change for the whole result.
            this.BasketComponentInfos = new ObservableCollection<BasketImportEntrustInfo>(updateList);
            //清空明细面板
            this.IsShowBasketImportDeal = false;
            // A new filter result hides every detail panel, because the panels may still show rows
            // of an entrust that is no longer in the list.
            this.IsShowSchemeDealInfo = false;
            this.IsShowSchemeDetailInfo = false;
            this.IsShowSchemeEntrustInfo = false;
        }

        /// <summary>
        /// 双击成分股信息查看成交明细
        /// </summary>
        /// <param name="info"></param>
        public void OnDealQuery(BasketImportEntrustInfo info)
        {
            // Old fills are cleared before the account lookup, so if the lookup fails or the
            // entrust kind matches no case, the list is left empty and the panel flags keep their
            // previous values.
            this.BasketImportDealInfos.Clear();
            // This local shadows the user field. The next assignment copies it into the field only
            // when the lookup succeeded.
            User user = CurrentUser(info);
            if (user != null)
            {
                this.user = user;
                // The entrust kind picks the account type: plain securities, credit or options. If
                // the resolved user is not of the matching type, the "as" cast gives null and
                // nothing is queried. Kinds not listed here, such as the swap range, fall through
                // with no query.
                switch (info.EntrustBs)
                {
                    case EntrustBsEnum.SecuBuy:
                    case EntrustBsEnum.SecuSell:
                    case EntrustBsEnum.HKBuyLimit:
                    case EntrustBsEnum.HKSellLimit:
                    case EntrustBsEnum.HKBuyPrice:
                    case EntrustBsEnum.HKSellPrice:
                    case EntrustBsEnum.ImpawnIn:
                    case EntrustBsEnum.ImpawnOut:
                        SecuUser secu = user as SecuUser;
                        if (secu != null)
                        {
                            QuerySecuDeals(info, secu);
                        }
                        break;
                    // Credit kinds need a CreUser. CurrentUser gives one only through the
                    // asset-client branch with AssetProp '7', or through MultiAccountService.
                    case EntrustBsEnum.CrdCollBuy:
                    case EntrustBsEnum.CrdCollSell:
                    case EntrustBsEnum.CrdCollSub:
                    case EntrustBsEnum.CrdCollRet:
                    case EntrustBsEnum.CrdFinaBuy:
                    case EntrustBsEnum.CrdSecuSell:
                    case EntrustBsEnum.CrdCouVou:
                    case EntrustBsEnum.CrdCouPay:
                    case EntrustBsEnum.CrdFinaBuyS:
                    case EntrustBsEnum.CrdSecuSellS:
                    case EntrustBsEnum.CrdCouVouS:
                    case EntrustBsEnum.CrdCouPayS:
                        CreUser cre = user as CreUser;
                        if (cre != null)
                        {
                            QueryCreditDeals(info, cre);
                        }
                        break;
                    // Option kinds need an OptionUser. In the shown code only
                    // MultiAccountService.GetUser can return one.
                    case EntrustBsEnum.OptBuyO:
                    case EntrustBsEnum.OptBuyC:
                    case EntrustBsEnum.OptSellO:
                    case EntrustBsEnum.OptSellC:
                    case EntrustBsEnum.OptCovO:
                    case EntrustBsEnum.OptCovC:
                    case EntrustBsEnum.OptExer:
                    case EntrustBsEnum.OptCovLock:
                    case EntrustBsEnum.OptCovUnLock:
                        OptionUser ptu = user as OptionUser;
                        if (ptu != null)
                        {
                            QueryOptionDeals(info, ptu);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// 双击成分股信息查看方案委托信息
        /// </summary>
        /// <param name="info"></param>
        public async Task OnAlgoEntrustQuery(QuerySchemeInsInfoResponse info)
        {
            // Uses the user field, not an account taken from info. With no prior successful deal
            // query, or with a credit, option or swap user stored, the method returns without
            // touching the panels.
            if (!(user is SecuUser))
            {
                return;
            }
            // The scheme row's MarketNo is sent as the exchange type, together with the row's
            // SchemeCode.
            QueryAlgoEntrustRequest request = new QueryAlgoEntrustRequest(user)
            {
                ExchangeType=info.MarketNo,
                SchemeCode=info.SchemeCode
            };

            var SchemeEntrustInfoResult = await (user as SecuUser).Api.QueryAlgoEntrusts(request);
            if (!SchemeEntrustInfoResult.HasError)
            {
                // On error an empty collection is bound, so entrusts from an earlier scheme are
                // not left on screen.
                this.SchemeEntrustInfos = new ObservableCollection<QueryAlgoEntrustResponse>(SchemeEntrustInfoResult.Result);
            }
            else
            {
                this.SchemeEntrustInfos = new ObservableCollection<QueryAlgoEntrustResponse>();
            }
            // The panel is shown even when the call failed, then showing an empty list. The other
            // three flags are not changed here.
            this.IsShowSchemeEntrustInfo = true;
        }


        public async Task OnAlgoDealQuery(QuerySchemeInsInfoResponse info)
        {
            // Same guard as OnAlgoEntrustQuery: the stored user must be a SecuUser from an earlier
            // OnDealQuery.
            if (!(user is SecuUser))
            {
                return;
            }
            QueryAlgoDealRequest request = new QueryAlgoDealRequest(user)
            {
                ExchangeType = info.MarketNo,
                SchemeCode = info.SchemeCode
            };
            // The request is built like the entrust request, with MarketNo as exchange type and
            // the scheme code from the row.
            var schemeDealInfoResult = await (user as SecuUser).Api.QueryAlgoDeals(request);
            if (!schemeDealInfoResult.HasError)
            {
                // On error an empty collection is bound, as in the entrust query, so old scheme
                // fills are not left on screen.
                this.SchemeDealInfos = new ObservableCollection<QueryAlgoDealResponse>(schemeDealInfoResult.Result);
            }
            else
            {
                this.SchemeDealInfos = new ObservableCollection<QueryAlgoDealResponse>();
            }
            // As in the entrust query, only this panel's flag is set; the other panels keep their
            // state.
            this.IsShowSchemeDealInfo = true;
        }
        #endregion

        #region PrivateMethod
        /// <summary>
        /// 普通账户成交明细
        /// </summary>
        /// <param name="info"></param>
        /// <param name="secu"></param>
        private void QuerySecuDeals(BasketImportEntrustInfo info, SecuUser secu)
        {
            // Matches fills by both trade date and entrust number, because an entrust number alone
            // can repeat across dates. ToList takes a copy before the loop adds to
            // BasketImportDealInfos. This mapping is repeated in QueryCreditDeals and
            // QueryOptionDeals, so a change to the copied fields has to be made in all three.
            secu.TradeData.DealDictionary.Values.Where(e => e.InitDate == info.EntrustDate && e.EntrustNo == info.EntrustNo)
                                .ToList().ForEach(e =>
                                {
                                    BasketImportDealInfo temp = new BasketImportDealInfo()
                                    {
                                        FundAccount = e.FundAccount,
                                        EntrustNo = e.EntrustNo,
                                        BusinessAmount = e.BusinessAmount,
                                        BusinessBalance = e.BusinessBalance,
                                        BusinessId = e.BusinessId,
                                        BusinessPrice = e.BusinessPrice,
                                        BusinessTime = e.BusinessTime,
                                        EntrustBS = e.EntrustBS,
                                        StockCode = e.StockCode
                                    };
                                    this.BasketImportDealInfos.Add(temp);
                                });
            // Showing the component fills hides the three scheme panels, so only one detail view
            // is visible.
            this.IsShowBasketImportDeal = true;
            this.IsShowSchemeDealInfo = false;
            this.IsShowSchemeDetailInfo = false;
            this.IsShowSchemeEntrustInfo = false;
        }

        /// <summary>
        /// 信用账户成交明细
        /// </summary>
        /// <param name="info"></param>
        /// <param name="cre"></param>
        private void QueryCreditDeals(BasketImportEntrustInfo info, CreUser cre)
        {
            // Same date-and-entrust-number match as QuerySecuDeals, read from the credit account's
            // local deal dictionary.
            cre.TradeData.DealDictionary.Values.Where(e => e.InitDate == info.EntrustDate && e.EntrustNo == info.EntrustNo)
                                .ToList().ForEach(e =>
                                {
                                    BasketImportDealInfo temp = new BasketImportDealInfo()
                                    {
                                        FundAccount = e.FundAccount,
                                        EntrustNo = e.EntrustNo,
                                        BusinessAmount = e.BusinessAmount,
                                        BusinessBalance = e.BusinessBalance,
                                        BusinessId = e.BusinessId,
                                        BusinessPrice = e.BusinessPrice,
                                        BusinessTime = e.BusinessTime,
                                        EntrustBS = e.EntrustBS,
                                        StockCode = e.StockCode
                                    };
                                    this.BasketImportDealInfos.Add(temp);
                                });
            this.IsShowBasketImportDeal = true;
            this.IsShowSchemeDealInfo = false;
            this.IsShowSchemeDetailInfo = false;
            this.IsShowSchemeEntrustInfo = false;
        }

        /// <summary>
        /// 期权账户成交明细
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ptu"></param>
        private void QueryOptionDeals(BasketImportEntrustInfo info, OptionUser ptu)
        {
            // Same match again, read from the option account's deal dictionary.
            ptu.TradeData.DealDictionary.Values.Where(e => e.InitDate == info.EntrustDate && e.EntrustNo == info.EntrustNo)
                                .ToList().ForEach(e =>
                                {
                                    BasketImportDealInfo temp = new BasketImportDealInfo()
                                    {
                                        FundAccount = e.FundAccount,
                                        EntrustNo = e.EntrustNo,
                                        BusinessAmount = e.BusinessAmount,
                                        BusinessBalance = e.BusinessBalance,
                                        BusinessId = e.BusinessId,
                                        BusinessPrice = e.BusinessPrice,
                                        BusinessTime = e.BusinessTime,
                                        EntrustBS = e.EntrustBS,
                                        StockCode = e.StockCode
                                    };
                                    this.BasketImportDealInfos.Add(temp);
                                });
            // Shown even when no fill matched, in which case the panel shows an empty list.
            this.IsShowBasketImportDeal = true;
            this.IsShowSchemeDealInfo = false;
            this.IsShowSchemeDetailInfo = false;
            this.IsShowSchemeEntrustInfo = false;
        }

        /// <summary>
        /// 触发异步查方案
        /// </summary>
        /// <param name="info"></param>
        /// <param name="secu"></param>
        private async void Invok(BasketImportEntrustInfo info, SecuUser secu)
        {
            //方案明细信息
            var schemeInsInfoResult = await this.QuerySchemeInsInfos(info, secu);
            // Loads the scheme instances for an entrust's AlgorithmId. As an async void method,
            // any exception from the await surfaces outside any caller's task. On error
            // SchemeDetailInfos is not replaced, so the panel shown below keeps whatever it held
            // before.
            if (!schemeInsInfoResult.HasError)
            {
                this.SchemeDetailInfos = new ObservableCollection<QuerySchemeInsInfoResponse>(schemeInsInfoResult.Result);
            }
            // The scheme detail panel is shown whether or not the call failed, and the fill and
            // scheme entrust/deal panels are hidden.
            this.IsShowSchemeDetailInfo = true;

            //清空委托成交面板
            this.IsShowBasketImportDeal = false;
            this.IsShowSchemeDealInfo = false;
            this.IsShowSchemeEntrustInfo = false;
        }

        /// <summary>
        /// 获取账户信息
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        private User CurrentUser(BasketImportEntrustInfo b)
        {
            // Returns null when no account can be resolved, and OnDealQuery then skips the query.
            User user = null;
            // Asset-client nodes are checked first, so on such a node even swap-range entrusts are
            // resolved through the asset info list, not through SwapUser.
            if (this.SecuUser.NodeType== NodeType.ASSETCLIENT)
            {
                // The fund account is looked up as an AccountCode in the securities account's
                // asset list first, then in the credit account's list.
                var amAssetInfo = this.SecuUser.TradeData.AmAssetInfos.FirstOrDefault(e => e.AccountCode == b.FundAccount);
                if (amAssetInfo == null)
                {
                    amAssetInfo = this.CreUser.TradeData.AmAssetInfos.FirstOrDefault(e => e.AccountCode == b.FundAccount);
                }
                if (amAssetInfo != null)
                {
                    // Only AssetProp '0' maps to SecuUser and '7' to CreUser. Any other value
                    // leaves user null, even when the asset info was found.
                    if (amAssetInfo.AssetProp == '0')
                    {
                        user = this.SecuUser;
                    }
                    else if (amAssetInfo.AssetProp == '7')
                    {
                        user = this.CreUser;
                    }
                }
            }
            else if (IsSwapStockAmAccount(b))
            {
                // When SwapUser is null, user stays null, so swap entrusts show no fills.
                if(this.SwapUser!=null)
                user = this.SwapUser;
            }
            else
            {
                // Every other entrust is resolved by its own user type and fund account through
                // the multi-account service.
                user = MultiAccountService.GetUser(b.UserType, b.FundAccount);
            }
            return user;
        }

        /// <summary>
        /// 创建await查询方案结果
        /// </summary>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        private Task<Reply<QuerySchemeInsInfoResponse>> QuerySchemeInsInfos(BasketImportEntrustInfo b, SecuUser c)
        {
            // Convert.ToInt64 runs before the request is made, so an AlgorithmId it cannot turn
            // into a long throws instead of sending a request.
            QuerySchemeInsInfoRequest request = new QuerySchemeInsInfoRequest(c)
            {
                ExchangeType = b.ExchangeType,
                SchemeCode = Convert.ToInt64(b.AlgorithmId)
            };
            // The task is returned without awaiting, so the caller's await sees the reply or its
            // exception.
            return c.Api.QuerySchemeInsInfos(request);
        }


        private bool IsSwapStockAmAccount(BasketImportEntrustInfo b)
        {
            // An inclusive range test on the enum's underlying values. It only stays correct while
            // every swap kind is declared between SwapAmOpen and SwapAmEscape, and no other kind
            // is declared between them.
            if(b.EntrustBs>= EntrustBsEnum.SwapAmOpen && b.EntrustBs <= EntrustBsEnum.SwapAmEscape)
            {
                return true;
            }
            return false;
        }

        #endregion




    }



}
