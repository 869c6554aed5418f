	/*
	 * Three fixed-size ANSI string buffers of 11, 16 and 11 bytes, each including its null, hold
	 * broker, user and account identifiers for native marshalling.
	 */
	using System.Security.Cryptography;
	using Newtonsoft.Json;
	using System.Runtime.InteropServices;
internal struct AccountRecord {
[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
 public string BrokerId;
[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
 public string UserId;
[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
 public string AccountNo;
}
