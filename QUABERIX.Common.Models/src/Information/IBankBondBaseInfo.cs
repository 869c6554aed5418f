namespace QUABERIX.Common.Models
{
    public interface IBankBondBaseInfo
    {
    }
}
