namespace QUABERIX.Common.Models
{
    public interface IBenchmarkOfNewCreditBond
    {
    }
}
