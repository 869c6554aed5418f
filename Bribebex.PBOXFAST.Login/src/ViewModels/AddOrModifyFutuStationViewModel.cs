/*
 * View model for adding or editing a FutuStation, built on AddOrModifyStationViewModel. OnOpened
 * fills the editable properties, either with defaults for a new station or copied from
 * StationForModify when IsModify is set. The two file commands set LicenseFile and CertFile from
 * an open-file dialog. Validate runs the base checks first and then the checks for the selected
 * ApiType. At the first missing field it shows an error and moves focus there.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Win32;
using Bribebex.PBOXFAST.Login.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Login.ViewModels
{
    /// <summary>
    ///     添加或修改牛牛站点
    /// </summary>
    public class AddOrModifyFutuStationViewModel : AddOrModifyStationViewModel
    {
        #region Public Properties

        /// <summary>
        ///     柜台列表
        /// </summary>
        public IEnumerable<Counter> Counters
        {
            get
            {
                // A new list is built on each read; each entry pairs a display name with the
                // ApiType value that Validate switches on.
                return new List<Counter>
                {
                    new Counter { Name = "牛牛", ApiType = ApiType.Futu },
                    new Counter { Name = "TF", ApiType = ApiType.TF }
                };
            }
        }

        /// <summary>
        ///     安全级别列表
        /// </summary>
        public IEnumerable<SafeLevel> SafeLevels
        {
            get
            {
                // Level strings "0" and "2" are the values SafeLevel holds; OnOpened presets "0"
                // for new stations, and Validate demands certificate fields only for "2".
                return new List<SafeLevel>
                {
                    new SafeLevel { Level = "0", Description = "普通安全级别" },
                    new SafeLevel { Level = "2", Description = "高安全级别" }
                };
            }
        }

        /// <summary>
        /// Selects the Validate branch; an ApiType other than Futu or TF passes with only the base
        /// checks.
        /// </summary>
        public ApiType ApiType
        {
            get { return GetValue(() => ApiType); }
            set { SetValue(() => ApiType, value); }
        }

        /// <summary>
        /// Required only when ApiType is Futu.
        /// </summary>
        public string BrokerId
        {
            get { return GetValue(() => BrokerId); }
            set { SetValue(() => BrokerId, value); }
        }

        /// <summary>
        /// Filled by SelectLicenceFile and required when ApiType is TF.
        /// </summary>
        public string LicenseFile
        {
            get { return GetValue(() => LicenseFile); }
            set { SetValue(() => LicenseFile, value); }
        }

        public string LicensePassword
        {
            get { return GetValue(() => LicensePassword); }
            set { SetValue(() => LicensePassword, value); }
        }

        public string SafeLevel
        {
            get { return GetValue(() => SafeLevel); }
            set { SetValue(() => SafeLevel, value); }
        }

        /// <summary>
        /// CertFile and CertPassword are required only when ApiType is TF and SafeLevel is "2".
        /// </summary>
        public string CertFile
        {
            get { return GetValue(() => CertFile); }
            set { SetValue(() => CertFile, value); }
        }

        public string CertPassword
        {
            get { return GetValue(() => CertPassword); }
            set { SetValue(() => CertPassword, value); }
        }

        /// <summary>
        ///     选择授权文件
        /// </summary>
        public ICommand SelectLicenceFileCommand
        {
            // Each read wraps SelectLicenceFile in a new DelegateCommand; Validate also uses this
            // property as a focus target.
            get { return new DelegateCommand(SelectLicenceFile); }
        }

        /// <summary>
        ///     选择公钥文件
        /// </summary>
        public ICommand SelectCertFileCommand
        {
            get { return new DelegateCommand(SelectCertFile); }
        }

        #endregion

        #region Methods

        private void SelectLicenceFile()
        {
            // The dialog accepts only an existing file, with any extension; the filter label just
            // names the file kind.
            var dialog = new OpenFileDialog();
            dialog.Filter = "授权文件|*.*";
            dialog.ValidateNames = true;
            dialog.CheckPathExists = true;
            dialog.CheckFileExists = true;
            // ShowDialog returns bool?, so a cancel (false) or null leaves LicenseFile unchanged.
            if (dialog.ShowDialog() == true)
            {
                LicenseFile = dialog.FileName;
            }
        }

        private void SelectCertFile()
        {
            // Same flow as SelectLicenceFile, but the chosen path goes to CertFile.
            var dialog = new OpenFileDialog();
            dialog.Filter = "公钥文件|*.*";
            dialog.ValidateNames = true;
            dialog.CheckPathExists = true;
            dialog.CheckFileExists = true;
            if (dialog.ShowDialog() == true)
            {
                CertFile = dialog.FileName;
            }
        }

        public override void OnOpened()
        {
            // The base handling runs first, then this class fills its own properties.
            base.OnOpened();

            // A new station gets ApiType Futu and SafeLevel "0"; the other fields keep whatever
            // GetValue gives before any set.
            if (!IsModify)
            {
                ApiType = ApiType.Futu;
                SafeLevel = "0";
                return;
            }

            //修改赋初值
            var futuStation = (FutuStation)StationForModify;

            // StationForModify must be a FutuStation here, or the cast above throws
            // InvalidCastException; all seven fields are copied so an edit starts from the stored
            // values.
            ApiType = futuStation.ApiType;
            BrokerId = futuStation.BrokerId;
            LicenseFile = futuStation.LicenseFile;
            LicensePassword = futuStation.LicensePassword;
            SafeLevel = futuStation.SafeLevel;
            CertFile = futuStation.CertFile;
            CertPassword = futuStation.CertPassword;
        }

        /// <summary>
        ///     验证
        /// </summary>
        /// <returns>验证是否通过</returns>
        protected override bool Validate()
        {
            // If the base checks fail, false is returned at once and none of these checks run, so
            // base errors show first.
            if (base.Validate())
            {
                //当交易商类型为牛牛
                if (ApiType == ApiType.Futu)
                {
                    //牛牛号为空
                    if (string.IsNullOrEmpty(BrokerId))
                    {
                        // Only one error shows per attempt; the message uses the window Title, and
                        // focus goes to the field to fix.
                        MessageBox.Error("牛牛号不能为空", Title);
                        //设置焦点
                        Focus(() => BrokerId);
                        return false;
                    }
                }
                else if (ApiType == ApiType.TF)
                {
                    //授权文件为空
                    if (string.IsNullOrEmpty(LicenseFile))
                    {
                        // The path is picked through the dialog, so focus goes to the control
                        // bound to the select command rather than to a text field.
                        MessageBox.Error("授权文件路径不能为空", Title);
                        //设置焦点
                        Focus(() => SelectLicenceFileCommand);
                        return false;
                    }
                    //高安全级别
                    if (SafeLevel == "2")
                    {
                        //公钥文件为空
                        if (string.IsNullOrEmpty(CertFile))
                        {
                            // These checks run only at SafeLevel "2", file before password; for
                            // example, TF with SafeLevel "0" and an empty CertFile passes.
                            MessageBox.Error("公钥文件路径不能为空", Title);
                            //设置焦点
                            Focus(() => SelectCertFileCommand);
                            return false;
                        }
                        //公钥口令为空
                        if (string.IsNullOrEmpty(CertPassword))
                        {
                            MessageBox.Error("公钥口令不能为空", Title);
                            //设置焦点
                            Focus(() => CertPassword);
                            return false;
                        }
                    }
                }
                // Reached when the ApiType checks pass, including for any ApiType besides Futu and
                // TF.
                return true;
            }
            return false;
        }

        #endregion
    }
}
