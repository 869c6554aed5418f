namespace Bribebex.PTrade.OTCFund
{
    /// <summary>
    /// Marks a type that can stand as the result of an HttpResponse.
    /// </summary>
    public interface IResult
    {
    }
}
