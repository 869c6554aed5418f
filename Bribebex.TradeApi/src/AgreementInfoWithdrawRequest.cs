/*
 * Carries the terminal version, a remark and a list of agreement sign records for a withdraw call,
 * with the user handed to the Request base at construction.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 信息列表-撤回修改（需要签名）
    /// 
    /// </summary>
    public class AgreementInfoWithdrawRequest: Request
    {

        public AgreementInfoWithdrawRequest(IUser user)
            : base(user)
        {
			// Starts with an empty list so callers can Add records at once; the setter below still
			// accepts null, or another list by reference without copying it.
			AgreementInfos = new List<AgreementSignRecordQryResponse>();
			
        }
        /// <summary>
        /// 协议终端版本号
        /// </summary>		
        private String _terminalVersion;
        public String TerminalVersion
        {
            get
            {
                return _terminalVersion;
            }
            set
            {
                this._terminalVersion = value;
            }
        }

        /// <summary>
        /// 备注
        /// </summary>		
        private String _remark;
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

        /// <summary>
        /// 协议信息
        /// </summary>		
        private List<AgreementSignRecordQryResponse> _agreementInfos;
        /// <summary>
        /// Reuses the AgreementSignRecordQryResponse type for its items rather than a separate
        /// record type.
        /// </summary>
        public List<AgreementSignRecordQryResponse> AgreementInfos
        {
            get
            {
                return _agreementInfos;
            }
            set
            {
                this._agreementInfos = value;
            }
        }
    }
}
