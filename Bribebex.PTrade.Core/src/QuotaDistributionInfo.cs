using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using System.Collections.Generic;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 额度分配-文件信息
    /// </summary>
    public class QuotaDistributionFileInfo
    {
        /// <summary>
        /// Every nested section is created here, so a new file object never has null sections.
        /// Under Newtonsoft's default settings, deserialization fills this existing list instead of
        /// replacing it.
        /// </summary>
        public QuotaDistributionFileInfo()
        {
            Environment = new QuotaDistributionEnvironment();
            FtpInfo = new QuotaDistributionFtpInfo();
            AccountInfos = new List<QuotaDistributionAccountInfo>();
        }

        /// <summary>
        /// 额度分配-文件分发相关的环境信息
        /// </summary>
        public QuotaDistributionEnvironment Environment { get; set; }

        /// <summary>
        /// 额度分配-文件分发相关的Ftp信息
        /// </summary>
        public QuotaDistributionFtpInfo FtpInfo { get; set; }

        /// <summary>
        /// 交易账号配置列表
        /// </summary>
        public List<QuotaDistributionAccountInfo> AccountInfos { get; set; }
    }

    /// <summary>
    /// 额度分配-文件分发相关的环境信息
    /// </summary>
    public class QuotaDistributionEnvironment
    {
        /// <summary>
        /// 服务器公网Ip
        /// </summary>
        public string RealIp { get; set; }

        /// <summary>
        /// 服务器局域网Ip
        /// </summary>
        public string LocalIp { get; set; }

        /// <summary>
        /// 物理地址
        /// </summary>
        public string Mac { get; set; }

        /// <summary>
        /// CPU序列号
        /// </summary>
        public string Cpu { get; set; }

        /// <summary>
        /// 硬盘序列号
        /// </summary>
        public string Disk { get; set; }

        /// <summary>
        /// 磁盘分区信息
        /// </summary>
        public string DiskPartitionInfo { get; set; }

        /// <summary>
        /// 磁盘卷序列号
        /// </summary>
        public string DiskVolumeSerialNumber { get; set; }

        /// <summary>
        /// 主机名
        /// </summary>
        public string HostName { get; set; }

        /// <summary>
        /// 操作系统
        /// </summary>
        public string OSVersion { get; set; }
    }

    /// <summary>
    /// 额度分配-文件分发相关的Ftp信息
    /// </summary>
    public class QuotaDistributionFtpInfo
    {
        /// <summary>
        /// ftp服务器
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// 目录
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Pwd { get; set; }
    }
}
