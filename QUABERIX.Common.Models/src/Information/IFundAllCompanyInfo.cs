namespace QUABERIX.Common.Models
{
    public interface IFundAllCompanyInfo
    {
    }
}
