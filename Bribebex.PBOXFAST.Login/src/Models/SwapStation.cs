/*
 * Extends Station with the extra strings that a swap connection carries: a license file and its
 * password, a safety level, and a certificate file and its password. Each value is stored and read
 * through the same GetValue and SetValue pair as the base properties, so it takes part in the same
 * change handling. Nothing here opens or checks the files.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Login.Models
{
    /// <summary>
    /// 置换站点
    /// </summary>
    public class SwapStation : Station
    {
        /// <summary>
        /// 许可文件
        /// </summary>
        public string LicenseFile
        {
            get { return this.GetValue(() => this.LicenseFile); }
            set { this.SetValue(() => this.LicenseFile, value); }
        }

        /// <summary>
        /// 许可密码
        /// </summary>
        public string LicensePassword
        {
            get { return this.GetValue(() => this.LicensePassword); }
            set { this.SetValue(() => this.LicensePassword, value); }
        } 

        /// <summary>
        /// 安全等级
        /// </summary>
        public string SafeLevel
        {
            // SafeLevel is free text, and no range or fixed set of values is enforced here.
            get { return this.GetValue(() => this.SafeLevel); }
            set { this.SetValue(() => this.SafeLevel, value); }
        }

        /// <summary>
        /// 证书文件
        /// </summary>
        public string CertFile
        {
            get { return this.GetValue(() => this.CertFile); }
            set { this.SetValue(() => this.CertFile, value); }
        }

        /// <summary>
        /// 证书密码
        /// </summary>
        public string CertPassword
        {
            get { return this.GetValue(() => this.CertPassword); }
            set { this.SetValue(() => this.CertPassword, value); }
        } 
    }
}
