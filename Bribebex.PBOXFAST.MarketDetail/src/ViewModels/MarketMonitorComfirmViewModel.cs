/*
 * Holds the dialog state for setting up a conditional sell order: a trigger price, a price type, a
 * price or price offset, and an amount. The constructor sets the defaults and reads price and
 * amount step sizes for the user's node type from TradeHelper. QuoteCode must be set before
 * OnOpened, which looks up the stock through the company service and then fills EnableAmount with
 * the amount the user can sell. OnEntrust checks the inputs, asks for confirmation, publishes a
 * MarketMonitorMessage for subscribers to act on, and closes the dialog. Nothing in this class
 * places the order itself.
 */
using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using Bribebex.WPF.Controls;
using System.ComponentModel;
using System;
using System.Threading.Tasks;

namespace Bribebex.PBOXFAST.MarketDetail.ViewModels
{
    [Export("MarketMonitorComfirmViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarketMonitorComfirmViewModel : Plugin
    {
        #region Property

        public QuoteCode QuoteCode
        {
            get { return GetValue(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        public double? TriggerPrice
        {
            get { return GetValue(() => TriggerPrice); }
            set { SetValue(() => TriggerPrice, value); }
        }

        public EntrustPriceType EntrustPriceType
        {
            get { return GetValue(() => EntrustPriceType); }
            set { SetValue(() => EntrustPriceType, value); }
        }

        public double EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        public int EntrustPriceOffset
        {
            get { return GetValue(() => EntrustPriceOffset); }
            set { SetValue(() => EntrustPriceOffset, value); }
        }

        public int? EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }

        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        public double EntrustPriceInterval
        {
            get { return GetValue(() => EntrustPriceInterval); }
            set { SetValue(() => EntrustPriceInterval, value); }
        }
        public int PricePrecision
        {
            get { return GetValue(() => PricePrecision); }
            set { SetValue(() => PricePrecision, value); }
        }

        public int EntrustAmountInterval
        {
            get { return GetValue(() => EntrustAmountInterval); }
            set { SetValue(() => EntrustAmountInterval, value); }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// EntrustBS is fixed at '2' and nothing in this class changes it. The step sizes come from
        /// the same entrust property that is later used for the stock lookup.
        /// </summary>
        public MarketMonitorComfirmViewModel()
        {
            EntrustBS = '2';
            EntrustPriceType = EntrustPriceType.FixedPrice;
            PricePrecision = 2;
            EntrustPriceInterval = TradeHelper.GetPriceStep(Constant.DEAL_ENTRUST_PROP, Constant.StockOfNormal, SecuUser.NodeType);
            EntrustAmountInterval = TradeHelper.GetAmountStep(Constant.DEAL_ENTRUST_PROP, Constant.StockOfNormal, SecuUser.NodeType);
        }

        /// <summary>
        /// Reads QuoteCode.MarketCode, so QuoteCode must already be set when this runs. On a reply
        /// error it shows the message and returns, which leaves EnableAmount null.
        /// </summary>
        public async override void OnOpened()
        {
            var exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode);

            var reply = await GetInputConfirm(exchangeType, QuoteCode.ProdCode);

            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "提示");

                return;
            }

            // Uses whatever EntrustPrice holds at open time, which is 0 unless it was set before
            // opening.
            EnableAmount = await CompanyService.Instance.GetCompany(SecuUser).GetEnableSellAmount(reply.Response, EntrustPrice, Constant.DEAL_ENTRUST_PROP);
        }
        #endregion

        #region 事件处理

        /// <summary>
        /// Each read of the property creates a new command bound to OnEntrust.
        /// </summary>
        public DelegateCommand EntrustCommand
        {
            get { return new DelegateCommand(OnEntrust); }
        }

        #endregion

        #region 事件处理

        /// <summary>
        /// Checks run in order: trigger price, then price (only for fixed price), then amount. The
        /// first failure shows a warning, moves focus to that field and returns. For example, a
        /// TriggerPrice of null or 0 stops at the first check. Amount is rejected only when it
        /// equals 0.
        /// </summary>
        private void OnEntrust()
        {
            if (!TriggerPrice.HasValue || TriggerPrice == 0)
            {
                MessageBox.Warn("请输入触发价格!", "提示");
                FocusedElement = FocusedElement.TriggerPrice;
                return;
            }

            if (EntrustPriceType == EntrustPriceType.FixedPrice && EntrustPrice <= 0)
            {
                MessageBox.Warn("请输入入委价格!", "提示");
                FocusedElement = FocusedElement.LimitPrice;
                return;
            }

            if (EntrustAmount == 0)
            {
                MessageBox.Warn("请输入入委数量!", "提示");
                FocusedElement = FocusedElement.Amount;
                return;
            }
            MessageBoxResult answer;
            // For a fixed price the prompt shows EntrustPrice. For other types it shows the price
            // type's description and EntrustPriceOffset instead.
            if (EntrustPriceType == EntrustPriceType.FixedPrice)
            {
                answer = MessageBox.Confirm(string.Format("当市价等于 {0} 时,\n自动发出一笔价格为 {1} 数量为 {2} 的卖出委托", TriggerPrice, EntrustPrice, EntrustAmount), "确认下单");
            }
            else
            {
                answer = MessageBox.Confirm(string.Format("当市价等于 {0} 时,\n自动发出一笔价格为[{1}] ({2})且数量为 {3} 的卖出委托", TriggerPrice, GetEnumDescription(EntrustPriceType), EntrustPriceOffset, EntrustAmount), "确认下单");
            }
            // Only a Yes answer publishes. Any other answer keeps the dialog open with the inputs
            // unchanged.
            if (answer == MessageBoxResult.Yes)
            {
                // TriggerPrice.Value has a value here because the first check returns when it is
                // null. Both price fields are sent whatever the price type, and the subscriber
                // picks which one to use.
                EventAggregator.GetEvent<PubSubEvent<MarketMonitorMessage>>().Publish(new MarketMonitorMessage()
                    {
                        QuoteCode = QuoteCode,
                        TriggerPrice = TriggerPrice.Value,
                        EntrustPriceType = EntrustPriceType,
                        EntrustPrice = EntrustPrice,
                        EntrustPriceOffset = EntrustPriceOffset,
                        EntrustAmount = EntrustAmount
                    });

                MessageBox.Success("提交成功，系统将在合适的条件下自动为您下单！", "提示");

                // Closes only after the success message has been shown.
                TryClose();
            }
        }

        /// <summary>
        /// Looks up the enum's field by its name through reflection and returns its Description
        /// attribute text, or the bare name if there is none. For example, a member marked
        /// [Description("x")] gives "x". A value with no matching named field, such as an undefined
        /// cast integer, makes GetField return null, and the next call then throws.
        /// </summary>
        public string GetEnumDescription(Enum enumValue)
        {
            string str = enumValue.ToString();
            object[] objs = enumValue.GetType().GetField(str).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (objs == null || objs.Length == 0)
                return str;    //如果没有定义Description特性，则返回枚举常量名    
            return ((DescriptionAttribute)objs[0]).Description;    //否则返回Description特性的描述信息             
        }

        /// <summary>
        /// The request always carries the same entrust property used for the step sizes. The
        /// returned task is not awaited here; OnOpened awaits it.
        /// </summary>
        private Task<Reply<InputConfirmResponse>> GetInputConfirm(string exchangeType, string stockCode)
        {
            var request = new InputConfirmRequest(SecuUser)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
                EntrustProp = Constant.DEAL_ENTRUST_PROP
            };

            return CompanyService.Instance.GetCompany(SecuUser).GetStockInfo(request);
        }

        #endregion

    }
}
