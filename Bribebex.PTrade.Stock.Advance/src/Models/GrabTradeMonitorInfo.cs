/*
 * Holds one stock's quote and order settings and derives the order price and quantity from them.
 * Stock info from a quote snapshot fixes the lot size, price step and minimum quantity. Market
 * updates refresh the last price, limit prices and change figures. Parameter updates or custom
 * values set the budget, handicap level and offset. Every update path ends in UpdatePublicInfo,
 * which rereads the handicap price from the stored snapshot and announces the two computed
 * properties so bound views re-read them.
 */
namespace Bribebex.PTrade.Stock.Advance.Models
{
    using QUABERIX.Common.Models;
    using Bribebex.Core;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.WPF.Core;
    using Bribebex.TradeApi;

    public class GrabTradeMonitorInfo : BindableBase
    {
        /// <summary>
        /// Lot size from TradeHelper.GetAmountStep; EntrustAmount rounds quantities down to a
        /// multiple of it.
        /// </summary>
        private int _exchangeUnit;
        private double _priceStep;
        /// <summary>
        /// Smallest quantity EntrustAmount will return; lower results become 0. It is 200 for
        /// StockType.可转债 and 100 otherwise.
        /// </summary>
        private int _maxAmount;
        private NodeType _securityNodeType;
        private QuoteSnapshot _snapshot;
        private bool _useTemplate;

        /// <summary>
        /// The user's node type is read first and stock info next, because stock info sets, for that
        /// node type, the lot size and tick size that price and quantity depend on. The market
        /// update then sets the limit prices before the parameters trigger the final recalculation.
        /// </summary>
        public GrabTradeMonitorInfo(GrabTradeParameter parameter, QuoteSnapshot snapshot)
        {
            this._securityNodeType = ((Global)IoC.Get<IGlobal>()).SecuUser.NodeType;
            this.UpdateStockInfo(snapshot);    
            this.UpdateMarketInfo(snapshot);
            this.UpdateParameterInfo(parameter);
        }

        /// <summary>
        /// Plain field with no change notification; UpdatePublicInfo reads it to look up the
        /// handicap price.
        /// </summary>
        public QuoteSnapshot Snapshot
        {
            get { return this._snapshot; }
            set { this._snapshot = value; }
        }

        /// <summary>
        /// True after UpdateParameterInfo and false after SetCustomParameter, recording where the
        /// order values last came from.
        /// </summary>
        public bool UseTemplate
        {
            get { return this._useTemplate; }
            set { this._useTemplate = value; }
        }

        public string StockCode
        {
            get { return this.GetValue(() => this.StockCode); }
            set { this.SetValue(() => this.StockCode, value); }
        }

        public string StockName
        {
            get { return this.GetValue(() => this.StockName); }
            set { this.SetValue(() => this.StockName, value); }
        }

        public string ExchangeType
        {
            get { return this.GetValue(() => this.ExchangeType); }
            set { this.SetValue(() => this.ExchangeType, value); }
        }

        public string MarketCode
        {
            get { return this.GetValue(() => this.MarketCode); }
            set { this.SetValue(() => this.MarketCode, value); }
        }

        public double LastPrice
        {
            get { return this.GetValue(() => this.LastPrice); }
            set { this.SetValue(() => this.LastPrice, value); }
        }

        public double UpPrice
        {
            get { return this.GetValue(() => this.UpPrice); }
            set { this.SetValue(() => this.UpPrice, value); }
        }

        public double DownPrice
        {
            get { return this.GetValue(() => this.DownPrice); }
            set { this.SetValue(() => this.DownPrice, value); }
        }

        /// <summary>
        /// Stored as a fraction: UpdateMarketInfo divides ChangePct by 100, so 5.2 becomes 0.052.
        /// </summary>
        public double UpDownPercent
        {
            get { return this.GetValue(() => this.UpDownPercent); }
            set { this.SetValue(() => this.UpDownPercent, value); }
        }

        /// <summary>
        /// Computed on each read. The budget divided by the price is truncated to an integer, then
        /// integer division and multiplication round it down to whole lots. Example: balance 10000,
        /// price 12.34 and lot 100 give 810.37, then 810, then 8 lots, so 800. A zero price or
        /// budget, or a result below _maxAmount, yields 0.
        /// </summary>
        public int EntrustAmount
        {
            get
            {
                int value;

                if (DoubleHelper.DoubleEquals(this.EntrustPrice, 0) || DoubleHelper.DoubleEquals(this.EntrustBalance, 0))
                {
                    return 0;
                }

                value = (int) (this.EntrustBalance / this.EntrustPrice) / this._exchangeUnit * this._exchangeUnit;

                if (value < this._maxAmount)
                {
                    return 0;
                }

                return value;
            }
        }

