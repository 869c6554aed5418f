namespace QUABERIX.Common.Models
{
    public interface IBenchmarkOfCreditDebt
    {
    }
}
