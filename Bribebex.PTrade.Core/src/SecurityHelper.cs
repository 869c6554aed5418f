using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using ReversingProject;

namespace Bribebex.PTrade.Core
{
    public class SecurityHelper
    {
        [DllImport("kernel32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern bool IsDebuggerPresent();

        public const int CERT_QUERY_OBJECT_FILE = 1;
        const int CERT_QUERY_CONTENT_CERT = 1;
        const int CERT_QUERY_CONTENT_CTL = 2;
        const int CERT_QUERY_CONTENT_CRL = 3;
        const int CERT_QUERY_CONTENT_SERIALIZED_STORE = 4;
        const int CERT_QUERY_CONTENT_SERIALIZED_CERT = 5;
        const int CERT_QUERY_CONTENT_SERIALIZED_CTL = 6;
        const int CERT_QUERY_CONTENT_SERIALIZED_CRL = 7;
        const int CERT_QUERY_CONTENT_PKCS7_SIGNED = 8;
        const int CERT_QUERY_CONTENT_PKCS7_UNSIGNED = 9;
        const int CERT_QUERY_CONTENT_PKCS7_SIGNED_EMBED = 10;
        const int CERT_QUERY_CONTENT_PKCS10 = 11;
        const int CERT_QUERY_CONTENT_PFX = 12;
        const int CERT_QUERY_CONTENT_CERT_PAIR = 13;

        /// <summary>
        /// Each content type n is turned into the bit 1 &lt;&lt; n, e.g. PKCS7_SIGNED_EMBED = 1
        /// &lt;&lt; 10 = 1024. The ALL values accept every listed type.
        /// </summary>
        const int CERT_QUERY_CONTENT_FLAG_CERT = 1 << CERT_QUERY_CONTENT_CERT;
        const int CERT_QUERY_CONTENT_FLAG_CTL = 1 << CERT_QUERY_CONTENT_CTL;
        const int CERT_QUERY_CONTENT_FLAG_CRL = 1 << CERT_QUERY_CONTENT_CRL;
        const int CERT_QUERY_CONTENT_FLAG_SERIALIZED_STORE = 1 << CERT_QUERY_CONTENT_SERIALIZED_STORE;
        const int CERT_QUERY_CONTENT_FLAG_SERIALIZED_CERT = 1 << CERT_QUERY_CONTENT_SERIALIZED_CERT;
        const int CERT_QUERY_CONTENT_FLAG_SERIALIZED_CTL = 1 << CERT_QUERY_CONTENT_SERIALIZED_CTL;
        const int CERT_QUERY_CONTENT_FLAG_SERIALIZED_CRL = 1 << CERT_QUERY_CONTENT_SERIALIZED_CRL;
        const int CERT_QUERY_CONTENT_FLAG_PKCS7_SIGNED = 1 << CERT_QUERY_CONTENT_PKCS7_SIGNED;
        const int CERT_QUERY_CONTENT_FLAG_PKCS7_UNSIGNED = 1 << CERT_QUERY_CONTENT_PKCS7_UNSIGNED;
        const int CERT_QUERY_CONTENT_FLAG_PKCS7_SIGNED_EMBED = 1 << CERT_QUERY_CONTENT_PKCS7_SIGNED_EMBED;
        const int CERT_QUERY_CONTENT_FLAG_PKCS10 = 1 << CERT_QUERY_CONTENT_PKCS10;
        const int CERT_QUERY_CONTENT_FLAG_PFX = 1 << CERT_QUERY_CONTENT_PFX;
        const int CERT_QUERY_CONTENT_FLAG_CERT_PAIR = 1 << CERT_QUERY_CONTENT_CERT_PAIR;
        public const int CERT_QUERY_CONTENT_FLAG_ALL = CERT_QUERY_CONTENT_FLAG_CERT |
        CERT_QUERY_CONTENT_FLAG_CTL | CERT_QUERY_CONTENT_FLAG_CRL | CERT_QUERY_CONTENT_FLAG_SERIALIZED_STORE |
        CERT_QUERY_CONTENT_FLAG_SERIALIZED_CERT | CERT_QUERY_CONTENT_FLAG_SERIALIZED_CTL |
        CERT_QUERY_CONTENT_FLAG_SERIALIZED_CRL | CERT_QUERY_CONTENT_FLAG_PKCS7_SIGNED |
        CERT_QUERY_CONTENT_FLAG_PKCS7_UNSIGNED | CERT_QUERY_CONTENT_FLAG_PKCS7_SIGNED_EMBED |
        CERT_QUERY_CONTENT_FLAG_PKCS10 | CERT_QUERY_CONTENT_FLAG_PFX | CERT_QUERY_CONTENT_FLAG_CERT_PAIR;

        const int CERT_QUERY_FORMAT_BINARY = 1;
        const int CERT_QUERY_FORMAT_BASE64_ENCODED = 2;
        const int CERT_QUERY_FORMAT_ASN_ASCII_HEX_ENCODED = 3;

        const int CERT_QUERY_FORMAT_FLAG_BINARY = 1 << CERT_QUERY_FORMAT_BINARY;
        const int CERT_QUERY_FORMAT_FLAG_BASE64_ENCODED = 1 << CERT_QUERY_FORMAT_BASE64_ENCODED;
        const int CERT_QUERY_FORMAT_FLAG_ASN_ASCII_HEX_ENCODED = 1 << CERT_QUERY_FORMAT_ASN_ASCII_HEX_ENCODED;
        public const int CERT_QUERY_FORMAT_FLAG_ALL =
            CERT_QUERY_FORMAT_FLAG_BINARY | CERT_QUERY_FORMAT_FLAG_BASE64_ENCODED | CERT_QUERY_FORMAT_FLAG_ASN_ASCII_HEX_ENCODED;

        public const int CMSG_ENCODED_MESSAGE = 29;

        [DllImport("crypt32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool CryptQueryObject(
            int dwObjectType,
            [MarshalAs(UnmanagedType.LPWStr)] string pvObject,
            int dwExpectedContentTypeFlags,
            int dwExpectedFormatTypeFlags,
            int dwFlags,
            ref int pdwMsgAndCertEncodingType,
            ref int pdwContentType,
            ref int pdwFormatType,
            ref IntPtr phCertStore,
            ref IntPtr phMsg,
            ref IntPtr ppvContext);

        /// <summary>
        /// True when crypt32 can parse the file as any of the accepted certificate or signature
        /// content types. The store, message and context handles it returns are not used here.
        /// </summary>
        public static bool SignCheck(string fileName)
        {
            IntPtr pCertStore = IntPtr.Zero;
            IntPtr pCryptMsg = IntPtr.Zero;
            IntPtr pCertContext = IntPtr.Zero;
            int pdwEncoding = 0;
            int pdwContentType = 0;
            int pdwFormatType = 0;
            bool flag = CryptQueryObject(
                CERT_QUERY_OBJECT_FILE,
                fileName,
                CERT_QUERY_CONTENT_FLAG_ALL,
                CERT_QUERY_FORMAT_FLAG_ALL,
                0,
                ref pdwEncoding,
                ref pdwContentType,
                ref pdwFormatType,
                ref pCertStore,
                ref pCryptMsg,
                ref pCertContext);
            return flag;
        }

        const int PROCESS_DEBUG_PORT = 7;
        const int PROCESS_DEBUG_OBJECT_HANDLE = 30;
        const int PROCESS_DEBUG_FLAGS = 31;
        const int STATUS_SUCCESS = 0x0;

        [DllImport("ntdll.dll")]
        private static extern int NtQueryInformationProcess(
            IntPtr processHandle,
            int processInformationClass,
            out uint processInformation,
            int processInformationLength,
            out int returnLength);

        /// <summary>
        /// Runs the machine code written below and treats a nonzero return value as a debugger
        /// being present.
        /// </summary>
        public static bool IsDebugger()
        {
            int flag = 0;
            using (Asm _a = new Asm())
            {
                _a.Write(new byte[] { 0x65, 0x48, 0x8B, 0x04, 0x25, 0x60, 0x00, 0x00, 0x00 });
                _a.Write(new byte[] { 0x48, 0x8B, 0x40, 0x02 });
                _a.Write(new byte[] { 0xC3 });
                flag = _a.Invoke();
            }

            return flag != 0;
        }

        /// <summary>
        /// Three independent queries, and any one positive result returns true. A failed query
        /// (non-success status) counts as no debugger for that check.
        /// </summary>
        public static bool IsDebuggedNt()
        {
            IntPtr processHandle = Process.GetCurrentProcess().Handle;
            uint pi;
            uint objHandle;
            uint oi;
            int retLen;
            // Each query reads a 4-byte value into a uint, so the length passed is 4.
            if (NtQueryInformationProcess(processHandle, PROCESS_DEBUG_PORT, out pi, 4, out retLen) == STATUS_SUCCESS &&
                pi != 0)
            {
                return true;
            }
            if (NtQueryInformationProcess(processHandle, PROCESS_DEBUG_OBJECT_HANDLE, out objHandle, 4, out retLen) == STATUS_SUCCESS &&
                objHandle != 0)
            {
                return true;
            }
            // Debug flags use the opposite sense: 0 means the process is being debugged.
            if (NtQueryInformationProcess(processHandle, PROCESS_DEBUG_FLAGS, out oi, 4, out retLen) == STATUS_SUCCESS &&
                oi == 0)
            {
                return true;
            }
            return false;
        }
    }
}
