namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期货提交系统参数请求
    /// </summary>
    public class FutuSubmitSystemInfoRequest : FutuRequest
    {
        /// <summary>
        /// This is the only futures request here with no user. It passes null to the base, so
        /// anything the base reads from the user must handle a missing one.
        /// </summary>
        public FutuSubmitSystemInfoRequest() : base(null)
        { 
        }

        /// <summary>
        /// 会话标识 可以由TD返回,放在LoginRsp的SeeionId 也可以直接取29大的sessioId的C#的Int类型的最大值
        /// </summary>
        public string SessionId { get; set; }

        /// <summary>
        /// 客户端产品或程序唯一标识
        /// </summary>
        public string AppId { get; set; }

        /// <summary>
        /// App系统信息
        /// </summary>
        public string AppSysInfo { get; set; }

        /// <summary>
        /// App系统信息完整性标识 终端设备本地生成的AppSysInfo的校验信息
        /// </summary>
        public string AppSysInfoIntegrity { get; set; }

        /// <summary>
        /// App终端程序异常状态
        /// </summary>
        public char AppAbnormalType { get; set; }
    }
}
