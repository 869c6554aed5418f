/*
 * Holds the filters for a fund and position query: exchange type, stock code, query way, direction
 * and properties, plus paging by a position string and a row count. Each property is a plain field
 * with no checks, and the user is handed to the Request base at construction.
 */
using System;
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 资金及持仓信息查询
    /// 
    /// </summary>
    public class AssetSecuBondTradeEntrustHqQryRequest: Request
    {

        public AssetSecuBondTradeEntrustHqQryRequest(IUser user)
            : base(user)
        {

        }
        /// <summary>
        /// 交易所类型
        /// </summary>		
        private String _exchangeType;
        public String ExchangeType
        {
            get
            {
                return _exchangeType;
            }
            set
            {
                this._exchangeType = value;
            }
        }

        /// <summary>
        /// 证券代码
        /// </summary>		
        private String _stockCode;
        public String StockCode
        {
            get
            {
                return _stockCode;
            }
            set
            {
                this._stockCode = value;
            }
        }

        /// <summary>
        /// 查询方式
        /// </summary>		
        private String _entrustHqType;
        public String EntrustHqType
        {
            get
            {
                return _entrustHqType;
            }
            set
            {
                this._entrustHqType = value;
            }
        }

        /// <summary>
        /// 代办方向
        /// </summary>		
        private Char _entrustBs;
        /// <summary>
        /// A Char, so an unset direction is '\0' rather than null, unlike the String filters.
        /// </summary>
        public Char EntrustBs
        {
            get
            {
                return _entrustBs;
            }
            set
            {
                this._entrustBs = value;
            }
        }

        /// <summary>
        /// 定位串
        /// </summary>		
        private String _positionStr;
        /// <summary>
        /// Starts null, as do all String fields here, so an unset filter stays apart from an empty
        /// one.
        /// </summary>
        public String PositionStr
        {
            get
            {
                return _positionStr;
            }
            set
            {
                this._positionStr = value;
            }
        }

        /// <summary>
        /// 数量
        /// </summary>		
        private Int32 _requestNum;
        /// <summary>
        /// Row count per request; an Int32 that is 0 when not set, and a negative value is accepted
        /// as is.
        /// </summary>
        public Int32 RequestNum
        {
            get
            {
                return _requestNum;
            }
            set
            {
                this._requestNum = value;
            }
        }

        /// <summary>
        /// 代办属性
        /// </summary>		
        private String _enEntrustProp;
        /// <summary>
        /// Stored as given; no format or list checks happen in this setter.
        /// </summary>
        public String EnEntrustProp
        {
            get
            {
                return _enEntrustProp;
            }
            set
            {
                this._enEntrustProp = value;
            }
        }
    }
}
