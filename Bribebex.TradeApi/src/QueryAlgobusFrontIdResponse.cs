/*
 * Holds the algorithm front connection id returned by a query, together with a deal count, a front
 * entrust number and a return message.
 */
using Bribebex.WPF.Core;
namespace Bribebex.TradeApi
{
    public class QueryAlgobusFrontIdResponse : BindableBase, IResponse
    {
        #region Private Fields
        private string algobusFrontId;

        #endregion
        #region Constructors
        /// <summary>
        /// Response类的构造函数
        /// </summary>
        public QueryAlgobusFrontIdResponse()
            : base()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        ///算法前端连接账户ID
        /// </summary>
        public string AlgobusFrontId
        {
            get => this.algobusFrontId; 
            set
            {
                this.algobusFrontId = value;
            }
        }
        #endregion
        /// <summary>
        /// These are plain auto-properties outside the region and default to 0 or null until set.
        /// </summary>
        public int DealCount { get; set; }
        public int FrontEntrustNo { get; set; }
        public string RetMessage { get; set; }
    }
}
