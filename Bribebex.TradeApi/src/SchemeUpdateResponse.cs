/*
 * Response that returns only the OMS contract codes as a list of strings; the list starts null, so
 * check it before use.
 */
using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    public class SchemeUpdateResponse : Response
    {
        /// <summary>
        /// OMS系统合约代码
        /// </summary>
        private List<string> _schemeInsCodes;

        /// <summary>
        ///  OMS系统合约代码
        /// </summary>
        public List<string> SchemeInsCodes
        {
            get { return _schemeInsCodes; }
            set { _schemeInsCodes = value; }
        }
    }
}
