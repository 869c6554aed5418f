namespace QUABERIX.Common.Models
{
    public interface IMarqueeItem
    {
        string PublishDate { get; set; }
        string Title { get; set; }
        string Url { get; set; }
    }
}
