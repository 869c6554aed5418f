/*
 * Carries one question row from the investor questionnaire query; its char fields hold
 * single-character values.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 投资者问卷信息查询返回值
    /// </summary>
    public class EligQuestionQryResponse : IResponse
    {
        public int QuestionNo { get; set; }
        public char QuestionKind { get; set; }
        public string QuestionContent { get; set; }
        public char OrganFlag { get; set; }
    }
}
