namespace QUABERIX.Common.Models
{
    public interface IFundDividendRecordList
    {
    }
}
