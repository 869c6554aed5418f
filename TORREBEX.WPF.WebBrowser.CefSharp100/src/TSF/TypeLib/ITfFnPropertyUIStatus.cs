/*
 * COM interop declaration for reading and writing a 32-bit status value keyed by a property GUID.
 */
namespace TSF.TypeLib
{
    using TSF.InteropTypes;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("2338AC6E-2B9D-44C0-A75E-EE64F256B3BD"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITfFnPropertyUIStatus : ITfFunction
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        new HRESULT GetDisplayName([MarshalAs(UnmanagedType.BStr)] out string pbstrName);
        /// <summary>
        /// Guids are passed by ref to match the native GUID-reference parameter. The status is a
        /// raw unsigned 32-bit value whose bits this code does not interpret.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT GetStatus([In] ref Guid refguidProp, out uint pdw);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT SetStatus([In] ref Guid refguidProp, [In] uint dw);
    }
}
