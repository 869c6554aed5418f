namespace QUABERIX.Common.Models
{
    public interface IBankBondBasicData
    {
    }
}
