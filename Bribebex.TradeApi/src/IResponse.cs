namespace Bribebex.TradeApi
{
    /// <summary>
    /// Marks a class as a reply of the trade API, so Reply&lt;T&gt; can carry it.
    /// </summary>
    public interface IResponse
    {
    }
}
