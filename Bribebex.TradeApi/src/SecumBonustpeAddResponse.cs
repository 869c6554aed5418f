/*
 * Plain data holder derived from Response: two integer properties and one string, with no logic.
 */
namespace Bribebex.TradeApi
{
    public class SecumBonustpeAddResponse : Response
    {
        public int InitDate { get; set; }
        public int SerialNo { get; set; }
        public string AllotNo { get; set; }
    }
}
