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
    /// <summary>
    /// 数据服务类(单例)
    /// </summary>
    public partial class DataApi : IDataApi
    {
        #region 单例
        /// <summary>
        /// 获取单例对象
        /// </summary>
        public static DataApi Instance { get { return Singleton<DataApi>.Instance; } }
        #endregion

        #region 接口实现



        // 需登陆用户Action
        public Action<UserType> UserUpdateAction { get; set; }

        /// <summary>
        /// 获取行情服务器时间
        /// </summary>
        /// <returns></returns>
        public DateTime GetTradeServiceTime()
        {
            return DateTime.Now;
        }


        /// <summary>
        /// 获取交易服务器时间
        /// </summary>
        /// <returns></returns>
        public DateTime GetQuoteServiceTime()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        /// <param name="AccountID">用户ID(期货账号ID或投顾账户ID)</param>
        /// <param name="ModelName">模板名称</param>
        /// <param name="Name">配置名或报价模型名(如果ModelName为报价模型时此参数为报价模型名)</param>
        /// <param name="objectJson">序列化后字符串</param>
        public void Save(string AccountID, string ModelName, string Name, string objectJson)
        {
            var localFile = Path.Combine(Global.ConfigPath, AccountID, ModelName, Name + ".pbox");
            var dir = Path.GetDirectoryName(localFile);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            using (var sw = new StreamWriter(localFile))
            {
                sw.Write(objectJson);
            }
        }

        /// <summary>
        /// 加载配置
        /// </summary>
        /// <param name="AccountID">用户ID(期货账号ID或投顾账户ID)</param>
        /// <param name="ModelName">模板名称</param>
        /// <param name="Name">配置名或报价模型名(如果ModelName为报价模型时此参数为报价模型名)</param>
        /// <returns>反序列化后对象(配置或模型)</returns>
        public T Load<T>(string AccountID, string ModelName, string Name) where T : class
        {
            var localFile = Path.Combine(Global.ConfigPath, AccountID, ModelName, Name + ".pbox");
            if (!File.Exists(localFile))
            {
                return null;
            }
            try
            {
                using (StreamReader sr = new StreamReader(localFile))
                {
                    var localserializer = new JsonSerializer();
                    localserializer.TypeNameHandling = TypeNameHandling.Objects;
                    localserializer.Formatting = Formatting.Indented;
                    using (JsonReader reader = new JsonTextReader(sr))
                    {
                        return localserializer.Deserialize<T>(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// 客户端关闭时或注销时调用
        /// </summary>
        public event ControlCloseHandler ControlClosed;
        public void OnClosed()
        {
            ControlClosed?.Invoke();
        }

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
        /// 期货用户对象
        /// </summary>
        public FutuUser FutuUser { get; set; }
        /// <summary>
        /// 期货委托返回事件
        /// </summary>
        public event SELLAFEN.FutuEntrustReturnEventHandler FutuEntrustReturn;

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
        /// 历史委托
        /// 此接口暂时无法使用OPENAPI找不到相应API
        /// </summary>
        public List<FutureHistEntrustQueryResponse> QueryHistFutureEntrust(int start, int end)
        {
            throw new NotImplementedException("未实现历史委托");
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
        #endregion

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


        #region CTP转UFX（内部处理，开放客户余额时需要注释）
        private string DESResult(string c)
        {
            Regex r = new Regex(@"^[a-zA-Z]*");
            return r.Match(c).Groups["Value"].Value;
        }
        #endregion

        #region 委托相关转换

        /// <summary>
        /// CTP转OPENAPI(预留)
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private EntrustBS PreBSTranslate(char c)
        {
            switch (c)
            {
                case '1':
                    {
                        return EntrustBS.Buy;
                    }
                default:
                    {
                        return EntrustBS.Sell;
                    }
            }
        }

        /// <summary>
        /// OPENAPI转CTP(预留)
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private char StructToPreBSTranslate(EntrustBS c)
        {
            switch (c)
            {
                case EntrustBS.Buy:
                    {
                        return '1';
                    }
                default:
                    {
                        return '2';
                    }
            }
        }

        /// <summary>
        /// UFX委托状态转换
        /// </summary>
        private EntrustStatus FutuEntrustStatusTranslate(char c)
        {
            switch (c)
            {
                case '0': //未提交
                    return EntrustStatus.notSubmitted;

                case '1'://未成交
                    return EntrustStatus.allNotDeal;

                case '2'://部分成交后撤单
                    return EntrustStatus.partDealOutWithDraw;

                case '3'://部分成交等待回报
                    return EntrustStatus.partDealWait;

                case '4':
                    return EntrustStatus.allWithDraw;

                case '5'://部分成交
                    return EntrustStatus.partDeal;

                case '6'://废单
                    return EntrustStatus.abandon;

                case '7'://已拒单
                    return EntrustStatus.reject;

                case '8'://挂起
                    return EntrustStatus.hangOn;

                case '9'://失败
                    return EntrustStatus.failure;

                default:
                    return EntrustStatus.unknown;
            }
        }

        private EntrustBS UfxEntrustBSTranslate(char c)
        {
            switch (c)
            {
                case '1':
                    return EntrustBS.Buy;

                default:
                    return EntrustBS.Sell;
            }
        }

        /// <summary>
        /// 转化成UFX的 买卖类型
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private char StructToEntrustBSTranslate(EntrustBS c)
        {
            switch (c)
            {
                case EntrustBS.Buy:
                    {
                        return '1';
                    }
                default:
                    {
                        return '2';
                    }
            }
        }
        #endregion
    }
}
