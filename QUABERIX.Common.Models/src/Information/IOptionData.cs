namespace QUABERIX.Common.Models
{
    public interface IOptionData
    {
    }
}
