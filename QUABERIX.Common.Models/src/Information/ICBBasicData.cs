namespace QUABERIX.Common.Models
{
    public interface ICBBasicData
    {
    }
}
