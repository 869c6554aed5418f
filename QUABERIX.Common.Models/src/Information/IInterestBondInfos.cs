namespace QUABERIX.Common.Models
{
    public interface IInterestBondInfos
    {
    }
}
