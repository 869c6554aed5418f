/*
 * Enumerates a station's connection-test states, each with a Chinese display description.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Bribebex.PBOXFAST.Login.Models
{
	public enum StationStatus
	{
		/// <summary>
		/// Zero, so an unset status defaults to unknown.
		/// </summary>
		[Description("未知")]Unknow = 0,
		[Description("正在测试连接")]Testing,
		[Description("连接失败")]Failed,
		[Description("连接成功")]Success,
	}
}
