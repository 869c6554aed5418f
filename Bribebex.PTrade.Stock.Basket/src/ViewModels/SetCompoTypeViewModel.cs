/*
 * Backs a dialog where a Compo choice is made separately for Hong Kong and US stocks, from three
 * options: counter default, Compo and non-Compo. The choices live in HKCompoType and USCompoType.
 * Saving or cancelling only sets DialogResult and closes, leaving the values for the code that
 * opened the dialog to read.
 */
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MessageBox = Bribebex.WPF.Core.MessageBox;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public class SetCompoTypeViewModel : Plugin
    {
        #region Property

        /// <summary>
        /// 港股
        /// </summary>
        public SwapCompoEnum HKCompoType
        {
            get { return GetValue(() => HKCompoType); }
            set { SetValue(() => HKCompoType, value); }
        }

        /// <summary>
        /// 美股
        /// </summary>
        public SwapCompoEnum USCompoType
        {
            get { return GetValue(() => USCompoType); }
            set { SetValue(() => USCompoType, value); }
        }

        public List<Object> CompoTypeList
        {
            get { return GetValue(() => CompoTypeList); }
            set { SetValue(() => CompoTypeList, value); }
        }

        public Boolean? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }
        #endregion

        #region Command
        public ICommand SaveCommnad
        {
            get { return new DelegateCommand(OnSave); }
        }

        public ICommand CancelCommand
        {
            get { return new DelegateCommand(OnCancel); }
        }
        #endregion

        #region  构造函数
        public SetCompoTypeViewModel()
        {
            // Anonymous Text/Value pairs for a selector, default first; the Text strings match the
            // Description attributes on SwapCompoEnum.
            this.CompoTypeList = new List<Object>(){
                new {Text ="柜台默认",Value = SwapCompoEnum.Default},
                new {Text ="Compo",Value = SwapCompoEnum.Compo},
                new {Text ="非Compo",Value = SwapCompoEnum.AntiCompo}
            };
        }
        #endregion

        #region 方法

        /// <summary>
        /// Nothing is persisted here; the chosen values stay in the two properties.
        /// </summary>
        private void OnSave()
        {
            DialogResult = true;
            this.TryClose();
        }

        public void OnCancel()
        {
            DialogResult = false;
            this.TryClose();
        }
        #endregion

    }
}
