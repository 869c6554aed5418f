// Members of another version's DataApi (left out, see README): they call a trade API whose users
// had their own order and query methods (SecuUser.StockEntrust, OptionUser.OptionQryAsset,
// IFutuApi.QryEntrust, ApiType.FUTU_SGIT/LTS, ...). This version's bodies are in DataApi.Added.cs.
using SELLAFEN;
using TORREBEX.Common;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.ArbitrageTool;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using EntrustBS = SELLAFEN.EntrustBS;

namespace Bribebex.PBOXFAST.ArbitrageTool.Models
{
    public partial class DataApi
    {

        // ---- from DataApi.cs
        public bool CheckAccount(OptionGroupAccountType type, bool needLogin = true)
        {
            var userType = UserType.NoUser;
            if (type == OptionGroupAccountType.Secu && SecuUser == null)
            {
                userType = UserType.SecuUser;
            }
            else if (type == OptionGroupAccountType.Future && FutuUser == null)
            {
                var global = IoC.Get<IGlobal>() as Global;
                if (global.UserMenus.ContainsKey(Constant.MenuPrimary_Other) && global.UserMenus[Constant.MenuPrimary_Other].SubMenus.ContainsKey(Constant.MenuSecondary_FuturesOnlineAccount))
                {
                    userType = UserType.FutuUser;
                }
            }
            else if (type == OptionGroupAccountType.Option && OptionUser == null)
            {
                userType = UserType.OptionUser;
            }

            if (!needLogin)
            {
                return userType == UserType.NoUser;
            }
            if (userType != UserType.NoUser)
            {
                userType = LoginHelper.CheckUser(userType);
                if (userType != UserType.NoUser)
                {
                    var needUserMessage = new NeedUserMessage() { UserType = userType };
                    IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<NeedUserMessage>>().Publish(needUserMessage);
                    if (needUserMessage.IsSuccess)
                    {
                        UserUpdateAction?.Invoke(needUserMessage.UserType);
                    }
                    return needUserMessage.IsSuccess;
                }
                UserUpdateAction?.Invoke(userType);
            }
            return true;
        }
        /// <summary>
        /// 合约查询所有合约
        /// </summary>
        public List<ContractCodeQueryResponse> QueryAllContractCode()
        {
            while (FutuTradeData.ContractCodes == null)
            {
                Thread.Sleep(50);
            }
            var result = new List<ContractCodeQueryResponse>();
            foreach (var item in FutuTradeData.ContractCodes)
            {
                if (item.ExpireDate == "" || int.Parse(item.ExpireDate) < DateTimeHelper.DateTimeToLongDate(DateTime.Now))
                    continue;//移除过期的合约
                var model = new ContractCodeQueryResponse();
                model.ContractCode = item.ContractCode;//合约代码
                model.ContractCodeName = item.ContractCodeName;//合约名称
                model.OpenDate = item.OpenDate;//开市日期
                model.ExpireDate = item.ExpireDate;//到期日
                model.Multiplier = item.Multiplier;//合约乘数
                model.PriceTick = item.PriceTick;//最小报价单位
                model.DeliverYear = item.DeliverYear;//交割年份
                model.DeliverMonth = item.DeliverMonth;//交割月份
                model.StrikePrice = item.StrikePrice;//行权价
                model.UnderlyingContractCode = item.UnderlyingContractCode;//基础资产合约代码
                model.ProductClass = FutureOptionHelper.ProductTranslate(item.ProductClass);//产品类型
                model.OptionsType = ProductTranslate(item.OptionsType);//期权类型
                model.ExchangeType = FunExchangeTypeTranslate(item.ExchangeType);//交易所类型                
                if (FutuUser.Api.ApiType == ApiType.LTS)
                    model.ContractType = DESResult(item.ContractCode);//合约类型
                else
                    model.ContractType = item.ContractType;
                result.Add(model);
            }
            return result;
        }
        /// <summary>
        /// 合约查询
        /// </summary>
        public List<ContractCodeQueryResponse> QueryContractCode()
        {
            while (FutuTradeData.ContractCodes == null)
            {
                Thread.Sleep(50);
            }
            var result = new List<ContractCodeQueryResponse>();
            foreach (var item in FutuTradeData.ContractCodes)
            {
                var type = FunExchangeTypeTranslate(item.ExchangeType);
                if (type == "CFFEX" && item.ProductClass == '1' && item.ContractCode.StartsWith("IO"))
                {
                    var model = new ContractCodeQueryResponse();
                    model.ContractCode = item.ContractCode;//合约代码
                    model.ContractCodeName = item.ContractCodeName;//合约名称
                    model.OpenDate = item.OpenDate;//开市日期
                    model.ExpireDate = item.ExpireDate;//到期日
                    model.Multiplier = item.Multiplier;//合约乘数
                    model.PriceTick = item.PriceTick;//最小报价单位
                    model.DeliverYear = item.DeliverYear;//交割年份
                    model.DeliverMonth = item.DeliverMonth;//交割月份
                    model.StrikePrice = item.StrikePrice;//行权价
                    model.UnderlyingContractCode = item.UnderlyingContractCode;//基础资产合约代码
                    model.ExchangeType = type;//交易所类型
                    model.ProductClass = FutureOptionHelper.ProductTranslate(item.ProductClass);//产品类型
                    model.OptionsType = ProductTranslate(item.OptionsType);//期权类型
                    if (FutuUser.Api.ApiType == ApiType.LTS)
                        model.ContractType = DESResult(item.ContractCode);//合约类型
                    else
                        model.ContractType = item.ContractType;
                    result.Add(model);
                }
            }
            return result;
        }
        /// <summary>
        /// 查询指数类型
        /// </summary>
        /// <returns></returns>
        public List<ContractTypeQueryResponse> QueryIndexType()
        {
            var are = new AutoResetEvent(false);
            var list = new List<ContractTypeQueryResponse>();
            Task.Run(async () =>
            {
                var contracts = await FutuUser.Api.GetContractList();

                foreach (var item in contracts.Where(t => t.ContractStatus == 1))
                {
                    if (item.ContractType == 1 || item.ContractType == 2)//1权益，2商品，3债券
                    {
                        var model = new ContractTypeQueryResponse();
                        model.ContractType = item.UnderlyingContractCode;
                        model.ContractName = item.ContractName;
                        model.ExchangeType = FunExchangeTypeTranslate(item.ExchangeType);
                        list.Add(model);
                    }
                }

                foreach (var item in contracts.Where(t => t.ContractStatus == 1))
                {
                    if (item.ProductClass == '1')//1期货，2期权，3组合
                    {
                        var model = new ContractTypeQueryResponse();
                        model.ContractType = item.ContractCode;
                        model.ContractName = item.ContractName;
                        model.ExchangeType = FunExchangeTypeTranslate(item.ExchangeType);
                        list.Add(model);
                    }
                }

                are.Set();
            });
            are.WaitOne();

            return list;
        }
        /// <summary>
        /// 查询账户资金
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public FutureQryBalanceResponse QueryFutureBalance(string account)
        {
            var response = new FutureQryBalanceResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                var balance = await FutuUser.Api.QryBalance();
                response.BalanceInfo = balance.BalanceInfo;
                response.EnableCash = balance.EnableCash;
                response.ErrorInfo = balance.ErrorInfo;
                response.HasError = balance.HasError;
                response.IsLast = balance.IsLast;
                response.RefreshStatus = balance.RefreshStatus;
                response.RepairCash = balance.RepairCash;
                response.ReserveBalance = balance.ReserveBalance;
                response.RiskDegree = balance.RiskDegree;
                response.TotalBalance = balance.TotalBalance;
                response.UsableCollateral = balance.UsableCollateral;
                response.UsableCash = balance.UsableCash;
                response.FrozenBalance = balance.FrozenBalance;
                response.RealBalance = balance.RealBalance;
                response.RiskLevel = balance.RiskLevel;
                response.OtherBalance = balance.OtherBalance;
                response.UnbalancePL = balance.UnbalancePL;
                response.OpenOrderBalance = balance.OpenOrderBalance;
                response.DealBalance = balance.DealBalance;
                response.DealCommission = balance.DealCommission;
                response.DealDeposit = balance.DealDeposit;
                response.OptMarketValue = balance.OptMarketValue;
                are.Set();
            });
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 持仓查询
        /// </summary>
        public List<FutureHoldInfoQueryResponse> QueryFutureHold(string account)
        {
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                await FutuUser.Api.QryHold();
                are.Set();
            });
            are.WaitOne();
            return FutuUser.TradeData.HoldInfos.Select(t => new FutureHoldInfoQueryResponse()
            {
                PreBS = PreBSTranslate(t.PreBS),
                BS = BSTranslate(t.BS),
                BrokerID = FutuUser.FundAccount,
                InvestorID = t.InvestorID,
                ContractCode = t.ContractCode,
                HoldPosition = t.HoldPosition,
                PreHoldPosition = t.PreHoldPosition,
                TdHoldPosition = t.TdHoldPosition,
                PosiDirection = t.PosiDirection,
                HedgeType = t.HedgeType,
                HoldAvgPrice = t.HoldAvgPrice,
                HoldMargin = t.HoldMargin,
                FloatProfit = t.FloatProfit,
                ExchangeType = FunExchangeTypeTranslate(t.ExchangeType),
                HoldCost = t.HoldCost,
                PreSettlementPrice = t.PreSettlementPrice,
                SettlementPrice = t.SettlementPrice,
                PosiPL = t.PosiPL,
                OpenDate = t.OpenDate,
                OpenCost = t.OpenCost,
                OpenPrice = t.OpenPrice,
                OpenAvgPrice = t.OpenAvgPrice,
                MatchProfit = t.MatchProfit,
                StrikeProfit = t.StrikeProfit,
                StrikePrice = t.StrikePrice,
                HsPositionProfit = t.HsPositionProfit,
                TSPositionProfit = t.TSPositionProfit,
            }).ToList();
        }
        /// <summary>
        /// 当日成交或委托查询
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public List<FutureEntrustQueryResponse> QueryFutureEntrust(string account)
        {
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                await FutuUser.Api.QryEntrust(string.Empty);
                are.Set();
            });
            are.WaitOne();
            List<FutureEntrustQueryResponse> result = new List<FutureEntrustQueryResponse>();
            var entrusts = FutuUser.TradeData.GetEntrustInfos();
            if (entrusts != null)
            {
                foreach (var item in entrusts)
                {
                    FutureEntrustQueryResponse model = new FutureEntrustQueryResponse();
                    model.ExchangeType=this.FunExchangeTypeTranslate(item.ExchangeType);
                    model.AccountID =this.FutuUser.FundAccount;
                    model.ContractCode = item.ContractCode;//(合约代码)合约代码(注意：大商所合约为小写)
                    model.EntrustNo = item.EntrustNo;//(委托号)委托号
                    model.EntrustBS = this.EntrustBSTranslate(item.EntrustBS);//(委托买卖)委托买卖
                    model.FuturesDirection = this.FutuDirectionTranslate(item.FuturesDirection);//(开平仓标识)用于表示股指期货的补仓情况
                    model.EntrustAmount = item.EntrustAmount;//(委托量)委托量
                    model.EntrustPrice = item.EntrustPrice;//(委托价格)委托价格
                    model.EntrustStatus = this.HandleFutuEntrustStatus(item.EntrustStatus, item.EntrustSubmitStatus);//(委托状态)委托状态
                    model.EntrustSubmitStatus = item.EntrustSubmitStatus;//港股通特有，委托提交状态
                    model.BusinessAmount = item.BusinessAmount;//(成交数量)成交数量
                    model.BusinessPrice = item.BusinessPrice;//(成交价格)成交价格
                    model.BusinessBalance = item.BusinessBalance;//(成交金额)成交金额
                    model.EntrustTime = item.EntrustTime;//(委托时间)委托时间
                    model.FrontId = item.FrontId;//公盘通讯参数(fpga api通讯参数)
                    model.SessionId = item.SessionId;//公盘通讯参数(fpga api通讯通讯参数)
                    model.OrderRef = item.OrderRef;//公盘通讯参数(fpga api通讯通讯参数)
                    model.CancleInfo = item.CancleInfo;
                    result.Add(model);
                }
            }
            UcfContext.LogInfo("查询持仓成功，期权持仓数:" + result.Count);
            return result;
        }
        /// <summary>
        /// 单一委托查询
        /// </summary>
        /// <param name="query">查询条件</param>
        /// <returns></returns>
        /// <para>查询条件为空默认查询当日所有委托记录</para>
        public FutureEntrustQueryResponse QueryFutureEntrustByEntrustNo(FutureQryEntrustRequest query)
        {
            var response = new FutureEntrustQueryResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                await FutuUser.Api.QryEntrust(string.Empty);
                are.Set();
            });
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 期货委托
        /// </summary>
        /// <param name="entrust"></param>
        /// <returns></returns>
        public FutureEntrustResponse FutureEntrust(FutureEntrustRequest entrust)
        {
            var response = new FutureEntrustResponse();
            var exchangeType = string.Empty;

            if (FutuUser.Api.ApiType == ApiType.LTS)
            {
                var info = FutuTradeData.ContractCodes.FirstOrDefault(t => t.ContractCode == entrust.ContractCode);
                if (info == null)
                {
                    response.HasError = true;
                    response.ErrorInfo = "请先进行合约查询";
                    return response;
                }
                exchangeType = info.ExchangeType;
            }
            else exchangeType = this.FutuExchangeTypeTranslate(entrust.ExchangeType);

            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                await FutuUser.Api.FutuEntrust(FundAccount, exchangeType, entrust.ContractCode, entrust.PositionEffect, entrust.EntrustPrice, entrust.EntrustAmount, entrust.EntrustBS, entrust.AskType);
                are.Set();
            });
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 期货撤单委托
        /// </summary>
        /// <param name="withdraw"></param>
        /// <returns></returns>
        public FutureWithdrawResponse FutureWithdrawEntrust(FutureWithdrawRequset withdraw)
        {
            var response = new FutureWithdrawResponse();
            var exchangeType = string.Empty;
            if (FutuUser.Api.ApiType == ApiType.UFX)
            {
                var info = FutuTradeData.ContractCodes.FirstOrDefault(t => t.ContractCode == withdraw.ContractCode);
                if (info == null)
                {
                    response.HasError = true;
                    response.ErrorInfo = "请先进行合约查询";
                    return response;
                }
                exchangeType = info.ExchangeType;
            }
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                await FutuUser.Api.CancelEntrust(exchangeType, withdraw.ContractCode, withdraw.EntrustNo, withdraw.FrontId, withdraw.SessionId, withdraw.OrderRef);
                are.Set();
            });
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 查询所有商品期货合约
        /// </summary>
        public List<ContractCodeQueryResponse> QueryCommodityFuturesContract()
        {
            while (FutuTradeData.ContractCodes == null)
            {
                Thread.Sleep(50);
            }
            var result = new List<ContractCodeQueryResponse>();
            foreach (var item in FutuTradeData.ContractCodes.Where(t => t.ExchangeType == "DCE" || t.ExchangeType == "SHFE" || t.ExchangeType == "CZCE" || t.ExchangeType == "INE"))
            {
                var model = new ContractCodeQueryResponse();
                model.ContractCode = item.ContractCode;//合约代码
                model.ContractCodeName = item.ContractCodeName;//合约名称
                model.OpenDate = item.OpenDate;//开市日期
                model.ExpireDate = item.ExpireDate;//到期日
                model.Multiplier = item.Multiplier;//合约乘数
                model.PriceTick = item.PriceTick;//最小报价单位
                model.DeliverYear = item.DeliverYear;//交割年份
                model.DeliverMonth = item.DeliverMonth;//交割月份
                model.StrikePrice = item.StrikePrice;//行权价
                model.UnderlyingContractCode = item.UnderlyingContractCode;//基础资产合约代码
                model.ProductClass = FutureOptionHelper.ProductTranslate(item.ProductClass);//产品类型
                model.OptionsType = ProductTranslate(item.OptionsType);//期权类型
                model.ExchangeType = FunExchangeTypeTranslate(item.ExchangeType);//交易所类型              
                if (FutuUser.Api.ApiType == ApiType.LTS)
                    model.ContractType = DESResult(item.ContractCode);//合约类型                
                else
                    model.ContractType = item.ContractType;
                result.Add(model);
            }
            return result;
        }
        /// <summary>
        /// 更新期货委托(注：只处理状态、成交、成交均价信息)
        /// </summary>
        public void UpdateFutuEntrust(FutuQryEntrustResponse entrust)
        {
            if (FutuUser == null)
                return;
            if (entrust == null)
            {
                return;
            }
            FutureEntrustQueryResponse model = new FutureEntrustQueryResponse();
            model.AccountID = this.FutuUser.FundAccount;
            model.ExchangeType = this.FunExchangeTypeTranslate(entrust.ExchangeType);
            model.EntrustStatus = this.HandleFutuEntrustStatus(entrust.EntrustStatus, entrust.EntrustSubmitStatus);

            if (FutuUser.Api.ApiType == ApiType.LTS)
            {
                model.OrderRef = entrust.EntrustNo.ToString();
            }
            else
            {
                model.FrontId = entrust.FrontId;
                model.SessionId = entrust.SessionId;
                model.OrderRef = entrust.OrderRef;
            }
            model.ContractCode = entrust.ContractCode;
            model.EntrustNo = entrust.EntrustNo;
            model.EntrustBS = this.EntrustBSTranslate(entrust.EntrustBS);
            model.FuturesDirection = this.FutuDirectionTranslate(entrust.FuturesDirection);
            model.EntrustAmount = entrust.EntrustAmount;
            model.EntrustPrice = entrust.EntrustPrice;

            model.BusinessAmount = entrust.BusinessAmount;
            model.BusinessPrice = entrust.BusinessPrice;
            model.BusinessBalance = entrust.BusinessBalance;
            model.EntrustTime = entrust.EntrustTime;
            model.CancleInfo = entrust.CancleInfo;
            if (this.FutuEntrustReturn != null)
            {
                this.FutuEntrustReturn(model);
            }
        }

        // ---- from DataApi.Option.cs
        /// <summary>
        /// Buy/sell codes depend on the counter: SGIT uses '1' for buy, others use '0'. Any other
        /// char is read as sell, so a buy is never inferred from an unknown code.
        /// </summary>
        private EntrustBS GetEntrustBs(char entrustBs)
        {
            if (FutuUser.Api.ApiType == ApiType.FUTU_SGIT)
            {
                if (entrustBs == '1')
                {
                    return EntrustBS.EntrustBS_nt_Buy;
                }
                else
                {
                    return EntrustBS.EntrustBS_nt_Sell;
                }
            }
            else
            {
                if (entrustBs == '0')
                {
                    return EntrustBS.EntrustBS_nt_Buy;
                }
                else
                {
                    return EntrustBS.EntrustBS_nt_Sell;
                }
            }
        }
        /// <summary>
        /// Reverse of GetEntrustBs for orders sent out. SGIT sends '1'/'2' and others send '0'/'1'.
        /// Under SGIT, GetEntrustBs reads '2' back as sell, so the round trip holds.
        /// </summary>
        private char ConverErlyEntrustBs(EntrustBS eBs)
        {
            if (FutuUser.Api.ApiType == ApiType.FUTU_SGIT)
            {
                if (eBs == EntrustBS.EntrustBS_nt_Buy)
                {
                    return '1';
                }
                else
                {
                    return '2';
                }
            }
            else
            {
                if (eBs == EntrustBS.EntrustBS_nt_Buy)
                {
                    return '0';
                }
                else
                {
                    return '1';
                }
            }
        }
        /// <summary>
        /// The non-SGIT branch treats '2' as buy, unlike GetEntrustBs, where '0' is buy. Use this
        /// only for sources that code buy as '2'.
        /// </summary>
        private EntrustBS ConvertEntrustBs(char entrustBs)
        {
            if (FutuUser.Api.ApiType == ApiType.FUTU_SGIT)
            {
                if (entrustBs == '1')
                {
                    return EntrustBS.EntrustBS_nt_Buy;
                }
                else
                {
                    return EntrustBS.EntrustBS_nt_Sell;
                }
            }
            else
            {
                if (entrustBs == '2')
                {
                    return EntrustBS.EntrustBS_nt_Buy;
                }
                else
                {
                    return EntrustBS.EntrustBS_nt_Sell;
                }
            }
        }
        /// <summary>
        /// SGIT codes open/close/force-close as '1'/'2'/'4'; other counters use '0'/'1'/'3'.
        /// Unknown codes default to opening.
        /// </summary>
        private FuturesDirection GetErlyEntrustDirection(char direction)
        {
            if (FutuUser.Api.ApiType == ApiType.FUTU_SGIT)
            {
                switch (direction)
                {
                    case '1':
                        return FuturesDirection.FuturesDirection_nt_opening;
                    case '2':
                        return FuturesDirection.FuturesDirection_nt_closing;
                    case '4':
                        return FuturesDirection.FuturesDirection_nt_forcecloseing;
                    default:
                        return FuturesDirection.FuturesDirection_nt_opening;
                }
            }
            else
            {
                switch (direction)
                {
                    case '0':
                        return FuturesDirection.FuturesDirection_nt_opening;
                    case '1':
                        return FuturesDirection.FuturesDirection_nt_closing;
                    case '3':
                        return FuturesDirection.FuturesDirection_nt_forcecloseing;
                    default:
                        return FuturesDirection.FuturesDirection_nt_opening;

                }
            }
        }
        /// <summary>
        /// Reverse of GetErlyEntrustDirection. Any direction without a mapping, including "other",
        /// is sent as opening.
        /// </summary>
        private char GetConvertDirection(FuturesDirection direction)
        {
            if (FutuUser.Api.ApiType == ApiType.FUTU_SGIT)
            {
                switch (direction)
                {
                    case FuturesDirection.FuturesDirection_nt_opening:

                        return '1';
                    case FuturesDirection.FuturesDirection_nt_closing:
                        return '2';
                    case FuturesDirection.FuturesDirection_nt_forcecloseing:
                        return '4';
                    default:
                        return '1';
                }
            }
            else
            {
                switch (direction)
                {
                    case FuturesDirection.FuturesDirection_nt_opening:
                        return '0';
                    case FuturesDirection.FuturesDirection_nt_closing:
                        return '1';
                    case FuturesDirection.FuturesDirection_nt_forcecloseing:
                        return '3';
                    default:
                        return '0';
                }
            }
        }
        /// <summary>
        /// Maps a counter order status, plus its submit status, to the platform status. Under
        /// FUTU_SGIT the codes follow the same '0'..'9' table as GetEntrustState; other counters
        /// use a different numbering, so the same char means a different state depending on the
        /// active ApiType.
        /// </summary>
        public EntrustStatus HandleFutuEntrustStatus(char status, char submitStatus)
        {
            if (FutuUser.Api.ApiType == ApiType.FUTU_SGIT)
            {
                switch (status)
                {
                    case '0':
                        return EntrustStatus.EntrustState_nt_nottouch;
                    case '1':
                        return EntrustStatus.EntrustState_nt_waitreport;
                    case '2':
                        return EntrustStatus.EntrustState_nt_reported;
                    case '3':
                        return EntrustStatus.EntrustState_nt_reported_waitcancel;
                    case '4':
                        return EntrustStatus.EntrustState_nt_part_waitcancel;
                    case '5':
                        return EntrustStatus.EntrustState_nt_part_cancel;
                    case '6':
                        return EntrustStatus.EntrustState_nt_cancel;
                    case '7':
                        return EntrustStatus.EntrustState_nt_partsuccess;
                    case '8':
                        return EntrustStatus.EntrustState_nt_success;
                    case '9':
                        return EntrustStatus.EntrustState_nt_invalid;
                    default:
                        return EntrustStatus.EntrustState_nt_other;
                }
            }
            else
            {
                // Non-SGIT table: '0' is filled, '1' part filled, '2' part cancelled, '3'
                // reported, '4' not touched. Only '5' also reads submitStatus.
                switch (status)
                {
                    case '0':
                        return EntrustStatus.EntrustState_nt_success;
                    case '1':
                        return EntrustStatus.EntrustState_nt_partsuccess;
                    case '2':
                        return EntrustStatus.EntrustState_nt_part_cancel;
                    case '3':
                        return EntrustStatus.EntrustState_nt_reported;
                    case '4':
                        return EntrustStatus.EntrustState_nt_nottouch;
                    case '5':
                        // For status '5', a submit status of '4' means the order is invalid; any
                        // other submit status means it was cancelled. For example, ('5','4') gives
                        // invalid and ('5','0') gives cancelled.
                        if (submitStatus == '4')
                            return EntrustStatus.EntrustState_nt_invalid;
                        else
                            return EntrustStatus.EntrustState_nt_cancel;
                    // Any code outside the table falls back to "other" instead of throwing, so new
                    // counter codes surface as "other".
                    default:
                        return EntrustStatus.EntrustState_nt_other;
                }
            }
        }
        /// <summary>
        /// 查询期权资产
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public OptionAssetItem QueryOptionAsset(string account)
        {
            // Each query below uses the same pattern. The async counter call runs on a pool
            // thread, and the caller blocks on an AutoResetEvent until the task signals. The event
            // must be set on every path, or WaitOne never returns.
            OptionAssetItem response = new OptionAssetItem();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // The account argument is not passed on; the query uses whatever account
                // OptionUser is logged in with.
                OptionQryAssetResponse optionQryAsset = await OptionUser.OptionQryAsset();
                // A null reply leaves every field of the response at its default value, and the
                // caller gets no error flag.
                if (optionQryAsset != null)
                {
                    response.EntAmount = optionQryAsset.EntAmount;
                    response.PlaQty = optionQryAsset.PlaQty;
                    response.CanBuyOpenQty = optionQryAsset.CanBuyOpenQty;
                    response.CanBuyMaxQty = optionQryAsset.CanBuyMaxQty;
                    response.CanSellOpenQty = optionQryAsset.CanSellOpenQty;
                    response.CanSellMaxQty = optionQryAsset.CanSellMaxQty;
                    response.PayQty = optionQryAsset.PayQty;
                    response.InDealQty = optionQryAsset.InDealQty;
                    response.AvalibleAmt = optionQryAsset.AvalibleAmt;
                    response.BailAmt = optionQryAsset.BailAmt;
                    response.FrozenAmt = optionQryAsset.FrozenAmt;
                    response.FundAmt = optionQryAsset.FundAmt;
                    response.AssetAmt = optionQryAsset.AssetAmt;
                    response.TotalWithdraw = optionQryAsset.TotalWithdraw;
                }
                // Set is the last step so the fields are fully written before the caller reads
                // response.
                are.Set();
            });
            // Waits with no timeout. If the task throws before Set, this thread stays blocked.
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 查询期权持仓
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public List<OptionHoldItem> QueryOptionHolds(string account)
        {

            List<OptionHoldItem> response = new List<OptionHoldItem>();

            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                List<OptionQryHoldsResponse> optionQryHold = await OptionUser.OptionQryHolds();
                // A null reply returns an empty list, so "no holdings" and "query failed" look the
                // same to the caller.
                if (optionQryHold != null)
                {
                    foreach (OptionQryHoldsResponse optionHold in optionQryHold)
                    {
                        OptionHoldItem optionHoldItem = new OptionHoldItem();
                        optionHoldItem.HoldPosi = optionHold.HoldPosi;
                        optionHoldItem.CanUsed = optionHold.CanUsed;
                        optionHoldItem.ExchangeType = GetMarketCode(optionHold.ExchangeType);
                        optionHoldItem.OptionCode = optionHold.OptionCode;
                        // In holdings, '0' marks a call. This differs from the code list, where
                        // 'C' marks a call.
                        optionHoldItem.OptionType = optionHold.OptionType == '0' ? OptionType.OptionType_nt_Call : OptionType.OptionType_nt_Put;
                        optionHoldItem.PlaType = optionHold.PlaType == '1' ? CoveredFlag.nt_Covered : CoveredFlag.nt_NoCovered;
                        optionHoldItem.HoldDirection = GetOptionHoldDirection(optionHold.HoldDirection);
                        optionHoldItem.PlaAmount = optionHold.PlaAmount;
                        optionHoldItem.PlaAvlPrice = optionHold.PlaAvlPrice;
                        optionHoldItem.CostPrice = optionHold.CostPrice;
                        optionHoldItem.CompRatio = optionHold.CompRatio;
                        optionHoldItem.CompBal = optionHold.CompBal;
                        // Only '0' is normal; any other check flag is treated as adjusted.
                        optionHoldItem.CheckFlag = optionHold.CheckFlag == '0' ? CheckFlag.nt_Normal : CheckFlag.nt_Adjust;
                        response.Add(optionHoldItem);
                    }
                }
                are.Set();
            });
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 取历史委托
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public List<OptionEntrustItem> QueryOptionEntrusts(string account)
        {
            List<OptionEntrustItem> response = new List<OptionEntrustItem>();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // The account argument is not used; the query covers the logged-in option account.
                List<OptionQryEntrustResponse> optionQueryEntrust = await OptionUser.OptionQueryEntrust();
                if (optionQueryEntrust != null)
                {
                    foreach (OptionQryEntrustResponse optionEntrust in optionQueryEntrust)
                    {
                        OptionEntrustItem optionEntrustItem = new OptionEntrustItem();
                        optionEntrustItem.BatchNo = optionEntrust.BatchNo;
                        // Parsing assumes the counter entrust number is numeric. A non-numeric
                        // value throws inside the task before the event is set.
                        optionEntrustItem.EntrustNo = int.Parse(optionEntrust.EntrustNo);
                        // Uses GetMarketCode here so that CTP exchange codes are translated.
                        // UpdateOptionEntrust converts without that step.
                        optionEntrustItem.ExchangeType = GetMarketCode(optionEntrust.ExchangeType);
                        optionEntrustItem.OptionCode = optionEntrust.OptionCode;
                        optionEntrustItem.ContractCode = optionEntrust.ContractCode;
                        optionEntrustItem.StockCode = optionEntrust.StockCode;
                        optionEntrustItem.EntrustBS = GetEntrustBs(optionEntrust.EntrustBS);
                        optionEntrustItem.EntrustOC = GetFuturesDirection(optionEntrust.EntrustOC);
                        optionEntrustItem.CoveredFlag = GetCoveredFlag(optionEntrust.CoveredFlag);
                        optionEntrustItem.OptionName = optionEntrust.OptionName;
                        optionEntrustItem.EntrustAmount = optionEntrust.EntrustAmount;
                        optionEntrustItem.EntrustPrice = optionEntrust.EntrustPrice;
                        optionEntrustItem.BusinessAmount = optionEntrust.BusinessAmount;
                        optionEntrustItem.BusinessPrice = optionEntrust.BusinessPrice;
                        optionEntrustItem.BusinessBalance = optionEntrust.BusinessBalance;
                        optionEntrustItem.WithdrawAmount = optionEntrust.WithdrawAmount;
                        optionEntrustItem.EntrustStatus = GetEntrustState(optionEntrust.EntrustStatus);
                        optionEntrustItem.CancelInfo = optionEntrust.CancelInfo;
                        optionEntrustItem.EntrustTime = optionEntrust.EntrustTime;
                        response.Add(optionEntrustItem);
                    }
                }
                are.Set();
            });
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 期权普通委托
        /// </summary>
        /// <param name="entrust"></param>
        /// <returns></returns>
        public StockOptionEntrustResponse StockOptionEntrust(StockOptionEntrustRequest entrust)
        {
            StockOptionEntrustResponse response = new StockOptionEntrustResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                string exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(entrust.ExchangeType);
                // Open/close is passed as '0' for opening and '1' for everything else, not through
                // GetConvertDirection. Covered is passed as '1' or a space.
                Bribebex.TradeApi.OptionEntrustResponse rep = await OptionUser.OptionEntrust(exchangeType, entrust.OptionCode, ConverErlyEntrustBs(entrust.EntrustBS), entrust.EntrustOC == FuturesDirection.FuturesDirection_nt_opening ? '0' : '1', GetCoveredFlag(entrust.CoveredFlag), entrust.EntrustAmount, entrust.EntrustPrice);
                // The option result code is a char compared with '0'. The stock calls further down
                // compare an integer with 0.
                if (rep.ResultCode == '0')
                {
                    response.AccountID = entrust.AccountID;
                    // Only a successful reply is parsed into an entrust number; failures report 0
                    // together with the counter message.
                    response.EntrustNo = int.Parse(rep.EntrustNo);
                    response.HasError = false;
                    response.ErrorInfo = null;
                }
                else
                {
                    response.AccountID = entrust.AccountID;
                    response.EntrustNo = 0;
                    response.HasError = true;
                    response.ErrorInfo = rep.ResultInfo;
                }
                are.Set();
            });
            are.WaitOne();

            return response;
        }
        /// <summary>
        /// 撤销普通期权委托
        /// </summary>
        /// <param name="withdraw"></param>
        /// <returns></returns>
        public StockOptionWithDrawResponse StockOptionWithdrawEntrust(StockOptionWithdrawRequest withdraw)
        {
            StockOptionWithDrawResponse response = new StockOptionWithDrawResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // The exchange type goes through GetErlyExchangeType, so a CTP counter gets its
                // own code. Option entrusts and locks convert without that step.
                WithdrawEntrustResponse rep = await OptionUser.OptionWithdrawEntrust(GetErlyExchangeType(withdraw.ExchangeType), withdraw.EntrustNo);
                if (rep.ResultCode == '0')
                {
                    response.AccountID = withdraw.AccountID;
                    // The returned number comes from the entrust echoed in the reply, not from the
                    // request.
                    response.EntrustNo = int.Parse(rep.Entrust.EntrustNo);
                    response.HasError = false;
                    response.ErrorInfo = null;
                }
                else
                {
                    response.AccountID = withdraw.AccountID;
                    response.EntrustNo = 0;
                    response.HasError = true;
                    response.ErrorInfo = rep.ResultInfo;
                }
                are.Set();
            });
            are.WaitOne();

            return response;
        }
        /// <summary>
        /// 备兑锁定
        /// </summary>
        /// <param name="cover"></param>
        /// <returns></returns>
        public StockCoveredLockResponse StockCoveredLock(StockCoveredLockRequest cover)
        {
            StockCoveredLockResponse response = new StockCoveredLockResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                string exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(cover.ExchangeType);
                // The literal '1' selects the lock operation of the cover call. This method never
                // unlocks.
                Bribebex.TradeApi.OptionCoverOperationResponse rep = await OptionUser.OptionCoverOperation(exchangeType, cover.ContractCode, '1', cover.Amount);
                if (rep.ResultCode == '0')
                {
                    response.AccountID = cover.AccountID;
                    response.OrderSN = rep.OrderSN;
                    response.HasError = false;
                    response.ErrorInfo = null;
                }
                else
                {
                    response.AccountID = cover.AccountID;
                    response.OrderSN = null;
                    response.HasError = true;
                    response.ErrorInfo = rep.ResultInfo;
                }
                are.Set();
            });
            are.WaitOne();

            return response;
        }
        /// <summary>
        /// 备兑额度计算
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public StockCoveredAvalibleAmountQueryResponse StockCoveredAvalibleAmountQuery(StockCoveredAvalibleAmountQueryRequest query)
        {
            StockCoveredAvalibleAmountQueryResponse response = new StockCoveredAvalibleAmountQueryResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // The count type is coded as '0' for Normal and '1' for every other value.
                Bribebex.TradeApi.OptionCoverCountResponse rep = await OptionUser.OptionCountCovered(MarketExchangeTypeHelper.MarketCodeToExchangeType(query.ExchangeType), query.ContractCode, query.CountType == StockCoveredAvalibleCountType.Normal ? '0' : '1', query.CanUseAmount);
                if (rep.ResultCode == '0')
                {
                    response.AccountID = query.AccountID;
                    // CANUSEAMOUNT is copied only on success; a failure reports 0, so callers must
                    // check HasError before treating 0 as "none available".
                    response.CanUseAmount = rep.CANUSEAMOUNT;
                    response.HasError = false;
                    response.ErrorInfo = null;
                }
                else
                {
                    response.AccountID = query.AccountID;
                    response.CanUseAmount = 0;
                    response.HasError = true;
                    response.ErrorInfo = rep.ResultInfo;
                }
                are.Set();
            });
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 期权行权可用量查询
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public OptionEnableAmountResponse OptionEnableAmountQuery(OptionEnableAmountRequest query)
        {
            OptionEnableAmountResponse response = new OptionEnableAmountResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // Passes the caller's CanUseAmount through to the exercise count query and reads
                // the counter's figure back from the reply.
                OptionExercaiseCountResponse rep = await OptionUser.OptionCountExercise(MarketExchangeTypeHelper.MarketCodeToExchangeType(query.ExchangeType), query.OptionCode, query.CanUseAmount);
                if (rep.ResultCode == '0')
                {
                    response.AccountID = query.AccountID;
                    response.CanUseAmount = rep.CANUSEAMOUNT;
                    response.HasError = false;
                    response.ErrorInfo = null;
                }
                else
                {
                    response.AccountID = query.AccountID;
                    response.CanUseAmount = 0;
                    response.HasError = true;
                    response.ErrorInfo = rep.ResultInfo;
                }
                are.Set();
            });
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 查询期权行权/指派
        /// </summary>
        /// <returns></returns>
        public List<OptionExeassignResponse> QueryOptionExeassigns(string account)
        {
            List<OptionExeassignResponse> list = new List<OptionExeassignResponse>();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // The account argument is not forwarded; the query runs on the current option
                // login.
                List<OptionQryExeassignResponse> rep = await OptionUser.OptionQryExeassign();
                if (rep != null)
                {
                    foreach (var assign in rep)
                    {
                        OptionExeassignResponse obj = new OptionExeassignResponse();
                        // Exchange codes are converted without the CTP step.
                        obj.ExchangeType = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(assign.ExchangeType);
                        obj.OptionCode = assign.OptionCode;
                        obj.ContractCode = assign.ContractCode;
                        obj.StockCode = assign.StockCode;
                        obj.EntrustBS = GetEntrustBs(assign.EntrustBS);
                        obj.EntrustAmount = assign.EntrustAmount;
                        obj.EntrustPrice = assign.EntrustPrice;
                        obj.EntrustDate = assign.EntrustDate;
                        obj.EntrustTime = assign.EntrustTime;
                        obj.EntrustStatus = GetEntrustState(assign.EntrustStatus);
                        obj.Message = assign.Message;
                        list.Add(obj);
                    }
                }
                are.Set();
            });
            are.WaitOne();
            return list;
        }
        /// <summary>
        /// 根据委托编号查询委托
        /// </summary>
        /// <param name="entrustNo"></param>
        /// <returns></returns>
        public StockOptionEntrustResponse QueryOptioneEntrustByEntrustNo(int entrustNo)
        {
            StockOptionEntrustResponse response = new StockOptionEntrustResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // An empty string is passed as the second argument of the by-number lookup.
                OptionQryEntrustResponse optionQueryEntrust = await OptionUser.OptionQueryEntrustByEntrnustNo(entrustNo, string.Empty);
                if (optionQueryEntrust != null)
                {
                    // An entrust without a number is reported as EntrustNo 0 with no error, the
                    // same as when nothing is found.
                    if (string.IsNullOrEmpty(optionQueryEntrust.EntrustNo))
                    {
                        response.AccountID = OptionUser.FundAccount;
                        response.EntrustNo = 0;
                        response.HasError = false;
                        response.ErrorInfo = null;
                        // This early return must set the event itself, because the Set at the end
                        // of the task is skipped.
                        are.Set();
                        return;
                    }
                    response.AccountID = OptionUser.FundAccount;
                    response.EntrustNo = int.Parse(optionQueryEntrust.EntrustNo);
                    response.HasError = false;
                    response.ErrorInfo = null;
                }
                else
                {
                    response.AccountID = OptionUser.FundAccount;
                    response.EntrustNo = 0;
                    response.HasError = false;
                    response.ErrorInfo = null;
                }
                are.Set();
            });
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 股票ETF申赎合约查询
        /// </summary>
        /// <returns></returns>
        public List<ETFCodeQueryResponse> QueryETFCode()
        {
            List<ETFCodeQueryResponse> list = new List<ETFCodeQueryResponse>();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // Lists the ETF subscription and redemption contracts. A null reply gives an empty
                // list.
                List<Bribebex.TradeApi.AssertManageCodeQryResponse> etfCodes = await SecuUser.AssertManageCodes();
                if (etfCodes != null)
                {
                    foreach (Bribebex.TradeApi.AssertManageCodeQryResponse code in etfCodes)
                    {
                        list.Add(new ETFCodeQueryResponse()
                        {
                            ExchangeType = code.ExchangeType.ToString(),
                            StockCode = code.StockCode,
                            ContractCode = code.ContractCode,
                            ContractName = code.ContractName,
                            AmountPerHand = code.AmountPerHand,
                            Balance = code.Balance,
                            ClearBalance = code.ClearBalance,
                            MaximumRatio = code.MaximumRatio,
                            IsRGFlag = code.IsRGFlag ? '1' : '0'
                        });
                    }
                }
                are.Set();
            });
            are.WaitOne();
            return list;

        }
        /// <summary>
        /// 股票ETF申赎合约详细信息
        /// </summary>
        /// <param name="etf"></param>
        /// <returns></returns>
        public List<ETFDetailInfoResponse> QueryEtfDetail(ETFDetailInfoRequest etf)
        {
            List<ETFDetailInfoResponse> list = new List<ETFDetailInfoResponse>();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // The exchange type from the request is passed on unconverted and copied back
                // unconverted into each row.
                Bribebex.TradeApi.AssertManageCodeQryMxResponse etfCodes = await SecuUser.AssertManageCodeMx(etf.ExchangeType, etf.ContractCode, etf.AccountID);
                // One row is produced per component stock. Fund-level values such as net value,
                // limits and batch number are repeated on every row.
                if (etfCodes != null && etfCodes.Detail.Count > 0)
                {
                    foreach (Bribebex.TradeApi.ETFCodeDetail code in etfCodes.Detail)
                    {
                        list.Add(new ETFDetailInfoResponse()
                        {
                            BatchNo = etfCodes.BatchNo,
                            ExchangeType = etf.ExchangeType,
                            ContractCode = etf.ContractCode,
                            StockCode = etf.StockCode,
                            DetailStockCode = code.DetailStockCode,
                            DetailContractFlag = code.DetailContractFlag,
                            DetailStockCapital = code.DetailStockCapital,
                            DetailDayFlag = code.DetailDayFlag,
                            DetailReplaceFlag = code.DetailReplaceFlag,
                            DetailReplaceBan = code.DetailReplaceBan,
                            DetailReplaceRatio = code.DetailReplaceRatio,
                            DetailStockOther = code.DetailStockOther,
                            MaxRedeemLimit = etfCodes.MaxRedeemLimit,
                            MaxSubscribeLimit = etfCodes.MaxSubscribeLimit,
                            NetValue = etfCodes.NetValue,
                        });
                    }
                }
                are.Set();
            });
            are.WaitOne();
            return list;
        }
        /// <summary>
        /// 查询股票当日委托
        /// </summary>
        /// <returns></returns>
        public List<StockEntrustQueryResponse> QueryStockEntrust(string account)
        {
            List<StockEntrustQueryResponse> list = new List<StockEntrustQueryResponse>();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // The account argument is not forwarded. A null reply gives an empty list.
                List<StockEntrustResponse> entrusts = await SecuUser.QueryStockEntrust();
                if (entrusts != null)
                {
                    foreach (var entrust in entrusts)
                    {
                        StockEntrustQueryResponse obj = new StockEntrustQueryResponse();
                        obj.EntrustNo = entrust.EntrustNo;
                        obj.BatchNo = entrust.BatchNo;
                        obj.EntrustPrice = entrust.EntrustPrice;
                        obj.BusinessBalance = entrust.BusinessBalance;
                        obj.StockHolder = entrust.StockHolder;
                        obj.EntrustTime = entrust.EntrustTime;
                        obj.ExchangeType = GetMarketCode(entrust.ExchangeType);
                        obj.StockCode = entrust.StockCode;
                        obj.StockName = entrust.StockName;
                        obj.EntrustBS = entrust.EntrustBS == Bribebex.TradeApi.EntrustBs.Buy ? EntrustBS.EntrustBS_nt_Buy : EntrustBS.EntrustBS_nt_Sell;
                        obj.EntrustAmount = entrust.EntrustAmount;
                        obj.BusinessAmount = entrust.BusinessAmount;
                        obj.WithdrawAmount = entrust.WithdrawAmount;
                        obj.BusinessPrice = entrust.BusinessPrice;
                        obj.CancelInfo = entrust.CancelInfo;
                        obj.EntrustProp = entrust.EntrustProp;
                        obj.FutuError = entrust.Message;
                        // The counter enums are turned into their text, and only the first char is
                        // kept as the code for HandleFutuEntrustStatus. This relies on each status
                        // name or number starting with the distinguishing char.
                        obj.EntrustStatus = HandleFutuEntrustStatus(entrust.EntrustStatus.ToString()[0], entrust.SubmitStatus.ToString()[0]);
                        list.Add(obj);
                    }
                }
                are.Set();
            });
            are.WaitOne();
            return list;
        }
        /// <summary>
        /// 查询历史委托
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public List<StockHistEntrustQueryResponse> QueryHistStockEntrust(int start,int end, string account)
        {
            List<StockHistEntrustQueryResponse> list = new List<StockHistEntrustQueryResponse>();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // The start and end arguments are dates passed straight through; the last two
                // arguments are fixed literals.
                List<Bribebex.TradeApi.HisEntrustResponse> entrusts = await SecuUser.QueryHisEntrust(start,end,"300059","3");
                if (entrusts != null)
                {
                    foreach (var entrust in entrusts)
                    {
                        StockHistEntrustQueryResponse obj = new StockHistEntrustQueryResponse();
                        obj.EntrustNo = entrust.EntrustNo;
                        obj.EntrustBs = entrust.EntrustBS == Bribebex.TradeApi.EntrustBs.Buy ? EntrustBS.EntrustBS_nt_Buy : EntrustBS.EntrustBS_nt_Sell;
                        obj.ExchangeType = GetMarketCode(entrust.ExchangeType);
                        obj.StockCode = entrust.StockCode;
                        obj.EntrustPrice = entrust.EntrustPrice;
                        obj.BusinessBalance = entrust.BusinessBalance;
                        obj.BusinessPrice = entrust.BusinessPrice;
                        obj.EntrustAmount = entrust.EntrustAmount;
                        obj.StockHolder = entrust.StockHolder;
                        obj.EntrustTime = entrust.EntrustTime;
                        // Every history status other than Part_Cancel is reported as Success.
                        obj.HisEntrustStatus = entrust.HisEntrustStatus == Bribebex.TradeApi.HistEntrustStatus.Part_Cancel ? HistEntrustStatus.Part_Cancel : HistEntrustStatus.Success;
                        obj.BatchNo = entrust.BatchNo;
                        obj.FutuError = entrust.CancelInfo;
                        list.Add(obj);
                    }
                }
                are.Set();
            });
            are.WaitOne();
            return list;
        }
        /// <summary>
        /// 组合查询股票当日委托（根据批量号/委托合同编号查询）
        /// </summary>
        /// <param name="batchNo"></param>
        /// <param name="entrustNo"></param>
        /// <returns></returns>
        public List<StockEntrustQueryResponse> QueryStockEntrustByBatchNo(int? batchNo = null, string entrustNo = null)
        {
            List<StockEntrustQueryResponse> list = new List<StockEntrustQueryResponse>();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // Either filter may be left out. An empty entrust number becomes null; a non-empty
                // one must parse as an int.
                List<StockEntrustResponse> entrusts = await SecuUser.QueryTodayEntrustByBatch(batchNo, string.IsNullOrEmpty(entrustNo) ? null : (int?)int.Parse(entrustNo));
                if (entrusts != null)
                {
                    foreach (var entrust in entrusts)
                    {
                        StockEntrustQueryResponse obj = new StockEntrustQueryResponse();
                        obj.EntrustNo = entrust.EntrustNo;
                        obj.BatchNo = entrust.BatchNo;
                        obj.EntrustPrice = entrust.EntrustPrice;
                        obj.BusinessBalance = entrust.BusinessBalance;
                        obj.StockHolder = entrust.StockHolder;
                        obj.EntrustTime = entrust.EntrustTime;
                        obj.ExchangeType = GetMarketCode(entrust.ExchangeType);
                        obj.StockCode = entrust.StockCode;
                        obj.StockName = entrust.StockName;
                        obj.EntrustBS = entrust.EntrustBS == Bribebex.TradeApi.EntrustBs.Buy ? EntrustBS.EntrustBS_nt_Buy : EntrustBS.EntrustBS_nt_Sell;
                        obj.EntrustAmount = entrust.EntrustAmount;
                        obj.BusinessAmount = entrust.BusinessAmount;
                        obj.WithdrawAmount = entrust.WithdrawAmount;
                        obj.BusinessPrice = entrust.BusinessPrice;
                        obj.CancelInfo = entrust.CancelInfo;
                        obj.EntrustProp = entrust.EntrustProp;
                        obj.FutuError = entrust.Message;
                        // Same first-char status mapping as QueryStockEntrust.
                        obj.EntrustStatus = HandleFutuEntrustStatus(entrust.EntrustStatus.ToString()[0], entrust.SubmitStatus.ToString()[0]);
                        list.Add(obj);
                    }
                }
                are.Set();
            });
            are.WaitOne();
            return list;
        }
        /// <summary>
        /// 股票持仓查询
        /// </summary>
        /// <returns></returns>
        public List<StockHoldInfoQueryResponse> QueryStockHold(string account)
        {
            List<StockHoldInfoQueryResponse> list = new List<StockHoldInfoQueryResponse>();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // Holdings come from the logged-in securities account, regardless of the account
                // argument.
                StockHoldInfoResponse hold = await SecuUser.StockSearchPositions();
                if (hold != null)
                {
                    foreach (StockHoldResponse stock in hold.StockHolds)
                    {
                        // Every stock type other than GP is reported as ETF.
                        list.Add(new StockHoldInfoQueryResponse() { Balance = stock.MarketValue, CostPrice = stock.CostPrice, CanUsableAmount = stock.CanUsedNum, ExchangeType = GetMarketCode(stock.ExchangeType), IncomeBalance = stock.IncomeBalance, LastPrice = stock.LastPrice, ProfitCost = stock.ProfitCost, PurchaseFare = stock.PurchaseFare, StockCode = stock.StockCode, StockHolder = stock.StockAccount, StockName = stock.StockName, StockRemainQty = stock.StockRemainQty, StockType = stock.StockType == Bribebex.TradeApi.StockType.GP ? StockType.GP : StockType.ETF });
                    }
                }
                are.Set();
            });
            are.WaitOne();
            return list;
        }
        /// <summary>
        /// 股票委托
        /// </summary>
        /// <param name="entrust"></param>
        /// <returns></returns>
        public StockEntrustResponse StockEntrust(StockEntrustRequest entrust)
        {
            StockEntrustResponse response = new StockEntrustResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                string exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(entrust.ExchangeType);
                string account = string.Empty;
                // The shareholder account is picked as the first one whose exchange type matches
                // the order. Without a match the order is refused before anything is sent to the
                // counter.
                if (SecuUser.TradeData.StockAccountInfos != null)
                {
                    StockAccountQryResponse stockAccount = SecuUser.TradeData.StockAccountInfos.FirstOrDefault(ac => ac.ExchangeType == exchangeType);
                    if (stockAccount != null)
                    {
                        account = stockAccount.StockAccount;
                    }
                }
                if (string.IsNullOrEmpty(account))
                {
                    response.HasError = true;
                    response.ErrorInfo = string.Format("未找到交易所{0}的股东账户", exchangeType);
                    // The task returns early here, so the event has to be set first.
                    are.Set();
                    return;
                }
                Bribebex.TradeApi.EntrustResponse rep = await SecuUser.StockEntrust(exchangeType,
                    account, entrust.StockCode,
                    entrust.EntrustBS == EntrustBS.EntrustBS_nt_Buy ? Bribebex.TradeApi.EntrustBs.Buy : Bribebex.TradeApi.EntrustBs.Sell,
                    entrust.EntrustAmount, entrust.EntrustPrice, entrust.EntrustProp);
                if (rep != null)
                {
                    // Stock replies carry an integer result code in which 0 means success.
                    if (rep.ResultCode == 0)
                    {
                        response.AccountID = account;
                        response.EntrustNo = rep.EntrustNo;
                        response.HasError = false;
                        response.ErrorInfo = null;
                    }
                    else
                    {
                        response.AccountID = account;
                        response.EntrustNo = 0;
                        response.HasError = true;
                        response.ErrorInfo = rep.ResultInfo;
                    }
                }
                else
                {
                    // A null reply is reported as an error with no entrust number.
                    response.AccountID = account;
                    response.EntrustNo = 0;
                    response.ErrorInfo = "期货返回为空";
                    response.HasError = true;
                }
                are.Set();
            });
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 批量股票委托
        /// </summary>
        /// <param name="entrusts"></param>
        /// <param name="batchNo"></param>
        /// <returns></returns>
        public ComStockEntrustResponse ComStockBatchEntrust(List<StockEntrustRequest> entrusts, int batchNo)
        {
            ComStockEntrustResponse response = new ComStockEntrustResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            List<Bribebex.TradeApi.EntrustRequest> requests = new List<Bribebex.TradeApi.EntrustRequest>();

            // Shareholder accounts are resolved for every request before anything is sent. One
            // unknown exchange rejects the whole batch and nothing is submitted.
            foreach (var entrust in entrusts)
            {
                string exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(entrust.ExchangeType);
                string account = string.Empty;
                if (SecuUser.TradeData.StockAccountInfos != null)
                {
                    StockAccountQryResponse stockAccount = SecuUser.TradeData.StockAccountInfos.FirstOrDefault(ac => ac.ExchangeType == exchangeType);
                    if (stockAccount != null)
                    {
                        account = stockAccount.StockAccount;
                    }
                }
                if (string.IsNullOrEmpty(account))
                {
                    response.HasError = true;
                    response.ErrorInfo = string.Format("未找到交易所{0}的股东账户", exchangeType);
                    // Returns before the event is used, so the caller is never blocked on this
                    // path.
                    return response;
                }

                #region 批量委托柜台请求
                requests.Add(new Bribebex.TradeApi.EntrustRequest(SecuUser)
                {
                    BatchNo = batchNo,
                    ExchangeType = exchangeType,
                    StockAccount = account,
                    StockCode = entrust.StockCode,
                    EntrustBs = entrust.EntrustBS == EntrustBS.EntrustBS_nt_Buy ? Bribebex.TradeApi.EntrustBs.Buy : Bribebex.TradeApi.EntrustBs.Sell,
                    EntrustAmount = entrust.EntrustAmount,
                    EntrustPrice = entrust.EntrustPrice,
                    EntrustProp = string.IsNullOrEmpty(entrust.EntrustProp) ? "0" : entrust.EntrustProp,
                    PtEntrustSrc = 1
                });
                #endregion
            }
            Task.Run(async () =>
            {
                // The batch call's result is not inspected, so the response reports success
                // whenever the shareholder accounts resolved.
                await SecuUser.StockBatchEntrust(requests);
                are.Set();
            });
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 股票撤单
        /// </summary>
        /// <param name="withdraw"></param>
        /// <returns></returns>
        public StockWithdrawResponse StockWithdrawEntrust(StockWithdrawEntrustRequest withdraw)
        {
            StockWithdrawResponse response = new StockWithdrawResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // Uses GetErlyExchangeType so that CTP counters receive their own exchange code.
                Bribebex.TradeApi.WithdrawEntrustResponse rep = await SecuUser.StockWithdrawEntrust(GetErlyExchangeType(withdraw.ExchangeType), withdraw.EntrustNo);
                if (rep != null)
                {
                    // BatchNo is echoed from the request in every branch; the entrust number is
                    // taken from the reply only on success.
                    if (rep.ResultCode == 0)
                    {
                        response.AccountID = withdraw.AccountID;
                        response.BatchNo = withdraw.BatchNo;
                        response.EntrustNo = rep.Entrust.EntrustNo;
                        response.HasError = false;
                        response.ErrorInfo = null;
                    }
                    else
                    {
                        response.AccountID = withdraw.AccountID;
                        response.BatchNo = withdraw.BatchNo;
                        response.EntrustNo = 0;
                        response.HasError = true;
                        response.ErrorInfo = rep.ResultInfo;
                    }
                }
                else
                {
                    response.AccountID = withdraw.AccountID;
                    response.BatchNo = withdraw.BatchNo;
                    response.EntrustNo = 0;
                    response.HasError = true;
                    response.ErrorInfo = "期货返回为空";
                }
                are.Set();
            });
            are.WaitOne();
            return response;
        }
        /// <summary>
        /// 批量股票撤单
        /// </summary>
        /// <param name="withdraws"></param>
        /// <returns></returns>
        public ComStockWithdrawResponse ComStockWithdrawEntrust(List<StockWithdrawEntrustRequest> withdraws)
        {
            ComStockWithdrawResponse response = new ComStockWithdrawResponse();
            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                // A batch cancel with a null argument is issued first. After that each entrust is
                // withdrawn one by one, in list order, and each is awaited before the next.
                await SecuUser.StockBatchCancel(null);
                foreach (var withdraw in withdraws)
                {
                    await SecuUser.StockWithdrawEntrust(GetErlyExchangeType(withdraw.ExchangeType), withdraw.EntrustNo);
                }
                // Individual withdraw results are not checked, so the combined response always
                // reports success once all calls return.
                response.HasError = false;
                response.ErrorInfo = null;
                are.Set();
            });
            are.WaitOne();

            return response;
        }

        // ---- from DataApi.SecuEntrust.cs
        public ETFApplyResonse ETFApply(ETFApplyRequest apply)
        {
            ETFApplyResonse response = new ETFApplyResonse();

            // The caller blocks on this event until the background task has finished. This turns
            // the awaitable ETF call into a synchronous method, so the response is only read after
            // the task has written to it.
            AutoResetEvent are = new AutoResetEvent(false);

            Task.Run(async () =>
            {
                var request = new FutuETFApplyRequest(FutuUser)
                {
                    ApplyCode = apply.ApplyCode,
                    ApplyAmount = apply.ApplyAmount,
                    ContractType = apply.ContractType,
                    Domain = apply.Domain,
                    Cash = apply.Cash,
                };

                var reply = await FutuUser.Api.ETFApply(request);
                if (!reply.HasError)
                {
                    // Only the first result item's IOPV is copied, and the loop stops there. If
                    // the reply has an error or no items, the caller gets a response with default
                    // values.
                    foreach (FutuETFApplyResponse p in reply.Result)
                    {
                        response.IOPV = p.IOPV;
                        break;
                    }
                }

                are.Set();
            });

            are.WaitOne();

            return response;
        }
        public ETFRedeemResponse ETFRedeem(ETFRedeemRequest redeem)
        {
            ETFRedeemResponse response = new ETFRedeemResponse();

            AutoResetEvent are = new AutoResetEvent(false);

            Task.Run(async () =>
            {
                var request = new FutuETFRedeemRequest(FutuUser)
                {
                    RedeemCode = redeem.ApplyCode,
                    RedeemAmount = redeem.ApplyAmount,
                    ContractType = redeem.ContractType,
                    Domain = redeem.Domain,
                    Cash = redeem.Cash,
                };

                var reply = await FutuUser.Api.ETFRedeem(request);
                if (!reply.HasError)
                {
                    // As with apply, only the first redeem result supplies IOPV. An error or an
                    // empty result leaves the defaults in place.
                    foreach (FutuETFRedeemResponse p in reply.Result)
                    {
                        response.IOPV = p.IOPV;
                        break;
                    }
                }

                are.Set();
            });

            are.WaitOne();

            return response;
        }
        public StockQryBalanceResponse QueryStockBalance(string account)
        {
            StockQryBalanceResponse response = new StockQryBalanceResponse();

            AutoResetEvent are = new AutoResetEvent(false);
            Task.Run(async () =>
            {
                var req = new QryBalanceRequest(SecuUser)
                {
                    FundAccount = SecuUser.FundAccount,
                    Password = SecuUser.Password
                };
                var reply = await SecuUser.Api.QueryBalance(req);
                if (!reply.HasError)
                {
                    // Every returned record writes to the same response fields, so when there are
                    // several records the last one's values are what the caller sees.
                    foreach (var purchase in reply.Result)
                    {
                        response.TotalBalance = purchase.TotalAsset;
                        response.HoldBanlance = purchase.HoldBanlance;
                        response.TotalBalance = purchase.TotalBalance;
                    }
                }

                are.Set();
            });

            are.WaitOne();
            return response;
        }
        public List<StockEntrustQueryResponse> QueryStockDeal(string entrustNo)
        {
            AutoResetEvent are = new AutoResetEvent(false);
            List<StockEntrustQueryResponse> list = new List<StockEntrustQueryResponse>();
            Task.Run(async () =>
            {
                // The deal query is narrowed to this single entrust number.
                var req = new QueryByEntrustNoRequest(SecuUser)
                {
                    EntrustNos = new string[] { entrustNo },
                };
                var reply = await SecuUser.Api.QueryDealList(req);
                // On error the caller gets an empty list rather than an exception.
                if (!reply.HasError)
                {
                    foreach (var p in reply.Result)
                    {
                        list.Add(new StockEntrustQueryResponse()
                        {
                            AccountID = SecuUser.FundAccount,
                            DealNo = p.DealNo,
                            EntrustNo = p.EntrustNo,
                            StockName = p.StockName,
                            StockCode = p.StockCode,
                            DealBs = ResponseConvert.QryDealConvert(p.DealBs),
                            BusinessPrice = p.DealPrice,
                            BusinessAmount = p.DealVol,
                            BusinessBalance = p.DealBalance,
                            BusinessTime = p.DealTime
                        });
                    }
                }

                are.Set();
            });

            are.WaitOne();
            return list;
        }
        // ---- from DataApi.Closures.cs: this order batch goes through ISecuApi.MarketBatchEntrust and ComStockEntrustResponse.Responses, which no file holds
        /// <summary>
        /// Sends several orders in one market batch call and adds one response per order to the
        /// shared response.
        /// </summary>
        private sealed class BatchEntrustClosure
        {
            public DataApi owner;
            public List<EntrustRequest> requests;
            public List<StockEntrustRequest> entrusts;
            public int batchNo;
            public ComStockEntrustResponse response;
            public AutoResetEvent are;

            internal async Task EntrustAsync()
            {
                // The batch number and item count are sent as strings; the count always equals the
                // number of items in this request.
                var request = new MarketBatchEntrustRequest(owner.SecuUser)
                {
                    Items = requests,
                    MarketExpBatch = batchNo.ToString(),
                    MarketExpCount = requests.Count.ToString()
                };

                var reply = await owner.SecuUser.Api.MarketBatchEntrust(request);
                if (reply.HasError)
                {
                    response.HasError = true;
                    response.ErrorInfo = reply.ErrorInfo;
                }
                else
                {
                    // Pairs broker reply i with requests[i] and entrusts[i] by position, so the
                    // broker's Responses list must follow the request order and hold at least
                    // requests.Count entries, or indexing throws before the event is set.
                    for (int i = 0; i < requests.Count; i++)
                    {
                        response.Responses.Add(new StockEntrustResponse()
                        {
                            HasError = reply.Response.Responses[i].ErrorNo != 0,
                            ErrorInfo = reply.Response.Responses[i].ErrorInfo,
                            EntrustTime = reply.Response.Responses[i].EntrustTime,
                            EntrustNo = reply.Response.Responses[i].EntrustNo,
                            EntrustDate = int.Parse(DateTime.Now.ToString("yyyyMMdd")),
                            BatchNo = entrusts?[i].BatchNo,
                            StockCode = requests?[i].StockCode,
                            EntrustBS = entrusts?[i].EntrustBS,
                        });
                    }
                }

                are.Set();
            }
        }
    }
}
