/*
 * View model for the dialog that creates or edits a trade template. Init fills name, per-index
 * amount, forecast cash and index from an existing DetailComInfo or applies defaults. OKCommand
 * sets DialogResult only after Validate passes. Container must be a FutureSpotSetting before Init
 * or Validate runs, since both read through it; errors are shown by that setting's
 * FutureSpotArbitrage container.
 */
using TORREBEX.WPF.Core;
using System;
using System.Windows.Input;

namespace SELLAFEN.FutureSpotArbitrage
{
    internal class TradeTemplateDetail : Setting, IDialogResult
    {
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public string Name
        {
            get { return GetValue(() => Name); }
            set { SetValue(() => Name, value); }
        }

        public int PerAmount
        {
            get { return GetValue(() => PerAmount); }
            set { SetValue(() => PerAmount, value); }
        }

        public double Money
        {
            get { return GetValue(() => Money); }
            set { SetValue(() => Money, value); }
        }

        public Index Index
        {
            get { return GetValue(() => Index); }
            set { SetValue(() => Index, value); }
        }
        /// <summary>
        /// Each read builds a new RelayCommand; when validation fails, DialogResult is left
        /// unchanged and the error has already been shown.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (Validate())
                    {
                        DialogResult = true;
                    }
                });
            }
        }

        /// <summary>
        /// Checks stop at the first failure, so one message appears per attempt; Money is never
        /// checked.
        /// </summary>
        public override bool Validate()
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                ((FutureSpotArbitrage)((FutureSpotSetting)Container).Container).MessageBox.Show(Resource.TemplateNameIsNull, Resource.ErrorCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return false;
            }
            if (PerAmount <= 0)
            {
                ((FutureSpotArbitrage)((FutureSpotSetting)Container).Container).MessageBox.Show(Resource.BathOrderNumberErrorMsg, Resource.ErrorCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return false;
            }
            if (Index == null)
            {
                ((FutureSpotArbitrage)((FutureSpotSetting)Container).Container).MessageBox.Show(Resource.NotIndex, Resource.ErrorCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        public override void SetContainer(IContainer value)
        {
            base.SetContainer(value);
        }

        public void Init(DetailComInfo template)
        {
            FutureSpotSetting setting = (FutureSpotSetting)Container;
            if (template != null)
            {
                Name = template.Name;
                PerAmount = template.PerIndexAmount;
                Money = template.ForecastCash;
                // The template's index is matched by ContractType in the setting's Indexes; with
                // no match Find yields null, and Validate later rejects it with the NotIndex
                // message.
                Index = setting.Indexes.Find(i => i.ContractType == template.Index.ContractType);
            }
            else
            {
                PerAmount = 1;
                // New templates default to one per index and the first entry of Indexes, which
                // must therefore hold at least one item.
                Index = setting.Indexes[0];
            }
        }
    }
}
