/*
 * Carries the result of a service-agreement lookup: an identifier, a title, the full text, an
 * integer version and the current date and time. Each property stores its value through the
 * BindableBase GetValue/SetValue pair, passing a lambda that names the property, and the class
 * implements IResponse.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    ///   服务协议信息查询返回结果
    /// </summary>
    public class AgreementInfoQryResponse : BindableBase, IResponse
    {
        /// <summary>
        ///   协议编号
        /// </summary>
        public string FileNum 
        {
            get { return GetValue(() => FileNum); }
            set { SetValue(() => FileNum, value); } 
        }
        /// <summary>
        ///   协议名称
        /// </summary>
        public string FileName 
        {
            get { return GetValue(() => FileName); }
            set { SetValue(() => FileName, value); } 
        }
        /// <summary>
        ///   协议内容
        /// </summary>
        public string FileContent 
        {
            // The whole agreement text is held in one string; nothing here limits or trims its
            // length.
            get { return GetValue(() => FileContent); }
            set { SetValue(() => FileContent, value); } 
        }
        /// <summary>
        ///   协议版本
        /// </summary>
        public int FileVersion 
        {
            // As an int, versions compare numerically, so 10 ranks above 9, whereas string
            // ordering would put "10" before "9".
            get { return GetValue(() => FileVersion); }
            set { SetValue(() => FileVersion, value); } 
        }
        /// <summary>
        ///   当前日期
        /// </summary>
        public int CurrDate 
        {
            get { return GetValue(() => CurrDate); }
            set { SetValue(() => CurrDate, value); } 
        }
        /// <summary>
        /// 当前时间
        /// </summary>
        public int CurrTime 
        {
            get { return GetValue(() => CurrTime); }
            set { SetValue(() => CurrTime, value); } 
        }
    }
}
