/*
 * Backs a dialog for altering a swerve order, and it closes with DialogResult true only after the
 * entered values pass validation. The constructor uses ExchangeType to build the entrust-mode and
 * price-prop choices and reads the terminal's split settings. OnOpened must run after the caller
 * sets SelectedStock and StockType. It copies the stock code into Text and sets the price step,
 * the price precision and the amount step. Choosing a stock queries InputConfirm and fills
 * BasePrice from the last price, and editing the code clears the entry fields. All state lives in
 * properties stored through the Plugin base's GetValue/SetValue.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class SwerveAlterViewModel : Plugin
    {


        /// <summary>
        /// 沪A交易类型信息
        /// </summary>
        private readonly List<string> shEntrustPropList
            = new List<string>
            {
                "5",
                "1",
                "Q",
                "R",
                "U",
                "S",
                "V",
                "9",
                "w",
                "x",
                "y",
                "z"
            };

        /// <summary>
        /// 深A交易类型信息
        /// </summary>
        private readonly List<string> szEntrustPropList
            = new List<string>
            {
                "5",
                "1",
                "Q",
                "9"
            };

        /// <summary>
        /// 股票类别
        /// </summary>
        public string StockType { get; set; }

        /// <summary>
        /// 交易所类别
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 是否启用拆单
        /// </summary>
        public bool EnableSpit
        {
            // Set once in the constructor: false for "M"/"N" and true for every other exchange
            // type. Nothing else in this class changes it.
            get { return GetValue(() => EnableSpit); }
            set { SetValue(() => EnableSpit, value); }
        }


        /// <summary>
        /// 对话框结果
        /// </summary>
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }


        /// <summary>
        /// 文本输入值
        /// </summary>
        public string Text
        {
            get { return GetValue(() => Text); }
            set
            {
                // When the new value is null or empty, the callback wipes the price, ratio, offset
                // and amount fields through ClearStockInfo. SelectedStock itself is left as it
                // was.
                SetValue(() => Text, value, () =>
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        ClearStockInfo();
                    }
                });
            }
        }

        /// <summary>
        /// 选择的股票
        /// </summary>
        public QuoteCode SelectedStock
        {
            get { return GetValue(() => SelectedStock); }
            set { SetValue(() => SelectedStock, value); }
        }


        /// <summary>
        /// Filled from the InputConfirm reply's LastPrice in OnStockCodeSelected. OnAlter rejects
        /// both null and 0.
        /// </summary>
        public double? BasePrice
        {
            get { return GetValue(() => BasePrice); }
            set { SetValue(() => BasePrice, value); }
        }

        /// <summary>
        /// OnAlter treats null and 0 alike as missing here. CallbackRatio only has to be non-null,
        /// so a callback ratio of 0 passes.
        /// </summary>
        public double? RiseFallRatio
        {
            get { return GetValue(() => RiseFallRatio); }
            set { SetValue(() => RiseFallRatio, value); }
        }


        public double? CallbackRatio
        {
            get { return GetValue(() => CallbackRatio); }
            set { SetValue(() => CallbackRatio, value); }
        }

        /// <summary>
        /// OnAlter rejects only null here, so an offset of 0 is accepted.
        /// </summary>
        public int? PriceOffset
        {
            get { return GetValue(() => PriceOffset); }
            set { SetValue(() => PriceOffset, value); }
        }

        /// <summary>
        /// Both null and 0 are rejected by OnAlter.
        /// </summary>
        public int? EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        public bool IsIgnorePriceOne
        {
            get { return GetValue(() => IsIgnorePriceOne); }
            set { SetValue(() => IsIgnorePriceOne, value); }
        }


        public ObservableCollection<string> PriceProps
        {
            get { return GetValue(() => PriceProps); }
            set { SetValue(() => PriceProps, value); }
        }


        public string SelectedPriceProp
        {
            get { return GetValue(() => SelectedPriceProp); }
            set { SetValue(() => SelectedPriceProp, value); }
        }

        public SplitTypeEnum SplitType
        {
            get { return GetValue(() => SplitType); }
            set { SetValue(() => SplitType, value); }
        }

        public SwerveEntrustMode EntrustMode
        {
            get { return GetValue(() => EntrustMode); }
            set { SetValue(() => EntrustMode, value); }
        }

        public bool IsSupportSecuEntrustSplit
        {
            get { return GetValue(() => IsSupportSecuEntrustSplit); }
            set { SetValue(() => IsSupportSecuEntrustSplit, value); }
        }

        /// <summary>
        /// Also serves as the fallback source for PricePrecision when no quote snapshot exists. It
        /// must therefore be assigned before InitializePricePrecision runs, which OnOpened does.
        /// </summary>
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

        /// <summary>
        /// OnAlter reads this to refuse splitting for modes whose enum value is above SecuSell.
        /// </summary>
        public bool IsSupportCrdtEntrustSplit
        {
            get { return GetValue(() => IsSupportCrdtEntrustSplit); }
            set { SetValue(() => IsSupportCrdtEntrustSplit, value); }
        }

        /// <summary>
        /// 买卖类型集合
        /// </summary>
        public List<object> EntrustModeList
        {
            get { return GetValue(() => EntrustModeList); }
            set { SetValue(() => EntrustModeList, value); }
        }


        /// <summary>
        /// ExchangeType is assigned first because both list initializers branch on it. For example,
        /// "M" yields the two HK modes, EnableSpit false and price props built from
        /// szEntrustPropList.
        /// </summary>
        public SwerveAlterViewModel(string exchangtype)
        {
            ExchangeType = exchangtype;

            // 初始化交易类型
            InitializeEntrustModeList();

            // 初始化价格类型
            InitializePriceProps();

            // 当前终端是否支持普通委托拆单
            IsSupportSecuEntrustSplit = TradeHelper.GetTerminalConfig(1002);

            // 当前终端是否支持融资融券委托拆单
            IsSupportCrdtEntrustSplit = TradeHelper.GetTerminalConfig(1003);
        }


        /// <summary>
        /// Reads SelectedStock.ProdCode directly, so a stock must be set before the dialog opens.
        /// The price step is fetched before InitializePricePrecision because that method may fall
        /// back to it.
        /// </summary>
        public override void OnOpened()
        {
            Text = SelectedStock.ProdCode;

            // 初始化委托价格步长
            EntrustPriceInterval = TradeHelper.GetPriceStep(StockType, ExchangeType, SecuUser.NodeType);

            // 初始化价格精度
            InitializePricePrecision();

            // 初始化委托数量步长
            EntrustAmountInterval = TradeHelper.GetAmountStep(StockType, ExchangeType, SecuUser.NodeType);
        }

        public ICommand CancelCommand
        {
            // Each read of a command property builds a new DelegateCommand. No command state is
            // kept between reads.
            get { return new DelegateCommand(OnCancel); }
        }

        public ICommand AlterCommand
        {
            get { return new DelegateCommand(OnAlter); }
        }

        public ICommand StockCodeTextChangedCommand
        {
            get { return new DelegateCommand(OnStockCodeTextChanged); }
        }


        public ICommand StockCodeSelectedCommand
        {
            get { return new DelegateCommand(OnStockCodeSelected); }
        }


        private void OnStockCodeTextChanged()
        {
            // Clears the entry fields when no stock is selected or the typed code differs from the
            // selected stock's code. This stops values entered for one stock from staying on
            // screen after the code changes.
            if (SelectedStock == null || Text != SelectedStock.ProdCode)
            {
                ClearStockInfo();
            }
        }

        // 初始化价格精度
        private void InitializePricePrecision()
        {
            // With no stock there is nothing to look up, and PricePrecision keeps its previous
            // value.
            if (SelectedStock == null)
                return;

            var snapshot =
                QuoteHelper.GetSnapshot(SelectedStock.ProdCode,
                    SelectedStock.MarketCode);

            // Prefers the market precision from the quote snapshot. Otherwise it derives the
            // precision from the price step via Utility.GetPrecision.
            if (snapshot != null && snapshot.MarketInfo != null)
            {
                PricePrecision = snapshot.MarketInfo.PricePrecision;
            }
            else
            {
                PricePrecision = Utility.GetPrecision(EntrustPriceInterval);
            }
        }

        private async void OnStockCodeSelected()
        {
            // The exchange type sent here comes from the stock's market code, not from the
            // ExchangeType property.
            var response =
                await
                    QueryInputConfirm(SelectedStock.ProdCode,
                        MarketExchangeTypeHelper.MarketCodeToExchangeType(SelectedStock.MarketCode));

            if (response.HasError)
            {
                // Error 101015 only clears the fields and keeps the typed code. Any other error
                // shows the message and empties Text, which also clears the fields through the
                // Text setter. Both paths then return focus to the stock code box.
                if (response.ErrorNo == 101015)
                {
                    ClearStockInfo();
                }
                else
                {
                    MessageBox.Error(response.ErrorInfo, "改单");
                    Text = string.Empty;
                }

                FocusedElement = FocusedElement.Ctrl_StockCode;

                return;
            }
            // On success only BasePrice changes, and the ratios, offset and amount keep whatever
            // they held.
            BasePrice = response.Response.LastPrice;
        }


        private void OnCancel()
        {
            // DialogResult is set before closing so the caller sees the dialog was cancelled.
            DialogResult = false;
            TryClose();
        }

        private void OnAlter()
        {
            // The checks run in a fixed order and stop at the first failure after showing a
            // message and focusing that control. The user therefore fixes one field at a time.
            if ((BasePrice ?? 0) == 0)
            {
                MessageBox.Info("请输入有效的基准价。", "改单");
                FocusedElement = FocusedElement.Ctrl_BasePrice;

                return;
            }


            if ((RiseFallRatio ?? 0) == 0)
            {
                MessageBox.Info("监控涨跌幅不能为空。", "改单");
                FocusedElement = FocusedElement.Ctrl_RiseFallRatio;

                return;
            }


            if (CallbackRatio == null)
            {
                MessageBox.Info("监控回拉幅不能为空。", "改单");
                FocusedElement = FocusedElement.Ctrl_CallbackRatio;

                return;
            }

            if (PriceOffset == null)
            {
                MessageBox.Info("请输入买入档位。", "改单");
                FocusedElement = FocusedElement.Ctrl_BuyLevel;
                return;
            }

            if ((EntrustAmount ?? 0) == 0)
            {
                MessageBox.Info("请输入委托数量。", "改单");
                FocusedElement = FocusedElement.Ctrl_EntrustAmount;
                return;
            }

            // 当前终端不支持融资融券拆单并且拆单类型不是不拆单并且委托类型为融资融券委托类型
            if (!IsSupportCrdtEntrustSplit &&
                SplitType != SplitTypeEnum.NoSplit &&
                EntrustMode > SwerveEntrustMode.SecuSell)
            {
                // Blocks only when all three conditions hold: the terminal lacks credit split
                // support, a split type other than NoSplit is chosen, and the mode's enum value is
                // greater than SecuSell.
                MessageBox.Info("融资融券挂单不支持拆单！", "改单");
                return;
            }



            // Reached only after every check passes, so a true result tells the caller the entered
            // values can be read.
            DialogResult = true;
            TryClose();
        }


        private void ClearStockInfo()
        {
            // Only the numeric entry fields are reset. Text, SelectedStock, the split type and the
            // entrust mode stay untouched.
            BasePrice = null;
            RiseFallRatio = null;
            CallbackRatio = null;
            PriceOffset = null;
            EntrustAmount = null;
        }


        private async Task<Reply<InputConfirmResponse>> QueryInputConfirm(string stockCode, string exchangeType)
        {
            // Always sends EntrustPropConst.Normal, whatever SelectedPriceProp holds.
            var request = new InputConfirmRequest(SecuUser)
            {
                EntrustProp = EntrustPropConst.Normal,
                StockCode = stockCode,
                ExchangeType = exchangeType
            };

            return await SecuUser.Api.InputConfirm(request);
        }


        private void InitializeStockEntrustModeList()
        {
            // Users with credit rights get six modes, including the credit ones. All other users
            // get only buy and sell.
            if (Global.HasCreditRight)
            {
                EntrustModeList =
                    new List<object>
                    {
                        new {Text = "买入", Value = SwerveEntrustMode.SecuBuy},
                        new {Text = "卖出", Value = SwerveEntrustMode.SecuSell},
                        new {Text = "融资买入", Value = SwerveEntrustMode.CollBuy},
                        new {Text = "融券卖出", Value = SwerveEntrustMode.CollSell},
                        new {Text = "担保品买入", Value = SwerveEntrustMode.FinanceBuy},
                        new {Text = "卖券还款", Value = SwerveEntrustMode.SecuritySell},
                    };
            }
            else
            {
                EntrustModeList =
                    new List<object>
                    {
                        new {Text = "买入", Value = SwerveEntrustMode.SecuBuy},
                        new {Text = "卖出", Value = SwerveEntrustMode.SecuSell},
                    };
            }
        }

        /// <summary>
        /// 初始化交易类别
        /// </summary>
        private void InitializeEntrustModeList()
        {
            // "M" and "N" are treated as the HK connection case, which offers HK buy and sell
            // modes and turns splitting off.
            bool isHkConnection = ExchangeType == "M" || ExchangeType == "N";
            if (isHkConnection)
            {
                EntrustModeList = new List<object>
                {
                    new { Text = "买入", Value = SwerveEntrustMode.HKBuy },
                    new { Text = "卖出", Value = SwerveEntrustMode.HKSell }
                };
                EnableSpit = false;
            }
            else
            {
                InitializeStockEntrustModeList();
                EnableSpit = true;
            }
        }

        /// <summary>
        /// 初始化价格类型
        /// </summary>
        private void InitializePriceProps()
        {
            if (ExchangeType == "M" || ExchangeType == "N")
            {
                // Uses the same "M"/"N" test as InitializeEntrustModeList. The new
                // ObservableCollection copies the list, so changes to PriceProps leave the
                // readonly source list unchanged.
                PriceProps = new ObservableCollection<string>(szEntrustPropList);
                SelectedPriceProp = PriceProps[0];
                return;
            }

            PriceProps = new ObservableCollection<string>(shEntrustPropList);
            SelectedPriceProp = PriceProps[0];
        }
    }
}
