/*
 * Provides the singleton data service for the arbitrage tool. It stores per-account configuration
 * as JSON text in ".pbox" files under Global.ConfigPath, and reads those files back into typed
 * objects. It exposes a close event that clients subscribe to and that OnClosed raises. It also
 * holds private helpers that map single-character order codes to the EntrustBS and EntrustStatus
 * enums and back. Save and Load build the same folder and file path from their three string
 * arguments, so a value written by Save is found by Load only when the same arguments are given.
 */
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
            // Reads the local machine clock; no server is contacted, so the value follows this
            // computer's clock and time zone.
            return DateTime.Now;
        }


        /// <summary>
        /// 获取交易服务器时间
        /// </summary>
        /// <returns></returns>
        public DateTime GetQuoteServiceTime()
        {
            // Same as GetTradeServiceTime: the local machine time is returned, not a time fetched
            // from a remote service.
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
            // The path is ConfigPath/AccountID/ModelName/Name.pbox; for example, AccountID "A1",
            // ModelName "M" and Name "cfg" give ConfigPath\A1\M\cfg.pbox, and Load composes the
            // identical path.
            var localFile = Path.Combine(Global.ConfigPath, AccountID, ModelName, Name + ".pbox");
            var dir = Path.GetDirectoryName(localFile);
            // The folder is created first because StreamWriter throws when a directory in the path
            // does not exist.
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // This StreamWriter constructor overwrites any existing file rather than appending, so
            // each Save replaces the previous configuration with the same name.
            using (var sw = new StreamWriter(localFile))
            {
                // The text is written as given; serialization is the caller's job, so the string
                // must already be JSON that Load can deserialize into the requested type.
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
            // A missing file yields null, the same result as a file that fails to parse, so
            // callers cannot tell the two cases apart.
            if (!File.Exists(localFile))
            {
                return null;
            }
            try
            {
                using (StreamReader sr = new StreamReader(localFile))
                {
                    var localserializer = new JsonSerializer();
                    // With TypeNameHandling.Objects the reader honours "$type" entries in the
                    // JSON, which lets derived types be restored when T is a base class or
                    // interface.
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
                // Any read or parse error is logged and swallowed, and null is returned instead of
                // the exception.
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
            // The null-conditional call skips raising the event when nothing has subscribed;
            // handlers run synchronously on the calling thread.
            ControlClosed?.Invoke();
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
        /// 历史委托
        /// 此接口暂时无法使用OPENAPI找不到相应API
        /// </summary>
        public List<FutureHistEntrustQueryResponse> QueryHistFutureEntrust(int start, int end)
        {
            throw new NotImplementedException("未实现历史委托");
        }



        #endregion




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
            // Only '1' maps to Buy; every other character, including unexpected ones, maps to
            // Sell.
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
            // This is the inverse of PreBSTranslate: Buy gives '1' and any other value gives '2',
            // so '1' and '2' round-trip, but other input characters come back as '2'.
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
            // Each digit '0' through '9' selects one status; any other character, such as a
            // letter, gives EntrustStatus.unknown rather than an exception.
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

                // '4' means the whole order was withdrawn.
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
            // The same rule as PreBSTranslate applies: '1' is Buy and anything else is Sell.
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
            // Buy becomes '1' and every other EntrustBS value becomes '2', matching the codes that
            // UfxEntrustBSTranslate reads.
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
