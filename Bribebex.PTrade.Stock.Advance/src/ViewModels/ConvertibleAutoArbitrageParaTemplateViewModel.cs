/*
 * Edits a parameter template in a dialog. The template stores rates as fractions, but the dialog
 * shows them as percentages. So the constructor multiplies PremiumRate and UpDownPercent by 100,
 * and both Save and Cancel divide them back before setting DialogResult. MinTime and MaxTime are
 * today at 14:30 and 15:00.
 */
using System;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class ConvertibleAutoArbitrageParaTemplateViewModel : Plugin
    {
        public bool? DialogResult { get => GetValue(() => DialogResult); set => SetValue(() => DialogResult, value); }

        public DateTime MaxTime { get => GetValue(() => MaxTime); set => SetValue(() => MaxTime, value); }

        public DateTime MinTime { get => GetValue(() => MinTime); set => SetValue(() => MinTime, value); }

        public ConvertibleAutoArbitrageParaTemplateInfo ParaTemplateInfo { get => GetValue(() => ParaTemplateInfo); set => SetValue(() => ParaTemplateInfo, value); }

        public ConvertibleAutoArbitrageParaTemplateViewModel(ConvertibleAutoArbitrageParaTemplateInfo paraTemplateInfo)
        {
            MaxTime = DateTime.Today.AddHours(15).AddMinutes(0);
            MinTime = DateTime.Today.AddHours(14).AddMinutes(30);
            ParaTemplateInfo = new ConvertibleAutoArbitrageParaTemplateInfo(paraTemplateInfo);
            // Example: a stored 0.05 is shown as 5.
            ParaTemplateInfo.PremiumRate *= 100;
            ParaTemplateInfo.UpDownPercent *= 100;
        }

        public override void OnOpened()
        {
            base.OnOpened();
            FocusedElement = FocusedElement.Button;
        }

        public ICommand SaveCommand => new DelegateCommand(() =>
        {
            // Validation runs before the rates are divided back. On failure the dialog stays open
            // with the values still in percent form.
            if (ParaTemplateInfo.BeginTime >= ParaTemplateInfo.EndTime)
            {
                MessageBox.Warn("开始申购时间必须小于截至申购时间！");
                return;
            }
            ParaTemplateInfo.PremiumRate /= 100;
            ParaTemplateInfo.UpDownPercent /= 100;
            DialogResult = true;
        });

        public ICommand CancelCommand => new DelegateCommand(() =>
        {
            // Cancel also converts back, e.g. 5 to 0.05, so the template is left in fractional
            // form however the dialog closes.
            ParaTemplateInfo.PremiumRate /= 100;
            ParaTemplateInfo.UpDownPercent /= 100;
            DialogResult = false;
        });
    }
}
