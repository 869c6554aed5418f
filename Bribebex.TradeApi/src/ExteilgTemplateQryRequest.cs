/*
 * Holds template query parameters as settable properties; the constructor only hands the user to
 * the base Request and leaves every property at its default.
 */
namespace Bribebex.TradeApi
{
    public class ExteilgTemplateQryRequest : Request
    {
        public ExteilgTemplateQryRequest(IUser user) : base(user) { }


        /// <summary>
        /// 协议类型
        /// </summary>
        public char AgreeType { get; set; }
        /// <summary>
        /// 产品所属编号
        /// </summary>
        public string ProdtaNo { get; set; }
        /// <summary>
        /// 产品代码
        /// </summary>
        public string ProdCode { get; set; }


        /// <summary>
        /// Unlike the char AgreeType above, this is a string and stays null unless set.
        /// </summary>
        public string AgreementType { get; set; }
        public string BsMainType { get; set; }
        public string ExchType { get; set; }
    }
}
