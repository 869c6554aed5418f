/*
 * Carries the user token returned after a swap trade-code change, read by XmlSerializer from the
 * userToken element and stored through BindableBase's GetValue/SetValue.
 */
using System.Xml.Serialization;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	/// <summary>
    /// 互换修改交易码响应
    /// </summary>
    public class SwapPwdModResponse : BindableBase, IResponse
    {
        /// <summary>
        /// 用户Token
        /// </summary>
        [XmlElement("userToken", DataType = "string")]
        public string UserToken
        {
            get => GetValue(() => UserToken);
            set => SetValue(() => UserToken, value);
        }
    }
}
