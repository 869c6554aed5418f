/*
 * Describes an eligibility question query. The constructor sets the fixed name and number, and an
 * organ flag starts at OrganFlag.Person until the caller overrides it.
 */
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public class EligQuestionQryRequest : Request
    {
        public EligQuestionQryRequest(IUser user) : base(user)
        {
            base.RequestName = "EligQuestionQuery";
            base.RequestNo = "070034";            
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
