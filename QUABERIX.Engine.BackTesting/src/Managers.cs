using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace QUABERIX.Engine.BackTesting
{
    /// <summary>保存在本机的一个策略。</summary>
    public class PersistedStrategy
    {
        public StrategyInfo StrategyInfo { get; set; }
    }

    /// <summary>
    /// 本机的策略存储：每个键一个 JSON 文件（程序目录下 BacktestStrategy 中），策略按标识增删改。
    /// </summary>
    public class BacktestPersistService
    {
        private static readonly Dictionary<string, BacktestPersistService> Services = new Dictionary<string, BacktestPersistService>();
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        private readonly string _path;
        private readonly List<PersistedStrategy> _strategies;

        private BacktestPersistService(string key)
        {
            var name = string.Concat((key ?? string.Empty).Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
            _path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BacktestStrategy", name + ".json");
            _strategies = File.Exists(_path)
                ? JsonConvert.DeserializeObject<List<PersistedStrategy>>(File.ReadAllText(_path), Settings) ?? new List<PersistedStrategy>()
                : new List<PersistedStrategy>();
        }

        /// <summary>取某个键的存储，第一次取时从文件读入。</summary>
        public static BacktestPersistService GetService(string key)
        {
            lock (Services)
            {
                BacktestPersistService service;
                if (!Services.TryGetValue(key ?? string.Empty, out service))
                {
                    service = new BacktestPersistService(key);
                    Services[key ?? string.Empty] = service;
                }
                return service;
            }
        }

        public IEnumerable<PersistedStrategy> GetStrategies()
        {
            lock (_strategies) return _strategies.ToList();
        }

        public PersistedStrategy GetStrategy(string strategyId)
        {
            lock (_strategies) return _strategies.FirstOrDefault(o => o.StrategyInfo.StrategyId == strategyId);
        }

        public void AddStrategy(StrategyInfo strategy)
        {
            lock (_strategies)
            {
                _strategies.Add(new PersistedStrategy { StrategyInfo = strategy });
                Save();
            }
        }

        /// <summary>换下标识相同的策略；没有这个策略时不变。</summary>
        public void UpdateStrategy(StrategyInfo strategy)
        {
            lock (_strategies)
            {
                var index = _strategies.FindIndex(o => o.StrategyInfo.StrategyId == strategy.StrategyId);
                if (index < 0) return;
                _strategies[index] = new PersistedStrategy { StrategyInfo = strategy };
                Save();
            }
        }

        public void DeleteStrategy(string strategyId)
        {
            lock (_strategies)
            {
                if (_strategies.RemoveAll(o => o.StrategyInfo.StrategyId == strategyId) > 0) Save();
            }
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, JsonConvert.SerializeObject(_strategies, Formatting.Indented, Settings));
        }
    }

    /// <summary>把策略存在本机（BacktestPersistService）的策略管理的基类。</summary>
    public abstract class DefaultStrategyManager : BaseStrategyManager
    {
        public override void Initialize()
        {
            BacktestPersistService.GetService(StrategyPersistKey);
        }
    }

    /// <summary>
    /// 回测引擎的登记处：程序目录中 QUABERIX.Engine.BackTesting.*.dll / .exe 里成对的 XStrategyEngine 与
    /// XStrategyManager 各为一个引擎（名为 X），按文件名排序，第一个能建起来的是默认引擎。
    /// 引擎由其 CreateInstance 建立并初始化，策略管理由 Initialize 初始化。
    /// </summary>
    public static class StrategyEngineManager
    {
        private static List<Tuple<string, BaseStrategyEngine, BaseStrategyManager>> _engines;

        public static IList<BaseStrategyEngine> GetAvaliableEngines()
        {
            return Load().Select(o => o.Item2).ToList();
        }

        public static BaseStrategyEngine GetDefaultEngine()
        {
            return Load().Select(o => o.Item2).FirstOrDefault();
        }

        public static BaseStrategyManager GetDefaultManager()
        {
            return Load().Select(o => o.Item3).FirstOrDefault();
        }

        /// <summary>存入策略所属引擎（StrategyInfo.StrategyEngine，不分大小写）的管理；引擎不明时存入默认引擎。</summary>
        public static string SaveStrategy(StrategyInfo strategy)
        {
            return GetManager(strategy).Save(strategy);
        }

        public static void UpdateStrategy(StrategyInfo strategy)
        {
            GetManager(strategy).Update(strategy);
        }

        private static BaseStrategyManager GetManager(StrategyInfo strategy)
        {
            var engines = Load();
            var entry = engines.FirstOrDefault(o => string.Equals(o.Item1, strategy.StrategyEngine, StringComparison.OrdinalIgnoreCase)) ?? engines.FirstOrDefault();
            if (entry == null) throw new InvalidOperationException("没有可用的回测引擎");
            return entry.Item3;
        }

        private static List<Tuple<string, BaseStrategyEngine, BaseStrategyManager>> Load()
        {
            lock (typeof(StrategyEngineManager))
            {
                if (_engines != null) return _engines;
                _engines = new List<Tuple<string, BaseStrategyEngine, BaseStrategyManager>>();
                var files = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "QUABERIX.Engine.BackTesting.*")
                    .Where(f => f.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(f => f, StringComparer.OrdinalIgnoreCase);
                foreach (var file in files)
                {
                    try
                    {
                        var types = Assembly.LoadFrom(file).GetExportedTypes().Where(t => !t.IsAbstract).ToList();
                        foreach (var engineType in types.Where(t => typeof(BaseStrategyEngine).IsAssignableFrom(t) && t.Name.EndsWith("StrategyEngine")))
                        {
                            var name = engineType.Name.Substring(0, engineType.Name.Length - "StrategyEngine".Length);
                            var managerType = types.FirstOrDefault(t => typeof(BaseStrategyManager).IsAssignableFrom(t) && t.Name == name + "StrategyManager");
                            if (managerType == null) continue;
                            var engine = ((BaseStrategyEngine)Activator.CreateInstance(engineType)).CreateInstance();
                            var manager = (BaseStrategyManager)Activator.CreateInstance(managerType);
                            manager.Initialize();
                            _engines.Add(Tuple.Create(name, engine, manager));
                        }
                    }
                    catch (Exception)
                    {
                        // 建不起来的引擎（如缺少设置或服务不通）不登记
                    }
                }
                return _engines;
            }
        }
    }
}
