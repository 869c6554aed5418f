/*
 * Sends five account-related requests to a UFX back end through the T2 packer API and turns each
 * answer into a typed Reply list. Every method follows one pattern: it creates a Reply, builds a
 * UfxFunction over the shared t2DataHandler and SysNodeId with a function number, packs the
 * request in PackerHandler, reads rows in UnPackerHandler and routes failures to ExceptionHandler.
 * Packing always runs packSender, then the field declarations, then packRequestSender, then the
 * values, and that order has to be kept. After the awaited Call the reply is returned whether it
 * holds rows or an error.
 */
using System;
using TORREBEX.Communication;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class OptionPTradeApi : IOptionApi
    {
        /// <summary>
        /// Returns one OptionCoveredTransResponse per record the server sends back for function
        /// 362402; a failure is recorded on the reply rather than thrown.
        /// </summary>
        public async Task<Reply<OptionCoveredTransResponse>> OptionCoveredTransReq(OptionCoveredTransRequest request)
        {
            // The reply exists before the call so the unpacker and exception lambdas below can
            // both write into the same object.
            var reply = new Reply<OptionCoveredTransResponse>();
            var stockAccount = GetMalorneVexAccount(request.ExchangeType);

            // A new UfxFunction is built for each call and only t2DataHandler and SysNodeId are
            // shared between requests; the await means the method continues only once the exchange
            // has finished.
            await new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362402,
                PackerHandler = packer =>
                {
                    // packSender runs first, so whatever it packs comes before the fields this
                    // request declares; moving it below the AddField calls would change the
                    // packet's layout.
                    packSender(packer);

                    //新增字段设定
                    packer.AddField(17278, T2PackerFieldType.STR, 16000000, 4);		//期权账户
                    // Each AddField declares a field id, its type and the same two trailing
                    // arguments used throughout this class; declarations describe the layout only
                    // and carry no data.
                    packer.AddField(5508, T2PackerFieldType.DOUBLE, 16000000, 4);		//标的产品代码
                    packer.AddField(5540, T2PackerFieldType.STR, 16000000, 4);		//标的证券代码
                    packer.AddField(1690, T2PackerFieldType.DOUBLE, 16000000, 4);		//交易证券代码
                    packer.AddField(2732, T2PackerFieldType.INT, 16000000, 4);		//交易方向
                    packer.AddField(3628, T2PackerFieldType.STR, 16000000, 4);		//备兑操作类型
                    packer.AddField(1032, T2PackerFieldType.STR, 16000000, 4);		//资金帐户
                    packer.AddField(94, T2PackerFieldType.STR, 16000000, 4);			//密码
                    packer.AddField(142, T2PackerFieldType.STR, 16000000, 4);		//通讯密钥
                    packer.AddField(1002, T2PackerFieldType.STR, 16000000, 4);		//交易市场
                    packer.AddField(8686, T2PackerFieldType.STR, 16000000, 4);		//客户端标识
                    packer.AddField(8712, T2PackerFieldType.STR, 16000000, 4);		//客户端信息
                    packer.AddField(8418, T2PackerFieldType.STR, 16000000, 4);		//机器硬盘序列
                    packer.AddField(8440, T2PackerFieldType.STR, 16000000, 4);		//本地MAC

                    // packRequestSender is handed the request and runs between the declarations
                    // and the values, so anything it packs lands in that slot.
                    packRequestSender(packer, request);

                    // AddValue takes no field id, so values are tied to the declared fields only
                    // by their order; inserting or dropping one shifts every later value, for
                    // example FundAccount, Password and UserToken line up with fields 1032, 94 and
                    // 142 as the seventh to ninth entries.
                    packer.AddValue(request.BranchNo);			//分支机构
                    packer.AddValue(request.OpEntrustWay);		//委托方式
                    packer.AddValue(request.OpStation);			//站点地址
                    packer.AddValue(request.BranchNo);			//分支机构
                    packer.AddValue(request.AssetProp);			//资产属性
                    packer.AddValue(request.ClientId);			//客户代码
                    packer.AddValue(request.FundAccount);		//资金账户
                    packer.AddValue(request.Password);			//交易密码
                    packer.AddValue(request.UserToken);			//安全校验码
                    packer.AddValue(request.ExchangeType);		//交易市场
                    packer.AddValue(request.ClientGuid);		//客户端标识
                    packer.AddValue(request.ClientInfo);		//客户端信息
                    packer.AddValue(request.ClientIP);			//终端IP地址
                    packer.AddValue(request.ClientMAC);			//客户端网卡MAC地
                },
                UnPackerHandler = delegate (IT2UnPacker unpacker)
                {
                    // Reads records until IsEOF; with two records the loop runs twice and Result
                    // grows from 0 to 2 entries, while an answer with no records adds nothing.
                    while (!unpacker.IsEOF)
                    {
                        // Every field of this row is read by id without a fallback value, unlike
                        // the bank and stock account queries below.
                        reply.Result.Add(new OptionCoveredTransResponse
                        {
                            CertifyType = unpacker.GetStr(1350),//证件类型
                            IdNo = unpacker.GetStr(4210),//证件号码
                            Pid = unpacker.GetInt(2879),//进程编号
                            FundAccount = unpacker.GetStr(1032),//资金帐户
                            ExchangeType = unpacker.GetStr(1002),//交易市场
                            PositionStr = unpacker.GetStr(1865)//定位串
                        });

                        // Next must end every pass; without it IsEOF would not change and the same
                        // row would be added forever.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();

            // Reached after success and after a handled exception alike, so callers check the
            // reply's error state instead of catching.
            return reply;
        }

        /// <summary>
        /// Queries holder accounts with function 362817; each returned row becomes one
        /// StockAccountQryResponse holding market, account and ID number.
        /// </summary>
        public async Task<Reply<StockAccountQryResponse>> StockAccountQryReq(StockAccountQryRequest request)
        {
            var reply = new Reply<StockAccountQryResponse>();

            await new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362817,
                PackerHandler = packer =>
                {
                    packSender(packer);

                    //新增字段设定
                    packer.AddField(15346, T2PackerFieldType.INT, 16000000, 4);
                    // The same ids are declared with different types than in OptionCoveredTransReq
                    // (5508 and 2732 as CHAR, 1690 as INT), so each request's layout has to be
                    // edited on its own.
                    packer.AddField(5508, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(5540, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(1690, T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(2732, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(3628, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(1032, T2PackerFieldType.STR, 16000000, 4);		//资金帐户
                    packer.AddField(94, T2PackerFieldType.STR, 16000000, 4);			//密码
                    packer.AddField(142, T2PackerFieldType.STR, 16000000, 4);		//通讯密钥
                    packer.AddField(1002, T2PackerFieldType.STR, 16000000, 4);		//交易市场
                    packer.AddField(8686, T2PackerFieldType.STR, 16000000, 4);		//客户端标识
                    packer.AddField(8712, T2PackerFieldType.STR, 16000000, 4);		//客户端信息
                    packer.AddField(8418, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(8440, T2PackerFieldType.STR, 16000000, 4);		//本地MAC

                    // As above, packRequestSender runs after the declarations and before the
                    // values.
                    packRequestSender(packer, request);

                    // Fourteen values follow for the fourteen declared fields, matched by position
                    // only.
                    packer.AddValue(request.BranchNo);			//分支机构
                    packer.AddValue(request.OpEntrustWay);		//委托方式
                    packer.AddValue(request.OpStation);			//站点地址
                    packer.AddValue(request.BranchNo);			//分支机构
                    packer.AddValue(request.AssetProp);			//资产属性
                    packer.AddValue(request.ClientId);			//客户代码
                    packer.AddValue(request.FundAccount);		//资金账户
                    packer.AddValue(request.Password);			//交易密码
                    packer.AddValue(request.UserToken);			//安全校验码
                    packer.AddValue(request.ExchangeType);		//交易市场
                    packer.AddValue(request.ClientGuid);		//客户端标识
                    packer.AddValue(request.ClientInfo);		//客户端信息
                    packer.AddValue(request.ClientIP);			//终端IP地址
                    packer.AddValue(request.ClientMAC);			//客户端网卡MAC地
                },
                UnPackerHandler = delegate (IT2UnPacker unpacker)
                {
                    // Same EOF-driven loop: one response per record, nothing added for an empty
                    // answer.
                    while (!unpacker.IsEOF)
                    {
                        // IdNo reads field 11850 with an empty-string fallback, so a row without
                        // it still yields an empty string, while market and account use no
                        // fallback.
                        reply.Result.Add(new StockAccountQryResponse
                        {
                            ExchangeType = unpacker.GetStr(1002),//交易市场
                            StockAccount = unpacker.GetStr(4210),//股东账户
                            IdNo = unpacker.GetStr(11850,"")//证件号码
                        });
                        // Advancing here is what lets the loop reach EOF.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();

            // Returned whether the call succeeded or an error was set.
            return reply;
        }

        /// <summary>
        /// Lists fund accounts with function 362857, passing PositionStr and QueryRequestNum along
        /// with the credentials; each row gives a fund account and an asset property char.
        /// </summary>
        public async Task<Reply<AccountQryResponse>> AccountQryReq(AccountQryRequest request)
        {
            var reply = new Reply<AccountQryResponse>();

            await new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362857,
                PackerHandler = packer =>
                {
                    packSender(packer);

                    //新增字段设定
                    packer.AddField(5508, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(5540, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(1690, T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(2732, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(3628, T2PackerFieldType.STR, 16000000, 4);
                    // 142 is declared before 1032 and 94 here, so the values below send UserToken
                    // before FundAccount and Password to keep the same sixth to eighth positions.
                    packer.AddField(142, T2PackerFieldType.STR, 16000000, 4);		//通讯密钥
                    packer.AddField(1032, T2PackerFieldType.STR, 16000000, 4);		//资金帐户
                    packer.AddField(94, T2PackerFieldType.STR, 16000000, 4);			//密码
                    packer.AddField(3536, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(6116, T2PackerFieldType.INT, 16000000, 4);		//查询请求数
                    packer.AddField(8686, T2PackerFieldType.STR, 16000000, 4);		//客户端标识
                    packer.AddField(8712, T2PackerFieldType.STR, 16000000, 4);		//客户端信息
                    packer.AddField(8418, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(8440, T2PackerFieldType.STR, 16000000, 4);		//本地MAC

                    packRequestSender(packer, request);

                    // Only five values precede UserToken, matching the five fields declared before
                    // 142; BranchNo appears once here, in third place.
                    packer.AddValue(request.OpEntrustWay);		//委托方式
                    packer.AddValue(request.OpStation);			//站点地址
                    packer.AddValue(request.BranchNo);			//分支机构
                    packer.AddValue(request.AssetProp);			//资产属性
                    packer.AddValue(request.ClientId);			//客户代码
                    packer.AddValue(request.UserToken);			//安全校验码
                    packer.AddValue(request.FundAccount);		//资金账户
                    packer.AddValue(request.Password);			//交易密码
                    // PositionStr and QueryRequestNum fill the ninth and tenth slots, which are
                    // fields 3536 and 6116.
                    packer.AddValue(request.PositionStr);		//定位串
                    packer.AddValue(request.QueryRequestNum);	//请求数量
                    packer.AddValue(request.ClientGuid);		//客户端标识
                    packer.AddValue(request.ClientInfo);		//客户端信息
                    packer.AddValue(request.ClientIP);			//终端IP地址
                    packer.AddValue(request.ClientMAC);			//客户端网卡MAC地
                },
                UnPackerHandler = delegate (IT2UnPacker unpacker)
                {
                    var results = reply.Result;

                    while (!unpacker.IsEOF)
                    {
                        // AssetProp is read with GetChar from field 2732, the id this request
                        // declared as CHAR when packing.
                        var item = new AccountQryResponse
                        {
                            FundAccount = unpacker.GetStr(1032),//资金帐户
                            AssetProp = unpacker.GetChar(2732)//资产属性
                        };

                        results.Add(item);
                        // Moves to the next record before the EOF check.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();

            // The same reply is returned on success or after ExceptionHandler set its error.
            return reply;
        }

        /// <summary>
        /// Looks up bank details with function 362901; every response field has an empty-string
        /// fallback, so a row missing one still yields a complete BankInfoQryResponse.
        /// </summary>
        public async Task<Reply<BankInfoQryResponse>> BankInfoQryReq(BankInfoQryRequest request)
        {
            var reply = new Reply<BankInfoQryResponse>();

            await new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362901,
                PackerHandler = packer =>
                {
                    packSender(packer);

                    //新增字段设定
                    packer.AddField(1690, T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(5508, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(5540, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(3628, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(1032, T2PackerFieldType.STR, 16000000, 4);		//资金帐户
                    packer.AddField(94, T2PackerFieldType.STR, 16000000, 4);			//密码
                    packer.AddField(142, T2PackerFieldType.STR, 16000000, 4);		//通讯密钥
                    // 2732 is the eighth declaration, so AssetProp must stay eighth among the
                    // values below, right after UserToken.
                    packer.AddField(2732, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(8686, T2PackerFieldType.STR, 16000000, 4);		//客户端标识
                    packer.AddField(8712, T2PackerFieldType.STR, 16000000, 4);		//客户端信息
                    packer.AddField(8418, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(8440, T2PackerFieldType.STR, 16000000, 4);		//本地MAC

                    packRequestSender(packer, request);

                    // Twelve values for twelve declared fields; FundAccount, Password and
                    // UserToken take positions five to seven, matching 1032, 94 and 142.
                    packer.AddValue(request.BranchNo);			//分支机构
                    packer.AddValue(request.OpEntrustWay);		//委托方式
                    packer.AddValue(request.OpStation);			//站点地址
                    packer.AddValue(request.ClientId);			//客户代码
                    packer.AddValue(request.FundAccount);		//资金账户
                    packer.AddValue(request.Password);			//交易密码
                    packer.AddValue(request.UserToken);			//安全校验码
                    packer.AddValue(request.AssetProp);			//资产属性
                    packer.AddValue(request.ClientGuid);		//客户端标识
                    packer.AddValue(request.ClientInfo);		//客户端信息
                    packer.AddValue(request.ClientIP);			//终端IP地址
                    packer.AddValue(request.ClientMAC);			//客户端网卡MAC地
                },
                UnPackerHandler = delegate (IT2UnPacker unpacker)
                {
                    // Rows are added through this local reference to reply.Result.
                    var results = reply.Result;

                    while (!unpacker.IsEOF)
                    {
                        var item = new BankInfoQryResponse
                        {
                            BankName = unpacker.GetStr(7728, ""),   //银行名称
                            MoneyType = unpacker.GetStr(3650, ""),  //币种
                            BankNo = unpacker.GetStr(7750, ""),     //银行账户
                        };

                        // Each row is kept in the order the server returned it.
                        results.Add(item);
                        // Next advances the unpacker so the loop ends at EOF.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();

            // Errors, if any, travel on the reply rather than as an exception.
            return reply;
        }

        /// <summary>
        /// Sends function 362818 with the application number and reads rows shaped like
        /// AccountQryReq's, a fund account and an asset property char.
        /// </summary>
        public async Task<Reply<SerialNoQryResponse>> SerialNoQryReq(SerialNoQryRequest request)
        {
            var reply = new Reply<SerialNoQryResponse>();

            await new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362818,
                PackerHandler = packer =>
                {
                    packSender(packer);

                    //新增字段设定
                    packer.AddField(17278, T2PackerFieldType.STR, 16000000, 4);		//期权账户
                    // Eight fields are declared here, with the same ids and types as in
                    // OptionCoveredTransReq up to 1002.
                    packer.AddField(5508, T2PackerFieldType.DOUBLE, 16000000, 4);		//标的产品代码
                    packer.AddField(5540, T2PackerFieldType.STR, 16000000, 4);		//标的证券代码
                    packer.AddField(1690, T2PackerFieldType.DOUBLE, 16000000, 4);		//交易证券代码
                    packer.AddField(2732, T2PackerFieldType.INT, 16000000, 4);		//交易方向
                    packer.AddField(3628, T2PackerFieldType.STR, 16000000, 4);		//备兑操作类型
                    packer.AddField(1032, T2PackerFieldType.STR, 16000000, 4);		//资金帐户
                    packer.AddField(1002, T2PackerFieldType.STR, 16000000, 4);		//交易市场

                    // packRequestSender again sits between declarations and values.
                    packRequestSender(packer, request);

                    // Only three values follow, and no client identity values such as guid, info,
                    // IP or MAC are packed for this request.
                    packer.AddValue(request.UserToken);		//安全校验码
                    packer.AddValue(request.ApplyNo);		//申报编号
                    packer.AddValue(request.BranchNo);		//分支机构
                },
                UnPackerHandler = delegate (IT2UnPacker unpacker)
                {
                    // Reads every returned record, leaving Result empty when none come back.
                    while (!unpacker.IsEOF)
                    {
                        // Maps fields 1032 and 2732 the same way AccountQryReq does, with no
                        // fallback values.
                        reply.Result.Add(new SerialNoQryResponse
                        {
                            FundAccount = unpacker.GetStr(1032),//资金帐户
                            AssetProp = unpacker.GetChar(2732)//资产属性
                        });
                        // Advances to the next record; without it the loop would not end.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();

            // Returned after success or after the exception handler stored its message.
            return reply;
        }
    }
}
