/*
 * Manages the native SDK's sessions. It creates them from options, stamps each with the app ID and
 * auth code, and keeps them in a list that StartAllSessions and StopAllSessions act on together.
 * Starting sets up the push callback, prepares each tracked session and then starts all native
 * sessions, optionally waiting for logons. Stopping disposes and clears the list, so sessions must
 * be created again before the next start. Path and proxy settings pass straight through to the
 * native interface.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;

using Alnonex.H5.SDK;
using h5sdkCSharp;
using HhG3MxFntKpI2Tea5i;
using V7Zg3pMGA4jqJchi7Q;

namespace SessionAdapters
{
	class SdkAdapter : IH5SdkAdapter
	{
		#region IH5SdkAdapter 成员

		readonly string appId;

		readonly string authCode;

		private Collection<SessionWrapper> sessions;

		/// <summary>
		/// One shared slot for the whole process. GetCurrent returns null until SetCurrent is
		/// called, and a later SetCurrent replaces the earlier adapter.
		/// </summary>
		private static SdkAdapter current = null;

		public SdkAdapter(string appId, string aucode)
		{
			sessions = new Collection<SessionWrapper>();
			this.appId = appId;
			this.authCode = aucode;
			Version = CPH5Interface.H5GetSdkVersion();
		}

		public static SdkAdapter GetCurrent()
		{
			return current;
		}
		public static void SetCurrent(SdkAdapter adapter)
		{
			current = adapter;
		}

		private string version = null;
		public string Version
		{
			get { return version; }
			private set { version = value; }
		}

		public int StartAllSessions(bool bRequiredSynchronized = false)
		{
			// If the native callback setup fails, this throws before any session is touched or
			// started.
			SetSessionPushCallBack();

			foreach (SessionWrapper itemSession in sessions)
			{
				itemSession.T7YbFJIpQL();
				// A value of 0 or more from L1WbPwYtoG is used as the connect index to switch to;
				// kX7bkOmhXp(-1) is called right after.
				if (itemSession.L1WbPwYtoG() > -1)
				{
					itemSession.SwitchConnectIndex(itemSession.L1WbPwYtoG());
					itemSession.kX7bkOmhXp(-1);
				}
			}

			int iRet = CPH5Interface.H5StartAllSessions();

			// Any nonzero native code becomes -1, so the specific error number is not returned.
			if (iRet != 0)
				return -1;

			// Without waiting, this is simply the number of tracked sessions. With waiting, each
			// session not logged on lowers it by one: for example, 3 sessions with 1 failed logon
			// returns 2.
			iRet = sessions.Count;
			// Waiting, and the logon count, happen only when the flag is true.
			if (bRequiredSynchronized)
			{
				foreach (SessionWrapper objSession in sessions)
				{
					int iCount = 0;
					// Each session is polled every 200 ms while Xncbuc9MJ3 returns true. Polling
					// stops after 999999 checks, about 55 hours per session.
					while (objSession.Xncbuc9MJ3() && iCount++ < 999999)
						Thread.Sleep(200);
				}
				foreach (SessionWrapper objSession in sessions)
				{
					if (!objSession.Logon)
						--iRet;
				}
			}
			return iRet;
		}

		public int StopAllSessions()
		{
			// The native stop result is returned as is, and the tracked sessions are disposed
			// whether or not it succeeded.
			int iRet = CPH5Interface.H5StopAllSessions();
			foreach (SessionWrapper itemSession in sessions)
			{
				itemSession.Dispose();
			}
			sessions.Clear();
			return iRet;
		}

		public ISessionOptions CreateSessionOptions()
		{
			CH5SessionOptions pOptions = CPH5Interface.H5CreateSessionOptions();
			if (pOptions != null)
				return new SessionOptionsWrapper(pOptions);
			return null;
		}

		public ISession CreateSession(ISessionOptions options)
		{
			// The options must be a SessionOptionsWrapper. With any other implementation the as
			// cast yields null and this line throws NullReferenceException.
			CH5Session pSession = CPH5Interface.H5CreateSession((options as SessionOptionsWrapper).Lqgb3TCVw());
			if (pSession != null)
			{
				pSession.SetAppInfo(appId, authCode);
				SessionWrapper objSession = new SessionWrapper(pSession, options as SessionOptionsWrapper);
				// Only sessions created through this method are tracked, started and stopped by
				// the adapter.
				sessions.Add(objSession);
				return objSession;
			}
			return null;
		}

		public IVelocimetry CreateVelocimetry()
		{
			CH5Velocimetry pObj = CPH5Interface.H5CreateVelocimetry();
			if (pObj != null)
				return new Velocimetry(pObj);
			return null;
		}

		public string GetErrorString(int errorNo)
		{

			return CPH5Interface.H5GetErrorStringByErrorNo(errorNo);
		}

		private void SetSessionPushCallBack()
		{
			int iRet = CPH5Interface.H5StartSetCallback();
			if (iRet != 0)
				throw new H5SessionException(iRet, "请调用H5StartSetCallback前，请务必先调用H5SetSessionOption设置回调接口");
		}

		/// <summary>
		/// 设置.h5文件数据存储目录
		/// </summary>
		/// <param name="path">目录。</param>
		public void SetH5DataPath(string path)
		{
			CPH5Interface.H5SetH5DataPath(path);
		}

		/// <summary>
		/// 设置日志目录
		/// </summary>
		/// <param name="path">日志文件目录</param>
		public void SetH5LogPath(string path)
		{
			CPH5Interface.H5SetH5LogPath(path);
		}

		/// <summary>
		/// 设置SDK参数文件目录
		/// </summary>
		/// <param name="path">SDK参数文件目录</param>
		public void SetH5SdkParamPath(string path)
		{
			CPH5Interface.H5SetSdkParamPath(path);
		}

		/// <summary>
		/// 设置SDK的代理类型。
		/// </summary>
		/// <param name="type">代理类型。</param>
		/// <param name="host">代理服务器。</param>
		/// <param name="port">代理端口。</param>
		/// <param name="user">代理用户名。</param>
		/// <param name="pass">代理用户密码。</param>
		public void SetH5SdkProxyOption(SDKProxyType type, string host, ushort port, string user, string pass)
		{
			CPH5Interface.H5SetProxyOptions((int)type, host, port, user, pass);
		}
		#endregion

		/// <summary>
		/// Gives the same lookup as GetErrorString, but is callable without an adapter instance.
		/// </summary>
		internal static string GetErrorMessage(int errorNo)
		{
			return CPH5Interface.H5GetErrorStringByErrorNo(errorNo);
		}
	}
}
