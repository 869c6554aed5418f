/*
 * Response for a scheme order. It carries a numeric scheme code and the creation date and time as
 * two separate integers. It also carries a list of OMS contract codes and a list of
 * OperationErrorInfo entries, and every member is a plain settable property with no logic of its
 * own.
 */
using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    public class SchemeOrderResponse : Response
    {

        /// <summary>
        /// 方案编号
        /// </summary>
        private long _schemeCode;
        /// <summary>
        /// 方案编号
        /// </summary>
        public long SchemeCode
        {
            // The scheme code is a long here, while SchemeRecoverOrPauseResponse holds it as a
            // string, so values may need converting between the two.
            get { return _schemeCode; }
            set { _schemeCode = value; }
        }

        /// <summary>
        /// 创建日期
        /// </summary>
        private int _createDate;
        /// <summary>
        /// 创建日期
        /// </summary>
        public int CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        private int _createTime;
        /// <summary>
        /// 创建时间
        /// </summary>
        public int CreateTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }

        /// <summary>
        /// OMS系统合约代码
        /// </summary>
        private List<string> _schemeInsCodes;

        /// <summary>
        ///  OMS系统合约代码
        /// </summary>
        public List<string> SchemeInsCodes
        {
            // The list has no initializer, so it is null until assigned; check it before
            // iterating.
            get { return _schemeInsCodes; }
            set { _schemeInsCodes = value; }
        }
        /// <summary>
        /// Also null unless set, and unlike the other members it is an auto-property with no
        /// separate backing field.
        /// </summary>
        public System.Collections.Generic.List<OperationErrorInfo> OperationErrorInfoOBJ { get; set; }
    }
}
