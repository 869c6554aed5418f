// Stands in for the H5 SDK's native h5api module that 045_h5apiCharp wraps: its functions (Module1) and the native blocks
// they hand out. It keeps the API parameters and the connection addresses given to it; it reaches no quote
// server, so a market or stock query finds nothing and says why.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NativeInterop
{
    public enum NativeApiParamType
    {
    }

    public struct NativeTagLevel2Info
    {
    }

    public struct NativeStockInitInfo
    {
    }

    public struct NativeConnectInfo
    {
        public int ConnectId;
        public int AddressCount;
        public int CurrentAddress;
    }

    public struct NativeMarketOverview
    {
    }

    /// <summary>Laid out as 045's CH5TrendUnit reads it.</summary>
    public struct NativeTrendUnit
    {
        public double LastPrice;
        public double AveragePrice;
        public long Total;
    }

    public struct NativeSimpleTrend
    {
    }

    public struct NativeSimpleQuote
    {
    }

    /// <summary>Laid out as 045's CH5LevelInfo reads it.</summary>
    public struct NativeLevelInfo
    {
        public double Price;
        public int Amount;
    }

    public struct NativeBidOffer
    {
    }

    /// <summary>Laid out as 045's CH5KInfo reads it.</summary>
    public struct NativeKInfo
    {
        public int Time;
        public double OpenPrice;
        public double HighPrice;
        public double LowPrice;
        public double ClosePrice;
        public long TotalVolume;
        public double AveragePrice;
    }

    public struct NativeKInfoSet
    {
    }

    public struct NativeStockInfo
    {
    }

    public struct NativeStockRealTimeInfo
    {
    }

    public struct NativeRealTimeEx
    {
    }

    public struct NativeResultSet
    {
    }

    public static unsafe class Module1
    {
        /// <summary>The error number that a query gets: no quote server is reached.</summary>
        public const int ErrorNoServer = -1;

        private static readonly object sync = new object();
        private static readonly Dictionary<NativeApiParamType, IntPtr> apiParams = new Dictionary<NativeApiParamType, IntPtr>();
        private static readonly SortedDictionary<int, List<string>> connections = new SortedDictionary<int, List<string>>();
        private static readonly Dictionary<int, int> currentAddress = new Dictionary<int, int>();

        /// <summary>Frees a block that this module handed out.</summary>
        public static void delete(void* block)
        {
            if (block != null) Marshal.FreeHGlobal((IntPtr)block);
        }

        private static T* New<T>() where T : unmanaged
        {
            var block = (T*)Marshal.AllocHGlobal(sizeof(T));
            *block = default(T);
            return block;
        }

        public static int SetApiParam(NativeApiParamType type, void* value)
        {
            lock (sync) apiParams[type] = (IntPtr)value;
            return 0;
        }

        public static int GetConnectInfoCount()
        {
            lock (sync) return connections.Count;
        }

        public static NativeConnectInfo* GetConnectInfo(int index)
        {
            lock (sync)
            {
                if (index < 0 || index >= connections.Count) return null;
                int id = new List<int>(connections.Keys)[index];
                var info = New<NativeConnectInfo>();
                info->ConnectId = id;
                info->AddressCount = connections[id].Count;
                info->CurrentAddress = currentAddress[id];
                return info;
            }
        }

        /// <summary>Adds an address to a connection; returns its number there, or -1 for a bad address.</summary>
        public static int AddConnAddress(int connectId, sbyte* ip, int port)
        {
            string address = ip == null ? "" : new string(ip);
            if (address.Length == 0 || port <= 0 || port > 65535) return -1;
            lock (sync)
            {
                if (!connections.TryGetValue(connectId, out var list))
                {
                    connections[connectId] = list = new List<string>();
                    currentAddress[connectId] = 0;
                }
                list.Add(address + ":" + port);
                return list.Count - 1;
            }
        }

        public static int SwitchConnAddress(int connectId, int addressId)
        {
            lock (sync)
            {
                if (!connections.TryGetValue(connectId, out var list) || addressId < 0 || addressId >= list.Count) return -1;
                currentAddress[connectId] = addressId;
                return 0;
            }
        }

        public static int ChangeConnAddress(int connectId, int addressId, sbyte* ip, int port)
        {
            string address = ip == null ? "" : new string(ip);
            lock (sync)
            {
                if (!connections.TryGetValue(connectId, out var list) || addressId < 0 || addressId >= list.Count) return -1;
                if (address.Length == 0 || port <= 0 || port > 65535) return -1;
                list[addressId] = address + ":" + port;
                return 0;
            }
        }

        public static NativeMarketOverview* GetSupportMarketInfo(int marketType, int timeout, int* errorNo)
        {
            if (errorNo != null) *errorNo = ErrorNoServer;
            return null;
        }

        public static NativeStockInfo* GetStockInfo(int marketType, sbyte* stockCode) => null;

        public static NativeRealTimeEx* CreatRealTimeEX() => New<NativeRealTimeEx>();

        public static int UnInitApi()
        {
            lock (sync)
            {
                apiParams.Clear();
                connections.Clear();
                currentAddress.Clear();
            }
            return 0;
        }
    }
}
