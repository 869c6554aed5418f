namespace QUABERIX.Common.Models
{
    public interface IFundFlowInOutItem
    {
        long AmountIn { get; set; }
        long AmountOut { get; set; }
        long TurnoverIn { get; set; }
        long TurnoverOut { get; set; }
    }
}
