namespace Bribebex.PBOXFAST.Infrastructure.Properties
{
    /// <summary>
    /// Texts of the part's messages.
    /// </summary>
    internal static class Resources
    {
        internal static string Error_LoginApi
        {
            get { return "登录失败：{0}（账号：{1}）"; }
        }
    }
}
