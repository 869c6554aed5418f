using System.Collections.Generic;

namespace QUABERIX.Common.Models
{
    public interface IFundFlowSnapshotModel
    {
        List<IFundFlowSnapshotGrp> FundFlowSnapshotGrps { get; set; }
        string ProdCode { get; set; }
    }
}
