/*
 * Backs a parameter dialog for time-momentum conditions. It holds three factor objects, each with
 * its own sub-conditions, plus settings that apply to all of them: change-percent limits, region
 * amplitude, N-day comparisons, low open, average-price deviation, entrust count, and the price
 * source with its offset. The constructor creates the factors and fills the price-source list.
 * OkCommand runs OnOk, which checks the inputs in a fixed order and stops at the first failure
 * with a message. If every check passes, it copies the shared settings onto Factor1, sets
 * DialogResult to true and closes; CancelCommand sets it to false and closes without any checks.
 */
using System;
using System.Collections.ObjectModel;
using Bribebex.PTrade.Core;
using System.Windows.Input;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.Core;
using Bribebex.PTrade.Stock.Advance.Models;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Every property below is read and written through the inherited GetValue/SetValue helpers
    /// rather than backing fields, and TryClose also comes from this base class.
    /// </summary>
    public class TimeMomentumParamViewModel : Bribebex.PTrade.Core.Plugin
    {
        /// <summary>
        /// Stays null until the dialog is confirmed (true) or cancelled (false), so a caller can
        /// tell the two apart after it closes; an OK that fails validation leaves it unchanged.
        /// </summary>
        public bool? DialogResult
        {
            get { return GetValue<bool?>(() => DialogResult); }
            set { SetValue<bool?>(() => DialogResult, value); }
        }

        /// <summary>
        /// Items are anonymous objects with Handicap and HandicapDesc members, typed as Object so
        /// one collection can hold them; a view binding to it must use those two member names.
        /// </summary>
        public ObservableCollection<Object> Handicaps
        {
            get { return GetValue<ObservableCollection<Object>>(() => Handicaps); }
            set { SetValue<ObservableCollection<Object>>(() => Handicaps, value); }
        }
        /// <summary>
        /// Checked by ValidateFactor only while its Enabled flag is set; on OK it also receives
        /// every shared setting defined below.
        /// </summary>
        public TimeMomentumFactorInfo Factor1
        {
            get { return GetValue<TimeMomentumFactorInfo>(() => Factor1); }
            set { SetValue<TimeMomentumFactorInfo>(() => Factor1, value); }
        }
        public TimeMomentumFactorInfo Factor2
        {
            get { return GetValue<TimeMomentumFactorInfo>(() => Factor2); }
            set { SetValue<TimeMomentumFactorInfo>(() => Factor2, value); }
        }
        public TimeMomentumFactorInfo Factor3
        {
            get { return GetValue<TimeMomentumFactorInfo>(() => Factor3); }
            set { SetValue<TimeMomentumFactorInfo>(() => Factor3, value); }
        }


        /// <summary>
        /// 下限涨幅
        /// </summary>
        public bool IsLimitChangePct
        {
            get { return GetValue<bool>(() => IsLimitChangePct); }
            set { SetValue<bool>(() => IsLimitChangePct, value); }
        }
        /// <summary>
        /// Checked only while IsLimitChangePct is set, and OnOk requires Down &lt; Up with null
        /// read as 0: Down 2 and Up 5 pass, Down 5 and Up 5 fail, and both null fail because 0
        /// &gt;= 0.
        /// </summary>
        public decimal? LimitChangePctUp
        {
            get { return GetValue<decimal?>(() => LimitChangePctUp); }
            set { SetValue<decimal?>(() => LimitChangePctUp, value); }
        }
        public decimal? LimitChangePctDown
        {
            get { return GetValue<decimal?>(() => LimitChangePctDown); }
            set { SetValue<decimal?>(() => LimitChangePctDown, value); }
        }

        //区域振幅
        public bool IsLimitRegionAmplitude
        {
            get { return GetValue<bool>(() => IsLimitRegionAmplitude); }
            set { SetValue<bool>(() => IsLimitRegionAmplitude, value); }
        }
        /// <summary>
        /// When IsLimitRegionAmplitude is set, OnOk rejects both null and 0. RegionChangePctDown is
        /// never checked, and a null value is stored as 0.
        /// </summary>
        public int? RegionTime
        {
            get { return GetValue<int?>(() => RegionTime); }
            set { SetValue<int?>(() => RegionTime, value); }
        }
        public decimal? RegionChangePctDown
        {
            get { return GetValue<decimal?>(() => RegionChangePctDown); }
            set { SetValue<decimal?>(() => RegionChangePctDown, value); }
        }

        /// <summary>
        /// 当日涨幅大于近N天收盘价
        /// </summary>
        public bool IsCompareNClosePrice
        {
            get { return GetValue<bool>(() => IsCompareNClosePrice); }
            set { SetValue<bool>(() => IsCompareNClosePrice, value); }
        }
        /// <summary>
        /// 近N天
        /// </summary>
        public int CompareNClosePriceDays
        {
            // Non-nullable, so it starts at 0, which OnOk rejects while IsCompareNClosePrice is
            // set; CompareNHighPriceDays follows the same rule with its own flag.
            get { return GetValue<int>(() => CompareNClosePriceDays); }
            set { SetValue<int>(() => CompareNClosePriceDays, value); }
        }
        /// <summary>
        /// 当日涨幅大于近N天最高价
        /// </summary>
        public bool IsCompareNHighPrice
        {
            get { return GetValue<bool>(() => IsCompareNHighPrice); }
            set { SetValue<bool>(() => IsCompareNHighPrice, value); }
        }
        /// <summary>
        /// 近N天
        /// </summary>
        public int CompareNHighPriceDays
        {
            get { return GetValue<int>(() => CompareNHighPriceDays); }
            set { SetValue<int>(() => CompareNHighPriceDays, value); }
        }
        /// <summary>
        /// 当日涨幅大于近N天涨幅区间
        /// </summary>
        public bool IsCompareTrendPrice
        {
            // Has no day count of its own and no check in OnOk; the flag is copied as it is.
            get { return GetValue<bool>(() => IsCompareTrendPrice); }
            set { SetValue<bool>(() => IsCompareTrendPrice, value); }
        }

        //低开
        public bool IsLimitLowPrice
        {
            get { return GetValue<bool>(() => IsLimitLowPrice); }
            set { SetValue<bool>(() => IsLimitLowPrice, value); }
        }
        /// <summary>
        /// When IsLimitLowPrice is set, only null is rejected, so an explicit 0 passes.
        /// </summary>
        public decimal? LimitLowPricePct
        {
            get { return GetValue<decimal?>(() => LimitLowPricePct); }
            set { SetValue<decimal?>(() => LimitLowPricePct, value); }
        }

        public bool IsAveragePriceDeviate //均价偏离
        {
            get { return GetValue<bool>(() => IsAveragePriceDeviate); }
            set { SetValue<bool>(() => IsAveragePriceDeviate, value); }
        }
        /// <summary>
        /// Both bounds are plain decimals, so they default to 0. With IsAveragePriceDeviate set,
        /// OnOk rejects 0 for either bound, upper first, but does not check how the two compare.
        /// </summary>
        public decimal UpAveragePriceDeviate
        {
            get { return GetValue<decimal>(() => UpAveragePriceDeviate); }
            set { SetValue<decimal>(() => UpAveragePriceDeviate, value); }
        }
        public decimal DownAveragePriceDeviate
        {
            get { return GetValue<decimal>(() => DownAveragePriceDeviate); }
            set { SetValue<decimal>(() => DownAveragePriceDeviate, value); }
        }

        //委托笔数
        public int? EntrustBalance
        {
            // Checked regardless of any flag, so null or 0 here blocks OK even when every other
            // setting is valid.
            get { return GetValue<int?>(() => EntrustBalance); }
            set { SetValue<int?>(() => EntrustBalance, value); }
        }

        /// <summary>
        /// 买卖盘获取方式
        /// </summary>
        public Handicap PriceProp
        {
            // Chosen from Handicaps. OnOk does not check it, so default(Handicap), the entry with
            // blank text, is accepted as is.
            get { return GetValue<Handicap>(() => PriceProp); }
            set { SetValue<Handicap>(() => PriceProp, value); }
        }

        /// <summary>
        /// 买卖盘挂价微调
        /// </summary>
        public int? PriceOffset
        {
            get { return GetValue<int?>(() => PriceOffset); }
            set { SetValue<int?>(() => PriceOffset, value); }
        }

        /// <summary>
        /// The factors must exist before any command runs, because OnOk reads Enabled on all three
        /// without a null check.
        /// </summary>
        public TimeMomentumParamViewModel()
        {
            Factor1 = new TimeMomentumFactorInfo();
            Factor2 = new TimeMomentumFactorInfo();
            Factor3 = new TimeMomentumFactorInfo();

            InitHandicaps();
        }

        /// <summary>
        /// 买卖盘
        /// </summary>
        private void InitHandicaps()
        {
            // The list order is the display order. The first entry pairs default(Handicap) with an
            // empty description; the rest take their text from EnumHelper.GetDescription on each
            // enum value.
            Handicaps = new ObservableCollection<Object>()
            {
                new { Handicap=default(Handicap) , HandicapDesc=""},
        new { Handicap= Handicap.LastPrice,HandicapDesc=EnumHelper.GetDescription(Handicap.LastPrice) },
        new { Handicap= Handicap.BidPrice1,HandicapDesc=EnumHelper.GetDescription(Handicap.BidPrice1) },
        new { Handicap= Handicap.BidPrice2,HandicapDesc=EnumHelper.GetDescription(Handicap.BidPrice2) }, 
        new { Handicap= Handicap.BidPrice3,HandicapDesc=EnumHelper.GetDescription(Handicap.BidPrice3) }, 
        new { Handicap= Handicap.BidPrice4,HandicapDesc=EnumHelper.GetDescription(Handicap.BidPrice4) }, 
        new { Handicap= Handicap.BidPrice5,HandicapDesc=EnumHelper.GetDescription(Handicap.BidPrice5) }, 
        new { Handicap= Handicap.OfferPrice1,HandicapDesc=EnumHelper.GetDescription(Handicap.OfferPrice1) },
        new { Handicap= Handicap.OfferPrice2,HandicapDesc=EnumHelper.GetDescription(Handicap.OfferPrice2) }, 
        new { Handicap= Handicap.OfferPrice3,HandicapDesc=EnumHelper.GetDescription(Handicap.OfferPrice3) }, 
        new { Handicap= Handicap.OfferPrice4,HandicapDesc=EnumHelper.GetDescription(Handicap.OfferPrice4) },
        new { Handicap= Handicap.OfferPrice5,HandicapDesc=EnumHelper.GetDescription(Handicap.OfferPrice5) }, 
        new { Handicap= Handicap.UpPrice,HandicapDesc=EnumHelper.GetDescription(Handicap.UpPrice) },
        new { Handicap= Handicap.DownPrice,HandicapDesc=EnumHelper.GetDescription(Handicap.DownPrice) },
            };
        }

        /// <summary>
        /// Each read of the property builds a new DelegateCommand around OnOk.
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                return new DelegateCommand(OnOk);
            }
        }
        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(OnCancel);
            }
        }
        /// <summary>
        /// Checks run in this order: at least one factor enabled, each enabled factor, change-pct
        /// bounds, region time, N-day counts, low-open percent, average-price bounds, entrust
        /// count. Only when all of them pass are values written.
        /// </summary>
        private void OnOk()
        {


            // Disabled factors are skipped by the checks below, so without this guard a dialog
            // with nothing enabled would pass.
            if (Factor1.Enabled == false && Factor2.Enabled == false && Factor3.Enabled == false)
            {
                MessageBox.Info("必须选择一个条件", "提示信息");
                return;
            }
            // t2 is reused by all three checks, and the prefix names the failing factor; if both
            // Factor1 and Factor3 fail, only Factor1's message appears because it is checked
            // first.
            string t2;
            if (Factor1.Enabled && ValidateFactor(Factor1, out t2) == false)
            {
                MessageBox.Info("条件1" + t2, "提示信息");
                return;
            }
            if (Factor2.Enabled && ValidateFactor(Factor2, out t2) == false)
            {
                MessageBox.Info("条件2" + t2, "提示信息");
                return;
            }
            if (Factor3.Enabled && ValidateFactor(Factor3, out t2) == false)
            {
                MessageBox.Info("条件3" + t2, "提示信息");
                return;
            }
            if (IsLimitChangePct)
            {
                // A null bound counts as 0 here, the same value it is later stored as.
                if ((LimitChangePctDown ?? 0) >= (LimitChangePctUp ?? 0))
                {
                    MessageBox.Info("实时涨跌幅涨幅上限必须大于涨幅下限", "提示信息");
                    return;
                }
            }
            if (IsLimitRegionAmplitude)
            {
                // A null RegionTime is treated as 0, so both null and 0 fail here.
                if ((RegionTime == null ? 0 : (int)RegionTime) == 0)
                {
                    MessageBox.Info("请设置区域振幅时间", "提示信息");
                    return;
                }
            }
            if (IsCompareNClosePrice && CompareNClosePriceDays == 0)
            {
                MessageBox.Info("请设置 近N天收盘价 的天数", "提示信息");
                return;
            }
            if (IsCompareNHighPrice && CompareNHighPriceDays == 0)
            {
                MessageBox.Info("近N天最高价 的天数", "提示信息");
                return;
            }

            if (IsLimitLowPrice)
            {
                if (LimitLowPricePct == null)
                {
                    MessageBox.Info("请设置低开幅度", "提示信息");
                    return;
                }
            }

            if (IsAveragePriceDeviate)
            {
                if (UpAveragePriceDeviate == 0)
                {
                    MessageBox.Info("请设置均价偏差上限", "提示信息");
                    return;
                }
                if (DownAveragePriceDeviate == 0)
                {
                    MessageBox.Info("请设置均价偏差下限", "提示信息");
                    return;
                }
            }

            // This check has no enabling flag in front of it, unlike the others.
            if (EntrustBalance == null || EntrustBalance.Value == 0)
            {
                MessageBox.Info("请设置委托笔数", "提示信息");
                return;
            }


            // The shared settings are written to Factor1 only; Factor2 and Factor3 keep just their
            // own fields. Each nullable falls back to 0 before the cast, so a null never reaches
            // the cast: for example, LimitChangePctUp null becomes 0.
            Factor1.IsLimitChangePct = IsLimitChangePct;
            Factor1.LimitChangePctDown = (decimal)(LimitChangePctDown != null ? LimitChangePctDown : 0);
            Factor1.LimitChangePctUp = (decimal)(LimitChangePctUp != null ? LimitChangePctUp : 0);
            Factor1.EntrustBalance = (int)(EntrustBalance != null ? EntrustBalance : 0);
            Factor1.PriceProp = PriceProp;
            Factor1.PriceOffset = (int)(PriceOffset != null ? PriceOffset : 0);

            Factor1.IsLimitRegionAmplitude = IsLimitRegionAmplitude;
            Factor1.RegionTime = (int)(RegionTime != null ? RegionTime : 0);
            Factor1.RegionChangePctDown = (decimal)(RegionChangePctDown != null ? RegionChangePctDown : 0);

            Factor1.IsCompareNClosePrice = IsCompareNClosePrice;
            Factor1.IsCompareNHighPrice = IsCompareNHighPrice;
            Factor1.IsCompareTrendPrice = IsCompareTrendPrice;
            Factor1.CompareNClosePriceDays = CompareNClosePriceDays;
            Factor1.CompareNHighPriceDays = CompareNHighPriceDays;

            Factor1.IsLimitLowPrice = IsLimitLowPrice;
            Factor1.LimitLowPricePct = (decimal)(LimitLowPricePct != null ? LimitLowPricePct : 0);

            Factor1.UpAveragePriceDeviate = UpAveragePriceDeviate;
            Factor1.DownAveragePriceDeviate = DownAveragePriceDeviate;
            Factor1.IsAveragePriceDeviate = IsAveragePriceDeviate;


            // Set before TryClose, so the result is in place by the time the dialog closes.
            DialogResult = true;
            this.TryClose();
        }
        /// <summary>
        /// Returns false on the first broken rule and puts its message in t. The rules are:
        /// TimeLine must be non-zero, every enabled sub-condition needs a non-zero value, and at
        /// least one sub-condition must be enabled. Every path assigns t, as an out parameter
        /// requires.
        /// </summary>
        private bool ValidateFactor(TimeMomentumFactorInfo factor, out string t)
        {
            if (factor.TimeLine == 0)
            {
                t = "请选择时间点";
                return false;
            }
            if (factor.IsSpeedEnabled)
            {
                if (factor.Speed == 0)
                {
                    t = "请设置涨速条件";
                    return false;
                }
            }
            if (factor.IsTotalAmountEnabled)
            {
                if (factor.TotalAmount == 0)
                {
                    t = "请设置成交额条件";
                    return false;
                }
            }
            if (factor.IsTotalBalanceEnabled)
            {
                if (factor.TotalBalance == 0)
                {
                    t = "请设置成交量条件";
                    return false;
                }
            }
            if (factor.IsVolRatioEnabled)
            {
                if (factor.VolRatio == 0)
                {
                    t = "请设置量比条件";
                    return false;
                }
            }
            if (factor.IsAmplitudeEnabled)
            {
                if (factor.Amplitude == 0)
                {
                    t = "请设置从振幅条件";
                    return false;
                }
            }
            // A factor with TimeLine set but no sub-condition enabled passes the five value checks
            // above without any of them applying, and is rejected only here.
            if (factor.IsSpeedEnabled == false
                && factor.IsTotalAmountEnabled == false
                && factor.IsTotalBalanceEnabled == false
                && factor.IsVolRatioEnabled == false
                && factor.IsAmplitudeEnabled == false)
            {
                t = "你必须设置一个条件";
                return false;
            }


            t = "";
            return true;
        }
        /// <summary>
        /// Skips all validation and copying, so nothing is written to Factor1.
        /// </summary>
        private void OnCancel()
        {
            DialogResult = false;
            this.TryClose();
        }
    }
}
