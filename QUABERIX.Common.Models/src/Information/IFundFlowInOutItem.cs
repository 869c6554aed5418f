namespace QUABERIX.Common.Models
{
    public interface IFundFlowInOutItem
    {
        long TurnoverIn { get; set; }
        long TurnoverOut { get; set; }
    }
}
