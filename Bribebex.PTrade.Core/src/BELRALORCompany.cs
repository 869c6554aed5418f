/*
 * Queries credit asset information once for each account in the credit user's asset list and
 * gathers the responses into one reply. Each query sends money type "0" through the CreUser's Api,
 * and the accounts are queried one after another.
 */
using System;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class BELRALORCompany : HSCompany
       {
           private User user;
   
           public BELRALORCompany(User user) : base(user)
           {
               this.user = user;
           }
   
           public override async Task<Reply<CreditAssetQryResponse>> GetCreditAssetInfos(string accountcode)
           {
               // The stored user must be a CreUser; otherwise the as-cast yields null and the
               // first read of TradeData in the loop throws.
               var creuser = user as CreUser;
               Reply<CreditAssetQryResponse> reply = new Reply<CreditAssetQryResponse>();
               foreach (var item in creuser.TradeData.AmAssetInfos)
               {
                   var request = new CreditAssetQryRequest(user)
                   {
                       MoneyType = "0",
                       AccountCode = item.AccountCode
                   };
                   var response = await creuser.Api.QueryCreditAsset(request);
                   // If an account's query fails, its error reply is returned in place of the
                   // partial result.
                   if (!response.HasError)
                   {
                       // The account code is stamped onto each response so that rows in the
                       // combined Result list can be matched to their accounts.
                       response.Response.AccountCode = item.AccountCode;
                       reply.Result.Add(response.Response);
                   }
                   else
                   {
                       return response;
                   }
               }
               // An empty asset list produces a reply with an empty Result list.
               return reply;
           }
       } 
}
