/*
 * A bindable settings view model for one trade configuration. It holds regular-trade, conditional
 * buy, conditional sell and not-buy/not-sell values, each with its own default, and loads them
 * from a query API for an id. It writes them back as one JSON document and leaves the buy and sell
 * template parts to two child view models. The calls must run in order: UpdateParam creates the
 * children, InitInterface sets the id and loads values, and SaveInterface serializes and saves.
 * Two commands publish messages on the event aggregator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using System.Linq.Expressions;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using System.Windows.Input;
using Bribebex.PTrade.Quantization.Models;
using Newtonsoft.Json;
using System.Windows;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// MEF exports the class under a named contract as IPlugin. NonShared means each import gets a
    /// new instance, so the fields below are never shared between two plugin instances.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared), Export("WQuantFilterTradeViewModel", typeof(IPlugin))]
    public class WQuantFilterTradeViewModel : Plugin
    {
        /// <summary>
        /// The id passed to InitInterface. When it is null or empty, MapParam stops after resetting
        /// the defaults and never calls the query API.
        /// </summary>
        private string NotebookId;
        /// <summary>
        /// The id type sent with the query in MapParam. The constructor sets a default, and
        /// InitInterface replaces it on every call.
        /// </summary>
        private string idtype;
        /// <summary>
        /// These defaults match the first block of MapParam value for value. A new instance and a
        /// reload with no id end up in the same state.
        /// </summary>
        public WQuantFilterTradeViewModel()
        {
            // InitInterface overwrites this default before MapParam uses it.
            idtype = ProtectedStrings.Get(25340);
            // A value of 1 selects the regular-trade section and any other value selects the
            // conditional one; see SaveInterface for how it becomes two flag strings.
            RegularTradeType = 1;
            RegularPeriod = 20;
            CurRegularTime = ProtectedStrings.Get(52886);
            RegularHoldAmout = 10;
            CurRegularWT = ProtectedStrings.Get(52900);
            RegularMaxBW = 100;
            CheckRegularMaxBW = false;
            PickPeriod = 3;
            BuyPeriod = 3;
            CurBuyTime = ProtectedStrings.Get(52886);
            CheckBuyTime = false;
            BuyHoldAmout = 10;
            // This is the only Check flag that starts true. SaveInterface writes the
            // maximum-position flag for conditional buys as set unless the user clears it.
            CheckBuyHoldAmout = true;
            CurBuyWT = ProtectedStrings.Get(52900);
            BuyMaxHW = 100;
            CheckBuyMaxHW = false;
            BuyMinBW = 1;
            CheckBuyMinBW = false;
            SellPeriod = 1;
            SellHoldDay = 5;
            CheckSellHoldDay = false;
            SellProfitRatio = 20;
            CheckSellProfitRatio = false;
            SellLossRatio = 20;
            CheckSellLossRatio = false;
            SellMaxDown = 10;
            CheckSellMaxDown = false;
            CurNoBuyDown = ProtectedStrings.Get(36548);
            CurNoSellUp = ProtectedStrings.Get(36548);
            NoSellHoldDay = 0;
            CheckNoSellHoldDay = false;
        }

        public override void OnOpened()
        {

        }

        /// <summary>
        /// This must run before InitInterface or SaveInterface, because both call into the two
        /// template plugins and would throw NullReferenceException while those are still null.
        /// </summary>
        public override void UpdateParam(object param)
        {
            // The buy template is resolved by the same key as the sell template. The two differ
            // only in the parameter array handed to UpdateParam.
            WQuantTradeBuyTemplatePlugin = IoC.Get<WQuantTemplateViewModel>(ProtectedStrings.Get(52022));
            // The array has three elements: a shared first string, a second string that tells buy
            // from sell, and an empty third element.
            string[] pTradeParams1 = new string[3] { ProtectedStrings.Get(52912), ProtectedStrings.Get(53008), "" };
            WQuantTradeBuyTemplatePlugin.UpdateParam(pTradeParams1);

            // The sell counterpart of the buy template setup. Only the second array element
            // differs.
            WQuantTradeSellTemplatePlugin = IoC.Get<WQuantTemplateViewModel>(ProtectedStrings.Get(52022));
            string[] pTradeParams2 = new string[3] { ProtectedStrings.Get(52912), ProtectedStrings.Get(53098), "" };
            WQuantTradeSellTemplatePlugin.UpdateParam(pTradeParams2);
        }

        /// <summary>
        /// A value of 1 selects regular trading. MapParam sets 2 whenever the loaded
        /// regular_trade_flag differs from the string at 36548.
        /// </summary>
        public int RegularTradeType
        {
            get { return GetValue<int>(() => RegularTradeType); }
            set { SetValue(() => RegularTradeType, value); }
        }
        

        /// <summary>
        /// This child view model owns the buy-side template. It is created in UpdateParam, loaded
        /// in InitInterface and saved in SaveInterface after this class's own save.
        /// </summary>
        public WQuantTemplateViewModel WQuantTradeBuyTemplatePlugin
        {
            get { return GetValue<WQuantTemplateViewModel>(() => WQuantTradeBuyTemplatePlugin); }
            set { SetValue(() => WQuantTradeBuyTemplatePlugin, value); }
        }

        /// <summary>
        /// The sell-side counterpart of WQuantTradeBuyTemplatePlugin, with the same lifecycle.
        /// </summary>
        public WQuantTemplateViewModel WQuantTradeSellTemplatePlugin
        {
            get { return GetValue<WQuantTemplateViewModel>(() => WQuantTradeSellTemplatePlugin); }
            set { SetValue(() => WQuantTradeSellTemplatePlugin, value); }
        }

        public int RegularPeriod
        {
            get { return GetValue<int>(() => RegularPeriod); }
            set { SetValue(() => RegularPeriod, value); }
        }

        /// <summary>
        /// Each get builds a new list. Key and Value are the same string in every entry, so a
        /// selection stored in CurRegularTime stays the same whichever member a binding reads. The
        /// default time from 52886 is the last entry.
        /// </summary>
        public List<QuantizationKeyValue> ComboxRegularTime
        {
            get
            {
                return new List<QuantizationKeyValue>()
                {
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53190), Value = ProtectedStrings.Get(53190) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53202), Value = ProtectedStrings.Get(53202) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53216), Value = ProtectedStrings.Get(53216) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53230), Value = ProtectedStrings.Get(53230) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53244), Value = ProtectedStrings.Get(53244) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53258), Value = ProtectedStrings.Get(53258) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53272), Value = ProtectedStrings.Get(53272) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53286), Value = ProtectedStrings.Get(53286) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53300), Value = ProtectedStrings.Get(53300) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(52886), Value = ProtectedStrings.Get(52886) }
                };
            }
        }

        /// <summary>
        /// The default is the time string from 52886, which appears in ComboxRegularTime. MapParam
        /// can overwrite it with any string the query returns, even one not in the list.
        /// </summary>
        public string CurRegularTime
        {
            get { return GetValue<string>(() => CurRegularTime); }
            set { SetValue(() => CurRegularTime, value); }
        }

        public int RegularHoldAmout
        {
            get { return GetValue<int>(() => RegularHoldAmout); }
            set { SetValue(() => RegularHoldAmout, value); }
        }

        /// <summary>
        /// This list holds one entry, so the default CurRegularWT is the only choice it offers.
        /// </summary>
        public List<QuantizationKeyValue> ComboxRegularWT
        {
            get
            {
                return new List<QuantizationKeyValue>()
                {
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(52900), Value = ProtectedStrings.Get(52900) }
                };
            }
        }

        public string CurRegularWT
        {
            get { return GetValue<string>(() => CurRegularWT); }
            set { SetValue(() => CurRegularWT, value); }
        }

        /// <summary>
        /// RegularMaxBW is written as max_buy_weight. Its Check flag is saved separately, so the
        /// number is kept even while the flag is off.
        /// </summary>
        public decimal RegularMaxBW
        {
            get { return GetValue<decimal>(() => RegularMaxBW); }
            set { SetValue(() => RegularMaxBW, value); }
        }

        public bool CheckRegularMaxBW
        {
            get { return GetValue<bool>(() => CheckRegularMaxBW); }
            set { SetValue(() => CheckRegularMaxBW, value); }
        }

        /// <summary>
        /// The entries and their order match ComboxRegularTime.
        /// </summary>
        public List<QuantizationKeyValue> ComboxBuyTime
        {
            get
            {
                return new List<QuantizationKeyValue>()
                {
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53190), Value = ProtectedStrings.Get(53190) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53202), Value = ProtectedStrings.Get(53202) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53216), Value = ProtectedStrings.Get(53216) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53230), Value = ProtectedStrings.Get(53230) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53244), Value = ProtectedStrings.Get(53244) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53258), Value = ProtectedStrings.Get(53258) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53272), Value = ProtectedStrings.Get(53272) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53286), Value = ProtectedStrings.Get(53286) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53300), Value = ProtectedStrings.Get(53300) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(52886), Value = ProtectedStrings.Get(52886) }
                };
            }
        }

        public string CurBuyTime
        {
            get { return GetValue<string>(() => CurBuyTime); }
            set { SetValue(() => CurBuyTime, value); }
        }

        /// <summary>
        /// Paired with CurBuyTime. It is saved as time_flag using the 36548 string when true and
        /// the 33344 string when false.
        /// </summary>
        public bool CheckBuyTime
        {
            get { return GetValue<bool>(() => CheckBuyTime); }
            set { SetValue(() => CheckBuyTime, value); }
        }

        /// <summary>
        /// Saved as pick_period in the buy section. It has no Check flag, so it is always written.
        /// </summary>
        public int PickPeriod
        {
            get { return GetValue<int>(() => PickPeriod); }
            set { SetValue(() => PickPeriod, value); }
        }

        public int BuyPeriod
        {
            get { return GetValue<int>(() => BuyPeriod); }
            set { SetValue(() => BuyPeriod, value); }
        }

        public int BuyHoldAmout
        {
            get { return GetValue<int>(() => BuyHoldAmout); }
            set { SetValue(() => BuyHoldAmout, value); }
        }

        public bool CheckBuyHoldAmout
        {
            get { return GetValue<bool>(() => CheckBuyHoldAmout); }
            set { SetValue(() => CheckBuyHoldAmout, value); }
        }

        public List<QuantizationKeyValue> ComboxBuyWT
        {
            get
            {
                return new List<QuantizationKeyValue>()
                {
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(52900), Value = ProtectedStrings.Get(52900) }
                };
            }
        }

        public string CurBuyWT
        {
            get { return GetValue<string>(() => CurBuyWT); }
            set { SetValue(() => CurBuyWT, value); }
        }

        /// <summary>
        /// As with every value that has a Check property, SaveInterface writes both the number and
        /// the flag. Turning the flag off does not clear the number.
        /// </summary>
        public decimal BuyMaxHW
        {
            get { return GetValue<decimal>(() => BuyMaxHW); }
            set { SetValue(() => BuyMaxHW, value); }
        }

        public bool CheckBuyMaxHW
        {
            get { return GetValue<bool>(() => CheckBuyMaxHW); }
            set { SetValue(() => CheckBuyMaxHW, value); }
        }

        public decimal BuyMinBW
        {
            get { return GetValue<decimal>(() => BuyMinBW); }
            set { SetValue(() => BuyMinBW, value); }
        }

        public bool CheckBuyMinBW
        {
            get { return GetValue<bool>(() => CheckBuyMinBW); }
            set { SetValue(() => CheckBuyMinBW, value); }
        }

        /// <summary>
        /// Saved as sell_period. It has no Check flag.
        /// </summary>
        public int SellPeriod
        {
            get { return GetValue<int>(() => SellPeriod); }
            set { SetValue(() => SellPeriod, value); }
        }

        public int SellHoldDay
        {
            get { return GetValue<int>(() => SellHoldDay); }
            set { SetValue(() => SellHoldDay, value); }
        }

        public bool CheckSellHoldDay
        {
            get { return GetValue<bool>(() => CheckSellHoldDay); }
            set { SetValue(() => CheckSellHoldDay, value); }
        }

        public decimal SellProfitRatio
        {
            get { return GetValue<decimal>(() => SellProfitRatio); }
            set { SetValue(() => SellProfitRatio, value); }
        }

        public bool CheckSellProfitRatio
        {
            get { return GetValue<bool>(() => CheckSellProfitRatio); }
            set { SetValue(() => CheckSellProfitRatio, value); }
        }

        public decimal SellLossRatio
        {
            get { return GetValue<decimal>(() => SellLossRatio); }
            set { SetValue(() => SellLossRatio, value); }
        }

        public bool CheckSellLossRatio
        {
            get { return GetValue<bool>(() => CheckSellLossRatio); }
            set { SetValue(() => CheckSellLossRatio, value); }
        }

        public decimal SellMaxDown
        {
            get { return GetValue<decimal>(() => SellMaxDown); }
            set { SetValue(() => SellMaxDown, value); }
        }

        public bool CheckSellMaxDown
        {
            get { return GetValue<bool>(() => CheckSellMaxDown); }
            set { SetValue(() => CheckSellMaxDown, value); }
        }

        /// <summary>
        /// Unlike the time lists, Key and Value differ here. CurNoBuyDown defaults to the Value of
        /// the first entry (36548), and SaveInterface writes the Cur value as it stands.
        /// </summary>
        public List<QuantizationKeyValue> ComboxNoBuyDown
        {
            get
            {
                // The Value strings are the same pair, 36548 and 33344, that this class uses for
                // every flag.
                return new List<QuantizationKeyValue>()
                {
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(44738), Value = ProtectedStrings.Get(36548) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53314), Value = ProtectedStrings.Get(33344) }
                };
            }
        }

        /// <summary>
        /// MapParam fills this from not_buy.down_limit_status and sends it back unchanged on save.
        /// </summary>
        public string CurNoBuyDown
        {
            get { return GetValue<string>(() => CurNoBuyDown); }
            set { SetValue(() => CurNoBuyDown, value); }
        }

        /// <summary>
        /// Same entries as ComboxNoBuyDown.
        /// </summary>
        public List<QuantizationKeyValue> ComboxNoSellUp
        {
            get
            {
                return new List<QuantizationKeyValue>()
                {
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(44738), Value = ProtectedStrings.Get(36548) },
                    new QuantizationKeyValue() { Key = ProtectedStrings.Get(53314), Value = ProtectedStrings.Get(33344) }
                };
            }
        }

        public string CurNoSellUp
        {
            get { return GetValue<string>(() => CurNoSellUp); }
            set { SetValue(() => CurNoSellUp, value); }
        }

        /// <summary>
        /// Saved as not_sell.hold_days together with CheckNoSellHoldDay. The default of 0 is
        /// written even when the flag is off.
        /// </summary>
        public int NoSellHoldDay
        {
            get { return GetValue<int>(() => NoSellHoldDay); }
            set { SetValue(() => NoSellHoldDay, value); }
        }

        public bool CheckNoSellHoldDay
        {
            get { return GetValue<bool>(() => CheckNoSellHoldDay); }
            set { SetValue(() => CheckNoSellHoldDay, value); }
        }

        /// <summary>
        /// Each get returns a new DelegateCommand. The message shares its Type with NextCommand, so
        /// subscribers can tell the two apart only by Id.
        /// </summary>
        public ICommand PreviousCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    WQuantMessage message = new WQuantMessage
                    {
                        Type = ProtectedStrings.Get(52724),
                        Id = ProtectedStrings.Get(788)
                    };

                    // The message is published through the base EventAggregator, and this class
                    // does not wait for any subscriber.
                    EventAggregator.GetEvent<PubSubEvent<WQuantMessage>>().Publish(message);
                });
            }
        }

        /// <summary>
        /// Same as PreviousCommand but with a different Id string.
        /// </summary>
        public ICommand NextCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    WQuantMessage message = new WQuantMessage
                    {
                        Type = ProtectedStrings.Get(52724),
                        Id = ProtectedStrings.Get(23120)
                    };

                    EventAggregator.GetEvent<PubSubEvent<WQuantMessage>>().Publish(message);
                });
            }
        }

        /// <summary>
        /// MapParam first resets every property to the constructor defaults so that values from an
        /// earlier id do not survive a reload. If the id is empty it stops there. Otherwise it
        /// overlays whatever the query returns.
        /// </summary>
        private void MapParam()
        {
            RegularTradeType = 1;
            RegularPeriod = 20;
            CurRegularTime = ProtectedStrings.Get(52886);
            RegularHoldAmout = 10;
            CurRegularWT = ProtectedStrings.Get(52900);
            RegularMaxBW = 100;
            CheckRegularMaxBW = false;
            PickPeriod = 3;
            BuyPeriod = 3;
            CurBuyTime = ProtectedStrings.Get(52886);
            CheckBuyTime = false;
            BuyHoldAmout = 10;
            CheckBuyHoldAmout = true;
            CurBuyWT = ProtectedStrings.Get(52900);
            BuyMaxHW = 100;
            CheckBuyMaxHW = false;
            BuyMinBW = 1;
            CheckBuyMinBW = false;
            SellPeriod = 1;
            SellHoldDay = 5;
            CheckSellHoldDay = false;
            SellProfitRatio = 20m;
            CheckSellProfitRatio = false;
            SellLossRatio = 20m;
            CheckSellLossRatio = false;
            SellMaxDown = 10m;
            CheckSellMaxDown = false;
            CurNoBuyDown = ProtectedStrings.Get(36548);
            CurNoSellUp = ProtectedStrings.Get(36548);
            NoSellHoldDay = 0;
            CheckNoSellHoldDay = false;
            // With no id there is nothing to query, and the view keeps the defaults.
            if (string.IsNullOrEmpty(NotebookId))
                return;
            // The key from 53324 matches the one SaveInterface passes to WQuantModify, so load and
            // save work on the same record. idtype goes only to the query.
            var apiResult = QuantizationStatic.GetApi().WQuantQuery(idtype, ProtectedStrings.Get(53324), NotebookId);
            // If ErrorNo is not zero, the defaults set above stay and no error is reported from
            // here.
            if (apiResult.ErrorNo == 0)
            {
                WQuantTradeParamsInfo resultObj = JsonConvert.DeserializeObject<WQuantTradeParamsInfo>(apiResult.Result);
                // A null deserialization result, such as JSON null, leaves every default in place.
                if (resultObj != null)
                {
                    // Example: if regular_trade_flag equals the 36548 string, the type becomes 1;
                    // if it is the 33344 string, null or anything else, the type becomes 2. Saving
                    // type 1 writes the 36548 string back, so type 1 round-trips.
                    if (resultObj.regular_trade_flag == ProtectedStrings.Get(36548))
                        RegularTradeType = 1;
                    else
                        RegularTradeType = 2;
                    // Each section is applied only when present. A missing section keeps its
                    // defaults while the other sections still load.
                    if (resultObj.regular_trade != null)
                    {
                        RegularPeriod = resultObj.regular_trade.period;
                        CurRegularTime = resultObj.regular_trade.time;
                        RegularHoldAmout = resultObj.regular_trade.max_position;
                        CurRegularWT = resultObj.regular_trade.weight_type;
                        RegularMaxBW = resultObj.regular_trade.max_buy_weight;
                        // A flag counts as set only when it equals the 36548 string exactly. Any
                        // other value, including null, leaves the checkbox cleared.
                        CheckRegularMaxBW = resultObj.regular_trade.max_buy_weight_flag == ProtectedStrings.Get(36548);
                    }
                    // buy, sell, not_buy and not_sell are checked on their own, so one missing
                    // part does not block the rest.
                    if (resultObj.condition_trade != null)
                    {
                        if (resultObj.condition_trade.buy != null)
                        {
                            PickPeriod = resultObj.condition_trade.buy.pick_period;
                            BuyPeriod = resultObj.condition_trade.buy.buy_period;
                            CurBuyTime = resultObj.condition_trade.buy.time;
                            CheckBuyTime = resultObj.condition_trade.buy.time_flag == ProtectedStrings.Get(36548);
                            BuyHoldAmout = resultObj.condition_trade.buy.max_position;
                            CheckBuyHoldAmout = resultObj.condition_trade.buy.max_position_flag == ProtectedStrings.Get(36548);
                            CurBuyWT = resultObj.condition_trade.buy.weight_type;
                            BuyMaxHW = resultObj.condition_trade.buy.max_hold_weight;
                            CheckBuyMaxHW = resultObj.condition_trade.buy.max_hold_weight_flag == ProtectedStrings.Get(36548);
                            BuyMinBW = resultObj.condition_trade.buy.min_buy_weight;
                            CheckBuyMinBW = resultObj.condition_trade.buy.min_buy_weight_flag == ProtectedStrings.Get(36548);
                        }
                        if (resultObj.condition_trade.sell != null)
                        {
                            SellPeriod = resultObj.condition_trade.sell.sell_period;
                            SellHoldDay = resultObj.condition_trade.sell.hold_days;
                            CheckSellHoldDay = resultObj.condition_trade.sell.hold_days_flag == ProtectedStrings.Get(36548);
                            SellProfitRatio = resultObj.condition_trade.sell.profit_trade_ratio;
                            CheckSellProfitRatio = resultObj.condition_trade.sell.profit_trade_ratio_flag == ProtectedStrings.Get(36548);
                            SellLossRatio = resultObj.condition_trade.sell.loss_trade_ratio;
                            CheckSellLossRatio = resultObj.condition_trade.sell.loss_trade_ratio_flag == ProtectedStrings.Get(36548);
                            SellMaxDown = resultObj.condition_trade.sell.max_down;
                            CheckSellMaxDown = resultObj.condition_trade.sell.max_down_flag == ProtectedStrings.Get(36548);
                        }
                        if (resultObj.condition_trade.not_buy != null)
                        {
                            // Only the down-limit status is read for not_buy, matching the single
                            // not_buy field SaveInterface writes.
                            CurNoBuyDown = resultObj.condition_trade.not_buy.down_limit_status;
                        }
                        // not_sell carries a status, a day count and its flag, each mapped to its
                        // own property.
                        if (resultObj.condition_trade.not_sell != null)
                        {
                            CurNoSellUp = resultObj.condition_trade.not_sell.up_limit_status;
                            NoSellHoldDay = resultObj.condition_trade.not_sell.hold_days;
                            CheckNoSellHoldDay = resultObj.condition_trade.not_sell.hold_days_flag == ProtectedStrings.Get(36548);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// InitInterface sets the id and type before MapParam reads them, then passes the same pair
        /// to both template children. UpdateParam must have run first.
        /// </summary>
        public void InitInterface(string id = null, string type = "notebook")
        {
            NotebookId = id;
            idtype = type;
            MapParam();
            // The children are initialised after this class loads, so a failed query here does not
            // stop them from loading.
            WQuantTradeBuyTemplatePlugin.InitInterface(NotebookId, idtype);
            WQuantTradeSellTemplatePlugin.InitInterface(NotebookId, idtype);
        }

        /// <summary>
        /// SaveInterface returns an empty string on full success. Otherwise it returns this class's
        /// formatted error followed by whatever text the two templates return, concatenated with no
        /// separator.
        /// </summary>
        public string SaveInterface()
        {
            string result = "";
            WQuantTradeParamsInfo wQuantTradeParams = new WQuantTradeParamsInfo();
            // The two section flags are always opposites. Type 1 gives regular 36548 and condition
            // 33344, and any other type gives the reverse, so exactly one section is marked as
            // active.
            wQuantTradeParams.regular_trade_flag = RegularTradeType == 1 ? ProtectedStrings.Get(36548) : ProtectedStrings.Get(33344);
            wQuantTradeParams.condition_trade_flag = RegularTradeType == 1 ? ProtectedStrings.Get(33344) : ProtectedStrings.Get(36548);
            // Both the regular and the conditional sections are always filled from the current
            // properties whichever mode is active. The inactive section's values are saved too.
            wQuantTradeParams.regular_trade = new WQuantRegularTradeInfo();
            wQuantTradeParams.regular_trade.max_buy_weight = RegularMaxBW;
            wQuantTradeParams.regular_trade.max_buy_weight_flag = CheckRegularMaxBW ? ProtectedStrings.Get(36548) : ProtectedStrings.Get(33344);
            wQuantTradeParams.regular_trade.max_position = RegularHoldAmout;
            wQuantTradeParams.regular_trade.period = RegularPeriod;
            wQuantTradeParams.regular_trade.time = CurRegularTime;
            wQuantTradeParams.regular_trade.weight_type = CurRegularWT;
            wQuantTradeParams.condition_trade = new WQuantConditionTradeInfo();
            wQuantTradeParams.condition_trade.buy = new WQuantConditionTradeBuyInfo();
            wQuantTradeParams.condition_trade.buy.buy_period = BuyPeriod;
            wQuantTradeParams.condition_trade.buy.max_hold_weight = BuyMaxHW;
            wQuantTradeParams.condition_trade.buy.max_hold_weight_flag = CheckBuyMaxHW ? ProtectedStrings.Get(36548) : ProtectedStrings.Get(33344);
            wQuantTradeParams.condition_trade.buy.max_position = BuyHoldAmout;
            wQuantTradeParams.condition_trade.buy.max_position_flag = CheckBuyHoldAmout ? ProtectedStrings.Get(36548) : ProtectedStrings.Get(33344);
            wQuantTradeParams.condition_trade.buy.min_buy_weight = BuyMinBW;
            wQuantTradeParams.condition_trade.buy.min_buy_weight_flag = CheckBuyMinBW ? ProtectedStrings.Get(36548) : ProtectedStrings.Get(33344);
            wQuantTradeParams.condition_trade.buy.pick_period = PickPeriod;
            wQuantTradeParams.condition_trade.buy.time = CurBuyTime;
            wQuantTradeParams.condition_trade.buy.time_flag = CheckBuyTime ? ProtectedStrings.Get(36548) : ProtectedStrings.Get(33344);
            wQuantTradeParams.condition_trade.buy.weight_type = CurBuyWT;
            wQuantTradeParams.condition_trade.sell = new WQuantConditionTradeSellInfo();
            wQuantTradeParams.condition_trade.sell.hold_days = SellHoldDay;
            wQuantTradeParams.condition_trade.sell.hold_days_flag = CheckSellHoldDay ? ProtectedStrings.Get(36548) : ProtectedStrings.Get(33344);
            wQuantTradeParams.condition_trade.sell.loss_trade_ratio = SellLossRatio;
            wQuantTradeParams.condition_trade.sell.loss_trade_ratio_flag = CheckSellLossRatio ? ProtectedStrings.Get(36548) : ProtectedStrings.Get(33344);
            wQuantTradeParams.condition_trade.sell.max_down = SellMaxDown;
            wQuantTradeParams.condition_trade.sell.max_down_flag = CheckSellMaxDown ? ProtectedStrings.Get(36548) : ProtectedStrings.Get(33344);
            wQuantTradeParams.condition_trade.sell.profit_trade_ratio = SellProfitRatio;
            wQuantTradeParams.condition_trade.sell.profit_trade_ratio_flag = CheckSellProfitRatio ? ProtectedStrings.Get(36548) : ProtectedStrings.Get(33344);
            wQuantTradeParams.condition_trade.sell.sell_period = SellPeriod;
            wQuantTradeParams.condition_trade.not_buy = new WQuantConditionTradeNoBuyInfo();
            wQuantTradeParams.condition_trade.not_buy.down_limit_status = CurNoBuyDown;
            wQuantTradeParams.condition_trade.not_sell = new WQuantConditionTradeNoSellInfo();
            wQuantTradeParams.condition_trade.not_sell.up_limit_status = CurNoSellUp;
            wQuantTradeParams.condition_trade.not_sell.hold_days = NoSellHoldDay;
            wQuantTradeParams.condition_trade.not_sell.hold_days_flag = CheckNoSellHoldDay ? ProtectedStrings.Get(36548) : ProtectedStrings.Get(33344);
            // The object is serialized with default Newtonsoft settings, so property names come
            // from the model type.
            var wQuantTradeStr = JsonConvert.SerializeObject(wQuantTradeParams);
            // The modify call sends only the fixed key and the JSON. The record it writes is the
            // one MapParam reads with the same key.
            var apiResult = QuantizationStatic.GetApi().WQuantModify(ProtectedStrings.Get(53324), wQuantTradeStr);
            if (apiResult.ErrorNo != 0)
            {
                // The API's ErrorInfo is inserted into the format string from 53392. On success
                // result stays empty.
                result = string.Format(ProtectedStrings.Get(53392), apiResult.ErrorInfo);
            }
            // The template saves run even when this class's own save failed, and each one appends
            // its result in turn: buy, then sell.
            result += WQuantTradeBuyTemplatePlugin.SaveInterface();
            result += WQuantTradeSellTemplatePlugin.SaveInterface();
            return result;
        }
    }
}
