/*
 * Copies a structure into newly allocated unmanaged memory, and reads a structure of type T back
 * from a pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Bribebex.Core
{
    /// <summary>
    /// 内存读写辅助类
    /// </summary>
    public static class MarshalHelper
    {
        /// <summary>
        /// 从结构体中创建非托管内存
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IntPtr StructureToPtr(this object structure)
        {
            // The caller owns the block from AllocHGlobal and must release it with
            // Marshal.FreeHGlobal. Its size is the marshalled size of the structure.
            var intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(structure));
            Marshal.StructureToPtr(structure, intPtr, false);
            return intPtr;
        }

        /// <summary>
        /// 从非托管内存中生成结构体
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T PtrToStructure<T>(this IntPtr ptr)
        {
            return (T)Marshal.PtrToStructure(ptr, typeof(T));
        }
    }
}
