/*
 * Carries one set of sell settings for a single stock string. For a gain branch and a loss branch
 * it holds an order-type string, a premium price and nullable rate figures, alongside two status
 * strings. The class only stores values: nothing here compares these rates with prices, picks an
 * order type or checks that the branches agree. Each of the fifteen properties wraps one private
 * field through NoInlining get/set methods with no validation.
 */
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public class QuareLioMonitorMASellParams
    {
        private string _stock;
        private string _obStatus;
        private string _status;
        /// <summary>
        /// Numeric settings are double?, so null means not set, which a reader can tell apart from
        /// an explicit 0; reading .Value on a null one throws InvalidOperationException.
        /// </summary>
        private double? _gainRateByLow;
        private double? _gainRateByCost;
        private double? _gainRateByMean;
        private double? _premiumPriceByMean;
        private double? _gainAmountRate;
        /// <summary>
        /// Order types and statuses are free strings, so no set of allowed values is enforced here;
        /// a misspelt value is stored as given.
        /// </summary>
        private string _gainOrderType;
        private double? _gainPremiumPrice;
        /// <summary>
        /// The loss fields mirror the gain fields, but there is no loss counterpart to
        /// gain_rate_by_mean or premium_price_by_mean, so the two branches are not symmetric.
        /// </summary>
        private double? _lossRateByLow;
        private double? _lossRateByCost;
        private double? _lossAmountRate;
        private string _lossOrderType;
        private double? _lossPremiumPrice;

        #region Properties

        /// <summary>
        /// stock is a plain string with no format check; a null or empty value is kept as is.
        /// </summary>
        public string stock
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _stock; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _stock = value; }
        }

        public string ob_status
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _obStatus; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _obStatus = value; }
        }

        public string status
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _status; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _status = value; }
        }

        public double? gain_rate_by_low
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _gainRateByLow; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _gainRateByLow = value; }
        }

        public double? gain_rate_by_cost
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _gainRateByCost; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _gainRateByCost = value; }
        }

        public double? gain_rate_by_mean
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _gainRateByMean; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _gainRateByMean = value; }
        }

        /// <summary>
        /// premium_price_by_mean sits among the gain settings but is a separate field from
        /// gain_premium_price; setting one leaves the other untouched.
        /// </summary>
        public double? premium_price_by_mean
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _premiumPriceByMean; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _premiumPriceByMean = value; }
        }

        public double? gain_amount_rate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _gainAmountRate; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _gainAmountRate = value; }
        }

        public string gain_order_type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _gainOrderType; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _gainOrderType = value; }
        }

        public double? gain_premium_price
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _gainPremiumPrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _gainPremiumPrice = value; }
        }

        public double? loss_rate_by_low
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _lossRateByLow; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _lossRateByLow = value; }
        }

        public double? loss_rate_by_cost
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _lossRateByCost; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _lossRateByCost = value; }
        }

        public double? loss_amount_rate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _lossAmountRate; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _lossAmountRate = value; }
        }

        public string loss_order_type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _lossOrderType; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _lossOrderType = value; }
        }

        public double? loss_premium_price
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _lossPremiumPrice; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _lossPremiumPrice = value; }
        }

        #endregion Properties
    }
}
