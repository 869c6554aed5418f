/*
 * Defines AggregationInfo, a Setting whose properties each read and write through the base
 * GetValue and SetValue, keyed by a lambda that names the property itself. It groups a futures
 * contract and an arbitrage direction with average basis and portfolio figures and with open,
 * close and total counts.
 */
namespace SELLAFEN.CrossFutureArbitrage
{
    public class AggregationInfo : Setting
    {
        public string FutuContract {
            get { return GetValue(() => FutuContract); }
            set { SetValue(() => FutuContract, value); }
        }

        public ArbitrageDirections Direction {
            get { return GetValue(() => Direction); }
            set { SetValue(() => Direction, value); }
        }

        /// <summary>
        /// The three double properties cast the stored value to double when it is read.
        /// </summary>
        public double AvgBeforeBasis {
            get { return ((double)GetValue(() => AvgBeforeBasis)); }
            set { SetValue(() => AvgBeforeBasis, value); }
        }

        public double AvgOpenPortfolio {
            get { return ((double)GetValue(() => AvgOpenPortfolio)); }
            set { SetValue(() => AvgOpenPortfolio, value); }
        }

        public double AvgClosePortfolio {
            get { return ((double)GetValue(() => AvgClosePortfolio)); }
            set { SetValue(() => AvgClosePortfolio, value); }
        }

        public int OpenNum
        {
            get { return GetValue(() => OpenNum); }
            set { SetValue(() => OpenNum, value); }
        }

        public int CloseNum {
            get { return GetValue(() => CloseNum); }
            set { SetValue(() => CloseNum, value); }
        }

        public int Count {
            get { return GetValue(() => Count); }
            set { SetValue(() => Count, value); }
        }


    }
}
