/*
 * Backs a date-picking dialog. AddDate starts as today's date with the time cleared. DialogResult
 * stays null until the OK or Cancel command sets it to true or false. MEF exports it as
 * non-shared, so each import gets a new instance with its own date and result.
 */
using System;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;

using System.Windows;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 添加日期model
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("AddDateViewModel", typeof(IScreen))]
    public class AddDateViewModel : Screen
    {
        public bool? DialogResult { get { return GetValue(() => DialogResult); } set { SetValue(() => DialogResult, value); } }

        public DateTime AddDate { get { return GetValue(() => AddDate); } set { SetValue(() => AddDate, value); } }

        public AddDateViewModel()
        {
            AddDate = DateTime.Now.Date;
        }

        #region bind property

        public DelegateCommand OkCommand
        {
            // Each read builds a new command object that wraps Ok.
            get { return new DelegateCommand(Ok); }
        }
        public DelegateCommand CancelCommand
        {
            get { return new DelegateCommand(Cancel); }
        }

        #endregion


        private void Ok()
        {
            DialogResult = true;
        }
        private void Cancel()
        {
            DialogResult = false;
        }
    }

}
