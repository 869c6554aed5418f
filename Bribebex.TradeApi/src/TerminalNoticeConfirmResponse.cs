namespace Bribebex.TradeApi
{
    /// <summary>
    /// 终端公告确认
    /// 终端公告确认: 输入:TerminalNoticeConfirmRequest 结构
    /// 输出:TerminalNoticeConfirmResponse结构,结构定义如下;
    /// <table border="1" cellspacing="1" bordercolor="#000000"> <tr>
    /// <td width="130"><p align="center">域名</p></td>
    /// <td width="70"><p align="center">数据类型</p></td>
    /// <td width="60"><p align="center">中文描述</p></td>
    /// <td width="100"><p align="center">可能值域说明</p></td>
    /// <td width="100"><p align="center">备注</p></td>
    /// </tr>
    /// </table>
    /// </summary>
    public class TerminalNoticeConfirmResponse : IResponse
    {
    }
}
