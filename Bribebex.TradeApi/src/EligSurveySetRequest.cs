/*
 * Describes a request that submits eligibility survey answers. The constructor sets its name and
 * number, and PaperAnswer carries the answers, empty by default.
 */
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public class EligSurveySetRequest : Request
    {
        public EligSurveySetRequest(IUser user) : base(user)
        {
            base.RequestName = "EligSurveySet";
            base.RequestNo = "070036";
        }
        
        //答卷答案
	    private string sPaperAnswer = "";
        public string PaperAnswer
        {
            get { return sPaperAnswer; }
            set { sPaperAnswer = value; }
        }	
    }
}
