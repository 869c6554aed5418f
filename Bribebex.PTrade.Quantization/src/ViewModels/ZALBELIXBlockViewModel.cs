/*
 * A view model for editing a set of block filter parameters. It loads them from a remote API, lets
 * the user edit, reset and save them, and forwards display settings to three child plugins.
 * OnOpened and ResetAction both reload through GetRespetInfo. SaveAction writes the current
 * property values back as JSON. Loading and saving use the same API id, parameter key and the name
 * "GoodStateBlock", so saved values come back on the next load. UpdateParam takes a string, sets
 * IsShowButton from it and sends each child plugin its own three-element array.
 */
namespace Bribebex.PTrade.Quantization.ViewModels
{
    using ICSharpCode.SharpZipLib.Zip;
    using Newtonsoft.Json;
    using System;
    using System.ComponentModel.Composition;
    using System.Windows.Input;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using QuantizationStatic = Bribebex.PTrade.Quantization.QuantizationStatic;
    using Bribebex.PTrade.Quantization.HttpRequest;
    using Bribebex.PTrade.Quantization.Models;
    using Bribebex.WPF.Core;

    /// <summary>
    /// 多功能策略
    /// </summary>
    [Export("ZALBELIXBlockViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZALBELIXBlockViewModel : Plugin
    {
        /// <summary>
        /// The three child plugins are resolved in the constructor, and each one gets a different
        /// array in UpdateParam.
        /// </summary>
        public Bribebex.PBOXFAST.Infrastructure.IPlugin ZALBELIXIndexBlock1Plugin { get => base.GetValue(()=>ZALBELIXIndexBlock1Plugin);set=>base.SetValue(()=>ZALBELIXIndexBlock1Plugin,value);}
        public Bribebex.PBOXFAST.Infrastructure.IPlugin ZALBELIXIndexBlock2Plugin { get => base.GetValue(()=>ZALBELIXIndexBlock2Plugin);set=>base.SetValue(()=>ZALBELIXIndexBlock2Plugin,value);}
        public Bribebex.PBOXFAST.Infrastructure.IPlugin ZALBELIXIndexBlock3Plugin { get => base.GetValue(()=>ZALBELIXIndexBlock3Plugin);set=>base.SetValue(()=>ZALBELIXIndexBlock3Plugin,value);}
        /// <summary>
        /// Saved as block_switch: 1 when true, 0 when false.
        /// </summary>
        public bool BlockCheck { get => base.GetValue(()=>BlockCheck);set=>base.SetValue(()=>BlockCheck,value);}
        public decimal ChangeRate { get => base.GetValue(()=>ChangeRate);set=>base.SetValue(()=>ChangeRate,value);}
        public decimal RiseSpeed { get => base.GetValue(()=>RiseSpeed);set=>base.SetValue(()=>RiseSpeed,value);}
        public decimal VolRatio { get => base.GetValue(()=>VolRatio);set=>base.SetValue(()=>VolRatio,value);}
        public decimal TurnoverRatio { get => base.GetValue(()=>TurnoverRatio);set=>base.SetValue(()=>TurnoverRatio,value);}
        public int Volume { get => base.GetValue(()=>Volume);set=>base.SetValue(()=>Volume,value);}
        public decimal LongShortRatioe { get => base.GetValue(()=>LongShortRatioe);set=>base.SetValue(()=>LongShortRatioe,value);}
        public int UpLimitNum { get => base.GetValue(()=>UpLimitNum);set=>base.SetValue(()=>UpLimitNum,value);}
        /// <summary>
        /// Shows the message from a failed load. A successful save clears it, but a successful load
        /// does not.
        /// </summary>
        public string InfoPrompt { get => base.GetValue(()=>InfoPrompt);set=>base.SetValue(()=>InfoPrompt,value);}
        /// <summary>
        /// Set in UpdateParam. It is true only when the parameter string equals the
        /// MultistrategyComprehensiveGame member name.
        /// </summary>
        public bool IsShowButton { get => base.GetValue(()=>IsShowButton);set=>base.SetValue(()=>IsShowButton,value);}
        /// <summary>
        /// All three children are resolved under the same contract name. UpdateParam calls
        /// UpdateParam on each of them, so they must be set before that runs.
        /// </summary>
        public ZALBELIXBlockViewModel()
        {
            /// <summary>
            /// 指数共振1
            /// </summary>
            this.ZALBELIXIndexBlock1Plugin = IoC.Get<IPlugin>("ZALBELIXIndexBlockViewModel");
            /// <summary>
            /// 指数共振2
            /// </summary>
            this.ZALBELIXIndexBlock2Plugin = IoC.Get<IPlugin>("ZALBELIXIndexBlockViewModel");
            /// <summary>
            /// 指数共振3
            /// </summary>
            this.ZALBELIXIndexBlock3Plugin = IoC.Get<IPlugin>("ZALBELIXIndexBlockViewModel");
        }

        public override void OnOpened()
        {
            // Reloading on every open makes the view show the stored values rather than edits left
            // from an earlier session.
            this.GetRespetInfo();
        }

        #region 交互逻辑

        #region 按钮命令

        /// <summary>
        /// 重置
        /// </summary>
        public ICommand ResetCommand
        {
            get
            {
                // Each read of the property builds a new command that wraps the same handler.
                return new DelegateCommand(this.ResetAction);
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return new DelegateCommand(this.SaveAction);
            }
        }

        #endregion

        #region 重置

        private void ResetAction()
        {
            var resultConfirm = MessageBox.Confirm("确认要重置，并放弃改动的内容？", "提示");
            // Only an explicit No cancels. Any other dialog result goes on to the reload.
            if (resultConfirm == MessageBoxResult.No)
                return;
            // The reload overwrites every unsaved edit with the stored values, or zeroes them if
            // the query fails.
            this.GetRespetInfo();            
        }

        #endregion

        #region 保存

        private void SaveAction()
        {
            // The bool is sent as an int, so BlockCheck true gives block_switch 1. The other
            // properties are copied straight to the snake_case fields that GetRespetInfo reads
            // back.
            var sendStr = JsonConvert.SerializeObject(new GoodStateBlockParamInfo()
            {
                block_switch = this.BlockCheck ? 1 : 0,
                change_rate = this.ChangeRate,
                rise_speed = this.RiseSpeed,
                vol_ratio = this.VolRatio,
                turnover_ratio = this.TurnoverRatio,
                volume = this.Volume,
                long_short_ratioe = this.LongShortRatioe,
                up_limit_num = this.UpLimitNum
            });

            // This uses the same parameter key and name as the query in GetRespetInfo, so after a
            // successful save a reset reloads these values.
            var result = QuantizationStatic.GetApi().CodelessCommonModify(Config.SQLApiId, Config.LowCodeDynamicParamKey, "GoodStateBlock", sendStr);
            // A nonzero ErrorNo means failure. The edited values stay in place, so the user can
            // fix them and save again.
            if (result.ErrorNo != 0)
            {
                MessageBox.Error(result.ErrorInfo, "错误");
            }
            else
            {
                MessageBox.Success("保存成功", "成功");                
                // Clears any error left in InfoPrompt by an earlier failed load.
                this.InfoPrompt = "";
            }
        }
        #endregion

        #endregion

        #region 传参的处理，

        /// <summary>
        /// 传参的处理
        /// </summary>
        /// <param name="param"></param>
        public override void UpdateParam(object param)
        {
            // A param that is not a string becomes null. Null then fails the name comparison
            // below, and it becomes the first element of every array.
            var tempSearchCon = param as string;
            // Each array holds the incoming string, a state key and a count. The first plugin gets
            // 5; the other two get 10.
            string[] arr = { tempSearchCon, "signalListShowState" , "5" };
            string[] arr2 = { tempSearchCon, "drivingListShowState", "10" };
            string[] arr3 = { tempSearchCon, "defenseListShowState", "10" };

            // nameof yields the literal text "MultistrategyComprehensiveGame", so this is an
            // exact, case-sensitive string comparison.
            if (tempSearchCon != nameof(QuantizationName.QuantizationType.MultistrategyComprehensiveGame))
            {
                this.IsShowButton = false;
            }
            else
            {
                this.IsShowButton = true;
            }

            this.ZALBELIXIndexBlock1Plugin.UpdateParam(arr);
            this.ZALBELIXIndexBlock2Plugin.UpdateParam(arr2);
            this.ZALBELIXIndexBlock3Plugin.UpdateParam(arr3);
        }

        #endregion

        /// <summary>
        /// 获取重置信息
        /// </summary>
        private void GetRespetInfo()
        {
            try
            {
                // Reads the stored parameters under the same name that SaveAction writes.
                var sendResult = QuantizationStatic.GetApi().CodelessCommonQuery(Config.SQLApiId, Config.CustomListSqlKey, Config.LowCodeDynamicParamKey, "GoodStateBlock");
                if (sendResult.ErrorNo == 0)
                {
                    // If deserialization yields null, the properties keep their current values and
                    // InfoPrompt is left unchanged.
                    var paramInfo=Newtonsoft.Json.JsonConvert.DeserializeObject<GoodStateBlockParamInfo>(sendResult.Result);
                    if (paramInfo!=null)
                    {
                        // Only 1 counts as on. For example, 0 or 2 both give false.
                        this.BlockCheck =  paramInfo.block_switch == 1 ? true : false;
                        this.ChangeRate = paramInfo.change_rate;
                        this.RiseSpeed = paramInfo.rise_speed;
                        this.VolRatio = paramInfo.vol_ratio;
                        this.TurnoverRatio = paramInfo.turnover_ratio;
                        this.Volume = paramInfo.volume;
                        this.LongShortRatioe = paramInfo.long_short_ratioe;
                        this.UpLimitNum = paramInfo.up_limit_num;
                    }
                }                
                else
                {
                    //清空
                    this.BlockCheck = false;
                    this.ChangeRate = 0;
                    this.RiseSpeed = 0;
                    this.VolRatio = 0;
                    this.TurnoverRatio = 0;
                    this.Volume = 0;
                    this.LongShortRatioe = 0;
                    this.UpLimitNum = 0;
                    // Every field is zeroed and the error is shown. Otherwise stale edits could
                    // look like stored values.
                    this.InfoPrompt = sendResult.ErrorInfo;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including malformed JSON, gets the same zeroing as an error code,
                // with the exception message shown in its place.
                this.BlockCheck = false;
                this.ChangeRate = 0;
                this.RiseSpeed = 0;
                this.VolRatio = 0;
                this.TurnoverRatio = 0;
                this.Volume = 0;
                this.LongShortRatioe = 0;
                this.UpLimitNum = 0;
                this.InfoPrompt = ex.Message;
            }
        }
    }
}
