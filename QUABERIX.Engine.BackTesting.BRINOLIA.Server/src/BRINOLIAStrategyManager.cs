/*
 * Connects the backtesting strategy manager to a remote strategy API reached through
 * BRINOLIAStatic.Api, without storing strategies locally. Listing, lookup, creation, update and
 * deletion each call that API. Synchronous methods block on async calls through
 * RequestExtensions.RunSync, while Delete and UpdateQformulaIndex start their call without waiting
 * for it. Directories are not supported: the constructor clears the flag, the directory-changing
 * methods do nothing, and only the root directory lists strategies. StrategyPersistKey stays unset
 * until Initialize runs.
 */
using Backtesting.Client;
using QUABERIX.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUABERIX.Engine.BackTesting.BRINOLIA.Server
{
    public class BRINOLIAStrategyManager : BaseStrategyManager
    {
        public override string StrategyPersistKey { get; set; }

        public override StrategyInfo CreateDefaultStrategy(string businessType = null)
        {
            // The value "计划交易格式" is sent to the API as "计划交易", and that same mapped value is
            // stored on the returned strategy.
            if (businessType == "计划交易格式") businessType = "计划交易";
            StrategyResponse response = BRINOLIAStatic.Api.CreateNewStrategy(businessType);
            // Every new strategy gets a daily frequency. When the response or its strategy is
            // missing, null is returned unchanged.
            if (response?.Strategy != null)
            {
                response.Strategy.Frequency = "1d";
                response.Strategy.BusinessType = businessType;
            }
            return response?.Strategy;
        }

        public override bool SupportStrategyDirectory { get; set; }

        public BRINOLIAStrategyManager()
        {
            Console.WriteLine(BRINOLIAStatic.UserId);
            this.SupportStrategyDirectory = false;
        }


        public override void Initialize()
        {
            // The persistence key is per terminal, e.g. id "ABC" gives "BRINOLIA_ABC".
            string uniqueId = QuaberixContext.GetConfig("TerminalUniqueId");
            this.StrategyPersistKey = $"BRINOLIA_{uniqueId}";
            BacktestPersistService.GetService(this.StrategyPersistKey);
        }

        /// <summary>
        /// Because the method is async void, it returns to the caller before the deletion request
        /// completes.
        /// </summary>
        public override async void Delete(string strategyid)
        {
            await BRINOLIAStatic.Api.DeleteStrategy(strategyid);
        }

        public override IEnumerable<StrategyInfo> GetStrategies()
        {
            var response = BRINOLIAStatic.Api.GetStrategyList();
            if (response == null || response.Data == null)
            {
                return Enumerable.Empty<StrategyInfo>();
            }
            return response.Data;
        }

        /// <summary>
        /// Fetches the whole list and returns the first strategy whose id matches. It returns null
        /// when nothing matches or when the response or its data is missing.
        /// </summary>
        public override StrategyInfo GetStrategy(string strategyId)
        {
            var response = BRINOLIAStatic.Api.GetStrategyList();
            return response?.Data?.FirstOrDefault(a => a.StrategyId == strategyId);
        }

        public override void Update(StrategyInfo strategy)
        {
            // A strategy that is not an BRINOLIAStrategyInfo is passed as null.
            RequestExtensions.RunSync(() =>
                     BRINOLIAStatic.Api.UpdateStrategy(strategy as BRINOLIAStrategyInfo));
        }

        public override string Save(StrategyInfo strategy)
        {
            var response =
                RequestExtensions.RunSync(() => BRINOLIAStatic.Api.CreateStrategy(strategy as BRINOLIAStrategyInfo));
            // Gives the id the server assigned, or null when no strategy came back.
            return response?.Strategy?.StrategyId;
        }

        /// <summary>
        /// Does nothing, in line with SupportStrategyDirectory being false.
        /// </summary>
        public override void DeleteStrategyDirectory(string directoryId)
        {
        }

        public override IEnumerable<IStrategyDirectory> GetChildStrategyDirectory(string directoryId)
        {
            return Enumerable.Empty<IStrategyDirectory>();
        }

        public override IEnumerable<IStrategy> GetStrategiesInDirectory(string directoryId)
        {
            // A null or empty id means the root. Each strategy is wrapped with an empty
            // DirectoryId, and any other id yields nothing.
            if (string.IsNullOrEmpty(directoryId))
            {
                return this.GetStrategies().Select(a => new BRINOLIAStrategy { StrategyInfo = a, DirectoryId = string.Empty });
            }

            return Enumerable.Empty<IStrategy>();
        }

        public override void SetStrategyDirectory(string strategyId, string directoryId)
        {
        }

        public override void UpdateStrategyDirectoryName(string directoryId, string directoryName)
        {
        }

        public override string GetQformulaIndex()
        {
            var response = RequestExtensions.RunSync(() => BRINOLIAStatic.Api.GetQFormulaIndex());
            // A nonzero ErrorNo means the formula index could not be read, so an empty string is
            // returned instead.
            if (response.ErrorNo != 0)
            {
                return string.Empty;
            }
            return response.Formula;
        }

        public override async void UpdateQformulaIndex(string qFormulaIndex)
        {
            await BRINOLIAStatic.Api.UpdateQFormulaIndex(qFormulaIndex);
        }

        /// <summary>
        /// Pairs a strategy's info with the directory it is listed under.
        /// </summary>
        public class BRINOLIAStrategy : IStrategy
        {
            public StrategyInfo StrategyInfo { get; set; }

            public string DirectoryId { get; set; }
        }
    }
}
