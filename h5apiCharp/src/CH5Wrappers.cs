// The rest of the wrappers over native blocks: the constructors that take a block, and Dispose, which frees it once.
namespace h5apiCharp
{
    using System.Runtime.InteropServices;
    using NativeInterop;

    public partial class CH5IStockInitInfo
    {
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing && this.m_stockInitInfo != null)
            {
                Module1.delete(this.m_stockInitInfo);
                this.m_stockInitInfo = null;
            }
        }
    }

    public partial class CH5ConnectInfo
    {
        public unsafe CH5ConnectInfo(NativeConnectInfo* native)
        {
            this.m_connectInfo = native;
        }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing && this.m_connectInfo != null)
            {
                Module1.delete(this.m_connectInfo);
                this.m_connectInfo = null;
            }
        }
    }

    public partial class CH5IMarketOverview
    {
        public unsafe CH5IMarketOverview(NativeMarketOverview* native)
        {
            this.m_marketOverview = native;
        }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing && this.m_marketOverview != null)
            {
                Module1.delete(this.m_marketOverview);
                this.m_marketOverview = null;
            }
        }
    }

    public partial class CH5ISimpleTrend
    {
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing && this.m_simpleTrend != null)
            {
                Module1.delete(this.m_simpleTrend);
                this.m_simpleTrend = null;
            }
        }
    }

    public partial class CH5ISimpleQuote
    {
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing && this.m_simpleQuote != null)
            {
                Module1.delete(this.m_simpleQuote);
                this.m_simpleQuote = null;
            }
        }
    }

    public partial class CH5IBidOffer
    {
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing && this.m_bidOffer != null)
            {
                Module1.delete(this.m_bidOffer);
                this.m_bidOffer = null;
            }
        }
    }

    public partial class CH5IKInfo
    {
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing && this.m_kInfo != null)
            {
                Module1.delete(this.m_kInfo);
                this.m_kInfo = null;
            }
        }
    }

    public partial class CH5IStockInfo
    {
        public unsafe CH5IStockInfo(NativeStockInfo* native)
        {
            this.m_stockInfo = native;
        }

        /// <summary>
        /// Returns the native block (code, name, market and prices), as CH5IRealTimeEX.Get does its own.
        /// </summary>
        public unsafe NativeStockInfo* Get()
        {
            return this.m_stockInfo;
        }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing && this.m_stockInfo != null)
            {
                Module1.delete(this.m_stockInfo);
                this.m_stockInfo = null;
            }
        }
    }

    public partial class CH5IStockRealTimeInfo
    {
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing && this.m_stockRealTimeInfo != null)
            {
                Module1.delete(this.m_stockRealTimeInfo);
                this.m_stockRealTimeInfo = null;
            }
        }
    }

    public partial class CH5IRealTimeEX
    {
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing && this.m_realTimeEx != null)
            {
                Module1.delete(this.m_realTimeEx);
                this.m_realTimeEx = null;
            }
        }
    }
}
