namespace Alnonex.H5.SDK
{
    /// <summary>
    /// 应答结果
    /// </summary>
    public interface IAnsweredResult
    {
        bool HasError { get; }
    }

    /// <summary>
    /// 登录应答
    /// </summary>
    public interface ILoginAnsInfo : IAnsweredResult
    {
        string Token { get; }

        string AuthId { get; }
    }

    /// <summary>
    /// 注册应答
    /// </summary>
    public interface IRegisterAnsInfo : IAnsweredResult
    {
    }
}
