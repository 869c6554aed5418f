/*
 * A dialog view model for submitting an extension declaration on an intention-trade contract.
 * UpdateParam stores the incoming IntentionExtendEntrustInfo, and OnOpened then copies it into
 * bindable properties through ShowUIInfo. ShowUIInfo decides which fields are fixed, using cached
 * code info on the non-IPTS path or the business type on the IPTS path. Changing EntrustTerm
 * starts an async remaining-term query, and a version counter drops stale replies. SubmitCommand
 * validates the input, sends the entrust request and closes the dialog by setting DialogResult to
 * true on success.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.BorrowSecuChannel.Models;
using QUABERIX.Common.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Core;
using System.Threading.Tasks;

namespace Bribebex.PTrade.BorrowSecuChannel.ViewModels
{
    /// <summary>
    /// Exported as an IPlugin under this name; NonShared gives every import its own instance, so
    /// each dialog keeps separate state.
    /// </summary>
    [Export("IntentionExtendEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class IntentionExtendEntrustViewModel : Plugin
    {
        /// <summary>
        /// Stays null while the dialog is open, is set to false by CancelCommand and is set to true
        /// after a successful submit.
        /// </summary>
        public bool? DialogResult { get => GetValue<bool?>(() => DialogResult); set => SetValue(() => DialogResult, value); }

        public IntentionSecuChannelService Service { get => GetValue<IntentionSecuChannelService>(() => Service); set => SetValue(() => Service, value); }

        public bool IsFixed { get => GetValue<bool>(() => IsFixed); set => SetValue(() => IsFixed, value); }
        public IntentionCodeInfoGetResponse IntentionCodeInfo { get => GetValue<IntentionCodeInfoGetResponse>(() => IntentionCodeInfo); set => SetValue(() => IntentionCodeInfo, value); }
        public IntentionExchangeRateGetResponse IntentionExchangeRateInfo { get => GetValue<IntentionExchangeRateGetResponse>(() => IntentionExchangeRateInfo); set => SetValue(() => IntentionExchangeRateInfo, value); }

        public QuoteCode QuoteCode { get => GetValue<QuoteCode>(() => QuoteCode); set => SetValue(() => QuoteCode, value); }
        public string StockCode { get => GetValue<string>(() => StockCode); set => SetValue(() => StockCode, value); }

        public string ExchangeType { get => GetValue<string>(() => ExchangeType); set => SetValue(() => ExchangeType, value); }

        public string ContractNoS { get => GetValue<string>(() => ContractNoS); set => SetValue(() => ContractNoS, value); }

        public string StockAccount { get => GetValue<string>(() => StockAccount); set => SetValue(() => StockAccount, value); }

        public char BusinessType { get => GetValue<char>(() => BusinessType); set => SetValue(() => BusinessType, value); }
        public int RecoverDate { get => GetValue<int>(() => RecoverDate); set => SetValue(() => RecoverDate, value); }

        public int EntrustTerm
        {
            get => GetValue<int>(() => EntrustTerm);
            // UpdateIntentionActualTerm is passed to SetValue as a callback, so assigning the
            // term, including from ShowUIInfo, can start a remaining-term query.
            set => SetValue(() => EntrustTerm, value, () => UpdateIntentionActualTerm());
        }

        public double EntrustRate { get => GetValue<double>(() => EntrustRate); set => SetValue(() => EntrustRate, value); }

        public int EntrustAmount { get => GetValue<int>(() => EntrustAmount); set => SetValue(() => EntrustAmount, value); }

        public int CompactEndDate { get => GetValue<int>(() => CompactEndDate); set => SetValue(() => CompactEndDate, value); }
        public int? ActualTerm { get => GetValue<int?>(() => ActualTerm); set => SetValue(() => ActualTerm, value); }
        public int? FactExpireDate { get => GetValue<int?>(() => FactExpireDate); set => SetValue(() => FactExpireDate, value); }
        public bool IsAmountFixed { get => GetValue<bool>(() => IsAmountFixed); set => SetValue(() => IsAmountFixed, value); }

        private IntentionExtendEntrustInfo _IntentionExtendEntrustInfo;

        /// <summary>
        /// Each call to UpdateIntentionActualTerm increments this, and a reply is applied only
        /// while it still matches, so only the newest query can write ActualTerm.
        /// </summary>
        private int _actualTermQueryVersion;

        public IntentionExtendEntrustViewModel()
        {
            // Defaults RecoverDate to the next day as an eight-digit yyyyMMdd integer; AddDays
            // handles month and year rollover before formatting. The request only sends it when
            // BusinessType is '1'.
            var time = DateTime.Now;
            time = time.AddDays(1);
            this.RecoverDate = int.Parse(time.ToString("yyyyMMdd"));
            this.Service = IntentionSecuChannelService.Instance;
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // ShowUIInfo reads the info stored by UpdateParam, so UpdateParam has to run before
            // the dialog opens or nothing is filled in.
            ShowUIInfo();
        }

        /// <summary>
        /// 打开界面时参数
        /// </summary>
        public override void UpdateParam(object param)
        {
            // `as` yields null for any other argument type, and ShowUIInfo then returns early,
            // leaving every field at its default.
            this._IntentionExtendEntrustInfo = param as IntentionExtendEntrustInfo;
        }

        /// <summary>
        /// The expression-bodied property builds a new command object on each read.
        /// </summary>
        public ICommand CancelCommand => new DelegateCommand(() => this.DialogResult = false);
        public ICommand SubmitCommand => new AsyncCommand(async () =>
        {
            if (string.IsNullOrEmpty(this.StockCode))
            {
                MessageBox.Info("没有输入标的证券，提交失败！", "提示");
                return;
            }
            if (this.EntrustAmount == 0)
            {
                MessageBox.Info("没有输入委托数量，提交失败！", "提示");
                // A zero amount also moves focus to the quantity input so the user can type it.
                this.FocusedElement = FocusedElement.NumeredIit;
                return;
            }

            // On error the service's ErrorInfo is shown and the dialog stays open; on success the
            // returned OrderId is shown.
            var result = await this.EntrustIntentionExtend();
            if (result.HasError)
            {
                MessageBox.Error(result.ErrorInfo, "委托失败");
            }
            else
            {
                MessageBox.Success($"委托成功！{Environment.NewLine}编号：{result.Response.OrderId}", "委托成功！");
                this.DialogResult = true;
            }
        });

        private void ShowUIInfo()
        {
            if (_IntentionExtendEntrustInfo == null)
            {
                return;
            }
            this.StockCode = _IntentionExtendEntrustInfo.StockCode;
            this.ContractNoS = _IntentionExtendEntrustInfo.ContractNoS;
            this.StockAccount = _IntentionExtendEntrustInfo.StockAccount;
            this.BusinessType = _IntentionExtendEntrustInfo.BusinessType;
            this.CompactEndDate = _IntentionExtendEntrustInfo.CompactEndDate;
            // On the non-IPTS path, the code info comes from the service's cached list. If no
            // entry matches, the form is marked fixed and the method returns early, so
            // ExchangeType, QuoteCode, term, rate and amount all keep their defaults.
            if (!Service.IsIPTS)
            {
                this.IntentionCodeInfo = IntentionSecuChannelService.Instance.IntentionCodeInfos.FirstOrDefault(x => x.StockCode == _IntentionExtendEntrustInfo.StockCode);
                if (this.IntentionCodeInfo == null)
                {
                    this.IsFixed = true;
                    return;
                }
                // Rate and amount become fixed when the flag is '0'. Only the editable case loads
                // the first cached exchange-rate entry.
                this.IsFixed = this.IntentionCodeInfo.MarkerRefflag == '0';
                this.IsAmountFixed = this.IsFixed;
                if (this.IsFixed == false)
                {
                    this.IntentionExchangeRateInfo = IntentionSecuChannelService.Instance.IntentionExchangeRateInfos.FirstOrDefault();
                }
                this.ExchangeType = this.IntentionCodeInfo.ExchangeType;
                var marketCode = this.ExchangeType.ExchangeTypeToMarketCode();
                // The snapshot's ProdCode is checked against StockCode in
                // UpdateIntentionActualTerm before any query is sent.
                this.QuoteCode = QuoteHelper.GetSnapshot(this.StockCode, marketCode);
            }
            else
            {
                this.ExchangeType = _IntentionExtendEntrustInfo.ExchangeType;
                var marketCode = this.ExchangeType.ExchangeTypeToMarketCode();
                this.QuoteCode = QuoteHelper.GetSnapshot(this.StockCode, marketCode);
                // On the IPTS path, IsFixed is true only for business type '1', and IsAmountFixed
                // requires both that type not to be '1' and IsFixed, so it always ends false here.
                this.IsFixed = this.BusinessType == '1';
                this.IsAmountFixed = this.BusinessType != '1' && this.IsFixed;
            }
            // The term is assigned after QuoteCode and BusinessType so that the query it triggers
            // sees them. If it were assigned earlier, the QuoteCode guard would return without
            // querying.
            this.EntrustTerm = _IntentionExtendEntrustInfo.EntrustTerm;
            this.EntrustRate = _IntentionExtendEntrustInfo.EntrustRate;
            this.EntrustAmount = _IntentionExtendEntrustInfo.EntrustAmount;
        }

        /// <summary>
        /// 查询意愿延期申报剩余期限
        /// </summary>
        public async void UpdateIntentionActualTerm()
        {
            // The version is taken before the guards, so even a call that returns early
            // invalidates any reply still in flight.
            var version = ++_actualTermQueryVersion;
            if (!Service.IsIPTS)
            {
                return;
            }
            //如果订阅信息不是当前所选证券不查询
            if (QuoteCode == null || QuoteCode.ProdCode != StockCode)
            {
                return;
            }
            // A zero term or business type '1' skips the query, and ActualTerm keeps whatever it
            // held before.
            if (this.EntrustTerm == 0)
            {
                return;
            }
            if (this.BusinessType == '1')
            {
                return;
            }
            var result = await GetIntentionExtendActualTerm(CompactEndDate, EntrustTerm);
            // For example, the term goes to 3 and then to 5, giving versions 1 and 2. When the
            // reply for 3 arrives, the counter is already 2, so it is discarded.
            if (version != _actualTermQueryVersion)
            {
                return;
            }
            if (!result.HasError)
            {
                ActualTerm = result.Response.ActualTerm;
                FactExpireDate = result.Response.FactExpireDate;
            }
            else
            {
                // A failed query clears both displayed values and logs the error instead of
                // showing a message box.
                ActualTerm = null;
                FactExpireDate = null;
                UcfContext.LogError(result.ErrorInfo);
            }
        }
        /// <summary>
        /// 意愿交易延期申报委托
        /// </summary>
        private async Task<Reply<IntentionExtendEntrustResponse>> EntrustIntentionExtend()
        {
            // Falls back to the account the service looks up by exchange type when the passed info
            // carried none.
            var stockAccount = string.IsNullOrEmpty(this.StockAccount) ? await Service.GetStockAccount(this.ExchangeType) : this.StockAccount;
            var request = new IntentionExtendEntrustRequest(this.Service.User)
            {
                UserToken = this.Service.UserToken,
                StockAccount = stockAccount,
                ContractNoS = this.ContractNoS,
                BusinessType = this.BusinessType,
                RecoverDate = this.BusinessType == '1' ? this.RecoverDate : 0,
                EntrustAmount = this.EntrustAmount,
                EntrustTerm = this.EntrustTerm,
                EntrustRate = this.EntrustRate,
            };
            var result = await Service.Api.IntentionExtendEntrustAsync(request);
            return result;
        }

        /// <summary>
        /// 意愿交易延期申报剩余期限查询
        /// </summary>
        private async Task<Reply<IntentionExtendActualTermQryResponse>> GetIntentionExtendActualTerm(int compactEndDate, int entrustTerm)
        {
            // Sends the contract end date and the requested term. The response supplies the actual
            // term and the expire date shown on the form.
            var request = new IntentionExtendActualTermQryRequest(this.Service.User)
            {
                UserToken = this.Service.UserToken,
                CompactEndDate = compactEndDate,
                EntrustTerm = entrustTerm,
            };
            var result = await Service.Api.QueryIntentionExtendActualTerm(request);
            return result;
        }
    }
}