        public double HandicapPrice
        {
            get { return this.GetValue(() => this.HandicapPrice); }
            set { this.SetValue(() => this.HandicapPrice, value); }
        }

        /// <summary>
        /// Computed on each read: the handicap price is moved by HandicapOffset price steps and
        /// then clamped to the limit band. Example: handicap 10.00, step 0.01 and offset 3 give
        /// 10.03, which becomes 10.02 if UpPrice is 10.02. The upper clamp is skipped when UpPrice
        /// is 0. A zero handicap price yields 0, which also makes EntrustAmount 0.
        /// </summary>
        public double EntrustPrice
        {
            get
            {
                double price;

                if (DoubleHelper.DoubleEquals(this.HandicapPrice, 0))
                {
                    return 0;
                }

                price = this.HandicapPrice + this._priceStep * this.HandicapOffset;

                if (this.UpPrice != 0 && DoubleHelper.DoubleGreaterThan(price, this.UpPrice))
                {
                    price = this.UpPrice;
                }
                else if (DoubleHelper.DoubleLessThan(price, this.DownPrice))
                {
                    price = this.DownPrice;
                }

                return price;
            }
        }

        public double EntrustBalance
        {
            get { return this.GetValue(() => this.EntrustBalance); }
            set { this.SetValue(() => this.EntrustBalance, value); }
        }

        public Handicap EntrustHandicap
        {
            get { return this.GetValue(() => this.EntrustHandicap); }
            set { this.SetValue(() => this.EntrustHandicap, value); }
        }

        /// <summary>
        /// Number of _priceStep increments added to HandicapPrice; a negative value moves the price
        /// down.
        /// </summary>
        public int HandicapOffset
        {
            get { return this.GetValue(() => this.HandicapOffset); }
            set { this.SetValue(() => this.HandicapOffset, value); }
        }

        private void UpdateStockInfo(QuoteSnapshot snapshot)
        {
            string exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(snapshot.MarketCode);
            string stockName = snapshot.Name;
            this.StockCode = snapshot.ProdCode;
            this.StockName = stockName;
            this.ExchangeType = exchangeType;
            this.MarketCode = snapshot.MarketCode;
            // Reads the MarketCode property set just above, and the lookups read ExchangeType set
            // before it, so these assignments must stay in this order.
            var stockType = MarketExchangeTypeHelper.MarketCodeToStockType(MarketCode);
            this._exchangeUnit = TradeHelper.GetAmountStep(
                stockType, ExchangeType, _securityNodeType,
                "", ' ');
            this._priceStep = TradeHelper.GetPriceStep(
                stockType, ExchangeType, this._securityNodeType);
            this._maxAmount = stockType == StockType.可转债 ? 200 : 100;
        }

        private void UpdatePublicInfo()
        {
            this.HandicapPrice = QuoteHelper.GetHandicapPrice(this.Snapshot, this.EntrustHandicap);

            // EntrustPrice and EntrustAmount have no setters, so nothing else announces a change
            // to them; these calls make bindings re-read both after any input changes.
            this.OnPropertyChanged(nameof(EntrustPrice));
            this.OnPropertyChanged(nameof(EntrustAmount));
        }

        public void UpdateParameterInfo(GrabTradeParameter parameter)
        {
            this.UseTemplate = true;
            this.EntrustBalance = parameter.EntrustBalance;
            this.EntrustHandicap = parameter.EntrustHandicap;
            this.HandicapOffset = parameter.HandicapOffset;

            this.UpdatePublicInfo();
        }

        public void UpdateMarketInfo(QuoteSnapshot snapshot)
        {
            // Stored first so that UpdatePublicInfo below looks up the handicap price in this new
            // snapshot.
            this.Snapshot = snapshot;
            this.LastPrice = (double) snapshot.LastPrice;
            this.UpPrice = (double) snapshot.UpPrice;
            this.DownPrice = (double) snapshot.DownPrice;
            this.UpDownPercent = (double) snapshot.ChangePct/100.0;

            this.UpdatePublicInfo();
        }

        public void SetCustomParameter(double entrustBalance, Handicap entrustHandicap, int handicapOffset)
        {
            this.UseTemplate = false;
            this.EntrustBalance = entrustBalance;
            this.EntrustHandicap = entrustHandicap;
            this.HandicapOffset = handicapOffset;

            this.UpdatePublicInfo();
        }
    }
}
