/*
 * Query for underlying securities in the OTC swap business, filtered by operating branch, password
 * type, underlying code, underlying type and market category, and paged by a position string. Each
 * property only stores what the caller sets, and the user is handed to the Request base.
 */
using System;
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// OTC互换业务-标的证券查询请求
    /// 
    /// </summary>
    public class OTCSwapUnderlyCodeQryRequest: Request
    {

        public OTCSwapUnderlyCodeQryRequest(IUser user)
            : base(user)
        {

        }
        /// <summary>
        /// 操作营业部编码
        /// </summary>		
        private String _opBranchNo;
        public String OpBranchNo
        {
            get
            {
                return _opBranchNo;
            }
            set
            {
                this._opBranchNo = value;
            }
        }

        /// <summary>
        /// 密码类型
        /// </summary>		
        private Char _passwordType;
        /// <summary>
        /// Char, so '\0' stands for not set.
        /// </summary>
        public Char PasswordType
        {
            get
            {
                return _passwordType;
            }
            set
            {
                this._passwordType = value;
            }
        }

        /// <summary>
        /// 标的证券代码
        /// </summary>		
        private String _optUnderlyCode;
        /// <summary>
        /// Null unless set; the class treats null and an empty code alike by storing either as
        /// given.
        /// </summary>
        public String OptUnderlyCode
        {
            get
            {
                return _optUnderlyCode;
            }
            set
            {
                this._optUnderlyCode = value;
            }
        }

        /// <summary>
        /// 标的证券类型
        /// </summary>		
        private Char _optUnderlyType;
        /// <summary>
        /// Underlying type is a Char while the code above is a String; both start at their type's
        /// zero value.
        /// </summary>
        public Char OptUnderlyType
        {
            get
            {
                return _optUnderlyType;
            }
            set
            {
                this._optUnderlyType = value;
            }
        }

        /// <summary>
        /// 市场类别
        /// </summary>		
        private String _enOptExchangeType;
        /// <summary>
        /// Market category held as one String; any format is stored as given.
        /// </summary>
        public String EnOptExchangeType
        {
            get
            {
                return _enOptExchangeType;
            }
            set
            {
                this._enOptExchangeType = value;
            }
        }

        /// <summary>
        /// 定位串
        /// </summary>		
        private String _positionStr;
        /// <summary>
        /// Paging position string, null until a caller sets it.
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
    }
}
