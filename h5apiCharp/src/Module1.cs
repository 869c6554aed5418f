/*
 * Wraps a native quote library for managed callers through Module1 from NativeInterop. Most
 * wrapper classes hold one raw native pointer and expose it, or dispose it, without copying the
 * data behind it. The small value classes instead copy fields out of a native struct by fixed byte
 * offsets when constructed, so they stay valid after the native memory goes away. CH5Interface is
 * the static entry point: it turns managed strings into ANSI HGlobal buffers, calls Module1, and
 * wraps each non-null native pointer it gets back, returning null otherwise. CH5constDef supplies
 * the numeric codes for markets, result kinds and record fields.
 */
namespace h5apiCharp
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using NativeInterop;

    /// <summary>
    /// Owns a native user-info block whose pointer is public so that the CH5tagLevel2UserInfo
    /// overload of h5SetApiParam can pass it straight to Module1.SetApiParam.
    /// </summary>
    public class CH5tagLevel2UserInfo : IDisposable
    {
        public unsafe NativeTagLevel2Info* m_tagLevel2UserInfo;

        /// <summary>
        /// Hands the pointer to Module1.delete, so the block must not be used again after disposal.
        /// </summary>
        private unsafe void FreeUserInfo()
        {
            Module1.delete(this.m_tagLevel2UserInfo);
        }

        /// <summary>
        /// Native memory is released only on the explicit path; a call with disposing false does
        /// nothing, and the class declares no finalizer that would make such a call.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.FreeUserInfo();
            }
        }

        /// <summary>
        /// Standard dispose entry point: runs the disposing path, then tells the GC no finalization
        /// is needed for this object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class CH5IStockInitInfo : IDisposable
    {
        private unsafe NativeStockInitInfo* m_stockInitInfo;

        /// <summary>
        /// Same dispose pattern as the other pointer wrappers; the Dispose(bool) overload that
        /// releases the pointer is declared in another part of this partial class.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Plain holder for a server address with a 16-bit port; nothing in it touches native memory.
    /// </summary>
    public class CH5tagSvrAddress
    {
        public string szIPAddress;
        public ushort wPort;

        public CH5tagSvrAddress()
        {
        }
    }

    /// <summary>
    /// Plain holder for one server probe result; its fields are only set by whoever fills it in.
    /// </summary>
    public class CH5ConnectTestResult
    {
        public string szIPAddress;
        public int port;
        public int delay;
        public int load;
        public int totalLoad;
        public CH5ServerNetStatus status;
        public CH5ConnectTestResult()
        {
        }
    }

    public partial class CH5ConnectInfo : IDisposable
    {
        private unsafe NativeConnectInfo* m_connectInfo;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class CH5IMarketOverview : IDisposable
    {
        private unsafe NativeMarketOverview* m_marketOverview;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class CH5TrendUnit
    {
        public double dfLastPrice;
        public double dfAveragePrice;
        public ulong ddwTotal;

        /// <summary>
        /// Reads the native struct as two doubles at bytes 0 and 8 and a 64-bit integer at byte 16,
        /// so the struct must keep that layout.
        /// </summary>
        public unsafe CH5TrendUnit(NativeTrendUnit* unit)
        {
            this.dfLastPrice = *((double*) ((void*) unit));
            this.dfAveragePrice = *((double*) (((byte*) unit) + 8));
            // The signed 64-bit value is reinterpreted as unsigned, so a negative native value
            // becomes a very large total.
            this.ddwTotal = (ulong) *((long*) (((byte*) unit) + 0x10));
        }
    }

    public partial class CH5ISimpleTrend : IDisposable
    {
        private unsafe NativeSimpleTrend* m_simpleTrend;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class CH5ISimpleQuote : IDisposable
    {
        private unsafe NativeSimpleQuote* m_simpleQuote;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class CH5LevelInfo
    {
        public double price;
        public int Amount;

        /// <summary>
        /// Reads a double price at byte 0 and a 32-bit amount at byte 8 of the native struct.
        /// </summary>
        public unsafe CH5LevelInfo(NativeLevelInfo* info)
        {
            this.price = *((double*) ((void*) info));
            this.Amount = *((int*) (((byte*) info) + 8));
        }
    }

    public partial class CH5IBidOffer : IDisposable
    {
        private unsafe NativeBidOffer* m_bidOffer;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class CH5KInfo
    {
        public int iTime;
        public double dfOpenPrice;
        public double dfHighPrice;
        public double dfLowPrice;
        public double dfClosePrice;
        public ulong ddwTotalVolum;
        public double dfAvgePrice;

        /// <summary>
        /// Copies one bar from the native struct; the layout is an int at byte 0, then six 8-byte
        /// values at bytes 8 through 48.
        /// </summary>
        public unsafe CH5KInfo(NativeKInfo* info)
        {
            this.iTime = *((int*) ((void*) info));
            // The open price starts at byte 8, not 4, so bytes 4 to 7 after the time field are
            // skipped.
            this.dfOpenPrice = *((double*) (((byte*) info) + 8));
            this.dfHighPrice = *((double*) (((byte*) info) + 0x10));
            this.dfLowPrice = *((double*) (((byte*) info) + 0x18));
            this.dfClosePrice = *((double*) (((byte*) info) + 0x20));
            // Offset 40 (0x28) sits between the close price at 0x20 and the average price at 0x30;
            // the signed value is reinterpreted as unsigned, as in CH5TrendUnit.
            this.ddwTotalVolum = (ulong) *((long*) (((byte*) info) + 40));
            this.dfAvgePrice = *((double*) (((byte*) info) + 0x30));
        }
    }

    public partial class CH5IKInfo : IDisposable
    {
        private unsafe NativeKInfoSet* m_kInfo;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class CH5IStockInfo : IDisposable
    {
        private unsafe NativeStockInfo* m_stockInfo;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class CH5IStockRealTimeInfo : IDisposable
    {
        private unsafe NativeStockRealTimeInfo* m_stockRealTimeInfo;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class CH5IRealTimeEX : IDisposable
    {
        private unsafe NativeRealTimeEx* m_realTimeEx;

        /// <summary>
        /// Stores the pointer as given; the wrapper and any caller of Get share the same native
        /// object.
        /// </summary>
        public unsafe CH5IRealTimeEX(NativeRealTimeEx* RealTimeEX)
        {
            this.m_realTimeEx = RealTimeEX;
        }

        /// <summary>
        /// Hands back the raw pointer so other code can pass it to native calls.
        /// </summary>
        public unsafe NativeRealTimeEx* Get()
        {
            return this.m_realTimeEx;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class CH5IResultSetInterface
    {
        private unsafe NativeResultSet* m_resultSet;

        public int GetRecordCount()
        {
            return 0;
        }

        public int GetValurByField(int iFieldID)
        {
            return 0;
        }
    }
    // 常量定义

    public class CH5constDef
    {
        // 常量定义
        public static int TRADE_STOP;
        public static int TRADE_RUNNING;
        public static int MKT_SH_L1;
        public static int MKT_SH_L2;
        public static int MKT_SZ_L1;
        public static int MKT_SZ_L2;
        public static int MKT_QH_CFFE;
        public static int MKT_QH_SHFE;
        public static int MKT_QH_DLCE;
        public static int MKT_QH_ZZCE;
        public static int MKT_QH_ZHHY;
        public static int MKT_NEEQ;
        public static int MKT_GGQQ;
        public static int MKT_QQ_CFFE;
        public static int MKT_QQ_SHFE;
        public static int MKT_QQ_DLCE;
        public static int MKT_QQ_ZZCE;

        //RESULT
        public static int RESULT_MARKET_OVERVIEW;
        public static int RESULT_MARKET_INIINFO;
        public static int RESULT_TREND;
        public static int RESULT_SIMPLE_QUOTE;
        public static int RESULT_KLINE;
        public static int RESULT_BIDOFF;
        public static int RESULT_TREND_BSPOWER;
        public static int RESULT_PRICE_LIST;
        public static int RESULT_TREND_COMMON;
        public static int RESULT_FUTURES_;
        public static int RESULT_TRANSACTION1;
        public static int RESULT_TRANSACTION2;
        public static int RESULT_ORDER_QUEUE;
        public static int RESULT_ORDER_EVENT;

        // H5_RECVDATA_FUN回调中，结果值结构体定义结构体，对应的结构体r_tagStockRealTimeInfo	
        public static int FIELD_PREV_PRICE;
        public static int FIELD_OPEN_PRICE;
        public static int FIELD_HIGH_PRICE;
        public static int FIELD_LOW_PRICE;
        public static int FIELD_LAST_PRICE;
        public static int FIELD_TOTAL_AMOUNT;
        public static int FIELD_TOTAL_VOLUM;
        public static int FIELD_TIMESTAMP;
        public static int FIELD_SIDE;

        /// <summary>
        /// Runs once before the type is first used. The fields are not readonly, so any code can
        /// reassign these values afterwards.
        /// </summary>
        static CH5constDef()
        {
            TRADE_STOP = 0;
            TRADE_RUNNING = 1;
            MKT_SH_L1 = 257;
            MKT_SH_L2 = 513;
            MKT_SZ_L1 = 258;
            MKT_SZ_L2 = 514;
            MKT_QH_CFFE = 771;
            MKT_QH_SHFE = 772;
            MKT_QH_DLCE = 773;
            MKT_QH_ZZCE = 774;
            MKT_QH_ZHHY = 780;
            MKT_NEEQ = 267;
            MKT_GGQQ = 3329;
            MKT_QQ_CFFE = 4355;
            MKT_QQ_SHFE = 4356;
            MKT_QQ_DLCE = 4357;
            MKT_QQ_ZZCE = 4358;

            // Result kinds are numbered 0 through 13 in declaration order.
            RESULT_MARKET_OVERVIEW = 0;
            RESULT_MARKET_INIINFO = 1;
            RESULT_TREND = 2;
            RESULT_SIMPLE_QUOTE = 3;
            RESULT_KLINE = 4;
            RESULT_BIDOFF = 5;
            RESULT_TREND_BSPOWER = 6;
            RESULT_PRICE_LIST = 7;
            RESULT_TREND_COMMON = 8;
            RESULT_FUTURES_ = 9;
            RESULT_TRANSACTION1 = 10;
            RESULT_TRANSACTION2 = 11;
            RESULT_ORDER_QUEUE = 12;
            RESULT_ORDER_EVENT = 13;

            // Field indices run from 0 to 8 in declaration order.
            FIELD_PREV_PRICE = 0;
            FIELD_OPEN_PRICE = 1;
            FIELD_HIGH_PRICE = 2;
            FIELD_LOW_PRICE = 3;
            FIELD_LAST_PRICE = 4;
            FIELD_TOTAL_AMOUNT = 5;
            FIELD_TOTAL_VOLUM = 6;
            FIELD_TIMESTAMP = 7;
            FIELD_SIDE = 8;
        }
    }
    /// <summary>
    /// Static facade over Module1. Lookups return a wrapper around the native pointer or null when
    /// the native side returns null, so callers must check for null.
    /// </summary>
    public class CH5Interface
    {
        #region API初始化函数
        /// <summary>
        /// Copies the path into unmanaged ANSI memory because the native function takes a C string.
        /// </summary>
        public static unsafe int h5SetApiParam(CH5enumApiParamType eApiParamType, string lpCspFile)
        {
            IntPtr cspFile = Marshal.StringToHGlobalAnsi(lpCspFile);
            sbyte* cspFilePtr = (sbyte*) cspFile.ToPointer();
            return Module1.SetApiParam((NativeApiParamType) eApiParamType, cspFilePtr);
        }

        /// <summary>
        /// Passes the wrapper's native pointer through unchanged; a null lpParam throws
        /// NullReferenceException before the native call.
        /// </summary>
        public static unsafe int h5SetApiParam(CH5enumApiParamType eApiParamType, CH5tagLevel2UserInfo lpParam)
        {
            return Module1.SetApiParam((NativeApiParamType) eApiParamType, lpParam.m_tagLevel2UserInfo);
        }

        public static int h5GetConnectInfoCount()
        {
            return Module1.GetConnectInfoCount();
        }

        /// <summary>
        /// Pair with h5GetConnectInfoCount to walk the entries by index; an index the native side
        /// rejects yields null here.
        /// </summary>
        public static unsafe CH5ConnectInfo h5GetConnectInfo(int index)
        {
            NativeConnectInfo* connectInfo = Module1.GetConnectInfo(index);
            if (connectInfo != null)
            {
                return new CH5ConnectInfo(connectInfo);
            }
            return null;
        }

        /// <summary>
        /// Converts the address to an ANSI C string for native use. The buffer is freed
        /// after the call.
        /// </summary>
        public static unsafe int h5AddConnAddress(int iConnectID, string ipAddress, int iPort)
        {
            // The ANSI copy is needed only during the native call, and the finally block releases
            // it even if AddConnAddress throws.
            IntPtr address = Marshal.StringToHGlobalAnsi(ipAddress);
            sbyte* addressPtr = (sbyte*) address.ToPointer();
            try
            {
                return Module1.AddConnAddress(iConnectID, addressPtr, iPort);
            }
            finally
            {
                Marshal.FreeHGlobal(address);
            }
        }

        public static int h5SwitchConnAddress(int iConnectID, int iAddressID)
        {
            return Module1.SwitchConnAddress(iConnectID, iAddressID);
        }

        /// <summary>
        /// Same marshal-and-free pattern as h5AddConnAddress, with an existing address slot chosen
        /// by iAddressID.
        /// </summary>
        public static unsafe int h5ChangeConnAddress(int iConnectID, int iAddressID, string ipAddress, int iPort)
        {
            IntPtr address = Marshal.StringToHGlobalAnsi(ipAddress);
            sbyte* addressPtr = (sbyte*) address.ToPointer();
            try
            {
                return Module1.ChangeConnAddress(iConnectID, iAddressID, addressPtr, iPort);
            }
            finally
            {
                Marshal.FreeHGlobal(address);
            }
        }

        /// <summary>
        /// iErrno is forwarded untouched, so the caller provides the storage the native side writes
        /// to; iTimeOut is also passed through as given.
        /// </summary>
        public static unsafe CH5IMarketOverview h5GetSupportMarketInfo(int iMktType, int iTimeOut, int* iErrno)
        {
            NativeMarketOverview* overview = Module1.GetSupportMarketInfo(iMktType, iTimeOut, iErrno);
            if (overview != null)
            {
                return new CH5IMarketOverview(overview);
            }
            return null;
        }

        /// <summary>
        /// The code string is converted to ANSI for the lookup and freed straight after the call,
        /// before the result is checked.
        /// </summary>
        public static unsafe CH5IStockInfo h5GetStockInfo(int iMktType, string lpStockCode)
        {
            IntPtr stockCode = Marshal.StringToHGlobalAnsi(lpStockCode);
            sbyte* stockCodePtr = (sbyte*) stockCode.ToPointer();
            NativeStockInfo* stockInfo = Module1.GetStockInfo(iMktType, stockCodePtr);
            Marshal.FreeHGlobal(stockCode);
            if (stockInfo != null)
            {
                return new CH5IStockInfo(stockInfo);
            }
            return null;
        }

        /// <summary>
        /// Wraps a newly created native object; returns null if creation fails.
        /// </summary>
        public static unsafe CH5IRealTimeEX h5CreatRealTimeEX()
        {
            NativeRealTimeEx* realTimeEx = Module1.CreatRealTimeEX();
            if (realTimeEx != null)
            {
                return new CH5IRealTimeEX(realTimeEx);
            }
            return null;
        }

        #endregion
        #region 接口函数

        /// <summary>
        /// Passes the native return code straight back to the caller.
        /// </summary>
        public static int h5UnInitApi()
        {
            return Module1.UnInitApi();
        }

        #endregion
    }
}
