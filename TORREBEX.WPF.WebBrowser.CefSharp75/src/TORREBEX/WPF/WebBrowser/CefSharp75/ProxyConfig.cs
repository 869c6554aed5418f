/*
 * Holds process-wide proxy server and credential strings, which the static constructor sets empty,
 * and reads the system's WinINet proxy settings into an InternetProxyInfo structure.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
namespace TORREBEX.WPF.WebBrowser.CefSharp75
{
	public class ProxyConfig
	{
		public static string ProxyServer;
		public static string User;
		public static string PassWord;

		[DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
		private static extern bool InternetQueryOption(IntPtr hInternet, uint dwOption, IntPtr lpBuffer, ref int lpdwBufferLength);

		public static InternetProxyInfo GetProxyInformation()
		{
			int size = 0;
			// This first call passes no buffer, so only the needed byte count is written into
			// size; its return value is ignored.
			InternetQueryOption(IntPtr.Zero, 38u, IntPtr.Zero, ref size);
			IntPtr intPtr = IntPtr.Zero;
			try
			{
				intPtr = Marshal.AllocHGlobal(size);
				if (InternetQueryOption(IntPtr.Zero, 38u, intPtr, ref size))
				{
					return (InternetProxyInfo)Marshal.PtrToStructure(intPtr, typeof(InternetProxyInfo));
				}
				// A Win32Exception built without arguments takes the last Win32 error, which the
				// import records because SetLastError is set.
				throw new Win32Exception();
			}
			finally
			{
				if (intPtr != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(intPtr);
				}
			}
		}

		static ProxyConfig()
		{
			ProxyConfig.ProxyServer = "";
			ProxyConfig.User = "";
			ProxyConfig.PassWord = "";
		}
	}
}
