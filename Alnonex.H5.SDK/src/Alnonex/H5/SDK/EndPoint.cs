/*
 * Endpoint holds an IP string, a ushort port and an opaque byte array of user data. The internal
 * constructor fills all three from a native CH5Endpoint, so native results can be handed back as
 * managed objects; Velocimetry.Start copies the same three values the other way, into native
 * endpoints.
 */
namespace Alnonex.H5.SDK
{
    /// <summary>
    /// 地址,包含IP和端口信息,以及用户数据
    /// </summary>
    public class Endpoint
    {
        #region 属性定义

        /// <summary>
        /// The getter and setter store and return the array reference itself, so a caller that
        /// changes the array after assigning it also changes what this Endpoint holds.
        /// </summary>
        private byte[] userData;
        /// <summary>
        /// 用户数据
        /// </summary>
        public byte[] UserData
        {
            get
            {
                return userData;
            }
            set
            {
                userData = value;
            }
        }

        private string ip;
        /// <summary>
        /// IP
        /// </summary>
        public string IP
        {
            get
            {
                return ip;
            }
            set
            {
                ip = value;
            }
        }

        private ushort port;
        /// <summary>
        /// 端口
        /// </summary>
        public ushort Port
        {
            get
            {
                return port;
            }
            set
            {
                port = value;
            }
        }

        #endregion

        #region 构造和析构函数

        /// <summary>
        /// 初始化Endpoint
        /// </summary>
        public Endpoint()
        {
        }

        /// <summary>
        /// 初始化Endpoint
        /// </summary>
        /// <param name="mgrEndpoint"></param>
        internal Endpoint(h5sdkCSharp.CH5Endpoint mgrEndpoint)
        {
            // The three properties are read straight from the native endpoint, with no check for a
            // null or empty IP.
            this.UserData = mgrEndpoint.userData;
            this.IP = mgrEndpoint.ip;
            this.Port = mgrEndpoint.port;
        }

        #endregion
    }
}
