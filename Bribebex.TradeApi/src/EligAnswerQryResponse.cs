/*
 * Carries one row of an investor answer-sheet query result as plain settable properties.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 投资者答卷信息查询返回值
    /// </summary>
    public class EligAnswerQryResponse : IResponse
    {
        public int QuestionNo { get; set; }
        public int AnswerNo { get; set; }
        public string AnswerContent { get; set; }
    }
}
