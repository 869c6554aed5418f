/*
 * Describes one monitored stock entry. It holds identifiers and names as strings, price and
 * balance figures as nullable doubles, several status and type strings, and two nullable integer
 * counts. Every property is a direct get/set over its own private field, each accessor marked
 * NoInlining so the JIT does not inline it. No value is derived, validated or cross-checked
 * against another.
 */
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public class QuareLioMonitorMaStock
    {
        private string _id;
        private string _stock;
        private string _stockName;
        /// <summary>
        /// Nullable doubles let a reader tell an absent figure from 0. spread_rate, premium_price,
        /// order_balance and position_ratio are stored as given, so no range such as 0 to 1 and no
        /// sign is enforced.
        /// </summary>
        private double? _spreadRate;
        private double? _premiumPrice;
        private double? _orderBalance;
        private string _orderStatus;
        /// <summary>
        /// This ob_status and the one on the sell-params class are separate fields with the same
        /// name, and nothing in these classes keeps them in step.
        /// </summary>
        private string _obStatus;
        private string _levelType;
        private string _tradeOb;
        private double? _positionRatio;
        /// <summary>
        /// limit_dif_count and max_count are int?, so null means unset; neither is checked against
        /// the other, so max_count may hold a negative value or one below limit_dif_count.
        /// </summary>
        private int? _limitDifCount;
        private int? _maxCount;
        /// <summary>
        /// create_time is a string, so this class never parses it. Comparing two values with string
        /// comparison orders them as text, which matches time order only if every value shares one
        /// fixed-width format.
        /// </summary>
        private string _createTime;

        #region Properties

        public string id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _id; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _id = value; }
        }

        public string stock
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _stock; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _stock = value; }
        }

        public string stock_name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _stockName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _stockName = value; }
        }

        public double? spread_rate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _spreadRate; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _spreadRate = value; }
        }

        public double? premium_price
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _premiumPrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _premiumPrice = value; }
        }

        public double? order_balance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _orderBalance; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _orderBalance = value; }
        }

        public string order_status
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _orderStatus; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _orderStatus = value; }
        }

        public string ob_status
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _obStatus; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _obStatus = value; }
        }

        public string level_type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _levelType; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _levelType = value; }
        }

        public string trade_ob
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _tradeOb; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _tradeOb = value; }
        }

        public double? position_ratio
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _positionRatio; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _positionRatio = value; }
        }

        public int? limit_dif_count
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _limitDifCount; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _limitDifCount = value; }
        }

        public int? max_count
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _maxCount; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _maxCount = value; }
        }

        public string create_time
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _createTime; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _createTime = value; }
        }

        #endregion Properties
    }
}
