using System;
using System.Threading.Tasks;
using System.Timers;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Base for query panels: a refresh that marks the panel busy while it runs, the reload on
    /// initial data, and an optional timer that re-queries every "SystemSetting/ReQueryTime"
    /// seconds while the panel is open and idle.
    /// </summary>
    public abstract class QueryPlugin : Plugin, IQueryPlugin
    {
        private Timer reQueryTimer;

        protected QueryPlugin()
        {
            ShowRefresh = true;
            ShowRefreshIcon = true;
            Filter = o => true;
        }

        /// <summary>
        /// 是否显示刷新
        /// </summary>
        public bool ShowRefresh
        {
            get { return GetValue(() => ShowRefresh); }
            set { SetValue(() => ShowRefresh, value); }
        }

        public bool ShowRefreshIcon
        {
            get { return GetValue(() => ShowRefreshIcon); }
            set { SetValue(() => ShowRefreshIcon, value); }
        }

        /// <summary>
        /// 行过滤
        /// </summary>
        public Predicate<object> Filter
        {
            get { return GetValue(() => Filter); }
            set { SetValue(() => Filter, value); }
        }

        public string QueryProp
        {
            get { return GetValue(() => QueryProp); }
            set { SetValue(() => QueryProp, value); }
        }

        /// <summary>
        /// 刷新后是否定位到最新一条
        /// </summary>
        public bool IsGoToLatest
        {
            get { return SettingService.Read<bool>(Constant.IS_GO_TO_LATEST); }
        }

        /// <summary>
        /// Runs Refresh with the panel marked busy.
        /// </summary>
        public async Task OnRefresh()
        {
            IsIdle = false;
            try
            {
                await Refresh();
            }
            finally
            {
                IsIdle = true;
            }
        }

        /// <summary>
        /// Reloads after initial data (day change, login), with the panel marked busy.
        /// </summary>
        protected async Task OnHandleInit()
        {
            IsIdle = false;
            try
            {
                await HandleInit();
            }
            finally
            {
                IsIdle = true;
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        protected virtual Task Refresh()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        protected virtual Task HandleInit()
        {
            return Refresh();
        }

        /// <summary>
        /// 定时重新查询
        /// </summary>
        protected virtual void ReQuery()
        {
        }

        /// <summary>
        /// Starts the re-query timer; a setting of zero or less leaves it off.
        /// </summary>
        protected void StartReQueryTimer()
        {
            var seconds = SettingService.Read<int>(Constant.REQUERY_TIME);
            if (seconds <= 0 || reQueryTimer != null)
            {
                return;
            }
            reQueryTimer = new Timer(seconds * 1000);
            reQueryTimer.Elapsed += (s, e) =>
            {
                if (IsIdle)
                {
                    ReQuery();
                }
            };
            reQueryTimer.Start();
        }

        public override void OnClosed()
        {
            if (reQueryTimer != null)
            {
                reQueryTimer.Stop();
                reQueryTimer.Dispose();
                reQueryTimer = null;
            }
            base.OnClosed();
        }
    }
}
