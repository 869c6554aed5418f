/*
 * Plain settings object layered on ToolParameter. Each property reads and writes its own backing
 * field with no checks and no change notification. GrabTradeMonitorInfo.UpdateParameterInfo copies
 * EntrustBalance, EntrustHandicap and HandicapOffset from it into a monitor.
 */
namespace Bribebex.PTrade.Stock.Advance.Models
{
    using Bribebex.PTrade.Core;

    public class GrabTradeParameter : ToolParameter
    {
        private double _upDownPercent;
        private double _gemUpDownPercent;
        private double _entrustBalance;
        private Handicap _entrustHandicap;
        private int _handicapOffset;
        private char _buyEntrustType;
        private char _sellEntrustType;
        private bool _entrustConfirm;
        private bool _reEntrustConfirm;

        public double UpDownPercent
        {
            get { return this._upDownPercent; }
            set { this._upDownPercent = value; }
        }

        public double GEMUpDownPercent
        {
            get { return this._gemUpDownPercent; }
            set { this._gemUpDownPercent = value; }
        }

        /// <summary>
        /// Order budget; GrabTradeMonitorInfo divides it by the order price to get the quantity.
        /// </summary>
        public double EntrustBalance
        {
            get { return this._entrustBalance; }
            set { this._entrustBalance = value; }
        }

        public Handicap EntrustHandicap
        {
            get { return this._entrustHandicap; }
            set { this._entrustHandicap = value; }
        }

        /// <summary>
        /// Count of price steps added to the handicap price. GrabTradeMonitorInfo multiplies it by
        /// the stock's price step and clamps the result to the limit band.
        /// </summary>
        public int HandicapOffset
        {
            get { return this._handicapOffset; }
            set { this._handicapOffset = value; }
        }

        /// <summary>
        /// Exposes _buyEntrustType; the sell property below exposes _sellEntrustType.
        /// </summary>
        public char CrdtBuyEntrustType
        {
            get { return this._buyEntrustType; }
            set { this._buyEntrustType = value; }
        }

        public char CrdtSellEntrustType
        {
            get { return this._sellEntrustType; }
            set { this._sellEntrustType = value; }
        }

        public bool EntrustConfirm
        {
            get { return this._entrustConfirm; }
            set { _entrustConfirm = value; }
        }

        public bool ReEntrustConfirm
        {
            get { return this._reEntrustConfirm; }
            set { this._reEntrustConfirm = value; }
        }
    }
}
