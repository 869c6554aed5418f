/*
 * Backs the dialog for entering one trader entry. The view binds the four text fields, and Ok or
 * Cancel sets DialogResult before closing, so the caller can tell after ShowDialog returns whether
 * to read them. No field is filled or checked here.
 */
using System;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    public class AddTraderInfoViewModel : Core.Plugin
    {
       
        /// <summary>
        /// 盘后交易员账户
        /// </summary>
        public String AgencyNo { get { return GetValue(() => AgencyNo); } set { SetValue(() => AgencyNo, value); } }
        /// <summary>
        /// 票面交易员
        /// </summary>
        public String TraderId { get { return GetValue(() => TraderId); } set { SetValue(() => TraderId, value); } }
        /// <summary>
        /// 交割员(也可以叫缴券员)
        /// </summary>
        public String TraderName { get { return GetValue(() => TraderName); } set { SetValue(() => TraderName, value); } }

        /// <summary>
        /// 交易所类型(1-上交所;2-深交所)
        /// </summary>
        public String ExchangeType { get { return GetValue(() => ExchangeType); } set { SetValue(() => ExchangeType, value); } }


        /// <summary>
        /// Null until a button runs, so callers that compare it with true treat any other close as
        /// not confirmed.
        /// </summary>
        public bool? DialogResult { get { return GetValue(() => DialogResult); } set { SetValue(() => DialogResult, value); } }

        public AddTraderInfoViewModel()
        {
            
        }
 

        public DelegateCommand OkCommand { get { return new DelegateCommand(Ok); } }

        public DelegateCommand CancelCommand { get { return new DelegateCommand(Cancel); } }

        /// <summary>
        /// DialogResult is set before TryClose so it is already in place when the caller's
        /// ShowDialog returns.
        /// </summary>
        private void Ok()
        {
            this.DialogResult = true;
            this.TryClose();       
        }

        private void Cancel()
        {
            this.DialogResult = false;
            this.TryClose();  
        }
    }
}
