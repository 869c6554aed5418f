/*
 * Keeps, for each strategy key, the entrust numbers placed through it, so that order and deal
 * queries can be narrowed to that strategy. GetInstance hands out one instance per key, and the
 * constructor loads the numbers saved earlier from a JSON file under the fund account's folder.
 * Entrust and BatchEntrust send orders through SecuUser and record the returned numbers. They then
 * look the new orders up in TradeData and publish entrust or deal update events, depending on
 * status. A background task appends the numbers and rewrites the file, and readers take the same
 * lock before touching the shared list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 这是委托的相关处理，为CS式插件提供相关方法。
    /// </summary>
    public class PluginEntrustService
    {
        /// <summary>
        /// These three properties resolve through IoC on every access rather than caching, so each
        /// call reads the current Global.SecuUser.
        /// </summary>
        private IEventAggregator EventAggregator => IoC.Get<IEventAggregator>();
        private Global Global => (Global)IoC.Get<IGlobal>();
        private SecuUser SecuUser => Global.SecuUser;

        /// <summary>
        /// JSON 数据文件路径
        /// </summary>
        private string Path { get; set; }

        /// <summary>
        /// 委托编号列表
        /// </summary>
        private List<string> EntrustNoList { get; set; }
        private readonly object EntrustNoListLocker = new object();


        /// <summary>
        /// 私有构造。
        /// </summary>
        /// <param name="fileName"></param>
        private PluginEntrustService(string fileName)
        {
            EntrustNoList = new List<string>();
            // For fund account F1 and key S1 this gives Data\F1\EntrustData\S1.json. SecuUser must
            // already be set when the first instance for a key is built.
            Path = $@"Data\{SecuUser.FundAccount}\EntrustData\{fileName}.json";
            // The empty list above stays in place when loading returns null, so a key with no file
            // starts with no numbers.
            LoadEntrustNoList();
        }


        /*
         * GetInstance的作用是：
         * PluginEntrustService实例和策略名绑定，便于委托相关查询返回单策略委托结果。
        */
        private static Dictionary<string, PluginEntrustService> InstanceDict = new Dictionary<string, PluginEntrustService>();
        /// <summary>
        /// Repeated calls with the same key return the same instance, so every caller using a key
        /// shares its recorded numbers.
        /// </summary>
        public static PluginEntrustService GetInstance(string key)
        {
            if (InstanceDict.ContainsKey(key))
            {
                return InstanceDict[key];
            }
            else
            {
                var result = new PluginEntrustService(key);
                InstanceDict.Add(key, result);
                return result;
            }
        }


        /// <summary>
        /// 获取成交信息。
        /// </summary>
        /// <param name="filter">缺省显示本账号的所有成交信息。</param>
        /// <param name="onlyThis">缺省只显示本策略的成交信息，false则包含其他渠道发起的委托或单策略委托</param>
        /// <returns></returns>
        public List<DealQryResponse> GetDealInfos(Predicate<DealQryResponse> filter = null, bool onlyThis = true)
        {
            if (filter == null)
            {
                // With no filter, every record from TradeData passes before the optional strategy
                // restriction.
                filter = o => true;
            }

            var result = SecuUser.TradeData.GetDealInfos(filter);
            if (onlyThis)
            {
                lock (EntrustNoListLocker)
                {
                    // Keeps only records whose number this instance has recorded, checking
                    // membership in the list for each record.
                    result = result.FindAll(s => EntrustNoList.Contains(s.EntrustNo));
                }
            }
            return result;
        }
        /// <summary>
        /// 获取委托信息。
        /// </summary>
        /// <param name="filter">缺省显示本账号的所有委托信息。</param>
        /// <param name="onlyThis">缺省只显示本策略的委托信息，false则包含其他渠道发起的委托或单策略委托</param>
        /// <returns></returns>
        public List<EntrustQryResponse> GetEntrustInfos(Predicate<EntrustQryResponse> filter = null, bool onlyThis = true)
        {
            if (filter == null)
            {
                filter = o => true;
            }

            var result = SecuUser.TradeData.GetEntrustInfos(filter);
            if (onlyThis)
            {
                lock (EntrustNoListLocker)
                {
                    result = result.FindAll(s => EntrustNoList.Contains(s.EntrustNo));
                }
            }
            return result;
        }

        /// <summary>
        /// 单笔委托。
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> Entrust(EntrustRequest request)
        {
            var reply = await SecuUser.Api.Entrust(request);
            if (!reply.HasError)
            {
                // The save is queued on a background task, so it may not yet be in the list when
                // this method returns.
                SaveEntrustNoData(new List<string> { reply.Response.EntrustNo });
                var query = SecuUser.TradeData.GetEntrustInfos(i => i.EntrustNo == reply.Response.EntrustNo).FirstOrDefault();
                if (query != null)
                {
                    // Any status other than '0' raises an entrust update. If the order is not yet
                    // in TradeData, no event is published.
                    if (query.EntrustStatus != '0')
                    {
                        PublishResponseEntrustInfosUpdate();
                    }
                    // string.Contains(char) is true when the status is '7' or '8', and either one
                    // also raises a deal update.
                    if ("78".Contains(query.EntrustStatus))
                    {
                        //成交信息可能会变化
                        PublishResponseDealInfosUpdate();
                    }
                }
            }
            return reply;
        }

        /// <summary>
        /// 批量委托。
        /// </summary>
        /// <param name="requests"></param>
        /// <returns></returns>
        public async Task<Reply<BatchEntrustResponse>> BatchEntrust(IList<EntrustRequest> requests)
        {
            var reply = await SecuUser.BatchEntrust(requests);
            // Responses with a null or empty EntrustNo are not recorded. If none carry a number,
            // nothing is saved or published.
            var entrustnos = reply.Response.Responses
                .Where(s => !string.IsNullOrEmpty(s.EntrustNo))
                .Select(s => s.EntrustNo).ToList();
            if (entrustnos.Count > 0)
            {
                SaveEntrustNoData(entrustnos);

                var query = SecuUser.TradeData.GetEntrustInfos(i => entrustnos.Contains(i.EntrustNo));
                // A single event is published however many of the batch's orders match.
                if (query.Count(i => i.EntrustStatus != '0') > 0)
                {
                    PublishResponseEntrustInfosUpdate();
                }
                if (query.Count(i => "78".Contains(i.EntrustStatus)) > 0)
                {
                    //成交信息可能会变化
                    PublishResponseDealInfosUpdate();
                }
            }
            return reply;
        }


        /// <summary>
        /// 判定是否是本策略的委托。
        /// </summary>
        /// <param name="entrustNo"></param>
        /// <returns></returns>
        public bool IsPluginEntrustNo(string entrustNo)
        {
            lock (EntrustNoListLocker)
            {
                return EntrustNoList.Contains(entrustNo);
            }
        }


        /// <summary>
        /// 加载委托编号列表
        /// </summary>
        private void LoadEntrustNoList()
        {
            // The list is read with TypeNameHandling.None, so plain string arrays are expected in
            // the file.
            var list = DataHelper.LoadUserJsonData<List<string>>(Path, true, TypeNameHandling.None);
            if (list != null)
            {
                EntrustNoList = list;
            }
        }

        /// <summary>
        /// 保存委托编号列表
        /// </summary>
        private void SaveEntrustNoData(List<string> list)
        {
            // The append and the file write run together under the lock on a thread-pool task, so
            // readers never see the list mid-update.
            Task.Run(() =>
            {
                lock (EntrustNoListLocker)
                {
                    EntrustNoList.AddRange(list);
                    // The whole list is rewritten each time. AddRange does no duplicate check, so
                    // a number recorded twice is stored twice.
                    DataHelper.SaveUserJsonData(Path, EntrustNoList, TypeNameHandling.None);
                }
            });
        }

        private void PublishResponseEntrustInfosUpdate()
        {
            // Subscribers get this instance as Source, plus the fund account and asset property,
            // to tell which account changed.
            EventAggregator.GetEvent<PubSubEvent<ResponseEntrustInfoUpdateMessage>>().Publish(new ResponseEntrustInfoUpdateMessage
            {
                Source = this,
                FundAccount = SecuUser.FundAccount,
                AssetProp = SecuUser.AssetProp
            });
        }

        private void PublishResponseDealInfosUpdate()
        {
            EventAggregator.GetEvent<PubSubEvent<ResponseDealInfoUpdateMessage>>().Publish(new ResponseDealInfoUpdateMessage
            {
                Source = this,
                FundAccount = SecuUser.FundAccount,
                AssetProp = SecuUser.AssetProp
            });
        }
    }
}
