/*
 * Exposes a tag item through the Alnonex.H5.SDK.IHsCommTagItem interface by forwarding each member
 * to a held h5sdkCSharp.CH5IHsCommTagItem. Getters and setters address values by index, First and
 * Next turn the wrapped integer results into booleans, and Dispose releases the wrapped item, so
 * the adapter owns it once it has been constructed.
 */
using System;
using System.Runtime.CompilerServices;

namespace TagItemAdapters {
	/// <summary>
	/// 改造描述：引用h5linux_csharp_sdk，作为已有h5oem_sdk_for_csharp接口的适配类
	/// </summary>
	internal class TagItemAdapter : Alnonex.H5.SDK.IHsCommTagItem, IDisposable {
		/// <summary>
		/// The only state; each member below reads or writes through this reference, and no member
		/// replaces it.
		/// </summary>
		private h5sdkCSharp.CH5IHsCommTagItem _tagItem;
		/// <summary>
		/// The reference is stored without a null check, so a null argument surfaces only at the
		/// first member call, as a NullReferenceException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] internal TagItemAdapter(h5sdkCSharp.CH5IHsCommTagItem tagItem) { _tagItem = tagItem; }
		/// <summary>
		/// No flag guards repeated calls, so each call to Dispose reaches the wrapped item again,
		/// and members used afterwards still call into the disposed object.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] public void Dispose() { _tagItem.Dispose(); }
		/// <summary>
		/// Count and Shift read the same wrapped values as the obsolete GetCount and GetShift
		/// methods further down, so either form returns the same number.
		/// </summary>
		public int Count { [MethodImpl(MethodImplOptions.NoInlining)] get { return _tagItem.GetCount(); } }
		public int Shift { [MethodImpl(MethodImplOptions.NoInlining)] get { return _tagItem.GetShift(); } }
		public bool IsDouble { [MethodImpl(MethodImplOptions.NoInlining)] get { return _tagItem.IsDouble(); } }
		[MethodImpl(MethodImplOptions.NoInlining)] public byte GetInt8(int index) { return _tagItem.GetInt8(index); }
		[MethodImpl(MethodImplOptions.NoInlining)] public ushort GetInt16(int index) { return _tagItem.GetInt16(index); }
		[MethodImpl(MethodImplOptions.NoInlining)] public uint GetInt32(int index) { return _tagItem.GetInt32(index); }
		[MethodImpl(MethodImplOptions.NoInlining)] public ulong GetInt64(int index) { return _tagItem.GetInt64(index); }
		[MethodImpl(MethodImplOptions.NoInlining)] public double GetDouble(int index) { return _tagItem.GetDouble(index); }
		[MethodImpl(MethodImplOptions.NoInlining)] public string GetString(int index) { return _tagItem.GetString(index); }
		[MethodImpl(MethodImplOptions.NoInlining)] public int GetRawDataLen(int index) { return _tagItem.GetRawDataLen(index); }
		[MethodImpl(MethodImplOptions.NoInlining)] public byte[] GetRawData(int index) { return _tagItem.GetRawData(index); }
		/// <summary>
		/// The setters take the value first and the index second, the same order the wrapped calls
		/// use.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] public void SetInt8(byte value, int index) { _tagItem.SetInt8(value, index); }
		[MethodImpl(MethodImplOptions.NoInlining)] public void SetInt16(ushort value, int index) { _tagItem.SetInt16(value, index); }
		[MethodImpl(MethodImplOptions.NoInlining)] public void SetInt32(uint value, int index) { _tagItem.SetInt32(value, index); }
		[MethodImpl(MethodImplOptions.NoInlining)] public void SetInt64(ulong value, int index) { _tagItem.SetInt64(value, index); }
		[MethodImpl(MethodImplOptions.NoInlining)] public void SetDouble(double value, int index) { _tagItem.SetDouble(value, index); }
		[MethodImpl(MethodImplOptions.NoInlining)] public void SetString(string value, int index) { _tagItem.SetString(value, index); }
		/// <summary>
		/// The whole array length is passed as the data length, so a 4-byte array sends 4, and a
		/// null array throws a NullReferenceException here before the wrapped item is reached.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] public void SetRawData(byte[] value, int index) { _tagItem.SetRawData(value, value.Length, index); }
		/// <summary>
		/// Any nonzero result counts as true: 1 or -1 both give true, and only 0 gives false; Next
		/// converts its result the same way.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] public bool First() { return 0 != _tagItem.First(); }
		[MethodImpl(MethodImplOptions.NoInlining)] public bool Next() { return 0 != _tagItem.Next(); }
		[MethodImpl(MethodImplOptions.NoInlining)] public void SetIPV4(string value) { _tagItem.SetIPV4(value); }
		[MethodImpl(MethodImplOptions.NoInlining)] public void SetIPV6(string value) { _tagItem.SetIPV6(value); }
		[MethodImpl(MethodImplOptions.NoInlining)] public void SetMac(string value) { _tagItem.SetMac(value); }
		[MethodImpl(MethodImplOptions.NoInlining)] public string GetIPV4() { return _tagItem.GetIPV4(); }
		[MethodImpl(MethodImplOptions.NoInlining)] public string GetIPV6() { return _tagItem.GetIPV6(); }
		[MethodImpl(MethodImplOptions.NoInlining)] public string GetMac() { return _tagItem.GetMac(); }
		[MethodImpl(MethodImplOptions.NoInlining)] [Obsolete("建议使用Count属性获得数组内成员个数")] public int GetCount() { return _tagItem.GetCount(); }
		[MethodImpl(MethodImplOptions.NoInlining)] [Obsolete("建议使用Shift属性获取在模板里定义的小数位数")] public int GetShift() { return _tagItem.GetShift(); }
		[MethodImpl(MethodImplOptions.NoInlining)] public bool IsExist(int index) { return _tagItem.IsExist(index); }
		[MethodImpl(MethodImplOptions.NoInlining)] public int GetValueType(int index) { return _tagItem.GetValueType(index); }
	}
}
