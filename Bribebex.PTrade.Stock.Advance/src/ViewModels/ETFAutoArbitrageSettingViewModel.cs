/*
 * A settings dialog view model for ETF auto-arbitrage. The constructor loads seventeen stored
 * settings from SettingService into bindable properties, and the view edits those properties.
 * OKCommand checks the two monitor times, writes all seventeen values back under the same keys and
 * then sets DialogResult to true. CancelCommand only sets DialogResult to false and saves nothing.
 * The monitor times are held as DateTime in memory but are read and written as strings.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a new instance for each import of this export, so every new
    /// instance runs the constructor and re-reads the stored settings. The contract name is the
    /// string given here, and the contract type is IScreen.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared), Export("ETFAutoArbitrageSettingViewModel", typeof(IScreen))]
    public class ETFAutoArbitrageSettingViewModel : Plugin
    {
        /// <summary>
        /// Nullable, so it keeps its default until one of the handlers runs. OnOK sets it to true
        /// only after every value is saved, and OnCancel sets it to false. A failed time check in
        /// OnOK leaves it unchanged.
        /// </summary>
        public bool? DialogResult
        {
            // NoInlining stops the JIT from inlining this accessor. The same attribute is on every
            // accessor, the constructor and both handlers in the class.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<bool?>(() => DialogResult); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => DialogResult, value); }
        }

        //是否进行交易
        public bool IsEnableTrade
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<bool>(() => IsEnableTrade); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => IsEnableTrade, value); }
        }

        //ETF买方买入盘
        public string ETFBuyHandicapType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => ETFBuyHandicapType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ETFBuyHandicapType, value); }
        }

        //ETF买方卖出盘
        public string ETFSellHandicapType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => ETFSellHandicapType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ETFSellHandicapType, value); }
        }

        //股票买方买入盘
        public string StockBuyHandicapType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => StockBuyHandicapType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => StockBuyHandicapType, value); }
        }

        //股票买方卖出盘
        public string StockSellHandicapType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => StockSellHandicapType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => StockSellHandicapType, value); }
        }

        //成分股委托单位
        public int ComponentEntrustUnit
        {
            // Stored and reloaded as an int, so the Save in OnOK and the Read in the constructor
            // use the same type.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<int>(() => ComponentEntrustUnit); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ComponentEntrustUnit, value); }
        }


        //溢价监控阈值
        public double PremiumProfitRadio
        {
            // The four monitor and rate thresholds in this class are plain doubles, saved and
            // reloaded unchanged.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => PremiumProfitRadio); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => PremiumProfitRadio, value); }
        }


        //折价监控阈值
        public double DiscountProfitRadio
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => DiscountProfitRadio); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => DiscountProfitRadio, value); }
        }


        //自动撤单时间
        public int AutoWithdrawTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<int>(() => AutoWithdrawTime); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => AutoWithdrawTime, value); }
        }


        //消息触发间隔时间
        public int TriggerInterval
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<int>(() => TriggerInterval); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => TriggerInterval, value); }
        }


        //监控开始时间
        public DateTime MonitorStartTime
        {
            // Loaded from a time-only string, so the date part is the date on which the
            // constructor ran, not a stored date.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<DateTime>(() => MonitorStartTime); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => MonitorStartTime, value); }
        }


        //监控结束时间
        public DateTime MonitorEndTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<DateTime>(() => MonitorEndTime); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => MonitorEndTime, value); }
        }

        //股票买入差价比例
        public double BuyStockRate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => BuyStockRate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BuyStockRate, value); }
        }

        //股票卖出差价比例
        public double SellStockRate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => SellStockRate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => SellStockRate, value); }
        }

        //ETF买入差价比例
        public double BuyETFRate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => BuyETFRate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BuyETFRate, value); }
        }

        //ETF卖出差价比例
        public double SellETFRate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => SellETFRate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => SellETFRate, value); }
        }

        //替代数量比例
        public double ReplaceRadio
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<double>(() => ReplaceRadio); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ReplaceRadio, value); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ETFAutoArbitrageSettingViewModel()
        {
            // Under the keys the ETF auto-arbitrage screen reads them (ETFAutoArbitrageViewModel.LoadSettting), in its order.
            IsEnableTrade = SettingService.Read<bool>(RDIS.qrkIsRDIS("LHyjMzRQtOp3Y1pFqLGTCEPI688)(LW83l)"));
            // Each key here must match its counterpart in OnOK character for character. If they
            // differ, the value that is saved will not be the value that is loaded next time.
            ETFBuyHandicapType = SettingService.Read<string>(RDIS.qrkIsRDIS("RyMaq7YzkMbKYRzwTO65H7wz8nOu)%wb1mJRP"));
            ETFSellHandicapType = SettingService.Read<string>(RDIS.qrkIsRDIS("9PUyn30fpcEiPLvswGJqPNpLpID0kfjWLGOow"));
            StockBuyHandicapType = SettingService.Read<string>(RDIS.qrkIsRDIS("EHgNvKFmFTU)(I)jDLRyfROCL6lSnNkOZ1djt"));
            StockSellHandicapType = SettingService.Read<string>(RDIS.qrkIsRDIS("eA8iuluwYX46M%wh1CngARt)iNwqdZk3QDSp"));
            // Read<int> must match the type that OnOK passes to Save for the same key.
            ComponentEntrustUnit = SettingService.Read<int>(RDIS.qrkIsRDIS("dmTEH3ghvjhw5hsK4grGS(6lTCOk"));
            PremiumProfitRadio = SettingService.Read<double>(RDIS.qrkIsRDIS("ZF)IWQ6zC2PS7DFPGHriS%WAnfwCWUBUZ"));
            DiscountProfitRadio = SettingService.Read<double>(RDIS.qrkIsRDIS("Y4wTj6FUoBa8kWCMRlihIQ69ohQ9K2hR2"));
            AutoWithdrawTime = SettingService.Read<int>(RDIS.qrkIsRDIS("auwtahzDG1h2t3ixsOvFt3R8YEbiNHAOQsix6"));
            TriggerInterval = SettingService.Read<int>(RDIS.qrkIsRDIS("fkKZtjloXx2H85(olCbJbr5lddpdOIJ4R%ppx"));
            // Convert.ToDateTime turns a null string into DateTime.MinValue and throws
            // FormatException on text it can't parse. That exception would come out of this
            // constructor. A stored "09:30:00" becomes 09:30:00 on today's date. If Read returns
            // null for both time keys, both properties are MinValue and equal, so OnOK refuses to
            // save until one of them is changed.
            MonitorStartTime = Convert.ToDateTime(SettingService.Read<string>(RDIS.qrkIsRDIS("Ta02OHTxQrFB8s8Vh85qWHpuoQy2sOe)rAqj5")));
            MonitorEndTime = Convert.ToDateTime(SettingService.Read<string>(RDIS.qrkIsRDIS("sGgPQErxC3hwtRosDQPBnZOWF%iQLKHpiTDNK")));
            BuyStockRate = SettingService.Read<double>(RDIS.qrkIsRDIS("w6qrGan3KsF17ujU0nBdkfE80rTN629UzOqqR"));
            SellStockRate = SettingService.Read<double>(RDIS.qrkIsRDIS("o0UsOTfyCEo5VlFM1XqdEOBaM5qMWlzGDDA(U"));
            BuyETFRate = SettingService.Read<double>(RDIS.qrkIsRDIS("ySW2EsxYWsAUu15R%AFAeeU3ftoXs5I(IZkxS"));
            SellETFRate = SettingService.Read<double>(RDIS.qrkIsRDIS("vNpUcj8OqAYDBUGj3DfBT4aCbW6x22GSkpdKp"));
            ReplaceRadio = SettingService.Read<double>(RDIS.qrkIsRDIS("Q0BKvcMYBf3Dr%ZTsimg4)vrhpmeauhpD4qDE"));
        }



        /// <summary>
        /// Each read of this property builds a new DelegateCommand around OnOK; the command is not
        /// cached.
        /// </summary>
        public ICommand OKCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new DelegateCommand(OnOK); }
        }

        /// <summary>
        /// Also builds a new command on every read, here wrapping OnCancel.
        /// </summary>
        public ICommand CancelCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new DelegateCommand(OnCancel); }
        }

        /// <summary>
        /// The time check must pass before anything is written. The saves then run in the same key
        /// order as the constructor's reads, and DialogResult is set last.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnOK()
        {
            // This compares whole DateTime values, date parts included. Only exact equality is
            // rejected, so a start that falls after the end passes. For example, 09:30:00 and
            // 09:30:00 on the same date are rejected.
            if (MonitorStartTime == MonitorEndTime)
            {
                MessageBox.Warn("交易开始时间不能等于交易结束时间", "提示");
                // Returning here means no key is written and DialogResult keeps its previous
                // value.
                return;
            }

            //进行持久化存储
            SettingService.Save(RDIS.qrkIsRDIS("LHyjMzRQtOp3Y1pFqLGTCEPI688)(LW83l)"), IsEnableTrade);
            // The handicap types are stored as whatever string the view bound into them; nothing
            // here checks them.
            SettingService.Save(RDIS.qrkIsRDIS("RyMaq7YzkMbKYRzwTO65H7wz8nOu)%wb1mJRP"), ETFBuyHandicapType);
            SettingService.Save(RDIS.qrkIsRDIS("9PUyn30fpcEiPLvswGJqPNpLpID0kfjWLGOow"), ETFSellHandicapType);
            SettingService.Save(RDIS.qrkIsRDIS("EHgNvKFmFTU)(I)jDLRyfROCL6lSnNkOZ1djt"), StockBuyHandicapType);
            SettingService.Save(RDIS.qrkIsRDIS("eA8iuluwYX46M%wh1CngARt)iNwqdZk3QDSp"), StockSellHandicapType);
            SettingService.Save(RDIS.qrkIsRDIS("dmTEH3ghvjhw5hsK4grGS(6lTCOk"), ComponentEntrustUnit);
            SettingService.Save(RDIS.qrkIsRDIS("ZF)IWQ6zC2PS7DFPGHriS%WAnfwCWUBUZ"), PremiumProfitRadio);
            SettingService.Save(RDIS.qrkIsRDIS("Y4wTj6FUoBa8kWCMRlihIQ69ohQ9K2hR2"), DiscountProfitRadio);
            SettingService.Save(RDIS.qrkIsRDIS("auwtahzDG1h2t3ixsOvFt3R8YEbiNHAOQsix6"), AutoWithdrawTime);
            SettingService.Save(RDIS.qrkIsRDIS("fkKZtjloXx2H85(olCbJbr5lddpdOIJ4R%ppx"), TriggerInterval);
            // Only the time of day is saved, in 24-hour form with seconds. For example, 2:05:09 PM
            // becomes "14:05:09". On the next load, the constructor pairs that time with the date
            // of that day.
            SettingService.Save(RDIS.qrkIsRDIS("Ta02OHTxQrFB8s8Vh85qWHpuoQy2sOe)rAqj5"), MonitorStartTime.ToString("HH:mm:ss"));
            // Uses the same format as the start time, so both values round-trip through the
            // Convert.ToDateTime calls in the constructor.
            SettingService.Save(RDIS.qrkIsRDIS("sGgPQErxC3hwtRosDQPBnZOWF%iQLKHpiTDNK"), MonitorEndTime.ToString("HH:mm:ss"));
            SettingService.Save(RDIS.qrkIsRDIS("w6qrGan3KsF17ujU0nBdkfE80rTN629UzOqqR"), BuyStockRate);
            SettingService.Save(RDIS.qrkIsRDIS("o0UsOTfyCEo5VlFM1XqdEOBaM5qMWlzGDDA(U"), SellStockRate);
            SettingService.Save(RDIS.qrkIsRDIS("ySW2EsxYWsAUu15R%AFAeeU3ftoXs5I(IZkxS"), BuyETFRate);
            SettingService.Save(RDIS.qrkIsRDIS("vNpUcj8OqAYDBUGj3DfBT4aCbW6x22GSkpdKp"), SellETFRate);
            // The last of the seventeen saves. Any new setting needs a matching Read in the
            // constructor and a Save here, under the same key.
            SettingService.Save(RDIS.qrkIsRDIS("Q0BKvcMYBf3Dr%ZTsimg4)vrhpmeauhpD4qDE"), ReplaceRadio);
            // Reached only after every Save call above has returned.
            DialogResult = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCancel()
        {
            // Nothing is written, so edits made in this instance are discarded from storage. The
            // next instance created re-reads the previously saved values.
            DialogResult = false;
        }
    }
}
