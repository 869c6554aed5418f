/*
 * Carries one option's market snapshot into the calculation layer. It holds the option code, the
 * underlying's last, bid and ask prices, and the option's own last, bid and ask prices. The type
 * has no behavior: each property only stores and returns its backing field.
 */
namespace SELLAFEN.CalculateManager
{
    /// <summary>
    /// 计算管理 OptionCodeRequest 实体
    /// </summary>
    public class CMOptionCodeRequest
    {
        #region Model
        /// <summary>
        /// OptionCode：期权代码
        /// </summary>		
        private string _optioncode;
        /// <summary>
        /// The setters perform no validation. Unset prices read as 0 and an unset OptionCode reads
        /// as null, so consumers must tell missing quotes apart from real zeros themselves.
        /// </summary>
        public string OptionCode
        {
            set { _optioncode = value; }
            get { return _optioncode; }
        }
        /// <summary>
        /// UnderlyingLastPrice：标的最新价
        /// </summary>		
        private double _underlyinglastprice;
        public double UnderlyingLastPrice
        {
            set { _underlyinglastprice = value; }
            get { return _underlyinglastprice; }
        }
        /// <summary>
        /// UnderlyingBuyPrice：标的买价
        /// </summary>		
        private double _underlyingbuyprice;
        public double UnderlyingBuyPrice
        {
            set { _underlyingbuyprice = value; }
            get { return _underlyingbuyprice; }
        }
        /// <summary>
        /// UnderlyingSellPrice：标的卖价
        /// </summary>		
        private double _underlyingsellprice;
        public double UnderlyingSellPrice
        {
            set { _underlyingsellprice = value; }
            get { return _underlyingsellprice; }
        }
        /// <summary>
        /// LastPrice：期权最新价
        /// </summary>		
        private double _lastprice;
        public double LastPrice
        {
            set { _lastprice = value; }
            get { return _lastprice; }
        }
        /// <summary>
        /// BuyPrice：期权买价
        /// </summary>		
        private double _buyprice;
        public double BuyPrice
        {
            set { _buyprice = value; }
            get { return _buyprice; }
        }
        /// <summary>
        /// SellPrice：期权卖价
        /// </summary>		
        private double _sellprice;
        public double SellPrice
        {
            set { _sellprice = value; }
            get { return _sellprice; }
        }
        #endregion Model
    }
}
