/*
 * Backs the dialog that names an ETF template. SetModifyObject loads an existing template's name,
 * and the confirm command sets DialogResult to true only when that name is not blank.
 */
using TORREBEX.WPF.Core;
using System.Windows;
using System.Windows.Input;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class ETFTemplateaAddModify : Setting, IDialogResult
    {
        /// <summary>
        /// Only the name is copied into the dialog; the target template object is not changed here.
        /// </summary>
        public void SetModifyObject(EtfDetailTemplateSetting target)
        {
            this.TargetEtfCom = target;
            this.Name = target.Name;
        }

        public ICommand ComfirmCommand
        {
            get
            {
                return new RelayCommand(() => Confirm());
            }
        }

        private EtfDetailTemplateSetting TargetEtfCom;

        public string Name
        {
            get { return GetValue(() => Name); }
            set { SetValue(() => Name, value); }
        }


        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        private void Confirm()
        {
            if (Validate())
            {
                DialogResult = true;
            }
        }

        /// <summary>
        /// Null, empty and whitespace-only names all fail, and each shows a warning through the
        /// parent FutureSpotArbitrage's message box.
        /// </summary>
        public override bool Validate()
        {
            if (this.Name == null || string.IsNullOrWhiteSpace(Name))
            {
                (((FutureSpotSetting)this.Container).Container as FutureSpotArbitrage).MessageBox.Show("模板名称不能为空", Constant.Warn, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            return true;
        }
    }
}
