/*
 * Sign-record query request whose only field of its own is the electronic contract sign flag; the
 * user goes to the Request base.
 */
using System;
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 签署记录查询
    /// 
    /// </summary>
    public class AgreementSignRecordQryRequest: Request
    {

        public AgreementSignRecordQryRequest(IUser user)
            : base(user)
        {

        }
        /// <summary>
        /// 电子合同签署标识
        /// </summary>		
        private Char _fileSignFlag;
        /// <summary>
        /// Left unset, this Char stays '\0'.
        /// </summary>
        public Char FileSignFlag
        {
            get
            {
                return _fileSignFlag;
            }
            set
            {
                this._fileSignFlag = value;
            }
        }
    }
}
