/*
 * Holds one cloud node's SystemNo, NodeType, OpEntrustWay and SystemName as plain fields with
 * get/set accessors.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Login.Models
{
    public class CloudNodeInfo : BindableBase
    {
        private int systemId;

        /// <summary>
        /// SystemNo is stored in the field named systemId.
        /// </summary>
        public int SystemNo { get => systemId; set => systemId = value; }

        private string nodeType;

        public string NodeType { get => nodeType; set => nodeType = value; }

        private string opEntrustWay;

        public string OpEntrustWay { get => opEntrustWay; set => opEntrustWay = value; }

        private string systemName;

        public string SystemName { get => systemName; set => systemName = value; }
    }
}
