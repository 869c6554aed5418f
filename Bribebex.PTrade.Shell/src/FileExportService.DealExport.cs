/*
 * Turns entrust and order push messages into positional rows of _table01, and writes the first row
 * of _table02 through _writer02 as one CSV line. Biz_NotifyMesageReturned tests the message's
 * runtime type. Depending on the branch, it may drop the message by exportType, status and
 * IsByEntrustResponse, and it may rewrite a Pass or NotPass status to RtnIng on the message or its
 * entrust info. For securities and margin entrusts it also runs CheckPriceAndAmount and puts
 * failures into _messageQueue2 instead of the table. Biz_NotifyToClearUpDataReturned first hands
 * its notice to ExceptRevoke, then quotes each field of row 0, clears _table02, and writes and
 * flushes the line. Both rely on state shared with the rest of the class: exportType, the two
 * tables, the queue, the writer and the stream.
 */
using CsvHelper;
using CsvHelper.Configuration;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Data.OleDb;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        /// <summary>
        /// NoInlining stops the JIT from folding this handler into its caller, so it keeps its own
        /// stack frame. The type tests below are checked in order and only the first match runs. A
        /// message of none of these types adds nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Biz_NotifyMesageReturned(MessageBase newItem)
        {
            #region 成交推送
            // Each message type below gets its own filter and builds one positional row. Every row
            // array must follow the column order of _table01, because DataRowCollection.Add maps
            // values by index and not by name.
            if (newItem is SecuEntrustUpdateMessage)
            {
                var q = newItem as SecuEntrustUpdateMessage;
                // Most row values come from EntrustInfo, but the status, reference, withdrawn and
                // business amounts and the asset property are read from the message q. So the
                // status exported is the one the filter below may rewrite.
                var entrust = q.EntrustInfo;

                //报撤的方式会两次收到变更推送，一次是合规修改状态，一次是订单变动推送。滤掉合规的不要
                if (!string.IsNullOrEmpty(q.EntrustReference) && q.EntrustReference.StartsWith(OrderGroupSource.OmsRecordIdPrefix))
                {
                    // A reference with the OMS record prefix ends handling here, before any mode
                    // filter, price check or queueing.
                    return;
                }

                // The filter keys on exportType first and status second. Example: Today with
                // PartSuccWithRevock returns. RealTime with Pass and IsByEntrustResponse true
                // passes and becomes RtnIng, while RealTime with Pass and the flag false returns.
                // RealTime with Revoked and the flag false returns, and RealTimeAll with Revoked
                // passes whatever the flag.
                if (exportType == FileExportEnum.Today || exportType == FileExportEnum.HistoricalDayData)
                {
                    // In the daily modes only PartSuccWithRevock is dropped; every other status,
                    // including Pass and NotPass, is exported as received.
                    if (q.EntrustStatus == (char)EntrustStatus.PartSuccWithRevock)
                    {
                        return;
                    }
                }
                else if (q.EntrustStatus != (char)EntrustStatus.Revoked)
                {
                    // Outside the daily modes, a status other than Revoked is kept only when the
                    // push came from an entrust response.
                    if (!q.IsByEntrustResponse)
                    {
                        return;
                    }
                    // The rewrite changes the message object itself and happens before the price
                    // check. A message queued in _messageQueue2 below therefore already carries
                    // RtnIng instead of Pass or NotPass.
                    if (new char[] { (char)EntrustStatus.Pass,(char)EntrustStatus.NotPass }.Contains(q.EntrustStatus))
                    {
                        q.EntrustStatus = (char)EntrustStatus.RtnIng;
                    }
                }
                else if (exportType == FileExportEnum.RealTime && !q.IsByEntrustResponse)
                {
                    // A Revoked push needs an entrust response only in RealTime mode; in
                    // RealTimeAll it falls through to the price check without that test.
                    return;
                }
                // ExportChecked lets a message that already went through the price check skip it.
                // A message that fails is logged, queued in _messageQueue2 and not
                // exported in this call.
                if (!q.ExportChecked && !CheckPriceAndAmount(entrust.EntrustProp, entrust.ExchangeType, entrust.EntrustPrice, entrust.EntrustAmount))
                {
                    // The log line carries account, entrust number, property, market, price and
                    // amount so the rejected entrust can be traced. The marker 1 in the text tells
                    // this branch apart from the margin branch, which logs 3.
                    LogHelper.LogInfo($"委托价格数值不合法 1,账户：{entrust.FundAccount}，合同序号:{entrust.EntrustNo}，委托方式:{entrust.EntrustProp}，交易市场:{entrust.ExchangeType}，委托价格:{entrust.EntrustPrice}，委托数量:{entrust.EntrustAmount}", "FileExportService");
                    // newItem is queued as is, with any status rewrite already applied; nothing
                    // here sets ExportChecked.
                    this._messageQueue2.Add(newItem);
                    return;
                }
                else
                {
                    // The first column falls back to QuoteNo when the reference is null, empty or
                    // the text "0"; otherwise the reference itself is written. The cancel text
                    // comes from GetCancelInfo only for Revoked status. The change time is the
                    // local clock when the row is built, not a time taken from the message.
                    var d = new object[] { string.IsNullOrEmpty(q.EntrustReference) || q.EntrustReference == "0" ? entrust.QuoteNo : q.EntrustReference, //委托编号
                        entrust.FundAccount,            //客户代码 资金账号 
                           entrust.EntrustNo,          //合同序号 委托合同序号
                            entrust.InitDate,           //委托日期
                            entrust.EntrustTime,        //委托时间
                            q.EntrustStatus,
                            SystemDictionaryHelper.GetDictionaryItemName<char>(1203, q.EntrustStatus),//委托状态  
                            entrust.EntrustProp,
                            SystemDictionaryHelper.GetDictionaryItemName<string>(1200, entrust.EntrustProp), //委托方式 
                            entrust.EntrustType,  //委托类型 
                           SystemDictionaryHelper.GetDictionaryItemName<char>(1202,entrust.EntrustType),  //委托类型名称
                            entrust.EntrustPrice,//委托价格
                            entrust.EntrustAmount,//委托数量  
                            entrust.ExchangeType, //交易市场 
                           SystemDictionaryHelper.GetDictionaryItemName<string>(1301, entrust.ExchangeType),  //交易市场名称 
                         entrust.EntrustBS,        //买卖操作 
                          SystemDictionaryHelper.GetDictionaryItemName<char>(1204, entrust.EntrustBS),//买卖操作名称
                           string.Empty,              //开平标志  
                           string.Empty,            //开平标志  名称
                         entrust.StockCode,            //证券代码 
                           q.WithdrawAmount,           //申报成功委托数量 
                           q.BusinessAmount, //成交数量
                          DateTime.Now.ToString("HH:mm:ss"),            //变更时间  
                          string.Empty,              //交易代码 
                       string.Empty,              //交易代码名称 
                          string.Empty,            //指令ID    
                        string.Empty,          //条件类型  
                       0,            //止损价   
                        q.AssetProp,    //资产属性 
                         string.Empty,   //可用冻结金额   
                         //撤单描述
                         q.EntrustStatus==(char)EntrustStatus.Revoked? GetCancelInfo(entrust.CancelInfo):"",
                         "",            //发送次数 
                         entrust.AccountCode,          //账户类型 
                          q.HashValue,          //哈希值 
                          entrust.CreateTime,     //委托发送时间
                          "",     //实际下单证券账号 
                          "", //下单证券账户所属交易单元
                          "",      //比价结果信息
                          "",            //撮合成交数量
                          "",            //TTS订单类型
                          ""          //TTS订单内容
                      };
                    // Rows.Add throws if the array holds more values than _table01 has columns, or
                    // if a value cannot be converted to its column's type.
                    _table01.Rows.Add(d);

                }
            }
            else if (newItem is FutuEntrustUpdateMessage)
            {
                // No export-mode or status filter is applied to futures updates, so every futures
                // push becomes a row. The account and date come from the futures user, not from the entrust.
                var q = newItem as FutuEntrustUpdateMessage;
                // Dictionary lookups here pass the category as a string together with
                // isJunshengFutures. The two entrust property columns come from _futuPropMap,
                // which combines property, time condition, volume condition, FexMinVolume and
                // market.
                var entrust = q.EntrustInfo;
                // HedgeType and FexMinVolume sit in the 27th and 28th positions, which the other
                // branches fill with 条件类型 and 止损价. The first column is an empty string, and the
                // 申报成功委托数量 column is 0.
                var d = new object[]{
                        "", //委托编号
                        _futuUser.FundAccount,            //客户代码 资金账号 
                      entrust.EntrustNo,          //合同序号
                        _futuUser.InitDate,           //委托日期
                        entrust.EntrustTime,        //委托时间
                        entrust.EntrustStatus,      //委托状态    
                      SystemDictionaryHelper.GetDictionaryItemName<char>("37027", entrust.EntrustStatus, isJunshengFutures),
                      _futuPropMap.TransEntrustProp(entrust.EntrustProp, entrust.TimeCondition,entrust.VolumeCondition,entrust.FexMinVolume,entrust.ExchangeType), //新增委托方式-组合  
                      _futuPropMap.GetEntrustName(entrust.EntrustProp, entrust.TimeCondition,entrust.VolumeCondition,entrust.FexMinVolume, entrust.ExchangeType),  //委托方式 
                        string.Empty,  //委托类型 
                        string.Empty,  //委托类型名称
                        entrust.EntrustPrice,//委托价格
                        entrust.EntrustAmount,//委托数量  
                        entrust.ExchangeType, //交易市场 
                      SystemDictionaryHelper.GetDictionaryItemName< string>("37028", entrust.ExchangeType, isJunshengFutures),  //交易市场名称 
                      entrust.EntrustBS,        //买卖操作
                      SystemDictionaryHelper.GetDictionaryItemName<char>("37029", entrust.EntrustBS, isJunshengFutures),//买卖操作名称 
                      entrust.FuturesDirection,              //开平标志 
                      SystemDictionaryHelper.GetDictionaryItemName< char>("37030", entrust.FuturesDirection, isJunshengFutures),        //开平标志  名称
                        entrust.ContractCode,            //证券代码
                        0,           //申报成功委托数量 
                        entrust.BusinessAmount, //成交数量
                        DateTime.Now.ToString("HH:mm:ss"),            //变更时间  
                      string.Empty,             //交易代码 
                         string.Empty,              //交易代码名称 
                        string.Empty,           //指令ID    
                        entrust.HedgeType,        //交易属性
                        entrust.FexMinVolume,     //组合腿数
                       q.AssetProp,    //资产属性
                        string.Empty,   //可用冻结金额   
                        string.Empty,//撤销描述 
                        "",         //发送次数 
                       "",          //账户类型
                       "",             //哈希值 
                       "",     //委托发送时间
                       "",     //实际下单证券账号 
                       "", //下单证券账户所属交易单元
                       "",      //比价结果信息
                       "",            //撮合成交数量
                       "",            //TTS订单类型
                        ""          //TTS订单内容
                      };
                _table01.Rows.Add(d);
            }
            else if (newItem is OptionEntrustUpdateMessage)
            {
                var q = newItem as OptionEntrustUpdateMessage;
                var entrust = q.EntrustInfo;
                // Entrusts whose EntrustProp equals PendingForAllotment are dropped before any
                // mode filtering.
                if (entrust.EntrustProp == OptionEntrustType.PendingForAllotment)
                {
                    return;
                }
                // This is the same mode and status filter as the securities branch, including the
                // in-place rewrite to RtnIng. Options then go straight to the row with no price
                // and amount check.
                if (exportType == FileExportEnum.Today || exportType == FileExportEnum.HistoricalDayData)
                {
                    if (q.EntrustStatus == (char)EntrustStatus.PartSuccWithRevock)
                    {
                        return;
                    }
                }
                else if (q.EntrustStatus != (char)EntrustStatus.Revoked)
                {
                    if (!q.IsByEntrustResponse)
                    {
                        return;
                    }
                    if (new char[] { (char)EntrustStatus.Pass,(char)EntrustStatus.NotPass }.Contains(q.EntrustStatus))
                    {
                        q.EntrustStatus = (char)EntrustStatus.RtnIng;
                    }
                }
                else if (exportType == FileExportEnum.RealTime && !q.IsByEntrustResponse)
                {
                    return;
                }
                // The price goes through Math.Round to four decimals with the default half-to-even
                // rule; for decimal input, 1.23455 becomes 1.2346 and 1.23445 becomes 1.2344. 证券代码
                // falls back to StockCode when OptionCode is null, empty or equals
                // PendingForAllotment. EntrustOC with dictionary 36003 fills the 开平标志 pair, and
                // CoveredFlag with 36004 fills the 交易代码 pair.
                var d = new object[]{
                        entrust.QuoteNo,            //委托编号
                         entrust.FundAccount,            //客户代码 资金账号 
                          entrust.EntrustNo,          //合同序号 委托合同序号
                           entrust.InitDate,           //委托日期
                           entrust.EntrustTime,        //委托时间
                           q.EntrustStatus,      //委托状态    
                           SystemDictionaryHelper.GetDictionaryItemName<char>(1203, q.EntrustStatus),
                         entrust.EntrustProp,  //委托方式 
                        SystemDictionaryHelper.GetDictionaryItemName<string>(1200, entrust.EntrustProp), 
                         entrust.EntrustType,  //委托类型 
                         SystemDictionaryHelper.GetDictionaryItemName<char>(1202, entrust.EntrustType),  //委托类型名称
                          Math.Round(entrust.EntrustPrice,4),//委托价格
                         entrust.EntrustAmount,//委托数量  
                         entrust.ExchangeType, //交易市场 
                          SystemDictionaryHelper.GetDictionaryItemName<string>(1301, entrust.ExchangeType),  //交易市场名称 
                         entrust.EntrustBS,        //买卖操作 
                          SystemDictionaryHelper.GetDictionaryItemName<char>(1204, entrust.EntrustBS),//买卖操作名称 
                           entrust.EntrustOC,        //开平标志
                           SystemDictionaryHelper.GetDictionaryItemName<char>(36003, entrust.EntrustOC),  //开平标志  名称
                           entrust.OptionCode== OptionEntrustType.PendingForAllotment || string.IsNullOrEmpty(entrust.OptionCode) ?entrust.StockCode: entrust.OptionCode, //证券代码 
                           q.WithdrawAmount,           //申报成功委托数量 
                           q.BusinessAmount, //成交数量
                          DateTime.Now.ToString("HH:mm:ss"),            //变更时间  
                          entrust.CoveredFlag,             //交易代码 
                           SystemDictionaryHelper.GetDictionaryItemName<char>(36004, entrust.CoveredFlag),              //交易代码名称 
                          string.Empty,            //指令ID    
                        string.Empty,          //条件类型  
                        0,            //止损价   
                        q.AssetProp,     //资产属性 
                         string.Empty,          //可用冻结金额   
                         //撤单原因
                         q.EntrustStatus==(char)EntrustStatus.Revoked?GetCancelInfo(entrust.CancelInfo):"",
                         "",            //发送次数 
                          "",           //账户类型
                          entrust.HashValue,           //哈希值 
                          entrust.CreateTime,     //委托发送时间
                          "",     //实际下单证券账号 
                          "", //下单证券账户所属交易单元
                          "",      //比价结果信息
                          "",            //撮合成交数量
                          "",            //TTS订单类型
                          ""          //TTS订单内容
                      };
                _table01.Rows.Add(d);
            }
            else if (newItem is MarginEntrustUpdateMessage)
            {
                var q = newItem as MarginEntrustUpdateMessage;
                var entrust = q.EntrustInfo;


                // The margin branch repeats the securities filter unchanged, so the same mode,
                // status and IsByEntrustResponse cases decide whether a row is made.
                if (exportType == FileExportEnum.Today || exportType == FileExportEnum.HistoricalDayData)
                {
                    if (q.EntrustStatus == (char)EntrustStatus.PartSuccWithRevock)
                    {
                        return;
                    }
                }
                else if (q.EntrustStatus != (char)EntrustStatus.Revoked)
                {
                    if (!q.IsByEntrustResponse)
                    {
                        return;
                    }
                    if (new char[] { (char)EntrustStatus.Pass,(char)EntrustStatus.NotPass }.Contains(q.EntrustStatus))
                    {
                        q.EntrustStatus = (char)EntrustStatus.RtnIng;
                    }
                }
                else if (exportType == FileExportEnum.RealTime && !q.IsByEntrustResponse)
                {
                    return;
                }

                // A failure is logged with marker 3 and queued in _messageQueue2 exactly as in the
                // securities branch, and no row is added.
                if (!q.ExportChecked && !CheckPriceAndAmount(entrust.EntrustProp, entrust.ExchangeType, entrust.EntrustPrice, entrust.EntrustAmount))
                {
                    LogHelper.LogInfo($"委托价格数值不合法 3,账户：{entrust.FundAccount}，合同序号:{entrust.EntrustNo}，委托方式:{entrust.EntrustProp}，交易市场:{entrust.ExchangeType}，委托价格:{entrust.EntrustPrice}，委托数量:{entrust.EntrustAmount}", "FileExportService");
                    this._messageQueue2.Add(newItem);
                    return;
                }
                // The 可用冻结金额 column holds the char '1' when CashGroupProp is '2' and '0' for any
                // other value. The first column uses the same reference-or-QuoteNo rule as the
                // securities branch.
                var d = new object[]{ string.IsNullOrEmpty(q.EntrustReference)  || q.EntrustReference == "0"  ? entrust.QuoteNo : q.EntrustReference,  //委托编号
                    entrust.FundAccount,            //客户代码 资金账号 
                   entrust.EntrustNo,          //合同序号
                    entrust.InitDate,           //委托日期
                    entrust.EntrustTime,        //委托时间
                    q.EntrustStatus,//委托状态    
                    SystemDictionaryHelper.GetDictionaryItemName<char>(1203, q.EntrustStatus),
                    entrust.EntrustProp, //委托方式 
                    SystemDictionaryHelper.GetDictionaryItemName<string>(1200, entrust.EntrustProp),
                    entrust.EntrustType,  //委托类型 
                    SystemDictionaryHelper.GetDictionaryItemName<char>(1202, entrust.EntrustType),  //委托类型名称
                    entrust.EntrustPrice,//委托价格
                    entrust.EntrustAmount,//委托数量  
                    entrust.ExchangeType, //交易市场 
                    SystemDictionaryHelper.GetDictionaryItemName<string>(1301, entrust.ExchangeType),  //交易市场名称 
                    entrust.EntrustBS,        //买卖操作 
                    SystemDictionaryHelper.GetDictionaryItemName<char>(1204, entrust.EntrustBS),//买卖操作名称
                    string.Empty,              //开平标志  
                    string.Empty,              //开平标志  名称
                    entrust.StockCode,            //证券代码 
                    q.WithdrawAmount,           //撤单数量 
                    q.BusinessAmount, //成交数量
                    DateTime.Now.ToString("HH:mm:ss"),            //变更时间  
                    string.Empty,              //交易代码 
                    string.Empty,              //交易代码名称 
                    string.Empty,            //指令ID    
                    string.Empty,          //条件类型  
                    0,            //止损价   
                    q.AssetProp,     //资产属性 
                    entrust.CashGroupProp == '2' ? '1' : '0',            //可用冻结金额 
                    q.EntrustStatus==(char)EntrustStatus.Revoked? GetCancelInfo(entrust.CancelInfo):"", //撤销描述
                    "",            //发送次数 
                    entrust.AccountCode,          //账户类型
                    entrust.HashValue,          //哈希值 
                    entrust.CreateTime,     //委托发送时间
                    "",     //实际下单证券账号 
                    "", //下单证券账户所属交易单元
                    "",      //比价结果信息
                    "",            //撮合成交数量
                    "",            //TTS订单类型
                    ""          //TTS订单内容
                      };
                _table01.Rows.Add(d);
            }
            else if (newItem is EntrustReplyMessage)
            {
                var q = newItem as EntrustReplyMessage;
                // Entrust replies are never exported in the daily modes. In every other mode all
                // replies pass, with no IsByEntrustResponse or Revoked test.
                if (exportType == FileExportEnum.Today || exportType == FileExportEnum.HistoricalDayData)
                {
                    return;
                }

                // The rewrite changes the reply object itself, so other holders of this message
                // see RtnIng afterwards.
                if (new char[] { (char)EntrustStatus.Pass,(char)EntrustStatus.NotPass }.Contains(q.EntrustStatus))
                {
                    q.EntrustStatus = (char)EntrustStatus.RtnIng;
                }

                // When AssetProp is 'a', the property, market and direction names come from
                // dictionaries 100005, 100008 and 100004 instead of 1200, 1301 and 1204. The type
                // name always uses 1202. 委托类型 is EmptyStr when EntrustType is zero, while its name
                // lookup still runs on that zero. 成交数量 is always 0, and SettleWay,
                // OppoBondInvestorId, OppoTraderId and CbpconferID fill the 37th to 40th
                // positions.
                var d = new object[]{
                     q.QuoteNo,            //委托编号
                         q.FundAccount,            //客户代码 资金账号 
                          q.EntrustNo,          //合同序号 委托合同序号
                           q.InitDate,           //委托日期
                           q.EntrustTime,        //委托时间
                           q.EntrustStatus,      //委托状态    
                           SystemDictionaryHelper.GetDictionaryItemName<char>(1203, q.EntrustStatus),
                        q.EntrustProp,  //委托方式
                         q.AssetProp=='a'? SystemDictionaryHelper.GetDictionaryItemName<string>(100005, q.EntrustProp): SystemDictionaryHelper.GetDictionaryItemName<string>(1200, q.EntrustProp),
                         q.EntrustType==0?EmptyStr:q.EntrustType.ToString(),  //委托类型 
                         SystemDictionaryHelper.GetDictionaryItemName<char>(1202, q.EntrustType),  //委托类型名称
                          q.EntrustPrice,//委托价格
                         q.EntrustAmount,//委托数量  
                        GetAltExchangeType(q.StockCode, q.ExchangeType), //交易市场      
                          q.AssetProp == 'a' ? SystemDictionaryHelper.GetDictionaryItemName<string>(100008, q.ExchangeType) : SystemDictionaryHelper.GetDictionaryItemName<string>(1301, q.ExchangeType),  //交易市场名称 
                         q.EntrustBS,        //买卖操作 
                          q.AssetProp=='a'? SystemDictionaryHelper.GetDictionaryItemName<string>(100004, q.EntrustBS) : SystemDictionaryHelper.GetDictionaryItemName<string>(1204, q.EntrustBS),//买卖操作名称 
                           q.EntrustOC,        //开平标志
                           EmptyStr,  //开平标志  名称
                           GetPositionStockCode(q.StockCode, q.ExchangeType),            //证券代码 
                           q.WithdrawAmount,           //撤单数量 
                           0, //成交数量
                          DateTime.Now.ToString("HH:mm:ss"),            //变更时间  
                          string.Empty,              //交易代码 
                           string.Empty,              //交易代码名称 
                          string.Empty,            //指令ID    
                        string.Empty,          //条件类型  
                        0,            //止损价   
                        q.AssetProp,    //资产属性 
                         string.Empty,   //可用冻结金额   
                         EmptyStr, 
                         EmptyStr,     //发送次数
                         q.AccountCode,EmptyStr,
                         EmptyStr,EmptyStr,
                         q.SettleWay,
                         q.OppoBondInvestorId,
                         q.OppoTraderId,
                          q.CbpconferID,
                          EmptyStr
                      };
                _table01.Rows.Add(d);
            }
            else if (newItem is SwapEntrustUpdateMessage)
            {
                var q = newItem as SwapEntrustUpdateMessage;
                var order = q.EntrustInfo;
                // Swap updates have no export-mode filter, so this rewrite of Pass or NotPass to
                // RtnIng applies in every mode and every swap update becomes a row.
                if (new char[] { (char)EntrustStatus.Pass,(char)EntrustStatus.NotPass }.Contains(q.OrderStatus))
                {
                    q.OrderStatus = (char)EntrustStatus.RtnIng;
                }
                // Order fields are placed into the shared slots. ContractId and OrderId take the
                // account and entrust-number positions. OrderType, EmptyStr when zero, with
                // dictionary 100005 takes the property pair, and the type pair is left empty.
                // OrderSide is named through dictionary 100004. BatchNo fills the 36th position
                // and CompoFlag the 41st.
                var d = new object[]{order.QuoteNo,
                      order.ContractId,order.OrderId,
                      order.EntrustDate,
                      order.EntrustTime,
                     q.OrderStatus,
                    SystemDictionaryHelper.GetDictionaryItemName<char>(1203, q.OrderStatus),
                   order.OrderType ==0?EmptyStr:order.OrderType.ToString(),
                  SystemDictionaryHelper.GetDictionaryItemName<int>(100005,  order.OrderType),  //委托类型 
                  EmptyStr,EmptyStr,    //委托类型 
                   order.EntrustPrice,order.EntrustAmount,
                         GetAltExchangeType(order.SecurityCode, order.ExchangeType), //交易市场
                       SystemDictionaryHelper.GetDictionaryItemName<string>(100008,order.ExchangeType), 
                       order.OrderSide,
                       SystemDictionaryHelper.GetDictionaryItemName<int>(100004, order.OrderSide),//买卖操作 
                           order.EntrustOC,//开平标志
                      EmptyStr,GetPositionStockCode(order.SecurityCode, order.ExchangeType),order.WithdrawAmount,      order.BusinessAmount,
                      DateTime.Now.ToString("HH:mm:ss"),EmptyStr,EmptyStr,EmptyStr, EmptyStr,
                      0,q.AssetProp,EmptyStr, 
                  order.OrderStatus==(char)EntrustStatus.Revoked? GetCancelInfo(order.CancelInfo):"",
                    EmptyStr,  EmptyStr,   EmptyStr, EmptyStr,
                      order.BatchNo,EmptyStr,EmptyStr,EmptyStr,
                      EmptyStr,order.CompoFlag
                      };
                _table01.Rows.Add(d);
            }
            else if (newItem is AlgoBarEntrustReturnMessage)
            {
                var q = newItem as AlgoBarEntrustReturnMessage;
                var order = q.EntrustInfo;

                // The status is rewritten only in RealTime and RealTimeAll, and here the change is
                // made on EntrustInfo, not on the message. Algo returns are exported in every mode
                // without further filtering.
                if (exportType == FileExportEnum.RealTime || exportType == FileExportEnum.RealTimeAll)
                {
                    if (new char[] { (char)EntrustStatus.Pass,(char)EntrustStatus.NotPass }.Contains(order.EntrustStatus))
                    {
                        order.EntrustStatus = (char)EntrustStatus.RtnIng;
                    }
                }

                // The status name is looked up on the code returned by EntrustStatusForExport,
                // while the raw status goes in the column before it. SchemeCode fills the 32nd
                // position. This array has 40 values where the other branches pass 41, and
                // Rows.Add leaves any column past the supplied values at its default.
                var d = new object[]{
                      order.QuoteNo,
                          order.FundAccount,            //客户代码 资金账号 
                          order.EntrustNo,          //合同序号 委托合同序号
                           order.InitDate,           //委托日期
                           order.EntrustTime,        //委托时间
                           order.EntrustStatus,      //委托状态    
                           SystemDictionaryHelper.GetDictionaryItemName<char>(1203,EntrustStatusForExport(order.EntrustStatus)),
                        order.EntrustProp,  //委托方式 
                         SystemDictionaryHelper.GetDictionaryItemName<string>(1200, order.EntrustProp),
                         order.EntrustType,  //委托类型 
                         SystemDictionaryHelper.GetDictionaryItemName<char>(1202, order.EntrustType),  //委托类型名称
                         order.EntrustPrice,//委托价格
                         order.EntrustAmount,//委托数量  
                         order.ExchangeType, //交易市场
                          SystemDictionaryHelper.GetDictionaryItemName<string>(1301, order.ExchangeType),  //交易市场名称 
                         order.EntrustDirection,        //买卖操作 
                          SystemDictionaryHelper.GetDictionaryItemName<string>(1204, order.EntrustDirection),//买卖操作名称 
                           string.Empty,        //开平标志
                           string.Empty,  //开平标志  名称
                           order.StockCode,            //证券代码 
                           0,           //申报成功委托数量 
                           0, //成交数量
                          DateTime.Now.ToString("HH:mm:ss"),            //变更时间  
                          string.Empty,              //交易代码 
                           string.Empty,              //交易代码名称 
                          string.Empty,            //指令ID    
                          string.Empty,          //条件类型  
                          0,            //止损价   
                          order.AssetProp,    //资产属性 
                           string.Empty,   //可用冻结金额   
                           "",
                           order.SchemeCode,
                            "",          //账户类型
                       "",
                       "",             //哈希值 
                       "",     //委托发送时间
                       "",     //实际下单证券账号 
                       "", //下单证券账户所属交易单元
                       "",      //比价结果信息
                       ""            //撮合成交数量
                      };
                _table01.Rows.Add(d);
            }
            #endregion
        }

        /// <summary>
        /// Handles a clear-up notice by running ExceptRevoke with it and then emitting at most one
        /// CSV line from _table02.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Biz_NotifyToClearUpDataReturned(NotifyMessage reectified)
        {
            // UpdateValue runs first because the row count checked next is read from
            // _table02 after that call.
            ExceptRevoke(reectified);
            // An empty _table02 ends the call with nothing written or flushed.
            if (_table02.Rows.Count == 0)
            {
                return;
            }
            StringBuilder str = new StringBuilder("");
            // Only row 0 is serialized, column by column in table order. DBNull cells turn into
            // empty text through ToString.
            for (int i = 0; i < _table02.Columns.Count; i++)
            {
                string tempStr = _table02.Rows[0][i].ToString();
                // Quotes are doubled before the check. A field holding ab"c becomes ab""c and
                // then, since it contains a quote, is wrapped as "ab""c"; a field like 12.5 stays
                // bare.
                tempStr = tempStr.Replace("\"", "\"\"");
                // A field is wrapped only for a comma, quote, carriage return or line feed.
                // Leading or trailing spaces alone do not cause quoting.
                if (tempStr.Contains(",") || tempStr.Contains("\"") || tempStr.Contains("\r") ||
                    tempStr.Contains("\n"))
                {
                    tempStr = string.Format("\"{0}\"", tempStr);
                }
                str.Append(tempStr);
                // The separator goes only between fields, so the line has no trailing comma.
                if (i < _table02.Columns.Count - 1)
                {
                    str.Append(",");
                }
            }
            // Clear removes every row, including any past row 0 that were never written, so each
            // call emits at most one line.
            _table02.Rows.Clear();
            // The table is cleared before the write, so if WriteLine fails the row is already gone
            // and is not retried by this method.
            _writer02?.WriteLine(str);
            // _fs is flushed after each line is written; with no file open (it was locked at
            // init) the row is dropped.
            _fileStream02?.Flush();
        }

    }
}
