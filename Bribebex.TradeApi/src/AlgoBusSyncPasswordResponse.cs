/*
 * Response type that adds a single RetMessage text field.
 */
namespace Bribebex.TradeApi
{
    public class AlgoBusSyncPasswordResponse : Response
    {
        public string RetMessage { get; set; }
    }
}
