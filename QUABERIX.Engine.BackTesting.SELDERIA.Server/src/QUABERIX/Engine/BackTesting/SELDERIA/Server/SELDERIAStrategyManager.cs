/*
 * Keeps a local cache of factor strategies and strategy directories backed by a remote service
 * reached through SELDERIAStatic.Api. GetStrategies and GetStrategyDirectories reload these caches
 * from the service. GetStrategy, GetStrategyDirectory and GetStrategiesInDirectory read only the
 * cached lists, so a reload must run first, as Initialize does. Writes go to the service;
 * directory changes then reload the directory cache, while Save appends to and Delete filters the
 * strategy cache locally. Strategies returned by GetStrategies, Save and CreateDefaultStrategy get
 * StrategyEngine set to "selderia".
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using TORREBEX.Log;

namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
  public class SELDERIAStrategyManager : BaseStrategyManager
    {
        private List<FactorStrategy> _factorStrategys = new List<FactorStrategy>();

        private List<IStrategyDirectory> _factorCategorys = new List<IStrategyDirectory>();

        public override string StrategyPersistKey { get; set; }

        /// <summary>
        /// Uses the service's demo strategy when one comes back. Otherwise it builds a fallback
        /// with empty content, a 2017 date range and a start balance of "500".
        /// </summary>
        public override StrategyInfo CreateDefaultStrategy(string businessType)
        {
            // 添加默认策略
            var res = SELDERIAStatic.Api.GetDemoStrategy();

            if (res != null && res.Strategy != null)
            {
                var strategy = res.Strategy;
                strategy.StrategyEngine = "selderia";

                return strategy;
            }
            else
            {
                return new StrategyInfo()
                {
                    StrategyEngine = "selderia",
                    StrategyContent = string.Empty,
                    StartDate = new DateTime(2017, 1, 1),
                    EndDate = new DateTime(2017, 12, 31),
                    StartBalance = "500"
                };
            }
        }

        public override bool SupportStrategyDirectory { get; set; }





        public SELDERIAStrategyManager()
        {
            Console.WriteLine(SELDERIAStatic.UserId);
            // Reports that this manager handles strategy directories, which the directory members
            // below implement.
            SupportStrategyDirectory = true;
        }


        /// <summary>
        /// 初始化执行
        /// </summary>
       

        public override void Initialize()
        {
            var mUserId = QUABERIX.Core.QuaberixContext.GetConfig("UserId");
            // The persist key is built from the UserId setting; for example, user "42" gives
            // "42:FactorService".
            StrategyPersistKey = $"{mUserId}:FactorService";
            BacktestPersistService.GetService(StrategyPersistKey);

            // Fills both caches so that later lookups have data without another service call.
            GetStrategies();
            GetStrategyDirectories();
        }

        // 删除策略
        public override async void Delete(string strategyid)
        {
            // The cache drops it at once, as a new list: a caller may still be walking the old one
            // (SELDERIAServerEntry deletes inside a loop over GetStrategies).
            _factorStrategys = _factorStrategys.Where(o => o.StrategyId != strategyid).ToList();
            // This runs after the cache is already trimmed. Being async void, it does not tell the
            // caller when or whether the service delete finishes.
            await SELDERIAStatic.Api.DeleteStrategy(strategyid);

        }

        public override IEnumerable<StrategyInfo> GetStrategies()
        {

            var res = SELDERIAStatic.Api.GetStrategies();
            // A null response or list returns an empty sequence and leaves the previous cache as
            // it was.
            if (res == null || res.FactorList == null)
                return Enumerable.Empty<StrategyInfo>();

           // 拷贝列表防止列表改变导致异常
            var ilist = res.FactorList.Take(res.FactorList.Count()).ToList();
            this._factorStrategys = ilist;

            // Sets the engine tag in place, on the same objects the cache holds.
            _factorStrategys.ForEach(o => o.StrategyEngine = "selderia");

            // Returns the cache list itself. A later Save adds to this list, while Delete and the
            // next GetStrategies replace the field with a new list.
            return _factorStrategys;
        }

        public override StrategyInfo GetStrategy(string strategyId)
        {
            // Looks only in the cache and gives null for an id that has not been loaded.
            return _factorStrategys.FirstOrDefault(o => o.StrategyId == strategyId);
        }

        // 更新策略
        public override async void Update(StrategyInfo strategy)
        {
            try
            {
                // Failures are logged and not rethrown, and the async void caller never waits for
                // the result.
                await SELDERIAStatic.Api.UpdateStrategy(strategy);
            }
            catch (Exception ex)
            {
                HsLogger.Instance.LogException(ex);
            }

        }

        // 新增策略
        public override string Save(StrategyInfo strategy)
        {
            var res = SELDERIAStatic.Api.CreateStrategy(strategy);

            // Throws StrategyException for a nonzero ErrorNo before Strategy is read.
            CheckResponse(res);

            var strategyInfo = res.Strategy;
            // A success with no strategy returns an empty id and adds nothing to the cache.
            if (strategyInfo == null)
                return string.Empty;

            strategyInfo.StrategyEngine = "selderia";

            // Cached at once, so GetStrategy finds the new id without a reload.
            _factorStrategys.Add(strategyInfo);

            return strategyInfo.StrategyId;
        }



        // 删除策略类族
        public override void DeleteStrategyDirectory(string directoryId)
        {
            SELDERIAStatic.Api.DeleteFactorCategory(directoryId);
            GetStrategyDirectories();

        }

        // 获取策略类族入口
        public override IEnumerable<IStrategyDirectory> GetStrategyDirectories()
        {

            // 从服务获取策略类族
            _factorCategorys = SELDERIAStatic.Api.GetFactorCategories().ToList();

            return _factorCategorys;
        }

        // 获取策略类族相关接口
        public override IStrategyDirectory GetStrategyDirectory(string directoryId)
        {


            return _factorCategorys.FirstOrDefault(o => o.DirectoryId == directoryId);
        }

        // 获取策略目录的子目录
        public override IEnumerable<IStrategyDirectory> GetChildStrategyDirectory(string directoryId)
        {
            // A null or empty id means the root. This reloads both caches and returns the
            // top-level directories, whose ParentDirectoryId is null or empty; any other id only
            // filters the cached list.
            if (string.IsNullOrEmpty(directoryId))
            {
                GetStrategies();
                GetStrategyDirectories();

                return _factorCategorys.Where(o => string.IsNullOrEmpty(o.ParentDirectoryId));
            }

            return _factorCategorys.Where(o => o.ParentDirectoryId == directoryId);
        }

        // 添加策略目录
        public override string AddStrategyDirectory(string directoryName, string directoryId)
        {
            // 直接用服务接口设置目录
            var addDirectoryRes = SELDERIAStatic.Api.AddFactorCategory(directoryName, directoryId);

            GetStrategyDirectories();

            return addDirectoryRes;
        }

        // 获取策略类族中的策略
        public override IEnumerable<IStrategy> GetStrategiesInDirectory(string directoryId)
        {

            // An empty id lists strategies with no CategoryId. The wrappers keep the id exactly as
            // passed, null or "", and are created anew on each enumeration.
            if (string.IsNullOrEmpty(directoryId))
            {
                return _factorStrategys.Where(o => string.IsNullOrEmpty(o.CategoryId)).Select(o => new SELDERIAStrategy()
                {
                    StrategyInfo = o,
                    DirectoryId = directoryId
                });
            }

            return _factorStrategys.Where(o => o.CategoryId == directoryId).Select(o => new SELDERIAStrategy()
            {
                StrategyInfo = o,
                DirectoryId = directoryId
            });
        }

        // 设置策略目录
        public override void SetStrategyDirectory(string strategyId, string directoryId)
        {
            var st = _factorStrategys.FirstOrDefault(o => o.StrategyId == strategyId);

            if (st == null)
                return;

            // The cached object changes before Update, so the cache shows the new directory even
            // when the service update fails and is only logged.
            st.CategoryId = directoryId;

            Update(st);


        }

        // 修改策略目录名称
        public override void UpdateStrategyDirectoryName(string directoryId, string directoryName)
        {
            // 调用服务器接口重命名

            SELDERIAStatic.Api.UpdateFactorCategory(directoryId, directoryName);
            GetStrategyDirectories();

        }

        private void CheckResponse(CommonResponse response)
        {
            // ErrorNo 0 means success. Any other value, such as 5, becomes the exception's
            // ExceptionNo, with ErrorInfo as ExceptionInfo.
            if (response.ErrorNo != 0)
            {
                // 抛出异常
                throw new StrategyException
                {
                    ExceptionNo = response.ErrorNo,
                    ExceptionInfo = response.ErrorInfo
                };
            }
        }



        /// <summary>
        /// Pairs a cached StrategyInfo with the directory id it was listed under in
        /// GetStrategiesInDirectory.
        /// </summary>
        public class SELDERIAStrategy : IStrategy
        {
            public StrategyInfo StrategyInfo { get; set; }
            public string DirectoryId { get; set; }
        }

    }
}
