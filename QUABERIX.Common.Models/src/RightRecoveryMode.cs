namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 复权方式。同义的名字取相同的值。
    /// </summary>
    public enum RightRecoveryMode
    {
        None = 0,
        none = None,
        Off = None,
        NoRecovery = None,
        RIGHT_RECOVERY_NONE = None,
        /// <summary>前复权</summary>
        Forward = 1,
        FORWARD = Forward,
        Before = Forward,
        BEFORE = Forward,
        Front = Forward,
        ForwardAdjusted = Forward,
        /// <summary>前复权，带涨跌停价</summary>
        ForwardWithUpDownLimit = 2,
        /// <summary>后复权</summary>
        Backward = 3,
        /// <summary>半复权，保留收盘价</summary>
        HalfKeepClose = 4
    }
}
