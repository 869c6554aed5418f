/*
 * Records menu operations for the logged-in fund account and sends them to the trade API, keeping
 * unsent ones in memory and in a per-account JSON file. AddMenuOperation only enqueues; one
 * background consumer moves each record into a keyed concurrent cache and uploads early when the
 * cache grows past the limit. Two timers upload at a random 30 to 60 minute interval and save
 * every 5 minutes. Init must run first, because it reads the recording switch and sets secuUser. A
 * successful upload removes the sent records from the cache and rewrites the file, and on startup
 * the file is merged back and uploaded.
 */
using QUABERIX.Common.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 菜单操作埋点服务
    /// </summary>
    public static class MenuOperationService
    {
        #region Fields

        /// <summary>
        /// 菜单操作缓存路径
        /// 为了避免不同账户登录导致数据糅合，需要区分账户保存到各自的文件中；
        /// </summary>
        private const string MENU_OPERATION_CACHE_DATA_PATH = @"Data\{0}\MenuOperationCacheData.json";

        /// <summary>
        /// Once the cache holds more than this many records, the consumer uploads immediately
        /// instead of waiting for the timer.
        /// </summary>
        private const int UPLOAD_MAX_COUNT = 50;  //数据上传限制

        /// <summary>
        /// Init converts this to milliseconds: 5 * 60 * 1000 = 300000.
        /// </summary>
        private const int SAVE_TIME_INTERVAL = 5;  //数据保存定时器间隔，单位：分钟

        #endregion

        #region 系统参数配置信息

        /// <summary>
        /// This switch gates all three public methods. When it is false, Init returns before
        /// creating timers or setting secuUser, and Close and AddMenuOperation do nothing.
        /// </summary>
        private static bool isRecordMenuOperation = false;  //是否开启菜单操作埋点记录

        private static bool isLog = false;  //是否开启菜单操作埋点日志打印

        #endregion

        #region Fields

        private static SecuUser secuUser;

        /// <summary>
        /// The queue between AddMenuOperation callers and the single consumer. CompleteAdding is
        /// not called in this class, so the consumer loop keeps running for the life of the
        /// process.
        /// </summary>
        private static BlockingCollection<MenuOperationInfo> menuOperationCollection = new BlockingCollection<MenuOperationInfo>();

        /// <summary>
        /// Keys come from GetMenuOperationKey. Entries stay here until an upload succeeds, so this
        /// holds every record not yet confirmed sent.
        /// </summary>
        private static ConcurrentDictionary<string, MenuOperationInfo> menuOperationCacheDictionary = new ConcurrentDictionary<string, MenuOperationInfo>();  //菜单操作缓存数据字典

        private static Timer uploadTimer;  //上传定时器

        private static Timer saveTimer;  //保存定时器

        /// <summary>
        /// 保存缓存数据的独写锁
        /// </summary>
        private static readonly object saveLock = new object();

        /// <summary>
        /// When this flag is set, a second save returns at once without writing instead of waiting.
        /// </summary>
        private static bool isSaving = false;  //是否正在保存

        /// <summary>
        /// 上传的独写锁
        /// </summary>
        private static readonly object uploadLock = new object();

        /// <summary>
        /// When this flag is set, a second upload returns at once. Its records are still cached, so
        /// a later round sends them.
        /// </summary>
        private static bool isUploading = false;  //是否正在上传

        private static int uploadTimeInterval;  //数据上传定时器间隔，单位：分钟
        #endregion

        #region Methods

        /// <summary>
        /// 初始化菜单操作埋点服务
        /// </summary>
        public static void Init()
        {
            isRecordMenuOperation = SettingService.Read<bool>("DefaultConfig/IsRecordMenuOperation");
            LogHelper.LogInfo($"isRecordMenuOperation={isRecordMenuOperation}");

            //未开启状态则直接返回
            if (!isRecordMenuOperation)
            {
                return;
            }

            // The log switch is read only when recording is enabled, so with recording off isLog
            // stays false.
            isLog = SettingService.Read<bool>($"{"DefaultConfig/IsRecordMenuOperation"}/IsLog");

            MenuOperationLogInfo("埋点服务初始化开始");

            // secuUser is assigned only here. The save and upload paths read its FundAccount and
            // Api, so they depend on Init having reached this line.
            secuUser = ((Global)IoC.Get<IGlobal>()).SecuUser;

            //开启数据上传定时器
            uploadTimeInterval = new Random().Next(30, 61);
            // Random.Next(30, 61) excludes its upper bound, so the interval is 30 to 60 minutes.
            // For example, 45 gives 45 * 60 * 1000 = 2700000 ms.
            uploadTimer = new Timer(uploadTimeInterval * 60 * 1000);  //30-60分钟的间隔
            uploadTimer.Elapsed += UploadTimer_Elapsed;
            // System.Timers.Timer raises Elapsed on thread-pool threads and repeats by default. A
            // tick can therefore arrive while an upload is still running, and the isUploading
            // guard handles that overlap.
            uploadTimer.Start();

            MenuOperationLogInfo($"数据上传定时器启动，时间间隔为：{uploadTimeInterval}分钟");

            //开启数据保存定时器
            saveTimer = new Timer(SAVE_TIME_INTERVAL * 60 * 1000);  //5分钟的间隔
            saveTimer.Elapsed += SaveTimer_Elapsed;
            saveTimer.Start();

            MenuOperationLogInfo($"数据保存定时器启动，时间间隔为：{SAVE_TIME_INTERVAL}分钟");

            //开启菜单操作集合的处理线程
            HandleMenuOperationCollection();

            //系统启动时检查本地缓存文件，将已有数据上传，上传成功删除该文件
            Task.Run(async () => await UploadLocalMenuOperationCache());

            MenuOperationLogInfo("埋点服务初始化完成");
        }

        /// <summary>
        /// 关闭菜单操作埋点服务
        /// 关闭埋点服务时会取消数据上传定时器，保存数据到缓存；
        /// </summary>
        public static void Close()
        {
            //未开启状态则直接返回
            if (!isRecordMenuOperation)
            {
                return;
            }

            MenuOperationLogInfo("开始关闭埋点服务");

            //关闭数据上传定时器
            if (uploadTimer != null)
            {
                // Stopping and unhooking before the final save keeps a late tick from starting a
                // new upload or save during shutdown. The consumer task is not stopped here.
                uploadTimer.Stop();
                uploadTimer.Elapsed -= UploadTimer_Elapsed;
                uploadTimer.Dispose();
            }

            //关闭数据保存定时器
            if (saveTimer != null)
            {
                saveTimer.Stop();
                saveTimer.Elapsed -= SaveTimer_Elapsed;
                saveTimer.Dispose();
            }

            //保存菜单操作缓存
            SaveMenuOperationCache();

            MenuOperationLogInfo("埋点服务关闭完成");
        }

        /// <summary>
        /// 添加菜单操作
        /// </summary>
        /// <param name="menuId">菜单id</param>
        public static void AddMenuOperation(string menuId, string userAction, int currDate=0, int currTime=0)
        {
            //未开启状态则直接返回
            if (!isRecordMenuOperation)
            {
                return;
            }

            // Now is read once so the date and time come from the same instant. At 14:03:25.120
            // the time becomes 140325120. Passing 0 for either value means use the current one.
            var now = DateTime.Now;
            var menuOperationInfo = new MenuOperationInfo()
            {
                MenuId = menuId,
                UserAction = userAction,
                CurrDate = currDate == 0 ? int.Parse(now.ToString("yyyyMMdd")) : currDate,
                CurrTime = currTime == 0 ? int.Parse(now.ToString("HHmmssfff")) : currTime
            };

            MenuOperationLogInfo($"菜单操作队列集合新增数据：{GetMenuOperationKey(menuOperationInfo)}");

            // This returns immediately; the record reaches the cache later, on the consumer
            // thread.
            menuOperationCollection.Add(menuOperationInfo);
        }

        /// <summary>
        /// 处理菜单操作集合
        /// </summary>
        private static void HandleMenuOperationCollection()
        {
            MenuOperationLogInfo("菜单操作队列线程初始化");

            Task.Run(async () =>
            {
                // A single consumer moves queued records into the cache, so records are added in
                // arrival order and the size check sees each addition.
                foreach (var menuOperationInfo in menuOperationCollection.GetConsumingEnumerable())
                {
                    try
                    {
                        //菜单操作信息添加到缓存
                        AddMenuOperationCache(menuOperationInfo);

                        //若缓存字典数量超过上限，则进行数据上传（正常情况下肯定是上传成功的，缓存字典数量就会变得很少，但异常情况下也兼容不会丢失数据
                        if (menuOperationCacheDictionary.Count > UPLOAD_MAX_COUNT)
                        {
                            MenuOperationLogInfo($"菜单操作缓存数据上传，原因：缓存数量（{menuOperationCacheDictionary.Count}）超过上限（{UPLOAD_MAX_COUNT}）");
                            // The consumer awaits the upload inside the loop, so newly queued
                            // records wait in the collection until it finishes.
                            await UploadMenuOperation();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure is logged, and the loop continues with the next record instead
                        // of ending the consumer.
                        LogHelper.LogException(ex, "菜单操作服务MenuOperationService日志");
                    }
                }
            });
        }

        /// <summary>
        /// 上传本地缓存数据
        /// </summary>
        private static async Task UploadLocalMenuOperationCache()
        {
            MenuOperationLogInfo("本地缓存文件处理开始");

            //菜单操作缓存
            var menuOperationCache = DataHelper.LoadUserToolJsonData<List<MenuOperationInfo>>(string.Format(MENU_OPERATION_CACHE_DATA_PATH, secuUser.FundAccount));
            // A null result skips the merge. File records go through the same TryAdd, so one whose
            // key is already cached is kept only once.
            if (menuOperationCache != null)
            {
                foreach (var menuOperation in menuOperationCache)
                {
                    AddMenuOperationCache(menuOperation);
                }
            }

            //若缓存存在数据则调用接口上传
            if (menuOperationCacheDictionary.Count > 0)
            {
                MenuOperationLogInfo($"本地缓存文件存在数据，开始进行数据上传");
                // This startup upload can overlap a size-triggered upload from the consumer. The
                // isUploading guard lets only one of them run.
                await UploadMenuOperation();
            }
            else
            {
                MenuOperationLogInfo($"本地缓存文件无数据，无需上传");
            }

            MenuOperationLogInfo("本地缓存文件处理结束");
        }

        #region EventHandler

        /// <summary>
        /// 数据上传定时器触发
        /// </summary>
        private static async void UploadTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            MenuOperationLogInfo("菜单操作缓存数据上传，原因：数据定时器触发");
            // Because this handler is async void, an exception here could not be observed.
            // UploadMenuOperation catches its own exceptions, so none escape.
            await UploadMenuOperation();
        }

        /// <summary>
        /// 数据保存定时器触发
        /// </summary>
        private static void SaveTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            MenuOperationLogInfo("菜单操作缓存数据保存，原因：保存定时器触发");
            SaveMenuOperationCache();
        }

        #endregion

        #region 相关方法

        /// <summary>
        /// 菜单操作缓存数据直接保存
        /// </summary>
        private static void SaveMenuOperationCache()
        {
            try
            {
                lock (saveLock)
                {
                    if (isSaving)
                    {
                        return;
                    }
                    isSaving = true;
                }

                // The values are copied to a list first, so the file is written from a snapshot
                // while the cache may keep changing.
                var menuOperationCache = menuOperationCacheDictionary.Values.ToList();  //菜单操作缓存
                // The whole current cache overwrites the file. After a successful upload the file
                // holds only unsent records, and an empty cache writes an empty list.
                DataHelper.SaveUserToolJsonData(string.Format(MENU_OPERATION_CACHE_DATA_PATH, secuUser.FundAccount), menuOperationCache);

                MenuOperationLogInfo($"缓存数据保存至本地文件，保存条数：{menuOperationCache.Count}");

                lock (saveLock)
                {
                    isSaving = false;
                }
            }
            catch (Exception ex)
            {
                // The flag is also cleared on failure; otherwise every later save would return
                // early and nothing would be written again.
                LogHelper.LogException(ex, "菜单操作服务MenuOperationService日志");
                lock (saveLock)
                {
                    isSaving = false;
                }
            }
        }

        /// <summary>
        /// 添加菜单操作缓存数据
        /// </summary>
        /// <param name="menuOperationInfo">菜单操作信息</param>
        private static void AddMenuOperationCache(MenuOperationInfo menuOperationInfo)
        {
            var key = GetMenuOperationKey(menuOperationInfo);

            // TryAdd ignores a record whose key already exists, so an identical menu, action, date
            // and time is kept once; this also drops duplicates merged from the local file.
            if (menuOperationCacheDictionary.TryAdd(key, menuOperationInfo))
            {
                MenuOperationLogInfo($"新增菜单操作缓存数据：{key}");
            }
        }

        /// <summary>
        /// 删除菜单操作缓存数据
        /// </summary>
        /// <param name="menuOperationInfo">菜单操作信息</param>
        private static void DeleteMenuOperationCache(MenuOperationInfo menuOperationInfo)
        {
            var key = GetMenuOperationKey(menuOperationInfo);
            // Removal is by key, so a record already removed or never cached is skipped without
            // error.
            if (menuOperationCacheDictionary.TryRemove(key, out MenuOperationInfo removeMenuOperationInfo))
            {
                MenuOperationLogInfo($"删除菜单操作缓存数据：{key}");
            }
        }

        /// <summary>
        /// 上传菜单操作
        /// </summary>
        private static async Task UploadMenuOperation()
        {
            try
            {
                lock (uploadLock)
                {
                    // A concurrent call is dropped rather than queued.
                    if (isUploading)
                    {
                        MenuOperationLogInfo("正在执行上传，无需重复执行");
                        return;
                    }
                    isUploading = true;
                }

                // Copies are sent, so records cached after this point are neither uploaded nor
                // removed by this round.
                var menuOperationInfos = GetUploadMenuOperationInfos();  //要上传的数据
                MenuOperationLogInfo($"数据上传方法，开始获取需要上传的菜单操作数据，条数：{menuOperationInfos.Count}");

                if (menuOperationInfos.Count > 0)
                {
                    //接口调用
                    var reply = await secuUser.Api.UploadMenuOperation(new UploadMenuOperationRequest(secuUser)
                    {
                        MenuOperationInfos = menuOperationInfos
                    });

                    //接口调用失败，记日志，继续执行下一轮；
                    if (reply.HasError)
                    {
                        // Nothing is removed on failure. The records stay cached, are saved by the
                        // save timer, and are retried on the next timer tick or size trigger.
                        LogHelper.LogError($"接口调用失败，失败原因：{reply.ErrorInfo}", "菜单操作服务MenuOperationService日志");
                    }
                    else
                    {
                        //接口调用成功
                        MenuOperationLogInfo($"接口调用成功");

                        //缓存数据中删除已上传数据
                        foreach (var menuOperationInfo in menuOperationInfos)
                        {
                            // The uploaded items are copies, but they carry the same four fields,
                            // so they rebuild the same keys and remove the cached originals.
                            DeleteMenuOperationCache(menuOperationInfo);
                        }
                        MenuOperationLogInfo($"缓存数据中删除已上传的数据，删除后缓存剩余条数：{menuOperationCacheDictionary.Count}");

                        //保存菜单操作缓存
                        SaveMenuOperationCache();
                    }
                }
                else
                {
                    MenuOperationLogInfo("没有需要上传的数据，结束");
                }

                lock (uploadLock)
                {
                    isUploading = false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, "菜单操作服务MenuOperationService日志");
                lock (uploadLock)
                {
                    // The flag is cleared in the catch too; otherwise every later upload would
                    // return early as if one were running.
                    isUploading = false;
                }
            }
        }

        /// <summary>
        /// 获取上传菜单操作集合信息
        /// </summary>
        /// <returns>菜单操作集合信息</returns>
        private static List<MenuOperationInfo> GetUploadMenuOperationInfos()
        {
            // New objects with only the four fields are built, so the request shares no instances
            // with the cache.
            return menuOperationCacheDictionary.Values.Select(menuOperation => new MenuOperationInfo
            {
                MenuId = menuOperation.MenuId,
                UserAction = menuOperation.UserAction,
                CurrTime = menuOperation.CurrTime,
                CurrDate = menuOperation.CurrDate
            }).ToList();
        }

        #endregion

        #region 内部私有方法

        private static string GetMenuOperationKey(MenuOperationInfo menuOperationInfo)
        {
            // The key joins all four fields; two operations on the same menu with the same action
            // in the same millisecond collapse into one record.
            return $"{menuOperationInfo.MenuId},{menuOperationInfo.UserAction},{menuOperationInfo.CurrDate},{menuOperationInfo.CurrTime}";
        }

        /// <summary>
        /// 菜单操作相关的日志打印
        /// </summary>
        /// <param name="logInfo">日志信息</param>
        private static void MenuOperationLogInfo(string logInfo)
        {
            // isLog is set only when Init runs with recording enabled, so logging is otherwise
            // off.
            if (!isLog)
            {
                return;
            }

            LogHelper.LogInfo(logInfo, "菜单操作服务MenuOperationService日志");
        }

        #endregion
    }
    #endregion
}
