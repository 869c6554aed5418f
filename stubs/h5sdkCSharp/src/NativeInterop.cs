// Stands in for the H5 SDK's native h5api module that h5apiCharp wraps: its functions (Module1) and the native blocks
// they hand out. It keeps the API parameters and the connection addresses given to it, and asks its market and stock
// queries of the quote server at the first connection's current address (the H5 stand-in, over the frames that the
// stand-in sessions of 002's bridge use): the markets of a MIC (2002), then the code's snapshot in each (3001).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using h5sdkCSharp;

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

    /// <summary>A market type (a MIC) and how many markets the quote server lists in it.</summary>
    public struct NativeMarketOverview
    {
        public int MarketType;
        public int MarketCount;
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

    /// <summary>A stock as the quote server's snapshot gives it: code, name, market, last and previous close prices.</summary>
    public unsafe struct NativeStockInfo
    {
        public fixed char Code[16];
        public fixed char Name[32];
        public fixed char Market[32];
        public double LastPrice;
        public double PreClosePrice;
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
            var markets = Ask(timeout, call => Markets(call, marketType));
            if (errorNo != null) *errorNo = markets == null ? ErrorNoServer : 0;
            if (markets == null) return null;
            var overview = New<NativeMarketOverview>();
            overview->MarketType = marketType;
            overview->MarketCount = markets.Count;
            return overview;
        }

        /// <summary>The code's snapshot in the first market of its MIC that holds it; null when none does.</summary>
        public static NativeStockInfo* GetStockInfo(int marketType, sbyte* stockCode)
        {
            string code = stockCode == null ? "" : new string(stockCode);
            var found = Ask(10000, call =>
            {
                var markets = Markets(call, marketType);
                if (markets == null || markets.Count == 0 || code.Length == 0) return null;
                var request = Request(H5QuoteBook.FunctionSnapshot);
                var codes = request.SetGroup(H5QuoteBook.TagCodes);
                foreach (var market in markets)
                {
                    var record = codes.AddRecord();
                    record.GetItem(H5QuoteBook.TagCode).SetString(code, 0);
                    record.GetItem(H5QuoteBook.TagMarket).SetString(market, 0);
                }
                return call(request)?.GetGroup(H5QuoteBook.TagCodes)?.GetRecord(0);
            });
            if (found == null) return null;
            var info = New<NativeStockInfo>();
            Copy(code, info->Code, 16);
            Copy(H5QuoteBook.Text(found, H5QuoteBook.TagName), info->Name, 32);
            Copy(H5QuoteBook.Text(found, H5QuoteBook.TagMarket), info->Market, 32);
            info->LastPrice = H5QuoteBook.Value(found, H5QuoteBook.TagPrice);
            info->PreClosePrice = H5QuoteBook.Value(found, H5QuoteBook.TagPreClose);
            return info;
        }

        /// <summary>The MIC of a market type by its low byte (1 Shanghai, 2 Shenzhen), else none.</summary>
        private static string Mic(int marketType) => (marketType & 0xFF) == 1 ? "XSHG" : (marketType & 0xFF) == 2 ? "XSHE" : "";

        /// <summary>The markets that the quote server lists under the market type's MIC; null with no answer.</summary>
        private static List<string> Markets(Func<CH5IHsCommMessage, CH5IHsCommMessage> call, int marketType)
        {
            var request = Request(H5QuoteBook.FunctionMarkets);
            request.SetGroup(H5QuoteBook.TagMarketList).AddRecord().GetItem(H5QuoteBook.TagMic).SetString(Mic(marketType), 0);
            var types = call(request)?.GetGroup(H5QuoteBook.TagMarketList)?.GetRecord(0)?.GetGroup(H5QuoteBook.TagMarketTypes);
            if (types == null) return null;
            return Enumerable.Range(0, types.GetRecordCount()).Select(i => H5QuoteBook.Text(types.GetRecord(i), H5QuoteBook.TagMarketName)).ToList();
        }

        private static CH5IHsCommMessage Request(int function)
        {
            var request = new CH5IHsCommMessage();
            request.SetFunction((uint)function);
            request.SetPacketType(CH5IHsCommMessage.PacketRequest);
            return request;
        }

        private static void Copy(string text, char* to, int size)
        {
            for (int i = 0; i < size; i++) to[i] = i < text.Length && i < size - 1 ? text[i] : '\0';
        }

        /// <summary>
        /// Connects to the first connection's current address, logs the module in, and runs the job with a call that
        /// sends a request and gives its answer (null for an error answer); null when no server answers.
        /// </summary>
        private static T Ask<T>(int timeout, Func<Func<CH5IHsCommMessage, CH5IHsCommMessage>, T> job) where T : class
        {
            string address;
            lock (sync)
            {
                if (connections.Count == 0) return null;
                var first = connections.First();
                address = first.Value[currentAddress[first.Key]];
            }
            int colon = address.LastIndexOf(':'), sequence = 0;
            try
            {
                using (var tcp = new TcpClient())
                {
                    if (!tcp.ConnectAsync(address.Substring(0, colon), int.Parse(address.Substring(colon + 1))).Wait(timeout)) return null;
                    tcp.ReceiveTimeout = timeout;
                    var stream = tcp.GetStream();
                    CH5IHsCommMessage Call(H5FrameKind kind, CH5IHsCommMessage request)
                    {
                        H5Frame.Write(stream, kind, ++sequence, request);
                        var answer = H5Frame.Read(stream)?.Message;
                        return answer == null || answer.GetItem(CH5IHsCommMessage.TagErrorNo).GetInt32(0) != 0 ? null : answer;
                    }
                    var login = new CH5IHsCommMessage();
                    login.GetItem(H5Frame.TagAppKey).SetString("h5api", 0);
                    if (Call(H5FrameKind.SdkLogin, login) == null) return null;
                    return job(request => Call(H5FrameKind.Message, request));
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is AggregateException)
            {
                return null;
            }
        }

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
