/*
 * Collects a profit-taking and stop-loss sell rule in a dialog and submits it for one or more
 * comma-separated stock codes. The form state lives in properties read and written through the
 * base class's GetValue and SetValue, and the combo properties supply the choice lists. Nothing is
 * sent until OKCommand runs OK. OK calls CheckValid, which turns each threshold into a string,
 * scales the integer fields by 0.01 and calls the quantization API once per code, showing an error
 * box for each failed call. Cancel closes the dialog without sending anything.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Input;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported by contract name with NonShared creation, so each resolve gives a fresh dialog with
    /// default settings.
    /// </summary>
    [Export("AddQuantizationQuareLioSellViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AddQuantizationQuareLioSellViewModel : Plugin
    {
        #region 构造函数

        /// <summary>
        /// Defaults: ProfitTwoValue 2 (sent as 0.02), every other threshold and offset 0, sell
        /// share "100%" and price "当前价", both present in the combo lists.
        /// </summary>
        public AddQuantizationQuareLioSellViewModel()
        {
            // The integer fields (ProfitTwoValue and the two price offsets) are hundredths that
            // CheckValid scales by 0.01, while the double thresholds are sent unscaled. So a
            // LossOneValue of 0 goes out as "0", but a LossPriceOffset of 0 goes out as "0.00".
            ProfitTwoValue = 2;
            ProfitOneValue = 0;
            ProfitThreeValue = 0;
            // Amount and price strings are forwarded to the API exactly as held, with no parsing
            // or range check here.
            ProfitEntrustAmount = "100%";
            ProfitEntrustPrice = "当前价";
            ProfitPriceOffset = 0;
            LossOneValue = 0;
            LossThreeValue = 0;
            LossEntrustAmount = "100%";
            LossEntrustPrice = "当前价";
            LossPriceOffset = 0;
        }
        #endregion
        #region 方法

        /// <summary>
        /// Only defers to the base class, so the fields still hold the constructor defaults when
        /// the dialog opens.
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
        }
        #endregion
        #region 命令

        /// <summary>
        /// 确定的命令
        /// </summary>
        public ICommand OKCommand
        {
            // A new command object is made on every read.
            get
            {
                return new DelegateCommand(OK);
            }
        }

        /// <summary>
        /// 取消的命令
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                // Like OKCommand, each read wraps Cancel in a new command object.
                return new DelegateCommand(Cancel);
            }
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 确定
        /// </summary>
        private void OK()
        {
            // CheckValid does the sending, so the rules are submitted before the dialog closes.
            if (this.CheckValid())
            {
                // Passing true marks the dialog as accepted, and this runs only after every
                // per-code call has returned.
                TryClose(true);
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void Cancel()
        {
            // Closes with false and never reaches CheckValid, so no rule is sent for any code.
            TryClose(false);
        }
        #endregion

        #region 绑定属性
        /// <summary>
        /// 代码
        /// </summary>
        public string StockCodes
        {
            // Raw comma-separated text. CheckValid splits it without trimming or removing
            // duplicates, so a repeated code is sent twice.
            get { return GetValue(() => StockCodes); }
            set { SetValue(() => StockCodes, value); }
        }
        /// <summary>
        /// Each check box decides whether its threshold is sent or replaced by "0". For ProfitTwo
        /// the flag itself is sent as "1" or "0" in its own slot, and the scaled value is sent
        /// whether or not the box is checked.
        /// </summary>
        public bool IsProfitOneChecked
        {
            get { return GetValue(() => IsProfitOneChecked); }
            set { SetValue(() => IsProfitOneChecked, value); }
        }
        public bool IsProfitTwoChecked
        {
            get { return GetValue(() => IsProfitTwoChecked); }
            set { SetValue(() => IsProfitTwoChecked, value); }
        }
        public bool IsProfitThreeChecked
        {
            get { return GetValue(() => IsProfitThreeChecked); }
            set { SetValue(() => IsProfitThreeChecked, value); }
        }
        /// <summary>
        /// Sent through double ToString under the current culture when its box is checked. A null
        /// value with the box checked becomes an empty string, since a nullable with no value
        /// formats as "".
        /// </summary>
        public double? ProfitOneValue
        {
            get { return GetValue(() => ProfitOneValue); }
            set { SetValue(() => ProfitOneValue, value); }
        }
        /// <summary>
        /// Whole hundredths. For example, 3 becomes 3 * 0.01 = 0.03 and is sent as "0.03", and null
        /// is read as 0 and sent as "0.00".
        /// </summary>
        public int? ProfitTwoValue
        {
            get { return GetValue(() => ProfitTwoValue); }
            set { SetValue(() => ProfitTwoValue, value); }
        }
        public double? ProfitThreeValue
        {
            get { return GetValue(() => ProfitThreeValue); }
            set { SetValue(() => ProfitThreeValue, value); }
        }

        public IEnumerable<ComboxKeyValue> ComboxProfitEntrustAmount
        {
            get
            {
                // A new list is built on each read; its Value strings are what the service
                // receives.
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue{Key= "50%", Value="100%"},
                    new ComboxKeyValue{Key= "49%", Value="99%"},
                    new ComboxKeyValue{Key= "48%", Value="98%"},
                    new ComboxKeyValue{Key= "47%", Value="97%"},
                    new ComboxKeyValue{Key= "46%", Value="96%"},
                    new ComboxKeyValue{Key= "45%", Value="95%"},
                    new ComboxKeyValue{Key= "44%", Value="94%"},
                    new ComboxKeyValue{Key= "43%", Value="93%"},
                    new ComboxKeyValue{Key= "42%", Value="92%"},
                    new ComboxKeyValue{Key= "41%", Value="91%"}
                };
            }
        }
        public string ProfitEntrustAmount
        {
            get { return GetValue(() => ProfitEntrustAmount); }
            set { SetValue(() => ProfitEntrustAmount, value); }
        }
        public IEnumerable<ComboxKeyValue> ComboxProfitEntrustPrice
        {
            get
            {
                // Every Key is "指定价"; entries differ only by Value.
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue{Key= "指定价", Value="当前价"},
                    new ComboxKeyValue{Key= "指定价", Value="最新价"},
                    new ComboxKeyValue{Key= "指定价", Value="卖1价"},
                    new ComboxKeyValue{Key= "指定价", Value="卖2价"},
                    new ComboxKeyValue{Key= "指定价", Value="卖3价"},
                    new ComboxKeyValue{Key= "指定价", Value="卖4价"},
                    new ComboxKeyValue{Key= "指定价", Value="卖5价"},
                    new ComboxKeyValue{Key= "指定价", Value="买1价"},
                    new ComboxKeyValue{Key= "指定价", Value="买2价"},
                    new ComboxKeyValue{Key= "指定价", Value="买3价"},
                    new ComboxKeyValue{Key= "指定价", Value="买4价"},
                    new ComboxKeyValue{Key= "指定价", Value="买5价"},
                    new ComboxKeyValue{Key= "指定价", Value="指定价"}
                };
            }
        }
        public string ProfitEntrustPrice
        {
            get { return GetValue(() => ProfitEntrustPrice); }
            set { SetValue(() => ProfitEntrustPrice, value); }
        }
        /// <summary>
        /// Also hundredths formatted with F2, so an offset of -5 gives "-0.05". It has no check box
        /// and is sent on every call.
        /// </summary>
        public int? ProfitPriceOffset
        {
            get { return GetValue(() => ProfitPriceOffset); }
            set { SetValue(() => ProfitPriceOffset, value); }
        }
        /// <summary>
        /// The loss side has no second check box; CheckValid puts a fixed "1" in the slot where the
        /// profit side passes its ProfitTwo flag.
        /// </summary>
        public bool IsLossOneChecked
        {
            get { return GetValue(() => IsLossOneChecked); }
            set { SetValue(() => IsLossOneChecked, value); }
        }
        public bool IsLossThreeChecked
        {
            get { return GetValue(() => IsLossThreeChecked); }
            set { SetValue(() => IsLossThreeChecked, value); }
        }
        public double? LossOneValue
        {
            get { return GetValue(() => LossOneValue); }
            set { SetValue(() => LossOneValue, value); }
        }
        /// <summary>
        /// Sent unscaled like LossOneValue, and only when IsLossThreeChecked is true; otherwise the
        /// slot gets "0".
        /// </summary>
        public double? LossThreeValue
        {
            get { return GetValue(() => LossThreeValue); }
            set { SetValue(() => LossThreeValue, value); }
        }

        /// <summary>
        /// Same entries as ComboxProfitEntrustAmount, but built as a separate list so each side
        /// binds its own instance.
        /// </summary>
        public IEnumerable<ComboxKeyValue> ComboxLossEntrustAmount
        {
            get
            {
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue{Key= "50%", Value="100%"},
                    new ComboxKeyValue{Key= "49%", Value="99%"},
                    new ComboxKeyValue{Key= "48%", Value="98%"},
                    new ComboxKeyValue{Key= "47%", Value="97%"},
                    new ComboxKeyValue{Key= "46%", Value="96%"},
                    new ComboxKeyValue{Key= "45%", Value="95%"},
                    new ComboxKeyValue{Key= "44%", Value="94%"},
                    new ComboxKeyValue{Key= "43%", Value="93%"},
                    new ComboxKeyValue{Key= "42%", Value="92%"},
                    new ComboxKeyValue{Key= "41%", Value="91%"}
                };
            }
        }
        public string LossEntrustAmount
        {
            get { return GetValue(() => LossEntrustAmount); }
            set { SetValue(() => LossEntrustAmount, value); }
        }
        public IEnumerable<ComboxKeyValue> ComboxLossEntrustPrice
        {
            get
            {
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue{Key= "指定价", Value="当前价"},
                    new ComboxKeyValue{Key= "指定价", Value="最新价"},
                    new ComboxKeyValue{Key= "指定价", Value="卖1价"},
                    new ComboxKeyValue{Key= "指定价", Value="卖2价"},
                    new ComboxKeyValue{Key= "指定价", Value="卖3价"},
                    new ComboxKeyValue{Key= "指定价", Value="卖4价"},
                    new ComboxKeyValue{Key= "指定价", Value="卖5价"},
                    new ComboxKeyValue{Key= "指定价", Value="买1价"},
                    new ComboxKeyValue{Key= "指定价", Value="买2价"},
                    new ComboxKeyValue{Key= "指定价", Value="买3价"},
                    new ComboxKeyValue{Key= "指定价", Value="买4价"},
                    new ComboxKeyValue{Key= "指定价", Value="买5价"},
                    new ComboxKeyValue{Key= "指定价", Value="指定价"}
                };
            }
        }
        public string LossEntrustPrice
        {
            get { return GetValue(() => LossEntrustPrice); }
            set { SetValue(() => LossEntrustPrice, value); }
        }
        /// <summary>
        /// Scaled the same way as ProfitPriceOffset, so 10 is sent as "0.10" and null as "0.00".
        /// </summary>
        public int? LossPriceOffset
        {
            get { return GetValue(() => LossPriceOffset); }
            set { SetValue(() => LossPriceOffset, value); }
        }

        /// <summary>
        /// Sends the rule for each code to the trading service, reporting failures as error
        /// messages.
        /// </summary>
        private bool CheckValid()
        {
            // StockCodes is split on commas only, with no trimming, so "A, B" sends " B". A null
            // StockCodes throws here; an empty string still yields one empty code and one call.
            var codes = StockCodes.Split(',');
            // Split always returns at least one element, so this branch is always taken.
            if(codes.Length> 0)
            {
                // Numbers are formatted with the current culture, so under a culture whose decimal
                // separator is a comma, a ProfitTwoValue of 2 would be sent as "0,02". The same
                // values are reused for every code, so each code receives an identical rule.
                foreach (var item in codes)
                {
                    // One add call per code, in list order; a failing code shows its error and the
                    // loop moves on, so earlier codes stay sent and later ones are still tried.
                    var result = QuantizationStatic.GetApi().MASELLTemplateParamsAdd("华安券商",
                        item, IsProfitOneChecked ? ProfitOneValue.ToString() : "0",
                        IsProfitThreeChecked ? ProfitThreeValue.ToString() : "0",
                        IsProfitTwoChecked ? "1" : "0", (ProfitTwoValue.GetValueOrDefault() * 0.01).ToString("F2"),
                        ProfitEntrustAmount, ProfitEntrustPrice,
                        (ProfitPriceOffset.GetValueOrDefault() * 0.01).ToString("F2"),
                        IsLossOneChecked ? LossOneValue.ToString() : "0",IsLossThreeChecked?LossThreeValue.ToString():"0",
                        "1", LossEntrustAmount, LossEntrustPrice, (LossPriceOffset.GetValueOrDefault() * 0.01).ToString("F2"));
                    // A non-zero ErrorNo marks a failed add. Nothing else in the result is read on
                    // success.
                    if (result.ErrorNo != 0)
                    {
                        // Shows the service's ErrorInfo behind a fixed prefix, once per failing
                        // code, so three bad codes raise three separate boxes before the dialog
                        // closes.
                        MessageBox.Error(".\\trade:" + result.ErrorInfo, "错误");
                    }
                }
            }
            // Returns true even when calls fail, so OK always closes the dialog after the messages
            // are shown.
            return true;
        }
        #endregion



    }
}
