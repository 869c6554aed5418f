// Plain stand-in for the Windows Text Services Framework interop types (TSF.InteropTypes): values only, no Windows API behind them.
using System;

/// <summary>Marks an out parameter that receives how many elements were fetched.</summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class OutCountAttribute : Attribute
{
}

namespace TSF.InteropTypes
{
    /// <summary>A COM result code; the default is S_OK.</summary>
    public struct HRESULT { }

    public struct LangID { }

    public struct POINT { }

    public struct RECT { }

    public struct TF_STATUS { }

    public struct TF_SELECTION { }

    public struct TF_PERSISTENT_PROPERTY_HEADER_ACP { }

    public struct TF_INPUTPROCESSORPROFILE { }

    public struct TF_DISPLAYATTRIBUTE { }

    public enum TF_PROFILETYPE { }

    public enum TF_IPPMF { }

    public enum TF_URP { }

    public enum TF_RP { }

    public enum TF_RIP_FLAG { }

    public enum TF_POPF { }

    public enum TF_IPSINK_FLAG { }

    public enum TF_GTP { }

    public enum TF_ES { }

    public enum TF_CLUIE { }

    public enum TfLBBalloonStyle { }

    public enum TfSapiObject { }
}

namespace TSF.OleTypes
{
    public interface IStream
    {
    }
}
