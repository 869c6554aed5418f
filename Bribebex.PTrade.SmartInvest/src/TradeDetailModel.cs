/*
 * Holds one trade row for display; apart from the EntrustDirection, every value is a
 * caller-formatted string stored as given, and each setter raises PropertyChanged through
 * ModelBase only when the value changes.
 */
namespace Bribebex.PTrade.SmartInvest
{
    public class TradeDetailModel : ModelBase
    {
        private string date;
        public string Date
        {
            get { return date; }
            set
            {
                SetProperty<string>(ref date, value);
            }
        }

        private string dateTitle;
        public string DateTitle
        {
            get { return dateTitle; }
            set
            {
                SetProperty<string>(ref dateTitle, value);
            }
        }

        private string time;
        public string Time
        {
            get
            {
                return time;
            }
            set
            {
                SetProperty<string>(ref time, value);
            }
        }

        private string stockCode;
        public string StockCode
        {
            get
            {
                return stockCode;
            }
            set
            {
                SetProperty<string>(ref stockCode, value);
            }
        }

        /// <summary>
        /// Until set, Direction holds the enum's default of zero; SetProperty compares the boxed
        /// values, so assigning the same direction again raises nothing.
        /// </summary>
        private EntrustDirection direction;
        public EntrustDirection Direction
        {
            get
            {
                return direction;
            }
            set
            {
                SetProperty<EntrustDirection>(ref direction, value);
            }
        }

        private string amount;
        public string Amount
        {
            get
            {
                return amount;
            }
            set
            {
                SetProperty<string>(ref amount, value);
            }
        }

        private string price;
        public string Price
        {
            get
            {
                return price;
            }
            set
            {
                SetProperty<string>(ref price, value);
            }
        }

        /// <summary>
        /// TotalPrice is not computed from Amount and Price here; it shows whatever string the
        /// caller sets, so keeping them consistent is up to the caller.
        /// </summary>
        private string totalPrice;
        public string TotalPrice
        {
            get
            {
                return totalPrice;
            }
            set
            {
                SetProperty<string>(ref totalPrice, value);
            }
        }

        /// <summary>
        /// Fee is a string here, unlike the decimal Fee on HoldingDetailModel, so equality is by
        /// text: "1.0" and "1.00" count as different and both raise the event.
        /// </summary>
        private string fee;
        public string Fee
        {
            get
            {
                return fee;
            }
            set
            {
                SetProperty<string>(ref fee, value);
            }
        }
    }
}
