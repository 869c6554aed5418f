namespace dYbRdGlvEJfuD2uOgG
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; Y8ltIpb4hCU gives an opaque token
    /// made from the key, the same one each time.
    /// </summary>
    internal static class TDSIYJX1a216IwJMwC
    {
        internal static string Y8ltIpb4hCU(int key)
        {
            return "[TDSIYJX1a216IwJMwC:" + key + "]";
        }
    }
}

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; Get gives an opaque token made
    /// from the index, the same one each time.
    /// </summary>
    internal static partial class StringResources
    {
        internal static string Get(int index)
        {
            return "[StringResources:" + index + "]";
        }

        // The text resources that no file of the tree holds: each entry gives an opaque token made from its own name,
        // the same one each time.
        internal static string AlgoBusSyncPasswordResponse => "[StringResources:AlgoBusSyncPasswordResponse]";
        internal static string Caption_Confirm => "[StringResources:Caption_Confirm]";
        internal static string Caption_Error => "[StringResources:Caption_Error]";
        internal static string Caption_Normal => "[StringResources:Caption_Normal]";
        internal static string MultipleErrorInfo => "[StringResources:MultipleErrorInfo]";
        internal static string VD_Cancel_Confirm => "[StringResources:VD_Cancel_Confirm]";
        internal static string VD_Cancel_Please_SelectReportCode => "[StringResources:VD_Cancel_Please_SelectReportCode]";
    }

    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; Get gives an opaque token made
    /// from the key, the same one each time.
    /// </summary>
    internal static class StringDecryptor
    {
        internal static string Get(int key)
        {
            return "[StringDecryptor:" + key + "]";
        }
    }

    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; Get gives an opaque token made
    /// from the key, the same one each time.
    /// </summary>
    internal static class EncodedStrings
    {
        internal static string Get(int key)
        {
            return "[EncodedStrings:" + key + "]";
        }
    }

    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; Action1 gives an opaque token made
    /// from the key, the same one each time.
    /// </summary>
    internal static class DependencyController
    {
        internal static string Action1(int key)
        {
            return "[DependencyController:" + key + "]";
        }
    }

    /// <summary>
    /// Stand-in for the hidden string table: nothing is decoded; DESPplDecode gives an opaque
    /// token made from the cipher text, the same one each time.
    /// </summary>
    internal static class DESHelper
    {
        internal static string DESPplDecode(string cipherText)
        {
            return "[DESHelper:" + cipherText + "]";
        }
    }
}

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Stand-in for the hidden string table read by the time-momentum position screen: nothing is
    /// decoded; SbCnhjulv1P8NEiptuH gives an opaque token made from the key, the same one each time.
    /// </summary>
    internal static class TypeC
    {
        internal static string SbCnhjulv1P8NEiptuH(int key)
        {
            return "[TypeC:" + key + "]";
        }
    }
}
