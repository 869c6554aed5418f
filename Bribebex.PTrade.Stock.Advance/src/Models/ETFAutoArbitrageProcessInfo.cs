/*
 * Holds the working state of one ETF process run: an int date, the process info, component info
 * and entrust query responses each keyed by string, and a list of log entries. The constructor
 * gives every reference member an empty instance, so callers can add to the collections at once.
 * The setters store any reference they are given, including null, so that guarantee lasts only
 * until a setter is used.
 */
using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class ETFAutoArbitrageProcessInfo
    {
        /// <summary>
        /// No format or range is enforced here; it stays 0 until set.
        /// </summary>
        private int etfProcesDate;
        private ETFProcessInfo etfProcessInfo;
        /// <summary>
        /// The getter returns the stored dictionary itself, so changes callers make through it show
        /// up in this object.
        /// </summary>
        private Dictionary<string, ETFComponentInfo> componentInfoDictionary;
        private Dictionary<string, EntrustQryResponse> entrustInfoDictionary;
        private List<ETFAutoArbitrageLogInfo> logInfos;
        public ETFAutoArbitrageProcessInfo()
        {
            this.ETFProcessInfo = new ETFProcessInfo();
            this.ComponentInfoDictionary = new Dictionary<string, ETFComponentInfo>();
            this.EntrustInfoDictionary = new Dictionary<string, EntrustQryResponse>();
            this.LogInfos = new List<ETFAutoArbitrageLogInfo>();
        }
        public int ETFProcesDate
        {
            get
            {
                return this.etfProcesDate;
            }
            set
            {
                this.etfProcesDate = value;
            }
        }
        public ETFProcessInfo ETFProcessInfo
        {
            get
            {
                return this.etfProcessInfo;
            }
            set
            {
                this.etfProcessInfo = value;
            }
        }
        public Dictionary<string, ETFComponentInfo> ComponentInfoDictionary
        {
            get
            {
                return this.componentInfoDictionary;
            }
            set
            {
                this.componentInfoDictionary = value;
            }
        }
        public Dictionary<string, EntrustQryResponse> EntrustInfoDictionary
        {
            get
            {
                return this.entrustInfoDictionary;
            }
            set
            {
                this.entrustInfoDictionary = value;
            }
        }
        public List<ETFAutoArbitrageLogInfo> LogInfos
        {
            get
            {
                return this.logInfos;
            }
            set
            {
                this.logInfos = value;
            }
        }
    }
}
