/*
 * Turns a raw byte message into a SchemeEntrustReturn by unpacking it with the T2 unpacker from
 * UcfContext and reading each field from the result set by numeric key, usually with a default.
 * The unpacker is released before returning, and null is returned when the result set is empty.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {

        /// <summary>
        /// 委托回报
        /// </summary>
        /// <param name="data"></param>
        public SchemeEntrustReturn OnSchemeEntrustReturn(byte[] data)
        {
            // Stays null when the result set is empty, so callers get null for an empty message.
            SchemeEntrustReturn entrustReturn = null;
            var unpacker = UcfContext.T2.GetT2UnPacker(data);
            // The same unpacker object is read through the result-set interface, while the release
            // below uses the original reference.
            var info = (IT2ResultSet)unpacker;
            if (!info.IsEmpty)
            {
                // EntrustTime falls back to a second key when the first reads 0; for example, 0
                // and then 93015 gives 93015. StockType defaults to the A-share constant.
                entrustReturn = new SchemeEntrustReturn()
                {
                    SchemeNo = info.GetStr(151246288659, ""),
                    SchemeDetailNo = info.GetStr(151246438985, ""),
                    StrategyNo = info.GetInt(151246728961, 0),
                    InitDate = info.GetInt(151246296297, 0),
                    BatchNo = info.GetInt(151246103185, 0),
                    BranchNo = info.GetInt(151246548509, 0),
                    FundAccount = info.GetStr(151246160963),
                    ExchangeType = info.GetStr(151246133788, ""),
                    StockCode = info.GetStr(151246744961),
                    StockName = info.GetStr(151246844711, ""),
                    StockType = info.GetStr(151246812330, ApiDefines.PSTR_STOCK_TYPE_AG),
                    EntrustBS = info.GetChar(151246050649, '0'),
                    EntrustAmount = info.GetInt(151246078795, 0),
                    EntrustPrice = info.GetDouble(151246579866),
                    EntrustType = info.GetChar(151246166743, '0'),
                    EntrustProp = info.GetStr(151246654154, ""),
                    EntrustStatus = info.GetChar(151246530182),
                    BusinessAmount = info.GetInt(151246260779, 0),
                    EntrustTime = info.GetInt(151246163929, 0) == 0
                        ? info.GetInt(151246015792, 0)
                        : info.GetInt(151246163929, 0),
                    ReportNo = info.GetInt(151246484272, 0),
                    OrderId = info.GetStr(151246765654, ""),
                    OrigOrderId = info.GetStr(151246960935, ""),
                    AccountCode = info.GetStr(151246234441, ""),
                    BusinessBalance = info.GetDouble(151246343611, 0.0),
                    BusinessPrice = info.GetDouble(151246802938, 0.0),
                    CancelInfo = info.GetStr(151246534617, "")
                };

                // Runs after the initializer so that ExchangeType is already set when the next
                // line reformats this value with it.
                entrustReturn.EntrustNo = ExtractEntrustNo(unpacker);
                entrustReturn.EntrustNo = FormatMessage(entrustReturn.EntrustNo,entrustReturn.ExchangeType);
            }

            // Runs for both empty and filled messages, so every read must happen above this line.
            UcfContext.T2.ReleaseT2UnPacker(unpacker);
            return entrustReturn;
        }
    }
}
