namespace QUABERIX.Common.Models
{
    public interface INewSharesList
    {
    }
}
