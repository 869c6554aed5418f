/*
 * Plain response with three integer auto-properties and no change-tracking base class.
 */
namespace Bribebex.TradeApi
{
    public class AppropriateImformationRecordResponse : IResponse
    {
        public int InitDate { get; set;  }
        public int InstrBatchNo { get; set; }
        public int SerialNo { get; set; }
    }
}
