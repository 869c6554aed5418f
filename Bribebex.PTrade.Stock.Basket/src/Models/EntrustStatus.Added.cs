namespace Bribebex.PTrade.Stock.Basket.Models
{
    /// <summary>
    /// The cancel statuses the basket order screen compares a component's order status with. No
    /// file shows their codes and nothing of this version sets a component's status, so each is
    /// an inert value that matches no status.
    /// </summary>
    public static partial class EntrustStatus
    {
        public const char WithdrawFail = '\uffff';
        public const char WithdrawSuccess = '\ufffe';
    }
}
