using System;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    /// <summary>
    /// Confirmation dialog (caption and text) that the order panel's risk-match signing shows;
    /// closes with true on Yes, false on No.
    /// </summary>
    public class BribebexConfirmViewModel : Plugin
    {
        public string Caption
        {
            get { return GetValue(() => Caption); }
            set { SetValue(() => Caption, value); }
        }

        public string Content
        {
            get { return GetValue(() => Content); }
            set { SetValue(() => Content, value); }
        }

        public DelegateCommand YesCommand => new DelegateCommand(() => TryClose(true));

        public DelegateCommand NoCommand => new DelegateCommand(() => TryClose(false));

        public static BribebexConfirmViewModel Get(string caption, Func<BribebexConfirmViewModel, string> content)
        {
            var viewModel = new BribebexConfirmViewModel { Caption = caption };
            viewModel.Content = content(viewModel);
            return viewModel;
        }
    }
}
