using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure.Enums;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 工具窗体
    /// </summary>
    public abstract class ToolPlugin : Plugin, IToolPlugin
    {
        /// <summary>
        /// 首次使用是否需要进行配置
        /// </summary>
        protected virtual bool FirstNeedParameter => false;

        /// <summary>
        /// 日志最大条数
        /// </summary>
        protected virtual int LogMaxCount => 0;

        /// <summary>
        /// LogMaxCount is a virtual read inside the base constructor. An override must not depend
        /// on state that a derived constructor body sets, because that body has not run yet.
        /// </summary>
        public ToolPlugin()
        {
            LogPlugin = IoC.Get<ILogPlugin>("LogPluginViewModel");
            LogPlugin.Owner = GetType().Name;
            LogPlugin.MaxCount = LogMaxCount;
            // The menu id is looked up by the concrete type name. A type with no menu entry gets
            // 0.
            UpdateToolMenuId(GetType().Name);
        }

        /// <summary>
        /// 参数模板
        /// </summary>
        public IToolParameter Parameter
        {
            get { return GetValue(() => Parameter); }
            set { SetValue(() => Parameter, value); }
        }

        /// <summary>
        /// 日志插件
        /// </summary>
        public ILogPlugin LogPlugin
        {
            get { return GetValue(() => LogPlugin); }
            set { SetValue(() => LogPlugin, value); }
        }

        /// <summary>
        /// 参数初始化完成
        /// </summary>
        public bool IsReady
        {
            get { return GetValue(() => IsReady); }
            set { SetValue(() => IsReady, value); }
        }

        /// <summary>
        /// 工具编码
        /// </summary>
        public int ToolMenuId
        {
            get { return GetValue(() => ToolMenuId); }
            set { SetValue(() => ToolMenuId, value); }
        }

        /// <summary>
        /// The order matters. Parameters load before data, the first-use prompt comes after data,
        /// and IsReady is set last. The config command is ignored until all of these steps are
        /// done.
        /// </summary>
        public override async void OnOpened()
        {
            base.OnOpened();

            LogPlugin.AddLog("初始化中...", TORREBEX.Log.HSLogLevel.Info);
            InitParameter();
            await InitData();

            FirstSetParameter();

            LogPlugin.AddLog("准备就绪。", TORREBEX.Log.HSLogLevel.Info);
            IsReady = true;
        }

        /// <summary>
        /// Parameters are saved before data, and both are saved before base cleanup runs.
        /// </summary>
        public override void OnClosed()
        {
            SaveParameter();
            SaveData();
            base.OnClosed();
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // The init-data message is handled on a background thread. Overrides of HandleInitData
            // must move any UI work to the UI thread themselves.
            this.SubscribeMessage<InitDataMessage>((msg) =>
            {
                HandleInitData();
            }, null, ThreadOption.BackgroundThread);
            this.SubscribeMessage<BackupMessage>(msg =>
            {
                try
                {
                    // true marks this as a timed backup, so an override can tell it apart from the
                    // save on close. A failure is only logged and does not reach the sender.
                    SaveData(true);
                    LogHelper.LogInfo("数据定时备份", $"ToolPlugin.ToolMenuId:{ToolMenuId}");
                }
                catch (System.Exception ex)
                {
                    LogHelper.LogException(ex, $"ToolPlugin.ToolMenuId:{ToolMenuId}");
                }
            });
        }

        /// <summary>
        /// 更新菜单Id
        /// </summary>
        public virtual void UpdateToolMenuId(string type)
        {
            var val = Global.MenuConfig["Instrument"].GetItem("type", type);
            // int.Parse throws if the matched key is not numeric.
            ToolMenuId = val == null ? 0 : int.Parse(val.Key);
        }

        /// <summary>
        /// 参数设置命令
        /// </summary>
        public ICommand ConfigCommand => new DelegateCommand(OnConfig);

        private void OnConfig()
        {
            // Opening configuration is blocked until OnOpened has finished initializing.
            if (!IsReady)
            {
                return;
            }
            SetParameter();
        }

        /// <summary>
        /// 初始化参数
        /// </summary>
        protected virtual void InitParameter()
        {
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        protected virtual async Task InitData()
        {
            // The default only yields. Overrides replace this with the real loading.
            await Task.Delay(1);
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="isTimeSave">是否为定时备份</param>
        protected virtual void SaveData(bool isTimeSave = false)
        {
        }

        /// <summary>
        /// 首次使用时设置参数
        /// </summary>
        protected virtual void FirstSetParameter()
        {
            // The prompt appears only when the tool asks for it and the template has not been
            // used. IsUsed is set after SetParameter returns, so the prompt is not repeated.
            if (Parameter != null && !Parameter.IsUsed && FirstNeedParameter)
            {
                MessageBox.Info("首次使用需要设置参数模板。", "提示");
                SetParameter();
                Parameter.IsUsed = true;
            }
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        protected virtual void SetParameter()
        {
        }

        /// <summary>
        /// 保存参数
        /// </summary>
        protected virtual void SaveParameter()
        {
        }

        /// <summary>
        /// 处理初始化数据消息
        /// </summary>
        protected virtual void HandleInitData()
        {
        }

        /// <summary>
        /// 获取站点信息
        /// </summary>
        protected virtual string GetOpStation(User user)
        {
            return TradeHelper.GetOpStationWithEntrustExtra(ToolMenuId, user);
        }
    }
}
