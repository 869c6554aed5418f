using System;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 终端设点信息查详
    /// 终端设点信息查详: 输入:TerminalConfigQryRequest 结构
    /// 输出:TerminalConfigQryResponse结构数据,结构定义如下; 
    /// <table border="1" cellspacing="1" bordercolor="#000000"> <tr>
    /// <td width="130"><p align="center">域名</p></td>
    /// <td width="70"><p align="center">数据类型</p></td>
    /// <td width="60"><p align="center">中文描述</p></td>
    /// <td width="100"><p align="center">可能值域说明</p></td>
    /// <td width="100"><p align="center">备注</p></td>
    /// </tr> <tr>
    /// <td width="130">ConfigId </td>
    /// <td width="70">Int</td>
    /// <td width="60">设点编号</td>
    /// <td width="100">非空</td>
    /// <td width="100">4字节 </td>
    /// </tr> <tr>
    /// <td width="130">ConfigName </td>
    /// <td width="70">String</td>
    /// <td width="60">配置名称</td>
    /// <td width="100">非空</td>
    /// <td width="100">32字节</td>
    /// </tr> <tr>
    /// <td width="130">ConfigType </td>
    /// <td width="70">Char</td>
    /// <td width="60">设点类型</td>
    /// <td width="100">非空</td>
    /// <td width="100">1字节</td>
    /// </tr> <tr>
    /// <td width="130">ConfigValueStr </td>
    /// <td width="70">String</td>
    /// <td width="60">配置值字符串</td>
    /// <td width="100">非空</td>
    /// <td width="100">128字节</td>
    /// </tr> <tr>
    /// <td width="130">EnableFlag </td>
    /// <td width="70">Bool</td>
    /// <td width="60">菜单是否可用</td>
    /// <td width="100">非空</td>
    /// <td width="100"> </td>
    /// </tr> <tr>
    /// <td width="130">ConfigNo </td>
    /// <td width="70">Int</td>
    /// <td width="60">配置排序号</td>
    /// <td width="100">非空</td>
    /// <td width="100">4节</td>
    /// </tr> <tr>
    /// <td width="130">ConfigInfo </td>
    /// <td width="70">String</td>
    /// <td width="60">菜单帮助</td>
    /// <td width="100">非空</td>
    /// <td width="100">512字节</td>
    /// </tr>
    /// </table>
    /// </summary>
    public class TerminalConfigQryResponse : BindableBase, IResponse
    {
        #region BindableProperty
        /// <summary>
        /// ConfigId is described as four bytes, which matches the range of a C# int. A new instance
        /// starts at 0.
        /// </summary>
        private int _ConfigId;

        /// <summary>
        /// 设点编号
        /// </summary>
        public int ConfigId
        {
            get { return _ConfigId; }
            set { _ConfigId = value; }
        }

        /// <summary>
        /// The table lists ConfigName at up to 32 bytes. The setter stores any length and null
        /// unchanged.
        /// </summary>
        private string _ConfigName;

        /// <summary>
        /// 配置名称
        /// </summary>
        public string ConfigName
        {
            get { return _ConfigName; }
            set { _ConfigName = value; }
        }

        /// <summary>
        /// ConfigType is one character. default(char) is '\0', so an entry built without a type
        /// reads as '\0' rather than a printable code.
        /// </summary>
        private char _ConfigType;

        /// <summary>
        /// 设点类型
        /// </summary>
        public char ConfigType
        {
            get { return _ConfigType; }
            set { _ConfigType = value; }
        }

        /// <summary>
        /// ConfigValueStr holds the value as text, up to 128 bytes in the table. Converting it to a
        /// number or flag is left to the caller.
        /// </summary>
        private string _ConfigValueStr;

        /// <summary>
        /// 配置值字符串
        /// </summary>
        public string ConfigValueStr
        {
            get { return _ConfigValueStr; }
            set { _ConfigValueStr = value; }
        }

        /// <summary>
        /// EnableFlag defaults to false, so an entry that is never assigned reads as disabled.
        /// </summary>
        private bool _EnableFlag;

        /// <summary>
        /// 菜单是否可用
        /// </summary>
        public bool EnableFlag
        {
            get { return _EnableFlag; }
            set { _EnableFlag = value; }
        }

        /// <summary>
        /// ConfigNo is the ordering number. Equal numbers are not rejected here, so sorting by it
        /// alone leaves the order of ties to the sort used.
        /// </summary>
        private int _ConfigNo;

        /// <summary>
        /// 配置排序号
        /// </summary>
        public int ConfigNo
        {
            get { return _ConfigNo; }
            set { _ConfigNo = value; }
        }

        /// <summary>
        /// ConfigInfo is help text, listed as up to 512 bytes, and is stored as given.
        /// </summary>
        private string _ConfigInfo;

        /// <summary>
        /// 菜单帮助
        /// </summary>
        public string ConfigInfo
        {
            get { return _ConfigInfo; }
            set { _ConfigInfo = value; }
        }
        #endregion
    }
}
