namespace QUABERIX.Common.Models
{
    public interface IBenchmarkOfCreditDebtOfCoupon
    {
    }
}
