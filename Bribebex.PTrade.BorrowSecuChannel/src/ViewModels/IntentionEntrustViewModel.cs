/*
 * Drives a form for entering an intention order to borrow or lend a security, in one of two modes
 * chosen by Service.IsIPTS. A security arrives through UpdateParam plus OnOpened, or through
 * QuoteCodeSelectedCommand. In the non-IPTS mode it is checked against the service's cached code
 * list; in the IPTS mode its market code decides whether it is fixed. UpdateTradeData then builds
 * the term and rate choices and looks up the declarable quantity. In IPTS mode, each change of
 * EntrustTerm also starts an asynchronous query for the actual term. SubmitCommand validates the
 * form and sends it through IntentionEntrustForm.
 */
namespace Bribebex.PTrade.BorrowSecuChannel.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using TORREBEX.Communication;
    using TORREBEX.WPF.Core;
    using QUABERIX.Common.Models;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.BorrowSecuChannel;
    using Bribebex.PTrade.BorrowSecuChannel.Models;
    using Bribebex.PTrade.Core;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Core;
    using Bribebex.Core;

    /// <summary>
    /// Exported as a non-shared plugin, so each opened form gets its own instance and its own form
    /// state.
    /// </summary>
    [Export("IntentionEntrustViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class IntentionEntrustViewModel : Plugin
    {
        /// <summary>
        /// Term choices used when a fixed security is entered in IPTS mode. Only EntrustTerm is
        /// set, so each EntrustRate keeps its default of zero.
        /// </summary>
        List<IntentionCodeRateGetResponse> predefinedCodeRateList = new List<IntentionCodeRateGetResponse>
        {
            new IntentionCodeRateGetResponse {EntrustTerm = 7},
            new IntentionCodeRateGetResponse {EntrustTerm = 14},
            new IntentionCodeRateGetResponse {EntrustTerm = 28},
            new IntentionCodeRateGetResponse {EntrustTerm = 128},
        };
        /// <summary>
        /// Holds the value passed to UpdateParam; InitIntentionEntrustInfo reads it to pre-fill the
        /// form, and does nothing if it is null.
        /// </summary>
        IntentionEntrustInfo intentionEntrustInfo;
        /// <summary>
        /// Counts calls to UpdateIntentionActualTerm, so that a reply from an older query can be
        /// recognised and dropped.
        /// </summary>
        int actualTermQueryVersion;

        public IntentionEntrustViewModel()
        {
            // The service supplies the mode flag, the cached code, rate and summary lists, and the
            // trading API used by every query and by submission.
            this.Service = IntentionSecuChannelService.Instance;
            this.CodeRateList = new ObservableCollection<IntentionCodeRateGetResponse>();
            // The form starts on side 401 with trade type '6', the same pair
            // OrderSideChangedCommand sets for that side.
            this.OrderSide = 401;
            this.TradeType = '6';
            // Today's date formatted as an eight-digit year-month-day string and converted to an
            // int; it is sent as the start date in both the actual-term query and the order.
            this.StartDate = DateTime.Now.ToString("yyyyMMdd").CastTo<int>();
            // Bargain options are turned off in IPTS mode.
            this.EnableBargain = !this.Service.IsIPTS;
        }

        public IntentionSecuChannelService Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }

        public List<object> OrderSideList
        {
            get
            {
                // Option 401 is labelled as an application to borrow securities and 402 as an
                // application to lend them; a new list is built on each read.
                return new List<object>
                {
                    new { Key = 401, Value = "申请借入证券" },
                    new { Key = 402, Value = "申请借出证券" },
                };
            }
        }

        /// <summary>
        /// Replaced as a whole, not refilled, each time UpdateTradeData builds the choices for a
        /// fixed security.
        /// </summary>
        public ObservableCollection<IntentionCodeRateGetResponse> CodeRateList
        {
            get { return this.GetValue(() => this.CodeRateList); }
            set { this.SetValue(() => this.CodeRateList, value); }
        }

        public IntentionCodeRateGetResponse SelectedCodeRateInfo
        {
            get { return this.GetValue(() => this.SelectedCodeRateInfo); }
            set { this.SetValue(() => this.SelectedCodeRateInfo, value); }
        }

        public bool IsFixed
        {
            get { return this.GetValue(() => this.IsFixed); }
            set { this.SetValue(() => this.IsFixed, value); }
        }

        public bool IsTermBargain
        {
            get { return this.GetValue(() => this.IsTermBargain); }
            set { this.SetValue(() => this.IsTermBargain, value); }
        }

        public bool IsRateBargain
        {
            get { return this.GetValue(() => this.IsRateBargain); }
            set { this.SetValue(() => this.IsRateBargain, value); }
        }

        public bool IsAmountBargain
        {
            get { return this.GetValue(() => this.IsAmountBargain); }
            set { this.SetValue(() => this.IsAmountBargain, value); }
        }

        public IntentionCodeInfoGetResponse IntentionCodeInfo
        {
            get { return this.GetValue(() => this.IntentionCodeInfo); }
            set { this.SetValue(() => this.IntentionCodeInfo, value); }
        }

        public IntentionExchangeRateGetResponse IntentionExchangeRateInfo
        {
            get { return this.GetValue(() => this.IntentionExchangeRateInfo); }
            set { this.SetValue(() => this.IntentionExchangeRateInfo, value); }
        }

        /// <summary>
        /// Set once in the constructor from the service mode.
        /// </summary>
        public bool EnableBargain
        {
            get { return this.GetValue(() => this.EnableBargain); }
            set { this.SetValue(() => this.EnableBargain, value); }
        }

        /// <summary>
        /// Both ActualTerm and FactExpireDate are filled only by UpdateIntentionActualTerm, and
        /// cleared when the security changes.
        /// </summary>
        public int? ActualTerm
        {
            get { return this.GetValue(() => this.ActualTerm); }
            set { this.SetValue(() => this.ActualTerm, value); }
        }

        public int? FactExpireDate
        {
            get { return this.GetValue(() => this.FactExpireDate); }
            set { this.SetValue(() => this.FactExpireDate, value); }
        }

        #region 表单数据
        public QuoteCode QuoteCode
        {
            get { return this.GetValue(() => this.QuoteCode); }
            set { this.SetValue(() => this.QuoteCode, value); }
        }

        public string StockCode
        {
            get { return this.GetValue(() => this.StockCode); }
            set { this.SetValue(() => this.StockCode, value); }
        }

        public string ExchangeType
        {
            get { return this.GetValue(() => this.ExchangeType); }
            set { this.SetValue(() => this.ExchangeType, value); }
        }

        public int OrderSide
        {
            get { return this.GetValue(() => this.OrderSide); }
            set { this.SetValue(() => this.OrderSide, value); }
        }

        public int EntrustTerm
        {
            get { return this.GetValue(() => this.EntrustTerm); }
            // UpdateIntentionActualTerm is passed to SetValue as its callback, so setting the
            // term, whether by hand, from a rate choice or during initialisation, can start an
            // actual-term query.
            set { this.SetValue(() => this.EntrustTerm, value, this.UpdateIntentionActualTerm); }
        }

        public double EntrustRate
        {
            get { return this.GetValue(() => this.EntrustRate); }
            set { this.SetValue(() => this.EntrustRate, value); }
        }
        
        public int EntrustAmount
        {
            get { return this.GetValue(() => this.EntrustAmount); }
            set { this.SetValue(() => this.EntrustAmount, value); }
        }

        /// <summary>
        /// Kept as a string and always written by UpdateTradeData; it becomes "0" when no summary
        /// entry matches.
        /// </summary>
        public string EnableAmount
        {
            get { return this.GetValue(() => this.EnableAmount); }
            set { this.SetValue(() => this.EnableAmount, value); }
        }

        public char TradeType
        {
            get { return this.GetValue(() => this.TradeType); }
            set { this.SetValue(() => this.TradeType, value); }
        }
        
        public int ValidityTerm
        {
            get { return this.GetValue(() => this.ValidityTerm); }
            set { this.SetValue(() => this.ValidityTerm, value); }
        }

        public string Phonecode
        {
            get { return this.GetValue(() => this.Phonecode); }
            set { this.SetValue(() => this.Phonecode, value); }
        }

        public int StartDate
        {
            get { return this.GetValue(() => this.StartDate); }
            set { this.SetValue(() => this.StartDate, value); }
        }

        public int ValidDate
        {
            get { return this.GetValue(() => this.ValidDate); }
            set { this.SetValue(() => this.ValidDate, value); }
        }
        #endregion

        /// <summary>
        /// Initialisation runs on a thread-pool task, so the view opens without waiting for the
        /// lookups and the snapshot request.
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            System.Threading.Tasks.Task.Run(() =>
            {
                this.InitIntentionEntrustInfo();
            });
        }

        public override void UpdateParam(object param)
        {
            // An argument of any other type is stored as null, and the form then opens empty.
            this.intentionEntrustInfo = param as IntentionEntrustInfo;
        }

        #region 命令
        public ICommand QuoteCodeSelectedCommand
        {
            get
            {
                // A new command object is built on each read of the property.
                return new DelegateCommand(() =>
                {
                    this.StockCode = QuoteCode.ProdCode;
                    this.ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode);
                    
                    // In non-IPTS mode the security must be in the cached code list; if it is not,
                    // GetIntentionCodeInfo leaves IntentionCodeInfo null and the trade data is not
                    // built.
                    if (!this.Service.IsIPTS)
                    {
                        this.GetIntentionCodeInfo(QuoteCode.ProdCode);
                        if (this.IntentionCodeInfo == null)
                        {
                            return;
                        }

                        // A MarkerRefflag of '0' marks the security as fixed, which makes
                        // UpdateTradeData offer the rate table.
                        this.IsFixed = this.IntentionCodeInfo.MarkerRefflag == '0';
                    }
                    else
                    {
                        this.IsFixed = QuoteCode.MarketCode == "009009" || QuoteCode.MarketCode == "009011";
                        // The query is started here directly, because the term may be unchanged
                        // and then no setter would start it.
                        this.UpdateIntentionActualTerm();
                    }

                    this.UpdateTradeData();
                });
            }
        }

        public ICommand StockCodeChangedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // It clears state only when the typed code no longer matches the selected
                    // quote, so retyping the same code keeps the loaded data.
                    if (this.QuoteCode == null || this.QuoteCode.ProdCode != this.StockCode)
                    {
                        this.IsFixed = default(bool);
                        this.IsTermBargain = this.IsRateBargain = this.IsAmountBargain = default(bool);
                        this.IntentionCodeInfo = null;
                        this.EntrustTerm = default(int);
                        this.EntrustRate = default(double);
                        this.EntrustAmount = default(int);
                        this.EnableAmount = string.Empty;
                        this.ValidityTerm = default(int);
                        this.Phonecode = string.Empty;
                        this.IntentionExchangeRateInfo = null;
                        // The collection is cleared in place rather than replaced, so any view
                        // bound to it sees the empty list.
                        this.CodeRateList.Clear();
                        this.SelectedCodeRateInfo = null;
                        this.ActualTerm = null;
                        this.FactExpireDate = null;
                    }
                });
            }
        }

        public ICommand OrderSideChangedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Side 401 maps to trade type '6' and every other side to '1'. In IPTS mode
                    // IntentionEntrustForm sends '1' whatever this value is.
                    this.TradeType = this.OrderSide == 401 ? '6' : '1';
                    
                    // The rate table and the declarable quantity both depend on the side, so
                    // they are rebuilt for the selected security whenever the side changes.
                    if (this.QuoteCode != null && this.QuoteCode.ProdCode == this.StockCode && (this.IntentionCodeInfo != null || this.Service.IsIPTS))
                    {
                        this.UpdateTradeData();
                    }
                });
            }
        }

        public ICommand CodeRateChangedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (this.SelectedCodeRateInfo != null)
                    {
                        // Assigning the term goes through its setter, so in IPTS mode this can
                        // also start an actual-term query.
                        this.EntrustTerm = this.SelectedCodeRateInfo.EntrustTerm;

                        // In IPTS mode the rate is left as typed, because the predefined choices
                        // carry no rate.
                        if (!this.Service.IsIPTS)
                        {
                            this.EntrustRate = this.SelectedCodeRateInfo.EntrustRate;
                        }
                    }
                });
            }
        }

        public ICommand ResetCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // This only clears the security. The dependent fields are cleared by
                    // StockCodeChangedCommand, which finds the quote null.
                    this.QuoteCode = null;
                    this.StockCode = string.Empty;
                });
            }
        }

        public ICommand SubmitCommand
        {
            get
            {
                // The checks run in order and stop at the first failure with a message; some also
                // move focus to the field at fault.
                return new AsyncCommand(async () =>
                {
                    if (!this.Service.IsIPTS && this.IntentionCodeInfo == null)
                    {
                        MessageBox.Info("获取合约失败，无法进行操作", "提示");
                        this.FocusedElement = FocusedElement.StockCode;
                        return;
                    }

                    // This check guards against a code edited after selection, which would send a
                    // StockCode that does not match the loaded quote.
                    if (this.QuoteCode == null || this.QuoteCode.ProdCode != this.StockCode)
                    {
                        MessageBox.Info("标的证券不一致，无法进行操作", "提示");
                        this.FocusedElement = FocusedElement.StockCode;
                        return;
                    }

                    // A field marked for bargaining may be left at zero, and IntentionEntrustForm
                    // sends it as zero anyway.
                    if (!this.IsTermBargain && this.EntrustTerm == 0)
                    {
                        MessageBox.Info("请输入委托期限", "提示");
                        return;
                    }

                    if (!this.IsRateBargain && DoubleHelper.DoubleEquals(this.EntrustRate, 0))
                    {
                        MessageBox.Info("请输入委托费率", "提示");
                        return;
                    }

                    if (!this.IsAmountBargain && this.EntrustAmount == 0)
                    {
                        MessageBox.Info("请输入委托数量", "提示");
                        this.FocusedElement = FocusedElement.EntrustAmount;
                        return;
                    }

                    // The expiry term is required only in non-IPTS mode; the phone code is
                    // required in both modes.
                    if (!this.Service.IsIPTS && this.ValidityTerm == 0)
                    {
                        MessageBox.Info("请输入合约到期期限", "提示");
                        return;
                    }

                    if (string.IsNullOrEmpty(this.Phonecode))
                    {
                        MessageBox.Info("请输入联系电话", "提示");
                        return;
                    }

                    // On success the message shows the OrderId from the response; on error it
                    // shows the reply's ErrorInfo.
                    Reply<IntentionEntrustResponse> reply = await this.IntentionEntrustForm();
                    if (reply.HasError)
                    {
                        MessageBox.Error(reply.ErrorInfo, "委托");
                    }
                    else
                    {
                        MessageBox.Success(string.Format("提交意向委托成功！{0}", reply.Response.OrderId), "委托");
                    }
                });
            }
        }
        #endregion

        void InitIntentionEntrustInfo()
        {
            if (this.intentionEntrustInfo == null)
            {
                return;
            }
            
            // Setting StockCode comes first, because the lookups and the snapshot request below
            // take the code from this property.
            this.StockCode = this.intentionEntrustInfo.StockCode;
            if (!this.Service.IsIPTS)
            {
                this.GetIntentionCodeInfo(this.StockCode);
                if (this.IntentionCodeInfo == null)
                {
                    return;
                }

                // In non-IPTS mode the exchange type is taken from the cached code entry, not from
                // the passed parameter.
                this.ExchangeType = this.IntentionCodeInfo.ExchangeType;
                this.IsFixed = this.IntentionCodeInfo.MarkerRefflag == '0';
                string marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(this.ExchangeType);
                // QuoteCode is set only after StockCode, so that the two match and the later match
                // checks pass.
                this.QuoteCode = QuoteHelper.GetSnapshot(this.StockCode, marketCode);
            }
            else
            {
                // In IPTS mode there is no cached code entry, so the exchange type and the amount
                // come from the parameter. IsFixed reads the snapshot's market code.
                this.ExchangeType = this.intentionEntrustInfo.ExchangeType;
                string marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(this.ExchangeType);
                this.QuoteCode = QuoteHelper.GetSnapshot(this.StockCode, marketCode);
                this.IsFixed = this.QuoteCode.MarketCode == "009009" || this.QuoteCode.MarketCode == "009011";
                this.EntrustAmount = this.intentionEntrustInfo.EntrustAmount;
            }

            // Term and rate are set before UpdateTradeData. For a fixed security that call may
            // then replace them with the matching or first rate choice.
            this.EntrustTerm = this.intentionEntrustInfo.EntrustTerm;
            this.EntrustRate = this.intentionEntrustInfo.EntrustRate;

            this.UpdateTradeData();
        }

        /// <summary>
        /// The result is passed back through IntentionCodeInfo rather than a return value. Callers
        /// test it for null afterwards, and every failure also shows an error and moves focus to
        /// the code field.
        /// </summary>
        void GetIntentionCodeInfo(string stockCode)
        {
            // Takes the first cached entry with the same code; a code that is not cached gives
            // null.
            this.IntentionCodeInfo = IntentionSecuChannelService.Instance.IntentionCodeInfos.FirstOrDefault(i => i.StockCode == stockCode);
            if (this.IntentionCodeInfo == null)
            {
                MessageBox.Error("标的证券不存在，请核实后输入", "委托");
                this.FocusedElement = FocusedElement.StockCode;
                return;
            }

            // Only StockKind '1' is accepted. Any other kind is reported as an unsupported ETF and
            // the found entry is discarded.
            if (this.IntentionCodeInfo.StockKind != '1')
            {
                MessageBox.Error("暂不支持ETF，请核实后输入", "委托");
                this.IntentionCodeInfo = null;
                this.FocusedElement = FocusedElement.StockCode;
                return;
            }
        }

        /// <summary>
        /// Needs QuoteCode to be set, because both lookups filter by its ProdCode.
        /// </summary>
        void UpdateTradeData()
        {
            if (this.IsFixed)
            {
                // In IPTS mode the four predefined terms are offered; in non-IPTS mode the cached
                // rates for this security and side are offered.
                List<IntentionCodeRateGetResponse> codeRateSource = this.predefinedCodeRateList;
                if (!this.Service.IsIPTS)
                {
                    codeRateSource = IntentionSecuChannelService.Instance.IntentionCodeRateInfos.Where(i => i.StockCode == this.QuoteCode.ProdCode && i.OrderSide == this.OrderSide).ToList();
                    // With no rates for this security and side, the method returns before
                    // EnableAmount is updated.
                    if (codeRateSource.Count == 0)
                    {
                        MessageBox.Info("无可用费率申报标准", "提示");
                        this.FocusedElement = FocusedElement.StockCode;
                        return;
                    }
                }

                this.CodeRateList = new ObservableCollection<IntentionCodeRateGetResponse>(codeRateSource);
                // The current term is kept if it is one of the choices; otherwise the first entry
                // is taken. For example, term 10 with the predefined list selects 7. The list is
                // never empty at this point.
                this.SelectedCodeRateInfo = this.CodeRateList.FirstOrDefault(i => i.EntrustTerm == this.EntrustTerm) ?? this.CodeRateList[0];

                // The selection is applied straight away, copying its term, and in non-IPTS mode
                // its rate, before the summary lookup below reads them.
                this.CodeRateChangedCommand.Execute(null);
            }
            else if (!this.Service.IsIPTS)
            {
                // For a security that is not fixed, only the presence of any exchange-rate entry
                // is checked, and the first one is kept.
                this.IntentionExchangeRateInfo = IntentionSecuChannelService.Instance.IntentionExchangeRateInfos.FirstOrDefault();
                if (this.IntentionExchangeRateInfo == null)
                {
                    MessageBox.Error("获取可申报证券失败，无法进行操作", "委托");
                    this.FocusedElement = FocusedElement.StockCode;
                    return;
                }
            }

            // The match needs an exact equality on the double rate, so a rate typed with a
            // slightly different value finds no entry and shows zero.
            var summaryInfo = IntentionSecuChannelService.Instance.IntentionTargetSummaryInfos.FirstOrDefault(i => i.StockCode == this.QuoteCode.ProdCode && i.OrderSide == this.OrderSide && i.EntrustTerm == this.EntrustTerm && i.EntrustRate == this.EntrustRate);
            int enableAmount = summaryInfo?.EnableAmount ?? 0;
            this.EnableAmount = enableAmount.ToString();
        }

        /// <summary>
        /// async void, so callers such as the EntrustTerm setter do not wait for it. ActualTerm and
        /// FactExpireDate are filled in later, from the latest query only. A failed query is
        /// logged and clears them.
        /// </summary>
        public async void UpdateIntentionActualTerm()
        {
            // The counter is increased before the early returns, so any call, even one that sends
            // no query, makes a reply still in flight count as stale.
            var version = ++this.actualTermQueryVersion;
            if (!this.Service.IsIPTS)
            {
                return;
            }

            // Skipped while the typed code differs from the selected quote, so a query never goes
            // out for a half-edited code.
            if (this.QuoteCode == null || this.QuoteCode.ProdCode != this.StockCode)
            {
                return;
            }

            if (this.EntrustTerm == 0)
            {
                return;
            }

            var reply = await this.IntentionActualTermQry(this.ExchangeType, this.StockCode, this.StartDate, this.EntrustTerm);
            // Another call has started since this query was sent, so this reply is ignored and the
            // later call's result stands.
            if (version != this.actualTermQueryVersion)
            {
                return;
            }
            if (!reply.HasError)
            {
                this.ActualTerm = reply.Response.ActualTerm;
                this.FactExpireDate = reply.Response.FactExpireDate;
            }
            else
            {
                this.ActualTerm = null;
                this.FactExpireDate = null;
                UcfContext.LogError(reply.ErrorInfo);
            }
        }

        async Task<Reply<IntentionEntrustResponse>> IntentionEntrustForm()
        {
            // In IPTS mode trade type '1' is always sent; otherwise the side-derived TradeType is
            // used.
            var tradeType = this.Service.IsIPTS ? '1' : this.TradeType;
            // The stock account and seat number are fetched one after the other for the form's
            // exchange type before the request is built.
            string stockAccount = await this.Service.GetStockAccount(this.ExchangeType);
            string seatNo = await this.Service.GetSeatNo(this.ExchangeType);

            // Fields marked for bargaining are sent as zero, whatever value the form holds.
            var request = new IntentionEntrustRequest(this.Service.User)
            {
                UserToken = this.Service.UserToken,
                StockAccount = stockAccount,
                StockCode = this.StockCode,
                ExchangeType = this.ExchangeType,
                TradeType = tradeType,
                SeatNo = seatNo,
                OrderSide = this.OrderSide,
                EntrustAmount = this.IsAmountBargain ? 0 : this.EntrustAmount,
                EntrustTerm = this.IsTermBargain ? 0 : this.EntrustTerm,
                EntrustRate = this.IsRateBargain ? 0 : this.EntrustRate,
                ValidityTerm = this.ValidityTerm,
                ValidDate = this.ValidDate,
                StartDate = this.StartDate,
                Phonecode = this.Phonecode,
            };

            return await this.Service.Api.IntentionEntrust(request);
        }

        async Task<Reply<IntentionActualTermQryResponse>> IntentionActualTermQry(string exchangeType, string stockCode, int startDate, int entrustTerm)
        {
            // The request is built from the passed arguments, not from the form, so it holds the
            // values read at the moment of the call.
            var request = new IntentionActualTermQryRequest(this.Service.User)
            {
                UserToken = this.Service.UserToken,
                ExchangeType = exchangeType,
                StockCode = stockCode,
                StartDate = startDate,
                EntrustTerm = entrustTerm,
            };

            return await this.Service.Api.QueryIntentionActualTerm(request);
        }
    }
}
