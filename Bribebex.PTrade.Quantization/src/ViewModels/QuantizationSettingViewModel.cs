/*
 * Settings page for choosing the quantization mode and restarting the research environment. The
 * constructor reads the LucyFuture flag, which decides whether mode selection is offered and
 * whether ReadConfig, SaveConfig, Validate and CanClose act on the mode. ReadConfig fills the mode
 * list, adding a "not selected" entry only when no mode was saved. It then shows the restart
 * button when QuantizationResetEnv is true and the user is logged in, and starts a one-shot timer
 * that polls OpenEnvironment every 10 s until it succeeds. OnRestart closes the environment on a
 * background task, re-arms that timer, and publishes the restart message that the research page
 * listens for.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Bribebex.PTrade.Quantization.Models;
using System.Threading;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System.Reflection;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 策略设置
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QuantizationSettingViewModel", typeof(IConfigPlugin))]
    public class QuantizationSettingViewModel : ConfigPlugin
    {
        #region prperty

        /// <summary>
        /// Stays false when the QuantizationResetEnv setting is missing, false or unreadable, or
        /// when the user is not logged in.
        /// </summary>
        public bool IsShowRestartButton
        {
            get { return GetValue(() => IsShowRestartButton); }
            set { SetValue(() => IsShowRestartButton, value); }
        }

        //显示本地模型重启按钮
        public bool IsShowLocalModelButton
        {
            get { return GetValue(() => IsShowLocalModelButton); }
            set { SetValue(() => IsShowLocalModelButton, value); }
        }


        /// <summary>
        /// None is offered only when no mode has been saved, and Validate and CanClose reject it.
        /// </summary>
        public QuantModeEnum QuantMode
        {
            get { return GetValue(() => QuantMode); }
            set { SetValue(() => QuantMode, value); }       
        }

        public List<object> QuantModeList
        {
            get { return GetValue(() => QuantModeList); }
            set { SetValue(() => QuantModeList, value); }
        }


        public bool IsReady
        {
            get { return GetValue(() => IsReady); }
            set { SetValue(() => IsReady, value); }
        }

        public string PromptInfo
        {
            get { return GetValue(() => PromptInfo); }
            set { SetValue(() => PromptInfo, value); }
        }



        public bool ShowTipText
        {
            get { return GetValue(() => ShowTipText); }
            set { SetValue(() => ShowTipText, value); }
        }
        #endregion

        #region command

        public ICommand RestartCommand
        {
            get { return new DelegateCommand(OnRestart); }
        }



        #endregion

        #region method

        private void OnRestart()
        {
            // A restart needs an active login; without one it stops here with an error.
            if (!Global.QuantizationContext.IsLogin)
            {
                MessageBox.Error("尚未登录云集策略研究端", "提示");
                return;
            }
            PromptInfo = "";
            // Any answer other than Yes cancels the restart.
            if (MessageBox.Confirm(string.Format("确定重启研究环境?"), "提示") != MessageBoxResult.Yes)
                return;
            // CloseEnvironment runs on a background task, and IsReady is false while the restart
            // is in progress.
            TaskHelper.Run(() =>
                {
                    PromptInfo = "策略研究环境重启中...";
                    IsReady = false;


                    var result = QuantizationStatic.GetApi().CloseEnvironment();
                    // A non-zero ErrorNo means the close failed: the error is shown and the ready
                    // state is restored.
                    if (result.ErrorNo != 0)
                    {
                        MessageBox.Error("策略研究环境重启异常:" + result.ErrorInfo, "提示");
                        PromptInfo = "";
                        IsReady = true;
                    }
                    else
                    {
                        PromptInfo = "策略研究环境启动中...";

                        // Due time 0 makes the callback poll OpenEnvironment at once; this only
                        // works if ReadConfig created the timer. The published message makes the
                        // research page reload and restart its own readiness polling.
                        ChangeTimer0(0);
                        IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationReEnvMessage>>().Publish(new QuantizationReEnvMessage("重启策略研究环境"));
                    }
                }
            );
        }



      
        public QuantizationSettingViewModel()
        {

            // Read once at construction; every mode-related step checks this flag.
            IsShowLocalModelButton = SettingService.Read<bool>("LucyFuture");
            
        }

        /// <summary>
        /// 重写方法
        /// </summary>
        public override void ReadConfig()
        {
            if (IsShowLocalModelButton)
            {
                // With a saved mode, only the two real modes are listed: a stored true maps to
                // standalone, and false or no value maps to cloud.
                if (CheckIfDataExists("QuantModeData", "Mode"))
                {
                    ShowTipText = true;
                    QuantModeList = new List<object> {
                        new{Key="线上模式",Value=QuantModeEnum.CloudMode},
                        new{Key="本地模式",Value=QuantModeEnum.StandaloneMode},
                    };
                    QuantMode = ConfigHelper.Read<bool>("QuantModeData", "Mode", false, true)
                        ? QuantModeEnum.StandaloneMode
                        : QuantModeEnum.CloudMode;
                }
                else
                {
                    // Without a saved mode, None is preselected so the user has to pick one before
                    // Validate or CanClose will pass.
                    QuantModeList = new List<object>
                    {
                        new {Key = "未选择", Value = QuantModeEnum.None},
                        new {Key = "线上模式", Value = QuantModeEnum.CloudMode},
                        new {Key = "本地模式", Value = QuantModeEnum.StandaloneMode},
                    };
                    QuantMode = QuantModeEnum.None;
                }
            }

            try
            {
                PromptInfo = "";
                IsReady = true;
                var item = Global.SystemConfig.GetItem("QuantizationResetEnv");
                if (item != null)
                {
                    // A value Convert.ToBoolean cannot parse throws, and the catch below hides the
                    // button.
                    IsShowRestartButton = Convert.ToBoolean(item.Value);
                }
                else
                {
                    IsShowRestartButton = false;
                }
                if (IsShowRestartButton)
                {
                    // When not logged in, the method returns before the timer is created, so
                    // OnRestart's later ChangeTimer0 call does nothing.
                    if (!Global.QuantizationContext.IsLogin)
                    {
                        IsShowRestartButton = false;
                        PromptInfo = @"尚未登录云集策略研究端";
                        return;
                    }
                    if (timer == null)
                    {
                        // Due time 0 runs the first OpenEnvironment check immediately on a pool
                        // thread; period -1 makes it fire once per arming.
                        timer = new Timer(TooolBarEnable, null, 0, -1);
                    }
                }

            }
            catch
            {
                IsShowRestartButton = false;

            }
        }


        /// <summary>
        /// 重写方法
        /// </summary>
        public override void SaveConfig()
        {
            if (IsShowLocalModelButton)
            {
                // Saved as a bool: true for standalone, false for any other mode.
                ConfigHelper.Save("QuantModeData", "Mode", QuantMode == QuantModeEnum.StandaloneMode, true);
            }
               
        }

        /// <summary>
        /// 保存校验
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            if (IsShowLocalModelButton)
            {
                if (QuantMode == QuantModeEnum.None)
                {
                    MessageBox.Info("请先选择模型", "提示");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 关闭前校验
        /// </summary>
        /// <returns></returns>
        public override bool CanClose()
        {
            if (IsShowLocalModelButton)
            {
                if (QuantMode == QuantModeEnum.None)
                {
                    MessageBox.Info("请先选择模型", "提示");
                    return false;
                }
            }
            return true;
        }

        public override void OnClosed()
        {
            base.OnClosed();
            // The timer is stopped before it is disposed, and cleared so that ReadConfig can
            // create a new one.
            ChangeTimer0(-1);
            timer?.Dispose();
            timer = null;
        }


        #endregion

        #region private method
        private bool CheckIfDataExists(string appConfig,string optionName)
        {
            // Checks whether the account config holds the combined key, e.g. "QuantModeData.Mode".
            return Global.AccountConfig.GetItem($"{appConfig}.{optionName}") != null;
        }
        /// <summary>
        /// 改变定时器
        /// </summary>
        /// <param name="time"></param>
        private void ChangeTimer0(int time = 10000)
        {
            // Does nothing when the timer is null; the default of 10000 ms is the retry interval,
            // and -1 stops the timer.
            if (timer != null)
            {
                timer.Change(time, -1);
            }
        }


        /// <summary>
        /// 定时器回调
        /// </summary>
        private void TooolBarEnable(object sender)
        {

            // The first success (from ReadConfig's initial check) clears the prompt; later
            // successes after a restart show "Ready" and log that the restart finished.
            if (QuantizationStatic.GetApi().OpenEnvironment())
            {
                if (_isInit == false)
                {
                    _isInit = true;
                    PromptInfo = "";
                    IsReady = true;
                }
                else
                {
                    PromptInfo = @"Ready";
                    IsReady = true;
                    LogHelper.LogInfo("策略研究", "重启研究环境完成");
                }

                // Polling stops once the environment is open.
                ChangeTimer0(-1);
            }
            else
            {
                PromptInfo = @"策略研究环境启动中...";
                IsReady = false;
                // Retries every 10 s until OpenEnvironment returns true.
                ChangeTimer0();
            }

        }


        #endregion

        #region field

        private Timer timer;
        /// <summary>
        /// Stays false until the first successful OpenEnvironment check.
        /// </summary>
        private bool _isInit = false;//是不是第一次
        #endregion
    }
}
