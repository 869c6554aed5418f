/*
 * Holds the investor survey submission result as two integers, a paper score and a risk level.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 投资者问卷调查接口返回值
    /// </summary>
    public class EligSurveySetResponse : IResponse
    {
        public int PaperScore { get; set; }
        public int CorpRiskLevel { get; set; }
    }
}
