/*
 * Describes an eligibility answer query. The constructor sets the fixed name and number, and an
 * organ flag defaults to OrganFlag.Person unless the caller changes it.
 */
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public class EligAnswerQryRequest : Request
    {
        public EligAnswerQryRequest(IUser user) : base(user)
        {
            base.RequestName = "EligAnswerQuery";
            base.RequestNo = "070036";
        }
        
        //机构标志
	    private char cOrganFlag = Bribebex.TradeApi.OrganFlag.Person;
        public char OrganFlag
        {
            get { return cOrganFlag; }
            set { cOrganFlag = value; }
        }	
    }
}
