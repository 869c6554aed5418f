/*
 * Adds an exchange type, stock code, control string and position string to what the Response base
 * class holds. Each is kept in a private field behind a plain property.
 */
using Newtonsoft.Json;
using System.Linq.Expressions;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class StkCodeQryResponse : Response
    {
        #region Value
        string exchangeType;
        string stockCode;
        string stkcodeCtrlStr;
        string positionStr;
        #endregion

        #region Property
        public string ExchangeType { get => exchangeType; set => exchangeType = value; }
        public string StockCode { get => stockCode; set => stockCode = value; }
        public string StkcodeCtrlStr { get => stkcodeCtrlStr; set => stkcodeCtrlStr = value; }
        public string PositionStr { get => positionStr; set => positionStr = value; }
        #endregion
    }
}
