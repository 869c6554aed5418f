/*
 * Lists the shares, bonds and three-board issues a client can subscribe to, and sends subscription
 * or inquiry orders for them, one at a time or in bulk. A refresh fills four observable lists in a
 * fixed order. It runs when the panel's options are set up and again when an InitDataMessage
 * arrives. The Shanghai/Shenzhen and bond orders go through the inherited panel: each command
 * first copies the chosen row into the shared entrust properties (exchange, code, name, amount,
 * price, star-market flag), then calls the base Entrust. Three-board orders are built straight
 * from the row and sent through the three-board API, and each command ends with one message box
 * listing the per-code outcome.
 */
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Models;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 新股申购
    /// </summary>
    [Export("NewShareSubscribeViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewShareSubscribeViewModel : StockEntrustPanel
    {
        /// <summary>
        /// 科创板存托凭证代码
        /// </summary>
        private string StarMarketConfirmStockCodes;

        /// <summary>
        /// 当前可申购的沪深新股
        /// </summary>
        public ObservableCollection<NewShareInfo> NewShareInfos
        {
            get { return GetValue(() => NewShareInfos); }
            set { SetValue(() => NewShareInfos, value); }
        }

        /// <summary>
        /// 当前标的证券可申购的新债
        /// </summary>
        public ObservableCollection<NewShareInfo> NewBondInfos
        {
            get { return GetValue(() => NewBondInfos); }
            set { SetValue(() => NewBondInfos, value); }
        }

        /// <summary>
        /// 当前标的证券可申购的三板新股
        /// </summary>
        public ObservableCollection<NewShareInfo> NewThirdShareInfos
        {
            get { return GetValue(() => NewThirdShareInfos); }
            set { SetValue(() => NewThirdShareInfos, value); }
        }

        /// <summary>
        /// 当前标的证券可询价的三板新股
        /// </summary>
        public ObservableCollection<NewShareInfo> NewInquireThirdShareInfos
        {
            get { return GetValue(() => NewInquireThirdShareInfos); }
            set { SetValue(() => NewInquireThirdShareInfos, value); }
        }

        /// <summary>
        /// 是否有科创板存托凭证
        /// </summary>
        public Boolean IsExistStarMarketBond
        {
            get { return GetValue(() => IsExistStarMarketBond); }
            set { SetValue(() => IsExistStarMarketBond, value); }
        }

        /// <summary>
        /// 是否支持三板申购
        /// </summary>
        public Boolean IsSupportBZ
        {
            get { return GetValue(() => IsSupportBZ); }
            set { SetValue(() => IsSupportBZ, value); }
        }

        /// <summary>
        /// 是否支持三板询价
        /// </summary>
        public Boolean IsSupportBZInquire
        {
            get { return GetValue(() => IsSupportBZInquire); }
            set { SetValue(() => IsSupportBZInquire, value); }
        }

        /// <summary>
        /// 是否启用一键新股申购
        /// </summary>
        public Boolean IsEnableOneKeyNewStock
        {
            get { return GetValue(() => IsEnableOneKeyNewStock); }
            set { SetValue(() => IsEnableOneKeyNewStock, value); }
        }

        /// <summary>
        /// 是否支持新债申购
        /// </summary>
        public Boolean IsSupportNewBond
        {
            get { return GetValue(() => IsSupportNewBond); }
            set { SetValue(() => IsSupportNewBond, value); }
        }

        public NewShareSubscribeViewModel()
        {
            // Only the first character of the stored channel setting counts, and only "Y" turns
            // three-board subscription on; the node-type and config checks below can still switch
            // it off.
            IsSupportBZ = SettingService.Read<string>(Combination.BZ_CHANNC).Substring(0, 1) == "Y";
            if (SecuUser.NodeType != NodeType.业务单元 && SecuUser.NodeType != NodeType.营业组 && SecuUser.NodeType != NodeType.统仓统管)
            {
                IsSupportBZ = false;
            }

            //现货自营只能传统交易查询
            if (ConfigHelper.Read("IsWltNewThirdInquiry", false))
            {
                IsSupportBZ = false;
            }

            // This copy must come after every IsSupportBZ adjustment above, so inquiry is never on
            // when subscription is off; the unified-position node type then also loses inquiry.
            IsSupportBZInquire = IsSupportBZ;

            if (SecuUser.NodeType == NodeType.统仓统管)
            {
                IsSupportBZInquire = false;
            }

            // The lists are created empty here so bindings and the one-key commands have a
            // collection before the first refresh replaces them.
            NewShareInfos = new ObservableCollection<NewShareInfo>();
            NewBondInfos = new ObservableCollection<NewShareInfo>();
            NewThirdShareInfos = new ObservableCollection<NewShareInfo>();
            NewInquireThirdShareInfos = new ObservableCollection<NewShareInfo>();

            IsEnableOneKeyNewStock = SettingService.Read<bool>(Combination.OneKeyNewStock);

            // Bond support comes from the company object picked for this user, the same
            // per-company object that later computes quotas and runs the share and bond queries.
            IsSupportNewBond = CompanyService.Instance.GetCompany(SecuUser).IsSupportNewBond();
        }

        /// <summary>
        /// 一键买入指令
        /// </summary>
        public ICommand BuyOneKey
        {
            // A new command object is built on each read of the property, bound to the string
            // parameter that BuyOneKeyExe uses to pick shares or bonds.
            get { return new AsyncCommand<string>(BuyOneKeyExe); }
        }

        /// <summary>
        /// 一键买入
        /// </summary>
        private async Task BuyOneKeyExe(string type)
        {
            var stockInfos = new List<NewShareInfo>();

            // For shares, only rows with a positive subscribe amount go in, so rows built with no
            // matching quota (amount 0) are skipped; for any other type every bond row is taken,
            // with its amount as set by InitNewBondInfos.
            if (type == UIConstant.NewStock)
            {
                stockInfos = NewShareInfos.Where(i => i.SubscribeAmount > 0)
                    .ToList();
            }
            else
            {
                stockInfos = NewBondInfos.ToList();
            }

            if (stockInfos.Count() == 0)
            {
                MessageBox.Info("无可申购的证券,请检查", "提示");
                return;
            }

            // The selected rows are mapped to query-response objects only to pass code, exchange
            // and control string to the star-market check; a false result aborts the whole batch
            // before any order is sent.
            if (
                NewShareSubscribeHelper.StarMarketConfirmValid(
                    stockInfos.Select(
                        i => new NewStockQryResponse
                        {
                            StockCode = i.StockCode,
                            ExchangeType = i.ExchangeType,
                            StkcodeCtrlStr = i.StkcodeCtrlStr
                        }).ToList()) == false)
            {
                return;
            }

            var body = "";
            if (type == UIConstant.NewStock)
            {
                body = "确认一键申购所有新债吗?";
            }
            else
            {
                // The risk-disclosure wording lists the comma-joined star-market codes gathered by
                // InitNewBondInfos, so it reflects the last refresh, not the current selection.
                if (this.IsExistStarMarketBond)
                {
                    body = "确认一键申购所有新债吗? 请确认：是否已阅读并同意签署了与证券【" + StarMarketConfirmStockCodes +
                   "】相关的风险揭示书";
                }
                else
                {
                    body = "确认一键申购所有新债吗?";
                }
            }

            // The dialog appears only when the panel needs confirmation, and anything but Yes
            // cancels every order in the batch.
            if (NeedConfirmEntrust && MessageBox.Confirm(body, "确认") != MessageBoxResult.Yes) return;

            
            var messages = string.Empty;
            // Orders go out one after another, each awaited; a failed reply adds a line and the
            // loop goes on, so one message box lists each code's result, e.g. two rows give two
            // lines.
            foreach (var stock in stockInfos)
            {
                // These shared panel properties are overwritten for each stock just before the
                // parameterless Entrust call, so after the loop they hold the last stock's values.
                ExchangeType = stock.ExchangeType;
                StockCode = stock.StockCode;
                StockName = stock.StockName;
                EntrustAmount = stock.SubscribeAmount;
                EntrustPrice = stock.PublishPrice;
                IsStarMarketBond = IsValidStarMarketBond(stock);

                var reply = await Entrust();
                if (reply.HasError)
                {
                    messages += $"证券[{stock.StockCode}]申购失败,原因[{reply.ErrorInfo}]\n";
                }
                else
                {
                    messages += $"证券[{stock.StockCode}]申购成功\n";
                }
            }
            MessageBox.Info(messages, "提示");
        }

        #region 沪深新股申购business

        /// <summary>
        /// 新股申购
        /// </summary>
        public ICommand Subscribe
        {
            get { return new AsyncCommand<NewShareInfo>(SubscribeExe); }
        }

        /// <summary>
        /// 新股申购
        /// </summary>
        private async Task SubscribeExe(NewShareInfo newShareInfo)
        {
            // A null row, for example when no grid row is bound, ends the command without any
            // message.
            if (newShareInfo == null)
            {
                return;
            }

            // The same star-market check as the one-key path, here with a one-item list.
            if (
                NewShareSubscribeHelper.StarMarketConfirmValid(new List<NewStockQryResponse>
            {
                new NewStockQryResponse
                {
                    StockCode = newShareInfo.StockCode,
                    ExchangeType = newShareInfo.ExchangeType,
                    StkcodeCtrlStr = newShareInfo.StkcodeCtrlStr
                }
            }) == false)
            {
                return;
            }

            // Copying the row into the shared properties comes before CheckInput and
            // ConfirmEntrust, so both see this stock's amount and price.
            ExchangeType = newShareInfo.ExchangeType;
            StockCode = newShareInfo.StockCode;
            StockName = newShareInfo.StockName;
            EntrustAmount = newShareInfo.SubscribeAmount;
            EntrustPrice = newShareInfo.PublishPrice;
            IsStarMarketBond = IsValidStarMarketBond(newShareInfo);

            // A row whose subscribe amount is 0, such as one built without a quota, stops here
            // with the amount error.
            if (CheckInput() == false) return;

            if (NeedConfirmEntrust && ConfirmEntrust() == false) return;
            
            var messages = string.Empty;
            var reply = await Entrust();
            if (reply.HasError)
            {
                messages += $"证券[{newShareInfo.StockCode}]申购失败,原因[{reply.ErrorInfo}]\n";
            }
            else
            {
                messages += $"证券[{newShareInfo.StockCode}]申购成功\n";
            }
            MessageBox.Info(messages, "提示");
        }
        #endregion
       
        #region 三板新股申购Business
        /// <summary>
        /// 一键买入指令
        /// </summary>
        public ICommand ThirdBuyOneKeyCommand
        {
            get { return new AsyncCommand(ThirdBuyOneKeyExe); }
        }

        /// <summary>
        /// 三板一键申购
        /// </summary>
        private async Task ThirdBuyOneKeyExe()
        {
            // Takes a snapshot of every three-board row; each order uses the row's own
            // SubscribeAmount and PublishPrice, and this path runs no input check or confirmation.
            var stockInfos = NewThirdShareInfos.ToList();
            if (stockInfos.Count() == 0)
            {
                MessageBox.Info("无可申购的证券,请检查", "提示");
                return;
            }

            var messages = string.Empty;
            foreach (var stock in stockInfos)
            {
                // This overload builds its request from the row plus the panel's EntrustProp and
                // EntrustBS, and does not touch the shared stock properties.
                var response = await Entrust(stock);

                if (response.HasError)
                {
                    messages += $"证券[{stock.StockCode}]申购失败,原因[{response.ErrorInfo}]\n";
                }
                else
                {
                    messages += $"证券[{stock.StockCode}]申购成功\n";
                }
            }

            MessageBox.Info(messages, "提示");
        }

        /// <summary>
        /// 申购指令
        /// </summary>
        public ICommand ThirdSubscribeCommand
        {
            get { return new AsyncCommand<NewShareInfo>(ThirdSubscribeExe); }
        }

        /// <summary>
        /// 三板新股申购
        /// </summary>
        private async Task ThirdSubscribeExe(NewShareInfo newShareInfo)
        {
            if (newShareInfo == null)
            {
                return;
            }

            // The shared properties are set only so CheckInput and ConfirmEntrust can validate and
            // show this order; the request itself is built from the row by the Entrust overload.
            ExchangeType = newShareInfo.ExchangeType;
            StockCode = newShareInfo.StockCode;
            StockName = newShareInfo.StockName;
            EntrustAmount = newShareInfo.SubscribeAmount;
            EntrustPrice = newShareInfo.PublishPrice;
            IsStarMarketBond = IsValidStarMarketBond(newShareInfo);

            if (CheckInput() == false) return;

            if (NeedConfirmEntrust && ConfirmEntrust() == false) return;

            var message = string.Empty;

            var response = await Entrust(newShareInfo);

            if (response.HasError)
            {
                message += $"证券[{newShareInfo.StockCode}]申购失败,原因[{response.ErrorInfo}]\n";
            }
            else
            {
                message += $"证券[{newShareInfo.StockCode}]申购成功\n";
            }

            MessageBox.Info(message, "提示");
        }
        #endregion

        #region 三板新股询价Business


        /// <summary>
        /// 三板询价
        /// </summary>
        public ICommand ThirdInquiryCommand
        {
            get { return new AsyncCommand<NewShareInfo>(ThirdInquiryCommandExe); }
        }

        /// <summary>
        /// 三板询价
        /// </summary>
        private async Task ThirdInquiryCommandExe(NewShareInfo newShareInfo)
        {
            if (newShareInfo == null)
            {
                return;
            }

            // Inquiry uses the row's inquiry amount and price rather than its subscribe values, so
            // CheckInput rejects a zero inquiry amount.
            ExchangeType = newShareInfo.ExchangeType;
            StockCode = newShareInfo.StockCode;
            StockName = newShareInfo.StockName;
            EntrustAmount = newShareInfo.InquiryAmount;
            EntrustPrice = newShareInfo.InquiryPrice;

            if (CheckInput() == false) return;

            if (NeedConfirmEntrust && ConfirmEntrust() == false) return;

            var message = string.Empty;

            //询价认购
            var response = await ThirdEntrust(newShareInfo);
            if (response.HasError)
            {
                message += $"证券[{newShareInfo.StockCode}]申购失败,原因[{response.ErrorInfo}]\n";
            }
            else
            {
                message += $"证券[{newShareInfo.StockCode}]申购成功\n";
            }

            MessageBox.Info(message, "提示");
        }
        #endregion

        #region override methods
        /// <summary>
        /// 处理快捷键
        /// </summary>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            // The one-millisecond delay only gives the method an awaited step; returning false
            // reports that no shortcut was handled here.
            await Task.Delay(1);
            return false;
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public async Task OnRefresh()
        {
            // IsIdle is cleared for the whole refresh; RefreshCommand's can-execute reads it, so
            // the refresh button stays disabled until the four lists have reloaded.
            IsIdle = false;
            await OnNewShareRefresh();
            IsIdle = true;
        }

        /// <summary>
        /// 刷新指令
        /// </summary>
        public ICommand RefreshCommand
        {
            // The can-execute delegate reads IsIdle, which OnRefresh toggles.
            get { return new AsyncCommand(OnRefresh, () => IsIdle); }
        }

        /// <summary>
        /// Declared async void as an override, so the refresh it starts is not awaited by the
        /// caller.
        /// </summary>
        protected override async void InitialOptions()
        {
            await OnRefresh();
        }

        /// <summary>
        /// 初始化属性
        /// </summary>
        protected override void InitialValues()
        {
            // The proportion and buy/sell code set here are the values the three-board Entrust
            // overload copies into each request.
            EntrustProp = Constant.PURCHASE_ENTRUST_PROP;
            EntrustBS = '1';
        }

        /// <summary>
        /// NeedLimitPrice and NeedLimitAmount return fixed false values to the base panel.
        /// </summary>
        protected override bool NeedLimitPrice
        {
            get { return false; }
        }

        protected override bool NeedLimitAmount
        {
            get { return false; }
        }

        protected override bool NeedClearCode
        {
            get { return true; }
        }

        /// <summary>
        /// Only an amount of exactly zero is rejected; any other amount, and any price, passes.
        /// </summary>
        protected override bool CheckInput()
        {
            if (EntrustAmount == 0)
            {
                MessageBox.Info(ERROR_ENTRUST_AMOUNT, "提示");
                return false;
            }

            return true;
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            // The handler is marshalled to the UI thread, which matters because the refresh it
            // starts replaces bound collections.
            this.SubscribeMessage<InitDataMessage>(OnInitializedCompleted, null, ThreadOption.UIThread);
        }
        #endregion

        #region 初始化

        /// <summary>
        /// 初始化沪深新股列表
        /// </summary>
        protected async Task InitNewShareInfos()
        {
            // The list is replaced up front, so a failed query below leaves an empty list rather
            // than stale rows.
            NewShareInfos = new ObservableCollection<NewShareInfo>();

            // Quota is queried before the share list; if either query fails the error is logged
            // and the method returns with no rows.
            var purchaseQuotaResponse = await QueryPurchaseQuota();
            if (purchaseQuotaResponse.HasError)
            {
                UcfContext.LogError(purchaseQuotaResponse.ErrorInfo);
                return;
            }

            // Keeps only the first quota record per exchange type, so each exchange has at most
            // one quota.
            var purchaseQuotas =
                purchaseQuotaResponse.Result.GroupBy(e => e.ExchangeType).Select(e => e.First()).ToList();

            var newShareResponse = await NewStockQuery("");
            if (newShareResponse.HasError)
            {
                UcfContext.LogError(newShareResponse.ErrorInfo);
                return;
            }

            // Only Shanghai and Shenzhen issues are listed; other exchange types in the reply are
            // ignored.
            if (newShareResponse.Result.Any(r => r.ExchangeType == Constant.SH_EXCHANGE_TYPE || r.ExchangeType == Constant.SZ_EXCHANGE_TYPE))
            {
                foreach (var item in newShareResponse.Result.Where(r => r.ExchangeType == Constant.SH_EXCHANGE_TYPE || r.ExchangeType == Constant.SZ_EXCHANGE_TYPE))
                {
                    NewShareInfo newShareInfo = null;
                    // Because quotas were grouped by exchange, this loop runs at most once per
                    // issue, giving one row with the company-computed subscribe and usable
                    // amounts.
                    foreach (
                        var purchase in
                            purchaseQuotas.Where(purchase => purchase.ExchangeType == item.ExchangeType))
                    {
                        newShareInfo = new NewShareInfo
                        {
                            ExchangeType = item.ExchangeType,
                            StockCode = item.StockCode,
                            StockName = item.StockName,
                            PublishPrice = item.LastPrice,
                            SubscribeAmount =
                                CompanyService.Instance.GetCompany(SecuUser)
                                    .GetNewStockSubscribeAmount(item, purchase),
                            AmountMax = item.HighAmount,
                            UseableAmount =
                                CompanyService.Instance.GetCompany(SecuUser)
                                    .GetNewStockUseableAmount(item, purchase),
                            StkcodeCtrlStr = item.StkcodeCtrlStr
                        };
                        NewShareInfos.Add(newShareInfo);
                    }
                    //没有查询到可用标记
                    if (newShareInfo == null)
                    {
                        newShareInfo = new NewShareInfo
                        {
                            ExchangeType = item.ExchangeType,
                            StockCode = item.StockCode,
                            StockName = item.StockName,
                            PublishPrice = item.LastPrice,
                            SubscribeAmount = 0,
                            AmountMax = item.HighAmount,
                            UseableAmount = 0,
                            StkcodeCtrlStr = item.StkcodeCtrlStr
                        };
                        NewShareInfos.Add(newShareInfo);
                    }

                }
            }
        }

        /// <summary>
        /// 初始化新债列表
        /// </summary>
        protected async Task InitNewBondInfos()
        {
            // The list, the joined code string and the flag are all reset before querying, so a
            // failed query leaves no star-market codes and the flag false.
            NewBondInfos = new ObservableCollection<NewShareInfo>();
            this.StarMarketConfirmStockCodes = String.Empty;
            this.IsExistStarMarketBond = false;

            var response =
                await
                 CompanyService.Instance
                    .GetCompany(SecuUser).QueryNewBond(new NewStockQryRequest(SecuUser) { SubStockType = UIConstant.NewBond });
            if (response.HasError)
            {
                UcfContext.LogError(response.ErrorInfo);
                return;
            }

            foreach (var info in response.Result)
            {
                // Bonds are listed with the subscribe amount set to the issue's upper limit, so a
                // one-key bond order asks for that full amount.
                var newBondInfo = new NewShareInfo
                {
                    ExchangeType = info.ExchangeType,
                    StockCode = info.StockCode,
                    StockName = info.StockName,
                    PublishPrice = info.LastPrice,
                    SubscribeAmount = info.HighAmount,
                    AmountMax = info.HighAmount,
                    StkcodeCtrlStr = info.StkcodeCtrlStr
                };

                NewBondInfos.Add(newBondInfo);
                // Star-market codes are joined with commas in reply order, e.g. codes A then B
                // give "A,B".
                if (IsValidStarMarketBond(newBondInfo))
                {
                    if (string.IsNullOrEmpty(this.StarMarketConfirmStockCodes))
                    {
                        this.StarMarketConfirmStockCodes = info.StockCode;
                    }
                    else
                    {
                        this.StarMarketConfirmStockCodes += "," + info.StockCode;
                    }
                }
                // Recomputed on each pass, this becomes true once any star-market bond has been
                // added and stays true.
                this.IsExistStarMarketBond = string.IsNullOrEmpty(this.StarMarketConfirmStockCodes) ? false : true;

            }
        }

        /// <summary>
        /// 三板新股申购
        /// </summary>
        private async Task InitThirdNewShareInfos()
        {
            // When three-board is off the method returns before replacing the list, so the empty
            // list from the constructor or the last refreshed list stays.
            if (IsSupportBZ == false) return;
            NewThirdShareInfos = new ObservableCollection<NewShareInfo>();
            // The status filter picks issues open for subscription; the inquiry list uses the same
            // query with the inquiry status.
            var request = new ThirdBoardNewShareInfoRequest(SecuUser)
            {
                EnStbtransStatus = UIConstant.NewThirdSubscribe
            };

            var response =
                await SecuUser.Api.QueryThirdBoardNewShareInfo(request);
            if (response.HasError)
            {
                LogHelper.LogError(response.ErrorInfo);
                return;
            }

            foreach (var info in response.Result)
            {
                // Price comes from the issue price; SubscribeAmount is left unset, so the row's
                // default value is sent unless the view changes it.
                var newShare = new NewShareInfo
                {
                    ExchangeType = info.ExchangeType,
                    StockCode = info.StockCode,
                    StockName = info.StockName,
                    PublishPrice = info.IssuePrice,
                    AmountMax = info.HighAmount
                };
                NewThirdShareInfos.Add(newShare);
            }
        }

        /// <summary>
        /// 三板新股询价
        /// </summary>
        private async Task InitInquireThirdNewShareInfos()
        {
            // This list is also gated on IsSupportBZ, not on IsSupportBZInquire.
            if (IsSupportBZ == false) return;
            NewInquireThirdShareInfos = new ObservableCollection<NewShareInfo>();

            var request = new ThirdBoardNewShareInfoRequest(SecuUser)
            {
                EnStbtransStatus = UIConstant.NewInquireThirdSubscribe
            };

            var response =
                await SecuUser.Api.QueryThirdBoardNewShareInfo(request);
            if (response.HasError)
            {
                LogHelper.LogError(response.ErrorInfo);
                return;
            }

            foreach (var info in response.Result)
            {
                var newShare = new NewShareInfo
                {
                    ExchangeType = info.ExchangeType,
                    StockCode = info.StockCode,
                    StockName = info.StockName,
                    PublishPrice = info.IssuePrice,
                    AmountMax = info.HighAmount
                };
                NewInquireThirdShareInfos.Add(newShare);
            }
        }

        /// <summary>
        /// 初始化完成回调
        /// </summary>
        private async void OnInitializedCompleted(InitDataMessage msg)
        {
            // Runs on the UI thread (see RegisterMessages) and is not awaited by the message
            // sender.
            await OnRefresh();
        }

        /// <summary>
        /// 是否科创板存托凭证
        /// </summary>
        private bool IsValidStarMarketBond(NewShareInfo shareInfo)
        {
            // An empty control string means not a star-market bond.
            if (string.IsNullOrEmpty(shareInfo.StkcodeCtrlStr))
            {
                return false;
            }

            // Padding with '0' lets a short string read as flags off: a 20-character string
            // becomes 43 characters and index 42 is '0'; a '1' at index 42 or at index 43 marks
            // the bond.
            if (shareInfo.StkcodeCtrlStr.PadRight(43, '0').Substring(42, 1) == "1")
            {
                return true;
            }

            if (shareInfo.StkcodeCtrlStr.PadRight(44, '0').Substring(43, 1) == "1")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        ///     刷新
        /// </summary>
        protected virtual async Task OnNewShareRefresh()
        {
            // The four loads run in sequence; each one catches its own reply error and logs it, so
            // a failure in one list does not stop the others.
            await InitNewShareInfos();
            await InitNewBondInfos();
            await InitThirdNewShareInfos();
            await InitInquireThirdNewShareInfos();
        }
        #endregion

        #region 查询

        /// <summary>
        ///     查询申购代码
        /// </summary>
        protected async Task<Reply<NewStockQryResponse>> NewStockQuery(string subStockType)
        {
            // The sub-type is passed as given; InitNewShareInfos calls this with an empty string.
            var request = new NewStockQryRequest(SecuUser)
            {
                SubStockType = subStockType
            };

            // The query goes through the per-company object, which can differ from the direct API
            // call used for quotas.
            return await CompanyService.Instance.GetCompany(SecuUser).QueryNewStock(request);
        }

        /// <summary>
        ///     查询申购额度
        /// </summary>
        private async Task<Reply<PurchaseQuotaQryResponse>> QueryPurchaseQuota()
        {
            var request = new PurchaseQuotaQryRequest(SecuUser);

            return await SecuUser.Api.QueryPurchaseQuota(request);
        }
        #endregion

        #region 业务

        /// <summary>
        /// 三板新股申购委托
        /// </summary>
        private async Task<Reply> Entrust(NewShareInfo shareInfo)
        {
            // Price and amount come from the row's publish price and subscribe amount, while
            // proportion and buy/sell code come from the panel values set in InitialValues.
            var request = new EntrustRequest(SecuUser)
            {
                ExchangeType = shareInfo.ExchangeType,
                StockCode = shareInfo.StockCode,
                EntrustPrice = shareInfo.PublishPrice,
                EntrustAmount = shareInfo.SubscribeAmount,
                EntrustProp = EntrustProp,
                EntrustBs = EntrustBS
            };

            return await SecuUser.Api.ThirdBoardEntrust(request);
        }

        /// <summary>
        /// 三板新股询价委托
        /// </summary>
        private async Task<Reply> ThirdEntrust(NewShareInfo shareInfo)
        {
            // Same three-board call as Entrust, but with the inquiry price and amount and an
            // entrust proportion fixed to the inquiry constant, the same constant used as the
            // status filter when loading the inquiry list.
            var request = new EntrustRequest(SecuUser)
            {
                ExchangeType = shareInfo.ExchangeType,
                StockCode = shareInfo.StockCode,
                EntrustPrice = shareInfo.InquiryPrice,
                EntrustAmount = shareInfo.InquiryAmount,
                EntrustProp = UIConstant.NewInquireThirdSubscribe,
                EntrustBs = EntrustBS
            };

            return await SecuUser.Api.ThirdBoardEntrust(request);
        }
        #endregion
    }

}
