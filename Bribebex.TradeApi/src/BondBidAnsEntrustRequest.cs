/*
 * Quote declaration order request for bonds, carrying investor, broker, quote way, exchange,
 * account, order number, channel, code, amount, price, trader, bond investor, quote id, anonymity
 * flag and remark. The class is partial, so more members may be declared elsewhere under the same
 * name. Every property here is a plain backing field with get and set and no checks, so values go
 * through exactly as set; value types are 0, 0m or '\0' and Strings null when left unset.
 */
using System;
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 报价申报委托
    /// 
    /// </summary>
    public partial class BondBidAnsEntrustRequest: Request
    {

        /// <summary>
        /// Hands the user to the Request base; no field gets a value here, so all start at their
        /// type's zero value.
        /// </summary>
        public BondBidAnsEntrustRequest(IUser user)
            : base(user)
        {

        }
        /// <summary>
        /// 债券投资者类型
        /// </summary>		
        private String _bondInvestorType;
        /// <summary>
        /// BondInvestorType, BondInvestorId and BrpInvestorName describe the same investor but are
        /// set one by one, with nothing here keeping them consistent.
        /// </summary>
        public String BondInvestorType
        {
            get
            {
                return _bondInvestorType;
            }
            set
            {
                this._bondInvestorType = value;
            }
        }

        /// <summary>
        /// 经纪商代码
        /// </summary>		
        private String _agencyNo;
        public String AgencyNo
        {
            get
            {
                return _agencyNo;
            }
            set
            {
                this._agencyNo = value;
            }
        }

        /// <summary>
        /// 报价方式
        /// </summary>		
        private String _bidDealWay;
        public String BidDealWay
        {
            get
            {
                return _bidDealWay;
            }
            set
            {
                this._bidDealWay = value;
            }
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
        /// 股东代码
        /// </summary>		
        private String _stockAccount;
        /// <summary>
        /// Shareholder account as a String; this class does not tie it to ExchangeType, so matching
        /// the two is up to the caller.
        /// </summary>
        public String StockAccount
        {
            get
            {
                return _stockAccount;
            }
            set
            {
                this._stockAccount = value;
            }
        }

        /// <summary>
        /// 委托序号
        /// </summary>		
        private Int32 _orderNo;
        /// <summary>
        /// Int32 order number; 0 if never set, and the full signed Int32 range is accepted.
        /// </summary>
        public Int32 OrderNo
        {
            get
            {
                return _orderNo;
            }
            set
            {
                this._orderNo = value;
            }
        }

        /// <summary>
        /// 成交渠道代码
        /// </summary>		
        private String _channelNo;
        public String ChannelNo
        {
            get
            {
                return _channelNo;
            }
            set
            {
                this._channelNo = value;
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
        /// 申报数量
        /// </summary>		
        private Int32 _entrustAmount;
        /// <summary>
        /// Declared amount as Int32, capped at 2,147,483,647 by the type; negative or zero amounts
        /// pass through unchecked.
        /// </summary>
        public Int32 EntrustAmount
        {
            get
            {
                return _entrustAmount;
            }
            set
            {
                this._entrustAmount = value;
            }
        }

        /// <summary>
        /// 申报价格
        /// </summary>		
        private Decimal _entrustPrice;
        /// <summary>
        /// Decimal keeps the price exact in base ten, e.g. 100.0125 stays 100.0125 rather than a
        /// nearby binary value; no rounding or tick-size check is applied.
        /// </summary>
        public Decimal EntrustPrice
        {
            get
            {
                return _entrustPrice;
            }
            set
            {
                this._entrustPrice = value;
            }
        }

        /// <summary>
        /// 交易员代码
        /// </summary>		
        private String _traderId;
        public String TraderId
        {
            get
            {
                return _traderId;
            }
            set
            {
                this._traderId = value;
            }
        }

        /// <summary>
        /// 债券投资者帐户
        /// </summary>		
        private String _bondInvestorId;
        public String BondInvestorId
        {
            get
            {
                return _bondInvestorId;
            }
            set
            {
                this._bondInvestorId = value;
            }
        }

        /// <summary>
        /// 债券投资者名称
        /// </summary>		
        private String _brpInvestorName;
        public String BrpInvestorName
        {
            get
            {
                return _brpInvestorName;
            }
            set
            {
                this._brpInvestorName = value;
            }
        }

        /// <summary>
        /// 报价编号（BIDID）
        /// </summary>		
        private String _bidId;
        /// <summary>
        /// Quote id as a String, so leading zeros or letters in an id survive as given.
        /// </summary>
        public String BidId
        {
            get
            {
                return _bidId;
            }
            set
            {
                this._bidId = value;
            }
        }

        /// <summary>
        /// 匿名交易标识
        /// </summary>		
        private Char _anonymousFlag;
        /// <summary>
        /// Anonymous trade flag as a single Char; '\0' when unset, and any character is accepted.
        /// </summary>
        public Char AnonymousFlag
        {
            get
            {
                return _anonymousFlag;
            }
            set
            {
                this._anonymousFlag = value;
            }
        }

        /// <summary>
        /// 备注
        /// </summary>		
        private String _remark;
        /// <summary>
        /// Free-text remark; null unless set, with no length limit in this class.
        /// </summary>
        public String Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                this._remark = value;
            }
        }
    }
}
