namespace QUABERIX.Common.Models
{
    public interface IIndexConstituentList
    {
    }
}
