/*
 * Carries an operator login reply on top of Response: the operator's name, kind, fund account and
 * password.
 */
namespace Bribebex.TradeApi
{
    public class OTCOperatorLoginResponse:Response
    {

        //操作员姓名
        public string OperatorName { get; set;}

        //操作员类型
        public char OperatorKind { get; set;}

        //资金账号
        public string FundAccount { get; set;}

        //操作员密码
        public string Password { get; set;}


        public OTCOperatorLoginResponse()
        {
        }
    }
}
