namespace QUABERIX.Common.Models
{
    public interface IInterestBondSamples
    {
    }
}
