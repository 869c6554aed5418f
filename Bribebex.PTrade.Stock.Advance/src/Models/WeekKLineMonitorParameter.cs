/*
 * Stores the tunable settings of a tool as private fields with initial defaults, each exposed
 * through a public property that reads or assigns the field directly. No setter validates, clamps
 * or notifies, so zero, negative or mutually inconsistent values are stored unchanged and any code
 * reading them must cope. The settings fall into market switches, K-line and day counts with
 * percent thresholds, day-window lengths, order amounts with price rates, and position rates.
 */
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// Derives from ToolParameter, and every member added here is a field with an initializer plus
    /// a property over it, so a new instance starts with the defaults below until a caller
    /// overwrites them.
    /// </summary>
    public class WeekKLineMonitorParameter : ToolParameter
    {
        #region 是否启用监测

        /// <summary>
        /// The four market switches all start true, so every market is on unless a caller turns one
        /// off; EnablePositionCode further down is the only flag here that starts false.
        /// </summary>
        private bool _EnableMain = true;
        public bool EnableMain
        {
            get
            {return _EnableMain; }
            set { _EnableMain = value; }
        }

        private bool _EnableSMSE = true;
        public bool EnableSMSE
        {
            get { return _EnableSMSE; }
            set { _EnableSMSE = value; }
        }

       

        private bool _EnableGEM = true;
        public bool EnableGEM
        {
            get { return _EnableGEM; }
            set { _EnableGEM = value; }
        }

        private bool _EnableKSH = true;
        public bool EnableKSH
        {
            get { return _EnableKSH; }
            set { _EnableKSH = value; }
        }

        #endregion

        /// <summary>
        /// Counts are int, so they hold whole K-lines or days. Percents are double on a 0–100
        /// scale, so the 30 in MaleKLinesUpPercent means thirty, not 0.30.
        /// </summary>
        private int _MaleKLineCount = 50;
        public int MaleKLineCount
        {
            get { return _MaleKLineCount; }
            set { _MaleKLineCount = value; }
        }

        /// <summary>
        /// Defaults to 5, one tenth of MaleKLineCount's 50. Nothing ties the two together, so a
        /// value above the count is accepted as is.
        /// </summary>
        private int _MaleKLineMaxCount = 5;
        public int MaleKLineMaxCount
        {
            get { return _MaleKLineMaxCount; }
            set { _MaleKLineMaxCount = value; }
        }
        private double _MaleKLinesUpPercent = 30;
        public double MaleKLinesUpPercent
        {
            get { return _MaleKLinesUpPercent; }
            set { _MaleKLinesUpPercent = value; }
        }

        /// <summary>
        /// SingleKLineCount and SingleUpPercent default to 50 and 15, the same count as
        /// MaleKLineCount but half of MaleKLinesUpPercent's 30.
        /// </summary>
        private int _SingleKLineCount = 50;
        public int SingleKLineCount
        {
            get { return _SingleKLineCount; }
            set { _SingleKLineCount = value; }
        }
        private double _SingleUpPercent = 15;
        public double SingleUpPercent
        {
            get { return _SingleUpPercent; }
            set { _SingleUpPercent = value; }
        }

        /// <summary>
        /// Defaults to 6, one more than MaleKLineMaxCount's 5. It has no GEM counterpart further
        /// down.
        /// </summary>
        private int _DayMaleKLineMaxCount = 6;
        public int DayMaleKLineMaxCount
        {
            get { return _DayMaleKLineMaxCount; }
            set { _DayMaleKLineMaxCount = value; }
        }

        /// <summary>
        /// DaySingleCount and DaySingleUpPercent have GEM variants below. The counts are 15 against
        /// 16, and the percents are 9.8 against 19, so code that picks one pair over the other gets
        /// different defaults.
        /// </summary>
        private int _DaySingleCount = 15;
        public int DaySingleCount
        {
            get { return _DaySingleCount; }
            set { _DaySingleCount = value; }
        }

        private double _DaySingleUpPercent = 9.8;
        public double DaySingleUpPercent
        {
            get { return _DaySingleUpPercent; }
            set { _DaySingleUpPercent = value; }
        }

        private int _GEMDaySingleCount = 16;
        public int GEMDaySingleCount
        {
            get { return _GEMDaySingleCount; }
            set { _GEMDaySingleCount = value; }
        }

        private double _GEMDaySingleUpPercent = 19;
        public double GEMDaySingleUpPercent
        {
            get { return _GEMDaySingleUpPercent; }
            set { _GEMDaySingleUpPercent = value; }
        }

    

        /// <summary>
        /// This is an int, so only whole numbers can be stored, unlike the double thresholds around
        /// it.
        /// </summary>
        private int _LastPriceCondition = 10;
        public int LastPriceCondition
        {
            get { return _LastPriceCondition; }
            set { _LastPriceCondition = value; }
        }

        private int _HighPriceToBuyPriceDays = 100;
        public int HighPriceToBuyPriceDays
        {
            get { return _HighPriceToBuyPriceDays; }
            set { _HighPriceToBuyPriceDays = value; }
        }

        private int _HighPriceToLastPriceDays = 100;
        public int HighPriceToLastPriceDays
        {
            get { return _HighPriceToLastPriceDays; }
            set { _HighPriceToLastPriceDays = value; }
        }

        /// <summary>
        /// HighPriceDaysOne and HighPriceDaysTwo default to 30 and 42. Nothing keeps the first
        /// below the second, and the Condition4 pair below (30 and 120) is unchecked in the same
        /// way.
        /// </summary>
        private int _HighPriceDaysOne = 30;
        public int HighPriceDaysOne
        {
            get { return _HighPriceDaysOne; }
            set { _HighPriceDaysOne = value; }
        }

        private int _HighPriceDaysTwo = 42;
        public int HighPriceDaysTwo
        {
            get { return _HighPriceDaysTwo; }
            set { _HighPriceDaysTwo = value; }
        }

        /// <summary>
        /// BusinessAmountDays and AverageBusinessAmountDays are independent settings. Their
        /// defaults of 30 and 270 make the second nine times the first.
        /// </summary>
        private int _BusinessAmountDays = 30;
        public int BusinessAmountDays
        {
            get { return _BusinessAmountDays; }
            set { _BusinessAmountDays = value; }
        }

        private int _AverageBusinessAmountDays = 270;
        public int AverageBusinessAmountDays
        {
            get { return _AverageBusinessAmountDays; }
            set { _AverageBusinessAmountDays = value; }
        }

        /// <summary>
        /// The Condition3 pair uses a 10-day window with 50 percent. The Condition4 window and
        /// percent further down default to 250 days and 60 percent.
        /// </summary>
        private int _Condition3HighToLowDays = 10;
        public int Condition3HighToLowDays
        {
            get { return _Condition3HighToLowDays; }
            set { _Condition3HighToLowDays = value; }
        }

        private double _Condition3HighToLowDownPercent = 50;
        public double Condition3HighToLowDownPercent
        {
            get { return _Condition3HighToLowDownPercent; }
            set { _Condition3HighToLowDownPercent = value; }
        }

        private int _Condition4DayMaleKlineCount = 10;
        public int Condition4DayMaleKlineCount
        {
            get { return _Condition4DayMaleKlineCount; }
            set { _Condition4DayMaleKlineCount = value; }
        }

        private int _Condition4LastToHighDays = 270;
        public int Condition4LastToHighDays
        {
            get { return _Condition4LastToHighDays; }
            set { _Condition4LastToHighDays = value; }
        }

        private int _Condition4HighPriceDaysOne = 30;
        public int Condition4HighPriceDaysOne
        {
            get { return _Condition4HighPriceDaysOne; }
            set { _Condition4HighPriceDaysOne = value; }
        }

        private int _Condition4HighPriceDaysTwo = 120;
        public int Condition4HighPriceDaysTwo
        {
            get { return _Condition4HighPriceDaysTwo; }
            set { _Condition4HighPriceDaysTwo = value; }
        }

        private int _Condition4HighToLowDays = 250;
        public int Condition4HighToLowDays
        {
            get { return _Condition4HighToLowDays; }
            set { _Condition4HighToLowDays = value; }
        }

        private double _Condition4HighToLowDownPercent = 60;
        public double Condition4HighToLowDownPercent
        {
            get { return _Condition4HighToLowDownPercent; }
            set { _Condition4HighToLowDownPercent = value; }
        }

        private bool _EnablePositionCode = false;
        public bool EnablePositionCode
        {
            get { return _EnablePositionCode; }
            set { _EnablePositionCode = value; }
        }

        /// <summary>
        /// EntrustBalance defaults to 100 and MaxEntrustBalance to 500, five times as much. Neither
        /// setter checks that the maximum stays at or above the base amount.
        /// </summary>
        private double _EntrustBalance = 100;
        public double EntrustBalance
        {
            get { return _EntrustBalance; }
            set { _EntrustBalance = value; }
        }
        private double _MaxEntrustBalance = 500;
        public double MaxEntrustBalance
        {
            get { return _MaxEntrustBalance; }
            set { _MaxEntrustBalance = value; }
        }

        /// <summary>
        /// Unlike the 0–100 percent settings, this holds a value near 1. The default is 1.02, and
        /// EntrustPriceRateSell at the end of the class holds 0.98.
        /// </summary>
        private double _EntrustPriceRateBuy = 1.02;
        public double EntrustPriceRateBuy
        {
            get { return _EntrustPriceRateBuy; }
            set { _EntrustPriceRateBuy = value; }
        }
        


        /// <summary>
        /// PositionLossRate and PositionProfitRate default to 60 and 80. They use the 0–100 scale
        /// of the percent settings, not the near-1 scale of the entrust price rates.
        /// </summary>
        private double _PositionLossRate = 60;
        public double PositionLossRate
        {
            get { return _PositionLossRate; }
            set { _PositionLossRate = value; }
        }

        private double _PositionProfitRate = 80;
        public double PositionProfitRate
        {
            get { return _PositionProfitRate; }
            set { _PositionProfitRate = value; }
        }




        

        /// <summary>
        /// MaxUpPercent and MaxUpPercentReturn default to 9.7 and 8.5. The GEM pair below defaults
        /// to 19 and 16, so in both pairs the Return value starts lower.
        /// </summary>
        private double _MaxUpPercent = 9.7;
        public double MaxUpPercent
        {
            get { return _MaxUpPercent; }
            set { _MaxUpPercent = value; }
        }

        private double _MaxUpPercentReturn = 8.5;
        public double MaxUpPercentReturn
        {
            get { return _MaxUpPercentReturn; }
            set { _MaxUpPercentReturn = value; }
        }

        private double _GEMMaxUpPercent = 19;
        public double GEMMaxUpPercent
        {
            get { return _GEMMaxUpPercent; }
            set { _GEMMaxUpPercent = value; }
        }

        private double _GEMMaxUpPercentReturn = 16;
        public double GEMMaxUpPercentReturn
        {
            get { return _GEMMaxUpPercentReturn; }
            set { _GEMMaxUpPercentReturn = value; }
        }

        /// <summary>
        /// DownPercent's default of 20 is twice DownPercentByHighPrice's 10. Neither is derived
        /// from the other.
        /// </summary>
        private double _DownPercent = 20.0;
        public double DownPercent
        {
            get { return _DownPercent; }
            set { _DownPercent = value; }
        }

        private double _DownPercentByHighPrice = 10.0;
        public double DownPercentByHighPrice
        {
            get { return _DownPercentByHighPrice; }
            set { _DownPercentByHighPrice = value; }
        }

        /// <summary>
        /// The rates from here through CurrKLineTurnoverRatio default to 5 or 3. Like the rest of
        /// the class, they accept any double, including zero or negative values.
        /// </summary>
        private double _LastKLineLowPriceRate = 5.0;
        public double LastKLineLowPriceRate
        {
            get { return _LastKLineLowPriceRate; }
            set { _LastKLineLowPriceRate = value; }
        }

        private double _LastDayLowPriceRate = 5.0;
        public double LastDayLowPriceRate
        {
            get { return _LastDayLowPriceRate; }
            set { _LastDayLowPriceRate = value; }
        }

        private double _LastKLineUpPercent = 3.0;
        public double LastKLineUpPercent
        {
            get { return _LastKLineUpPercent; }
            set { _LastKLineUpPercent = value; }
        }

        private double _LastKLineClosePriceRate = 3.0;
        public double LastKLineClosePriceRate
        {
            get { return _LastKLineClosePriceRate; }
            set { _LastKLineClosePriceRate = value; }
        }

        /// <summary>
        /// The 3.0f literal is a float that is widened to double on assignment. Because 3.0 is
        /// exact in both types, the stored value is exactly 3.
        /// </summary>
        private double _LastKLineBusinessVolumeRate = 3.0f;
        public double LastKLineBusinessVolumeRate
        {
            get { return _LastKLineBusinessVolumeRate; }
            set { _LastKLineBusinessVolumeRate = value; }
        }

        private double _CurrKLineTurnoverRatio = 3.0;
        public double CurrKLineTurnoverRatio
        {
            get { return _CurrKLineTurnoverRatio; }
            set { _CurrKLineTurnoverRatio = value; }
        }

        /// <summary>
        /// This is declared apart from EntrustPriceRateBuy. Its 0.98 default sits as far below 1 as
        /// that setting's 1.02 sits above it.
        /// </summary>
        private double _EntrustPriceRateSell = 0.98;
        public double EntrustPriceRateSell
        {
            get { return _EntrustPriceRateSell; }
            set { _EntrustPriceRateSell = value; }
        }

    }
    
    
}
