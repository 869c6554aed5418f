/*
 * Holds the result of a swap batch order placement: four string identifiers that XmlSerializer
 * reads, by their XmlElement names, into plain private fields. It implements IResponse without
 * deriving from BindableBase, so none of its properties go through GetValue or SetValue.
 */
using System.Xml.Serialization;

namespace Bribebex.TradeApi
{
	/// <summary>
    /// 互换挂单响应
    /// </summary>
    public class SwapSecuBatchEntrustResponse : IResponse
    {
        /// <summary>
        /// XML element names are case-sensitive, so the response must spell PTEntrustNo exactly,
        /// unlike the camel-case names of the other fields.
        /// </summary>
        private string _ptEntrustNo;
		/// <summary>
        /// 原始委托编号
        /// </summary>
        [XmlElement("PTEntrustNo", DataType = "string")]
        public string PTEntrustNo
        {
            get => _ptEntrustNo;
            set => _ptEntrustNo = value;
        }
        private string _contractId;
		/// <summary>
        /// 合同ID
        /// </summary>
        [XmlElement("contractId", DataType = "string")]
        public string ContractId
        {
            get => _contractId;
            set => _contractId = value;
        }
        private string _entrustNo;
		/// <summary>
        /// 委托编号
        /// </summary>
        [XmlElement("entrustNo", DataType = "string")]
        public string EntrustNo
        {
            get => _entrustNo;
            set => _entrustNo = value;
        }
        private string _batchNo;
		/// <summary>
        /// 委托批次号
        /// </summary>
        [XmlElement("batchNo", DataType = "string")]
        public string BatchNo
        {
            get => _batchNo;
            set => _batchNo = value;
        }
    }
}
