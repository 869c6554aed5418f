using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using QUABERIX.Adapter.Communication;

namespace QUABERIX.Engine.BackTesting
{
    /// <summary>
    /// 回测引擎的基类：派生引擎运行策略，经 OnMessageEvent、OnDebugEvent、OnResultEvent 把消息、调试状态与结果交给订阅者。
    /// </summary>
    public abstract class BaseStrategyEngine
    {
        private readonly Dictionary<string, string> _configs = new Dictionary<string, string>();

        public event EventHandler<List<IMessage>> MessageEvent;
        public event EventHandler<DebugMessage> DebugEvent;
        public event EventHandler<ResultMessage> ResultEvent;

        public ResultMessage Result { get; set; }

        public bool IsRunning { get; set; }

        /// <summary>引擎另外支持的功能</summary>
        public StrategyEngineAbility ExtraAbility { get; set; }

        public abstract void Initialize();

        public abstract BaseStrategyEngine CreateInstance();

        /// <summary>回测一个策略：引擎建起其回测作业在后台运行，进度、日志与结果经消息与结果事件交回。</summary>
        public abstract void StartBacktest(StrategyInfo strategy);

        public abstract void StopBacktest();

        public virtual IList<StrategyKLineInfo> GetKLineByRange(string prodCode, string marketCode, DateTime startDateTime, DateTime endDateTime)
        {
            return new List<StrategyKLineInfo>();
        }

        /// <summary>
        /// 登录后交来量化服务的会话 Cookie：放入共享的登录凭据（保留机构代码），引擎再按当前配置重新初始化。
        /// </summary>
        public virtual void UpdateCookie(List<Cookie> cookies)
        {
            var container = new CookieContainer();
            foreach (var cookie in cookies)
            {
                container.Add(cookie);
            }
            Authentication.Instance.Credential = new Credential { CookieContainer = container, OrgCode = Authentication.Instance.Credential?.OrgCode };
            Initialize();
        }

        public string GetConfig(string key)
        {
            string value;
            return key != null && _configs.TryGetValue(key, out value) ? value : null;
        }

        public void SetConfig(string key, string value)
        {
            _configs[key] = value;
        }

        protected virtual void OnMessageEvent(IEnumerable<IMessage> messages)
        {
            MessageEvent?.Invoke(this, (messages ?? Enumerable.Empty<IMessage>()).ToList());
        }

        protected virtual void OnDebugEvent(DebugMessage message)
        {
            DebugEvent?.Invoke(this, message);
        }

        protected virtual void OnResultEvent(ResultMessage result)
        {
            IsRunning = false;
            ResultEvent?.Invoke(this, result);
        }
    }

    /// <summary>
    /// 策略管理的基类：各引擎保存、读取、删除策略，管理策略目录。
    /// </summary>
    public abstract class BaseStrategyManager
    {
        public virtual string StrategyPersistKey { get; set; }
        public virtual bool SupportStrategyDirectory { get; set; }

        public abstract void Initialize();
        public abstract StrategyInfo CreateDefaultStrategy(string businessType = null);
        public abstract IEnumerable<StrategyInfo> GetStrategies();
        public abstract StrategyInfo GetStrategy(string strategyId);
        public abstract string Save(StrategyInfo strategy);
        public abstract void Update(StrategyInfo strategy);
        public abstract void Delete(string strategyId);

        /// <summary>公式指标的设置，引擎不支持时为空</summary>
        public virtual string GetQformulaIndex() { return null; }
        public virtual void UpdateQformulaIndex(string qFormulaIndex) { throw new NotSupportedException(); }

        public virtual IEnumerable<IStrategyDirectory> GetStrategyDirectories() { return Enumerable.Empty<IStrategyDirectory>(); }
        public virtual IStrategyDirectory GetStrategyDirectory(string directoryId) { return null; }
        public virtual IEnumerable<IStrategyDirectory> GetChildStrategyDirectory(string directoryId) { return Enumerable.Empty<IStrategyDirectory>(); }
        public virtual IEnumerable<IStrategy> GetStrategiesInDirectory(string directoryId) { return Enumerable.Empty<IStrategy>(); }
        public virtual string AddStrategyDirectory(string directoryName, string directoryId) { throw new NotSupportedException(); }
        public virtual void DeleteStrategyDirectory(string directoryId) { throw new NotSupportedException(); }
        public virtual void UpdateStrategyDirectoryName(string directoryId, string directoryName) { throw new NotSupportedException(); }
        public virtual void SetStrategyDirectory(string strategyId, string directoryId) { throw new NotSupportedException(); }
    }
}
