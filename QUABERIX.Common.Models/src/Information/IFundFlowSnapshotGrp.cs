namespace QUABERIX.Common.Models
{
    public interface IFundFlowSnapshotGrp
    {
        int Date { get; set; }
        IFundFlowInOutItem LargeGrp { get; set; }
        IFundFlowInOutItem LittleGrp { get; set; }
        IFundFlowInOutItem MediumGrp { get; set; }
        IFundFlowInOutItem SuperGrp { get; set; }
    }
}
