/*
 * Plain response carrying only an integer InstrBatchNo auto-property, with no logic.
 */
namespace Bribebex.TradeApi
{
    public class AppropriateSecutradeJourResponse : IResponse
    {
        public int InstrBatchNo { get; set; }

    }

}
