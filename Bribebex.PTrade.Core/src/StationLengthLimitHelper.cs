/*
 * Decides how many characters each station field may hold and trims values to fit. A limit comes
 * first from a cached map read from the system configuration, then from the built-in defaults
 * table, and a field in neither has no limit. The map is loaded on first use and kept until
 * ClearCache drops it, so the next lookup reads the configuration again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORREBEX.WPF.Core;
using Bribebex.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 站点长度限制帮助类
    /// 用于管理和验证站点相关字段的长度限制
    /// </summary>
    public static class StationLengthLimitHelper
    {
        // 站点字段名称常量 - 这些是系统中定义的字段名，用于配置和字典键
        private const string VERSION_FIELD = "Version";
        private const string IPV4_FIELD = "IPV4";
        private const string IPV6_FIELD = "IPV6";
        private const string MAC_FIELD = "Mac";
        private const string CPU_FIELD = "CPU";
        private const string DISK_FIELD = "Disk";

        //磁盘分区信息
        private const string DISK_PARTITION_INFO_FIELD = "DiskPartitionInfo";
        //磁盘卷号序号
        private const string DISK_VOLUME_SERIAL_NUMBER_FIELD = "DiskVolumeSerialNumber";

        private const string HOST_NAME_FIELD = "HostName";    
        private const string REAL_PORT_FIELD = "RealPort";
        /// <summary>
        /// OS版本
        /// </summary>
        private const string OS_VERSION_FIELD = "OSVersion";


        /// <summary>
        /// 站点字段默认长度限制配置（兜底情况）
        /// </summary>
        private static readonly Dictionary<string, int> FieldDefaultLengths = new Dictionary<string, int>
        {        
            { VERSION_FIELD, 20 },       
            { IPV4_FIELD, 15 },
            { IPV6_FIELD, 39 },
            { MAC_FIELD, 18 },
            { CPU_FIELD, 20 },
            { DISK_FIELD, 32 },//磁盘型号序号最大长度设置为32
            { DISK_PARTITION_INFO_FIELD, 20 },//磁盘分区信息
            { DISK_VOLUME_SERIAL_NUMBER_FIELD, 10 },//磁盘卷号
            { HOST_NAME_FIELD, 20 },//主机名
            { REAL_PORT_FIELD, 5 },//真实端口
            { OS_VERSION_FIELD, 10 },//操作系统版本
        };

        /// <summary>
        /// Holds the limits read from configuration, or null until the first load and again after
        /// ClearCache.
        /// </summary>
        private static Dictionary<string, int> maxLengthLimitInfos = null;

        // 线程安全锁
        private static readonly object _lockObject = new object();

        /// <summary>
        /// 截取超出限制的值
        /// </summary>
        /// <param name="value">原始值</param>
        /// <param name="maxLength">最大长度限制</param>
        /// <returns>截取后的值</returns>
        public static string LengthLimit(string value, int? maxLength)
        {
            // Returns the value untouched when there is nothing to cut, when no limit is given, or
            // when the limit is zero or negative; a null value becomes an empty string.
            if (string.IsNullOrEmpty(value) || !maxLength.HasValue || maxLength <= 0 || value.Length <= maxLength)
            {
                return value ?? string.Empty;
            }

            // Keeps the tail rather than the head, so "abcdef" with a limit of 4 gives "cdef".
            return value.Substring(Math.Max(0, value.Length - maxLength.Value));//取后面几位
        }
         
      

        // 根据字段名获取最大长度限制
        public static int? GetFieldMaxLength(string fieldName)
        {
            // A configured limit overrides the default one for the same field name; a null field
            // name makes the dictionary lookups throw ArgumentNullException.
            var maxLengthLimitInfos = StationLengthLimitHelper.GetMaxLengthLimitInfos();
           
            // 1. 先尝试直接按字段名查找（可能系统中有直接的字段映射）
            if (maxLengthLimitInfos.ContainsKey(fieldName))
            {
                return maxLengthLimitInfos[fieldName];
            }

            // 2. 回退到兜底配置
            if (FieldDefaultLengths.ContainsKey(fieldName))
            {
                return FieldDefaultLengths[fieldName];
            }

            // 3. 最终返回null表示不限制
            return null;
        }
        
        // 根据IP地址类型动态确定长度限制
        public static int? GetIPFieldMaxLength(string ipValue)
        {
            if (string.IsNullOrEmpty(ipValue))
                return null;

            // 根据IP格式判断使用哪个字段
            return GetFieldMaxLength(IsIPv6Address(ipValue) ? IPV6_FIELD : IPV4_FIELD);
        }

        // 判断是否为IPv6地址
        private static bool IsIPv6Address(string ipAddress)
        {
            if (string.IsNullOrEmpty(ipAddress))
                return false;

            // IPv6地址特征：包含冒号
            if (!ipAddress.Contains(":"))
                return false;

            // 进一步验证
            System.Net.IPAddress address;
            if (System.Net.IPAddress.TryParse(ipAddress, out address))
            {
                return address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
            }

            return false;
        }   

        /// <summary>
        /// 获取所有字段的最大长度限制信息
        /// </summary>
        public static Dictionary<string, int> GetMaxLengthLimitInfos()
        {
            // The null test runs once outside the lock and again inside it, so the load happens
            // only once and callers that find the map already set skip the lock.
            if (maxLengthLimitInfos == null)
            {
                lock (_lockObject)
                {
                    if (maxLengthLimitInfos == null)
                    {
                        // The map is cached even when it is empty, so the defaults apply until
                        // ClearCache is called.
                        maxLengthLimitInfos = OnLoadMaxLengthLimitInfos();
                    }
                }
            }

            return maxLengthLimitInfos;
        }

        /// <summary>
        /// 清除缓存（用于配置更新后的重新加载）
        /// </summary>
        public static void ClearCache()
        {
            lock (_lockObject)
            {
                // Only drops the reference; the map reloads on the next GetMaxLengthLimitInfos
                // call.
                maxLengthLimitInfos = null;
            }
        }

        /// <summary>
        /// 从配置系统加载长度限制信息
        /// </summary>
        /// <returns>字段名到最大长度的映射字典</returns>
        private static Dictionary<string, int> OnLoadMaxLengthLimitInfos()
        {
            var dic = new Dictionary<string, int>();

            try
            {
                var global = IoC.Get<TradeApi.IGlobal>();
                // The casted Global type and the config path must match the running system;
                // otherwise the exception is logged below and no configured limits are used.
                var item = ((Bribebex.PBOXFAST.Infrastructure.Global)global).SystemConfig.GetItem("System/OpStationFormat/MaxLengthLimit");
                if (item!=null)
                {
                    // Entries with an empty key, a non-integer value or a value of zero or less
                    // are skipped, and with a repeated key the last entry wins.
                    foreach (ConfigItem attribute in item.Items)
                    {
                        string fieldName = attribute.Key?.ToString();
                        if (string.IsNullOrEmpty(fieldName))
                            continue;

                        // 解析长度值
                        if (int.TryParse(attribute.Value?.ToString(), out int maxLength))
                        {
                            if (maxLength > 0)
                            {
                                dic[fieldName] = maxLength;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // 记录错误，但继续使用兜底配置
                UcfContext.LogException(ex);
            }

            // If loading throws partway, the entries read so far are returned and cached.
            return dic;
        }

    

    }
}
