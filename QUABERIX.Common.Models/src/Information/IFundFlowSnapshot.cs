namespace QUABERIX.Common.Models
{
    public interface IFundFlowSnapshot
    {
        IFundFlowSnapshotModel Data { get; set; }
    }
}
