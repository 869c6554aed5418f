/*
 * Shows risk-agreement pages in a dialog. Each UrlNoticeInfo passed to UpdateParam becomes a page
 * that is appended and made current. A five-second countdown starts on open and stops at zero, the
 * sign command closes with DialogResult true, and the page list is emptied on close.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Timers;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a fresh instance for each import, so each dialog gets its own
    /// page list and countdown.
    /// </summary>
    [Export("RiskAgreementSignViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class RiskAgreementSignViewModel : Plugin
    {

        public bool? DialogResult
        {
            get { return GetValue<bool?>(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public int CountDown
        {
            get { return GetValue<int>(() => CountDown); }
            set { SetValue(() => CountDown, value); }
        }

        Timer t = null;

        public ObservableCollection<IPage> PageList
        {
            get { return GetValue<ObservableCollection<IPage>>(() => PageList); }
            set { SetValue(() => PageList, value); }
        }
        public IPage CurrPage
        {
            get { return GetValue<IPage>(() => CurrPage); }
            set { SetValue(() => CurrPage, value); }
        }

        public RiskAgreementSignViewModel()
        {
            PageList = new ObservableCollection<IPage>();
            CountDown = 5;
        }


        public override void OnOpened()
        {
            base.OnOpened();
            // The timer is created on open rather than in the constructor, so the five seconds
            // count from when the dialog is shown.
            t = new Timer(1000);
            t.Elapsed += T_Elapsed;
            t.Start();
        }

        public override void OnClosed()
        {
            PageList.Clear();
            base.OnClosed();
        }

        public override void UpdateParam(object param)
        {
            if (param is UrlNoticeInfo info)
            {
                // Each matching call adds a page from the container and makes it current;
                // parameters of any other type are ignored.
                var page = IoC.Get<IPage>();
                page.Url = info.Url;
                page.Title = info.Name;
                PageList.Add(page);
                CurrPage = page;
            }
        }

        public DelegateCommand AgreementSignCommand
        {
            get { return new DelegateCommand(()=> 
            {
                DialogResult = true;
                TryClose();
            }); }
        }


        private void T_Elapsed(object sender, ElapsedEventArgs e)
        {
            // From 5 the count reaches 0 after five ticks; the sixth tick finds it at 0 and stops
            // the timer, so it never goes negative.
            if(CountDown>0)
            {
                CountDown--;
            }else
            {
                t.Stop();
            }
        }

    }
}
