/*
 * Holds one result row of an agreement signing record query in a bindable object. No property has
 * a backing field of its own. Each getter and setter passes a lambda naming its property to the
 * base class's GetValue and SetValue, which hold the stored value. Both accessors of a property
 * use the same lambda, so they reach the same stored value.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 协议签署记录查询
    /// </summary>
	public class AgreementSignRecordQryResponse : BindableBase, IResponse
	{
		/// <summary>
		/// 文件编号
		/// </summary>
		public string FileNum
        {
            get { return GetValue(() => FileNum); }
            set { SetValue(() => FileNum, value); }
        }
		/// <summary>
		/// 文件名称
		/// </summary>
		public string FileName
        {
            get { return GetValue(() => FileName); }
            set { SetValue(() => FileName, value); }
        }
		/// <summary>
		/// 文件内容
		/// </summary>
		public string FileContent
        {
            get { return GetValue(() => FileContent); }
            set { SetValue(() => FileContent, value); }
        }
		/// <summary>
		/// 是否允许撤回签署文件
		/// </summary>
		public char EnableWithdrawFile
        {
            // The flag is a single char with no check of its value here, so any char assigned is
            // kept as given.
            get { return GetValue(() => EnableWithdrawFile); }
            set { SetValue(() => EnableWithdrawFile, value); }
        }
		/// <summary>
		/// 文件版本
		/// </summary>
		public int FileVersion
        {
            get { return GetValue(() => FileVersion); }
            set { SetValue(() => FileVersion, value); }
        }
		/// <summary>
		/// 当前时间
		/// </summary>
		public int CurrTime
        {
            // Time and date are kept as plain ints with no conversion or range check in this
            // class. Turning them into a real date or time is left to whoever reads them.
            get { return GetValue(() => CurrTime); }
            set { SetValue(() => CurrTime, value); }
        }
		/// <summary>
		/// 当前日期
		/// </summary>
		public int CurrDate
        {
            get { return GetValue(() => CurrDate); }
            set { SetValue(() => CurrDate, value); }
        }
		/// <summary>
		/// 选中状态
		/// </summary>
		public bool IsChecked
        {
            // IsChecked is stored through the same GetValue/SetValue path as the record's fields,
            // in the same object.
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }
		/// <summary>
		/// 本机MAC
		/// </summary>
		public string ClientMac
        {
            get { return GetValue(() => ClientMac); }
            set { SetValue(() => ClientMac, value); }
        }
		/// <summary>
		/// 终端IP
		/// </summary>
		public string ClientIP
        {
            get { return GetValue(() => ClientIP); }
            set { SetValue(() => ClientIP, value); }
        }
		/// <summary>
		/// 终端版本
		/// </summary>
		public string TerminalVersion
        {
            get { return GetValue(() => TerminalVersion); }
            set { SetValue(() => TerminalVersion, value); }
        }
	}
}
