namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// RefreshSubMessage (刷新订阅)
    /// </summary>
    public class RefreshSubMessage : MessageBase
    {

    }
}
