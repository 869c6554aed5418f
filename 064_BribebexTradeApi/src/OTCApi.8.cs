using System;
using Bribebex.WPF.Core;
using TORREBEX.Communication;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class OTCApi : IOTCApi, ITradeApi
    {
        /// <summary>
        /// 超级转账（核心柜员方式）
        /// </summary>
        public async Task<Reply<SecumEntrustResponse>> SecumSuperTransfer(SecumSuperTransferRequest request)
        {
            // The reply is built up front so that the unpacker and the exception handler can both
            // write into it. It is returned whether or not the call failed, and an error shows up
            // only as the message set on it.
            var reply = new Reply<SecumEntrustResponse>();
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362954,	// 基金超转公用请求
                PackerHandler = packer =>
                {
                    // Fields are declared by name, but values are matched to them purely by
                    // position. The AddValue calls below must stay in exactly this order and
                    // count. Inserting or moving one field without its value shifts every later
                    // value into the wrong field.
                    packer.AddField("operator_no", TORREBEX.Communication.T2PackerFieldType.Char, 16_000_000, 4);
                    packer.AddField("op_passwd", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);
                    packer.AddField("op_branch_no", TORREBEX.Communication.T2PackerFieldType.Integer, 16_000_000, 4);
                    packer.AddField("client_id", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);
                    packer.AddField("fund_account", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//资金账号
                    packer.AddField("password", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//密码
                    packer.AddField("userToken", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//userToken
                    packer.AddField("clientGuid", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//clientGuid
                    packer.AddField("clientInfo", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//clientInfo
                    packer.AddField("clientIP", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//客户端IP
                    packer.AddField("clientMAC", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//客户端MAC地址
                    packer.AddField("account_code", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//账户代码
                    packer.AddField("asset_no", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//资产编号
                    packer.AddField("prodta_no", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//TA描述
                    packer.AddField("prod_code", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//产品代码
                    packer.AddField("switch_prodta_no", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//转换TA编号
                    packer.AddField("switch_prod_code", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//出让产品代码
                    packer.AddField("entrust_amount", TORREBEX.Communication.T2PackerFieldType.Integer, 16_000_000, 4);//委托数量

                    // Each value here fills the field declared at the same position above, not the
                    // field with a similar name. This value goes into operator_no, the next into
                    // op_passwd, and so on.
                    packer.AddValue(request.OpEntrustWay);//操作它途
                    packer.AddValue(request.OpStation);	//操作地点
                    packer.AddValue(request.BranchNo);	//操作网点
                    packer.AddValue(request.ClientId);	//客户代码
                    packer.AddValue(request.FundAccount);//资金账号
                    packer.AddValue(request.Password);//密码
                    packer.AddValue(request.UserToken);//userToken
                    packer.AddValue(request.ClientGuid);//clientGuid
                    packer.AddValue(request.ClientInfo);//clientInfo
                    packer.AddValue(request.ClientIP);//clientIp
                    packer.AddValue(request.ClientMAC);//clientMac
                    packer.AddValue(request.AccountCode);//账户代码
                    packer.AddValue(request.AssetNo);//资产编号
                    packer.AddValue(request.ProdtaNo);//TA
                    packer.AddValue(request.ProdCode);//产品代码
                    packer.AddValue(request.SwitchProdtaNo);//转换TA
                    packer.AddValue(request.SwitchProdCode);//转换产品代码
                    packer.AddValue(request.EntrustAmount);//委托份额
                },
                UnPackerHandler = unpacker =>
                {
                    var rr = reply.Response;
                    // GetInt and GetStr are called here without a fallback value, unlike the
                    // template query. A missing column is therefore handled by the unpacker's own
                    // default rules, not by a value chosen here.
                    rr.InitDate = unpacker.GetInt("init_date");		// 初始日期
                    rr.SerialNo = unpacker.GetInt("serial_no");		// 委托序号
                    rr.AllotNo = unpacker.GetStr("allot_no");		// 配号 

                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }
            .Call();
            return reply;
        }

        /// <summary>
        /// This method uses the same request layout and reply fields as SecumSuperTransfer and
        /// differs only in the function number. Any field change made to one of them needs matching
        /// on the other, or the two modes will drift apart.
        /// </summary>
        public async Task<Reply<SecumEntrustResponse>> SecumFastSuperTransfer(SecumFastSuperTransferRequest request)
        {
            var reply = new Reply<SecumEntrustResponse>();
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362955,	// 基金快速超转公用请求
                PackerHandler = packer =>
                {
                    // The declaration order must match the AddValue sequence below, exactly as in
                    // SecumSuperTransfer.
                    packer.AddField("operator_no", TORREBEX.Communication.T2PackerFieldType.Char, 16_000_000, 4);
                    packer.AddField("op_passwd", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);
                    packer.AddField("op_branch_no", TORREBEX.Communication.T2PackerFieldType.Integer, 16_000_000, 4);
                    packer.AddField("client_id", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);
                    packer.AddField("fund_account", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//资金账号
                    packer.AddField("password", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//密码
                    packer.AddField("userToken", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//userToken
                    packer.AddField("clientGuid", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//clientGuid
                    packer.AddField("clientInfo", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//clientInfo
                    packer.AddField("clientIP", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//客户端IP
                    packer.AddField("clientMAC", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//客户端MAC地址
                    packer.AddField("account_code", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//账户代码
                    packer.AddField("asset_no", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//资产编号
                    packer.AddField("prodta_no", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//TA描述
                    packer.AddField("prod_code", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//产品代码
                    packer.AddField("switch_prodta_no", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//转换TA编号
                    packer.AddField("switch_prod_code", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//出让产品代码
                    packer.AddField("entrust_amount", TORREBEX.Communication.T2PackerFieldType.Integer, 16_000_000, 4);//委托数量



                    // These values are positional, like the fields above. The eighteenth value,
                    // EntrustAmount, fills entrust_amount, which is declared as an Integer.
                    packer.AddValue(request.OpEntrustWay);//操作它途
                    packer.AddValue(request.OpStation);	//操作地点
                    packer.AddValue(request.BranchNo);	//操作网点
                    packer.AddValue(request.ClientId);	//客户代码
                    packer.AddValue(request.FundAccount);//资金账号
                    packer.AddValue(request.Password);//密码
                    packer.AddValue(request.UserToken);//userToken
                    packer.AddValue(request.ClientGuid);//clientGuid
                    packer.AddValue(request.ClientInfo);//clientInfo
                    packer.AddValue(request.ClientIP);//clientIp
                    packer.AddValue(request.ClientMAC);//clientMac
                    packer.AddValue(request.AccountCode);//账户代码
                    packer.AddValue(request.AssetNo);//资产编号
                    packer.AddValue(request.ProdtaNo);//TA
                    packer.AddValue(request.ProdCode);//产品代码
                    packer.AddValue(request.SwitchProdtaNo);//转换TA
                    packer.AddValue(request.SwitchProdCode);//转换产品代码
                    packer.AddValue(request.EntrustAmount);//委托份额
                },
                UnPackerHandler = unpacker =>
                {
                    var rr = reply.Response;
                    rr.InitDate = unpacker.GetInt("init_date");		// 初始日期
                    rr.SerialNo = unpacker.GetInt("serial_no");		// 委托序号
                    rr.AllotNo = unpacker.GetStr("allot_no");		// 配号 

                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }
            .Call();
            return reply;
        }


        /// <summary>
        /// 电子合同类型查询
        /// </summary>
        public async Task<Reply<ExteilgTemplateQryResponse>> ExteilgTemplateQry(ExteilgTemplateQryRequest request)
        {
            // Only one reply row is read. If the back end returns several templates, only the
            // values of the current row are kept.
            var reply = new Reply<ExteilgTemplateQryResponse>();
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362956,	// 基金公用请求
                PackerHandler = packer =>
                {
                    packer.AddField("operator_no", TORREBEX.Communication.T2PackerFieldType.Char, 16_000_000, 4);
                    packer.AddField("op_passwd", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);
                    packer.AddField("op_branch_no", TORREBEX.Communication.T2PackerFieldType.Integer, 16_000_000, 4);
                    packer.AddField("client_id", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);
                    packer.AddField("fund_account", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//资金账号
                    packer.AddField("password", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//密码
                    packer.AddField("userToken", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//userToken
                    packer.AddField("clientGuid", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//clientGuid
                    packer.AddField("clientInfo", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//clientInfo
                    packer.AddField("clientIP", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//客户端IP
                    packer.AddField("clientMAC", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//客户端MAC地址
                    packer.AddField("account_code", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//账户代码
                    packer.AddField("asset_no", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//资产编号
                    packer.AddField("prodta_no", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//TA描述
                    packer.AddField("prod_code", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//产品代码
                    // agree_type is the only field added beyond the common header. Its value must
                    // stay last so it lines up with this declaration.
                    packer.AddField("agree_type", TORREBEX.Communication.T2PackerFieldType.Char, 16_000_000, 4);//协议类型


                    packer.AddValue(request.OpEntrustWay);//操作它途
                    packer.AddValue(request.OpStation);	//操作地点
                    packer.AddValue(request.BranchNo);	//操作网点
                    packer.AddValue(request.ClientId);	//客户代码
                    packer.AddValue(request.FundAccount);//资金账号
                    packer.AddValue(request.Password);//密码
                    packer.AddValue(request.UserToken);//userToken
                    packer.AddValue(request.ClientGuid);//clientGuid
                    packer.AddValue(request.ClientInfo);//clientInfo
                    packer.AddValue(request.ClientIP);//clientIp
                    packer.AddValue(request.ClientMAC);//clientMac
                    packer.AddValue(request.AccountCode);//账户代码
                    packer.AddValue(request.AssetNo);//资产编号
                    packer.AddValue(request.ProdtaNo);//TA
                    packer.AddValue(request.ProdCode);//产品代码
                    packer.AddValue(request.AgreeType);//协议类型
                },
                UnPackerHandler = unpacker =>
                {
                    var rr = reply.Response;
                    // An empty string is the fallback, so a missing column yields "" rather than
                    // null. Callers can test for an empty value instead of for null.
                    rr.AgreeModelNo = unpacker.GetStr("agree_model_no", "");		// 协议模板编号
                    rr.AcctExchType = unpacker.GetStr("acct_exch_type", "");		// 账户转换类型

                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }
            .Call();
            return reply;
        }

        /// <summary>
        /// 电子合同协议查询
        /// </summary>
        public async Task<Reply<ExteilgAgreementQryResponse>> ExteilgAgreementQry(ExteilgAgreementQryRequest request)
        {
            // Data is created here because the unpacker appends rows to it on every page. Without
            // it, the first Add would fail on a null collection.
            var reply = new Reply<ExteilgAgreementQryResponse>
            {
                Response = new ExteilgAgreementQryResponse { Data = new T2Collection<ExteilgAgreementQryData>() }
            };

            // positionStr is the paging cursor. It starts empty so the first request asks for the
            // first page. Each later request resends the position the server last returned.
            string positionStr = "";
            int count = 0;

            // The handlers are kept in locals so that the same instances can be passed both to the
            // first call and to every later page inside CallUntil.
            Action<IT2Packer> PackerHandler = null;
            Action<IT2UnPacker> UnPackerHandler = null;
            Action<Exception> ExceptionHandler = null;
            PackerHandler = packer =>
            {
                packer.AddField("operator_no", TORREBEX.Communication.T2PackerFieldType.Char, 16_000_000, 4);
                packer.AddField("op_passwd", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);
                packer.AddField("op_branch_no", TORREBEX.Communication.T2PackerFieldType.Integer, 16_000_000, 4);
                packer.AddField("client_id", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);
                packer.AddField("fund_account", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//资金账号
                packer.AddField("password", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//密码
                packer.AddField("userToken", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//userToken
                packer.AddField("clientGuid", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//clientGuid
                packer.AddField("clientInfo", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//clientInfo
                packer.AddField("clientIP", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//客户端IP
                packer.AddField("clientMAC", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//客户端MAC地址
                packer.AddField("account_code", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//账户代码
                packer.AddField("asset_no", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//资产编号
                packer.AddField("prodta_no", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//TA描述
                packer.AddField("prod_code", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//产品代码
                packer.AddField("agree_type", TORREBEX.Communication.T2PackerFieldType.Char, 16_000_000, 4);//协议类型
                packer.AddField("business_type", TORREBEX.Communication.T2PackerFieldType.Integer, 16_000_000, 4);//业务类型
                packer.AddField("batch_no", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//业务申请批次号
                packer.AddField("business_flag", TORREBEX.Communication.T2PackerFieldType.Integer, 16_000_000, 4);//业务标志
                // position_str must remain the last declared field, because positionStr is the
                // last value added.
                packer.AddField("position_str", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//定位串

                packer.AddValue(request.OpEntrustWay);//操作它途
                packer.AddValue(request.OpStation);	//操作地点
                packer.AddValue(request.BranchNo);	//操作网点
                packer.AddValue(request.ClientId);	//客户代码
                packer.AddValue(request.FundAccount);//资金账号
                packer.AddValue(request.Password);//密码
                packer.AddValue(request.UserToken);//userToken
                packer.AddValue(request.ClientGuid);//clientGuid
                packer.AddValue(request.ClientInfo);//clientInfo
                packer.AddValue(request.ClientIP);//clientIp
                packer.AddValue(request.ClientMAC);//clientMac
                packer.AddValue(request.AccountCode);//账户代码
                packer.AddValue(request.AssetNo);//资产编号
                packer.AddValue(request.ProdtaNo);//TA
                packer.AddValue(request.ProdCode);//产品代码
                packer.AddValue(request.AgreeType);//协议类型
                packer.AddValue(request.BusinessType);//业务类型
                packer.AddValue(request.BatchNo);//业务申请批次号
                packer.AddValue(request.BusinessFlag);//业务标志
                // This value is read from the captured variable each time the packer runs. When
                // CallUntil updates positionStr, the next page's request therefore carries the new
                // cursor automatically.
                packer.AddValue(positionStr);//定位串
            };

            UnPackerHandler = unpacker =>
            {

                var rr = reply.Response;
                // Flag is overwritten on every page, so after paging ends it holds the value from
                // the last page only.
                rr.Flag = unpacker.GetInt("flag");		// 标志

                // At most one row is read for each unpacker call. With an empty result set,
                // nothing is added for that page, and Data may stay empty.
                if (!unpacker.EOF())
                {
                    var s = new ExteilgAgreementQryData();
                    // Every column read uses an empty-string fallback, so missing columns never
                    // leave null strings in the row.
                    s.BusinessType = unpacker.GetStr("business_type2", "");		// 业务类别
                    s.AgreementsCount = unpacker.GetStr("agreements_count2", "");		// 指示合同复数
                    s.AgreementsNo = unpacker.GetStr("agreement_no2", "");		// 合同文本编号
                    s.AgreementsName = unpacker.GetStr("agreement_name2", "");		// 合同文本名称
                    s.Agreements_Count = unpacker.GetStr("agreements_count2", "");		// 合同文本总份数
                    s.Number = unpacker.GetStr("number2", "");		// 合同份数序号
                    s.ContractNo = unpacker.GetStr("content_no2", "");		// 合同内容编号

                    s.FileLength = unpacker.GetStr("file_length2", "");		// 合同文件长度
                    s.FileMd5 = unpacker.GetStr("file_md52", "");		// 合同文件MD5
                    s.PhotoStatus = unpacker.GetStr("photo_status2", "");		// 签署状态
                    s.WebBassUrl = unpacker.GetStr("web_bass_url2", "");		// 免密签署网址
                    s.WebSignUrl = unpacker.GetStr("web_sign_url2", "");		// 回调地址
                    s.WebTelphone = unpacker.GetStr("web_telphone2", "");		// 签署手机号
                    s.WebSerialNo = unpacker.GetStr("web_serial_no2", "");		// 签署流水号
                    s.WebValidDate = unpacker.GetStr("web_valid_date2", "");		// 有效日期
                    s.MedalNo = unpacker.GetStr("agreements_count2", "");		// 绘图策略编号
                    s.NoBassFlag = unpacker.GetStr("no_bass_flag2", "");		// 免密签署开关
                    s.SignFlag = unpacker.GetStr("sign_flag2", "");		// 签署标志
                    s.AgreementsExchType = unpacker.GetStr("agreements_exch_type2", "");		// 账户转换类型
                    // Rows accumulate across pages in the single Data collection. The final reply
                    // holds every row from every page in the order received.
                    rr.Data.Add(s);
                }
            };

            // Each page reuses this handler, so an error on a later page overwrites the message
            // with that page's error. Rows already added from earlier pages are kept.
            ExceptionHandler = ex =>
            {
                reply.SetError(ex.Message);
            };

            await new UfxFunction(this.SysNodeId)
            {

                FunctionNo = CALL_OTC_METHOD.ExteilgAgreementQry,	// 基金公用请求
                PackerHandler = PackerHandler,
                UnPackerHandler = UnPackerHandler,
                ExceptionHandler = ExceptionHandler
            }
            .CallUntil(d =>
            {
                // This check runs after each page. It decides from the page's position_str whether
                // to request another page.
                var rr = reply.Response;
                count += rr.Data.Count;

                // If position_str is missing, it reads as "" and ends the loop, just as an
                // explicit empty cursor would.
                var position = d.GetStr("position_str", "");
                // Paging stops on an empty cursor, and also when the server returns the same
                // cursor that was just sent. The second check stops an endless loop on a server
                // that keeps repeating its last position. For example, sending "A" and getting "A"
                // back ends the query.
                if (position == "" || position == positionStr)
                {
                    // true ends the loop. The null handlers mean no further request is built.
                    return (true, null, null, null);
                }
                else
                {
                    //还有数据，继续查
                    positionStr = position;
                    // false asks CallUntil for another round. The cursor has already been stored
                    // in positionStr, so the wrapped packer sends it on the next request.
                    return (false,
                        p =>
                        {
                            PackerHandler(p);
                        },
                        up =>
                        {
                            UnPackerHandler(up);
                        },
                        ExceptionHandler);

                }
            });

            // The reply is returned once paging stops or an error ends the calls. It carries every
            // row gathered so far and any error message.
            return reply;
        }
    }
}
