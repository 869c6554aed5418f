/*
 * Sets up automatic basket import, exported through MEF as an IService. The constructor first
 * checks the menu right and then runs the license, path and message-handler setup in order; any
 * failure clears isOpened. OnExecute starts the file watcher and processes existing files only
 * while isOpened is still true. OnClosed stops the error handling, closes the export writer and
 * stream, and disposes the watcher.
 */
using Bribebex.PBOXFAST.Infrastructure;
using System;
using System.Windows;
using System.ComponentModel.Composition;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.Basket.ViewModels

{
    /// <summary>
    /// 鎶曡祫缁勫悎鑷姩
    /// </summary>
    [Export(typeof(IService))]
    public class BasketAutoImportMELTANIAViewModel : BasketAutoImportViewModel, IService
    {
        /// <summary>
        /// Starts true and is cleared by a missing right or any setup exception, which keeps
        /// OnExecute from starting the watcher.
        /// </summary>
        private bool isOpened = true;

        public BasketAutoImportMELTANIAViewModel()
        {
            // Only the batch tool menu item is checked; without the right, the constructor returns
            // before the close service is registered and before any setup runs.
            foreach (Bribebex.Core.ConfigItem  item in Global.MenuConfig[Constant.MENU_BASKET_NORMALSTOCK].Items)
            {
                if (item.Key == Constant.MENU_CLASS_BATCH_TOOL)
                {
                    bool haveRight = HasRight(item, Constant.MENU_INSTRUMENT);
                    if (!haveRight)
                    {
                        isOpened = false;
                        return;
                    }
                }

            }
            PluginCloseService.RegisterCloseService(this);
            // The checks run in order, so a license failure stops the path check and all handler
            // setup after it. Any exception is logged by its message only and is not rethrown.
            try
            {
                CheckLicense();
                CheckImportPathConfig();
                HandleReturnCocurrent();
                HandleImportFileCocurrent();
                LoadTradeData();
                EntrustErrorMsgHandle();
                //涓撻棬澶勭悊濮旀墭鎴愬姛涔嬪悗鎺ュ彈鐨勬秷鎭?
                EntrustReturnMsgHandle();
            }
            catch (Exception ex)
            {
                isOpened = false;
                LogHelper.LogInfo("", ex.Message);
            }
        }

        /// <summary>
        /// 妫€鏌ラ厤缃枃浠堕厤缃椤规槸鍚︽湁鏁?
        /// </summary>
        private void CheckImportPathConfig()
        {
            var config = Bribebex.Core.Config.Open(MODULE_KEY);
            // With no modules configured, both paths keep their previous values, which the next
            // check then tests.
            if (config.Modules.Count > 0)
            {
                this.BasketFilePath = config.GetItem(STOCK_BASKET_UPLOAD_PATH).Value;
                this.FileExportPath = config.GetItem(STOCK_BASKET_IMPORT_PATH).Value;
            }
            if (string.IsNullOrEmpty(this.BasketFilePath) || string.IsNullOrEmpty(this.FileExportPath))
            {
                throw new Exception("涓婁紶璺緞鍜屽鍑鸿矾寰勭粍鍚堜笉鑳戒负绌?");
            }
            // string.Equals is ordinal and case-sensitive, so "C:\in" and "c:\in" count as
            // different paths here.
            if (this.BasketFilePath.Equals(this.FileExportPath))
            {
                throw new Exception("涓婁紶璺緞鍜屽鍑鸿矾寰勪笉鑳戒竴鏍?");
            }
        }

        /// <summary>
        /// 妫€鏌ヨ幏鍙栧爢鍦板彿涓庣櫥褰曠敤鎴峰彿鏄惁涓€鑷?
        /// </summary>
        private void CheckLicense()
        {
            var config = Bribebex.Core.Config.Open(MODULE_KEY);
            
            // A configuration without modules is rejected outright; with modules, the decrypted
            // key must equal the logged-in fund account.
            if (config.Modules.Count > 0)
            {
                string decodingFundAccount = License.LicenseHelper.Decrypt(config.GetItem(STOCK_BASKET_LICENSE_KEY).Value);
                if (decodingFundAccount != this.SecuUser.FundAccount)
                {
                    throw new Exception("缁勫悎涓婁紶璁稿彲璇佸拰鐧诲綍璐﹀彿涓嶄竴鑷达紝璇蜂粠淇濆崼鑾峰彇");
                }
            }
            else
            {
                throw new Exception("璇蜂笉瑕佷慨鏀块厤缃枃浠?(StockPlugin.xml)");
            }
        }

        private void CreateFile()
        {
            if (!CreateDirectory(importBackPath))
            {
                LogHelper.LogInfo("", "");
            }
            // The watcher is enabled before DealExistFile runs.
            fileSystemWatcher.Path = this.BasketFilePath;
            fileSystemWatcher.EnableRaisingEvents = true;
            DealExistFile();
        }

        public override void UpdateToolMenuId(string type)
        {
            // The incoming argument is always replaced by the base class name before it is passed
            // on.
            type = this.GetType().BaseType.Name;
            base.UpdateToolMenuId(type);
        }

        public override void OnClosed()
        {
            EntrustErrorMsgHandleCancel();
            // The writer is closed before the stream, and each is checked for null because setup
            // may have failed before they were created.
            if (this.ExportStreamWriter != null) { this.ExportStreamWriter.Close(); }
            if (this.ExportFileStream != null) { this.ExportFileStream.Close(); }
            if (this.fileSystemWatcher != null) { this.fileSystemWatcher.Dispose(); }
            
            base.OnClosed();
        }

        #region 鏍囧噯瑙嗗浘妯″瀷瀹炵幇鏂规硶

        /// <summary>
        /// 鍙屽悜2.0 瑙﹀彂规硶锛屼繚璇佸埌杩欎釜鍑芥暟閲岄潰鏃讹紝鎵€鏈夌粦瀹氶兘宸茬粡瀹屾垚銆?
        /// All bindings is completed, so you can do something like loading of your data now.
        /// </summary>
        public override void OnImportsSatisfied()
        {
            //涓嶉渶瑕佷粠璋僂中帺閲岄潰瀵煎叆璐﹀彿鍒版挫鍗曠晫闈紝鍙屽悜2.0瑕佹眰鍙橀噺璐﹀彿鍙傛暟
        }

        protected override void SaveUserPara()
        {
        }

        protected override void InitKeys()
        {
        }
        protected override void InitParaTemplateInfo()
        {
            //鐩戞帶鍏ㄥ眬璁剧疆涓典腑鐨勭嚎绋嬭繍琛屾柟寮?
            IsAutoRunMode = true;
            IsMonitorFile = true;
            //绗竴娆℃墜宸ヤ笅鍗曚笉閫氳繃纭
            needConfirmEntrust = false;
            IsAutoRun = false;
            FastEntrust = true;
            // Reads the IsEnableUploadLog setting and stores it as the char '1' when enabled and
            // '0' otherwise.
            registeFlag = SettingService.Read<bool>("IsEnableUploadLog") ? '1' : '0'; ;
        }

        protected override void InitPlugins()
        {
        }
        #endregion

        #region interface IService
        /// <summary>
        /// IService鎺ュ彛涓殑OnExecute瀹炵幇
        /// </summary>
        public void OnExecute()
        {
            if (isOpened) 
            {
                CreateFile();
                LogHelper.LogInfo("", "鎵归噺宸ュ叿鎻掍欢鍔犺浇鎴愬姛銆?");
            }
        }
        #endregion
    }
}
