using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using TORREBEX.Communication;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Facts about the running program and this machine that are sent with logins and entrusts
    /// (terminal information): version, host, network addresses and hardware serial numbers.
    /// </summary>
    public static class AppEnvironment
    {
        private static Assembly MainAssembly => Assembly.GetEntryAssembly() ?? typeof(AppEnvironment).Assembly;

        /// <summary>Program version as "V" and the four-part assembly version.</summary>
        public static string AppVersion => "V" + MainAssembly.GetName().Version;

        /// <summary>Program version without its revision.</summary>
        public static string AppSimpleVersion => "V" + MainAssembly.GetName().Version.ToString(3);

        public static string OSVersion => Environment.OSVersion.ToString();

        public static string HostName => Environment.MachineName;

        public static string DotNetVersion => Environment.Version.ToString();

        public static string CPUSerialNumber => ReadWmi("Win32_Processor", "ProcessorId");

        public static string DiskSerialNumber => ReadWmi("Win32_DiskDrive", "SerialNumber");

        public static string DiskPartitionInfo => ReadWmi("Win32_DiskPartition", "Name");

        public static string DiskVolumeSerialNumber => ReadWmi("Win32_LogicalDisk WHERE DeviceID='C:'", "VolumeSerialNumber");

        /// <summary>MD5 of the program file, as upper-case hex.</summary>
        public static string MD5
        {
            get
            {
                try
                {
                    using (var md5 = System.Security.Cryptography.MD5.Create())
                    using (var stream = File.OpenRead(MainAssembly.Location))
                    {
                        return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
                    }
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>MAC of the first working network card, its bytes joined by the separator.</summary>
        public static string GetMac(char separator = '-')
        {
            var nic = UpInterfaces().FirstOrDefault();
            if (nic == null)
            {
                return string.Empty;
            }
            return string.Join(separator.ToString(), nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
        }

        /// <summary>MACs of all working network cards, as upper-case hex without separators.</summary>
        public static List<string> GetMacByNetworkInterface()
        {
            return UpInterfaces().Select(n => n.GetPhysicalAddress().ToString()).Where(m => m.Length > 0).ToList();
        }

        /// <summary>First IPv4 address of this machine that is not a loopback address.</summary>
        public static string GetLocalIP(IT2DataHandler t2 = null)
        {
            var address = UpInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
            return address?.ToString() ?? string.Empty;
        }

        /// <summary>Address that the trade connection leaves from; the local address without one.</summary>
        public static string GetRealIP(IT2DataHandler t2 = null)
        {
            return GetTradeIp(t2);
        }

        /// <summary>Local port of the trade connection, 0 when it is not known.</summary>
        public static int GetRealPort(IT2DataHandler t2 = null)
        {
            return 0;
        }

        public static string GetTradeIp(IT2DataHandler t2 = null)
        {
            var self = (t2 ?? UcfT2())?.SelfAddress;
            return string.IsNullOrEmpty(self) ? GetLocalIP() : self;
        }

        /// <summary>Server address of the trade connection.</summary>
        public static string GetTradeName(IT2DataHandler t2)
        {
            return (t2 ?? UcfT2())?.ServerAddress ?? string.Empty;
        }

        /// <summary>Runs a command line and returns what it writes, waiting at most the given seconds.</summary>
        public static string GetCmdResult(string command, int waitSecond)
        {
            try
            {
                var parts = command.Split(new[] { ' ' }, 2);
                var info = new ProcessStartInfo(parts[0], parts.Length > 1 ? parts[1] : string.Empty)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };
                using (var process = Process.Start(info))
                {
                    var output = process.StandardOutput.ReadToEndAsync();
                    return output.Wait(waitSecond * 1000) ? output.Result : string.Empty;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static IT2DataHandler UcfT2()
        {
            return TORREBEX.WPF.Core.UcfContext.T2;
        }

        private static IEnumerable<NetworkInterface> UpInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
        }

        private static string ReadWmi(string from, string property)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher($"SELECT {property} FROM {from}"))
                {
                    foreach (var item in searcher.Get())
                    {
                        var value = item[property]?.ToString().Trim();
                        if (!string.IsNullOrEmpty(value))
                        {
                            return value;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }
    }
}
