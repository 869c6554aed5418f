/*
 * Measures network delay to one host about once a second and keeps the latest 300 samples for
 * display. OnOpened splits AddressInfo into host and port, then on a worker thread hooks
 * timer_Elapsed and starts the timer. Each tick stops the timer, runs one test through OpenSocket
 * and restarts it, so the next test begins about 1000 ms after the previous one ends. In quote
 * mode the quote adapter's server test is used, otherwise the T2 speed test. A failed test sets
 * NetStatus to an error text instead of adding a sample, and closing stops and disposes the timer.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Shell.Models;
using Bribebex.WPF.Core;
using Timer = System.Timers.Timer;

namespace Bribebex.PTrade.Shell.ViewModels
{
    public class NetworkDelayMonitorViewModel : Plugin
    {
        /// <summary>
        /// 1000 ms interval; timer_Elapsed stops it around each test so the interval counts from
        /// the end of a test.
        /// </summary>
        private Timer _timer;
        private bool _isClickQuote;
        /// <summary>
        /// Holds only the host part parsed out of AddressInfo, not the full address text.
        /// </summary>
        private string _addressInfo;
        private int _port;

        public ObservableCollection<NetworkDelayInfo> Data
        {
            get { return GetValue(() => Data); }
            set { SetValue(() => Data, value); }
        }

        public string AddressInfo
        {
            get { return GetValue(() => AddressInfo); }
            set { SetValue(() => AddressInfo, value); }
        }

        public string NetStatus
        {
            get { return GetValue(() => NetStatus); }
            set { SetValue(() => NetStatus, value); }
        }

        /// <summary>
        /// isClickQuote decides both how GetAddressAndPort parses addressInfo and which delay test
        /// OpenSocket runs.
        /// </summary>
        public NetworkDelayMonitorViewModel(string addressInfo, bool isClickQuote)
        {
            _timer = new Timer(1000);
            AddressInfo = addressInfo;
            _isClickQuote = isClickQuote;
            Data = new ObservableCollection<NetworkDelayInfo>();
        }

        public override void OnOpened()
        {
            GetAddressAndPort(AddressInfo);
            Task.Run(
                    () =>{ StartWork(); });
        }

        public override void OnClosed()
        {
            _timer?.Stop();
            _timer?.Dispose();

            base.OnClosed();
        }


        /// <summary>
        /// Outside quote mode, everything up to the last full-width colon '：' is dropped first. For
        /// example "name：host:9000" becomes "host:9000", giving host "host" and port 9000. When
        /// there is no '：', LastIndexOf gives -1 and +1 keeps the whole string. Text with no ':'
        /// makes index [1] throw, and a non-numeric port makes int.Parse throw.
        /// </summary>
        public void GetAddressAndPort(string addressInfo)
        {
            if (!_isClickQuote)
            {
                addressInfo = addressInfo.Substring(addressInfo.LastIndexOf('：') + 1);
            }
            _addressInfo = addressInfo.Split(':')[0];
            _port = int.Parse(addressInfo.Split(':')[1]);
        }

        private void OpenSocket(string host, int port)
        {
            try
            {
                NetworkDelayInfo item =null;
                if (_isClickQuote)
                {
                    
                    ServerInfo info = new ServerInfo { IP = host, Port = port };
                    // ServerTest writes IsConnected and Delay back into info through the ref
                    // argument.
                    QuaberixContext.QuoteAdapter.ServerTest(ref info);
                    if (info.IsConnected)
                    {
                        item = new NetworkDelayInfo { CurrTime = DateTime.Now.ToString("HH:mm:ss.fff"), NetDelay = info.Delay };
                    }
                    else
                    {
                        NetStatus = "网络异常。";
                        return;
                    }
                }
                else
                {
                    T2SpeedInfo netWorkSpeed = T2DataHandler.GetNetWorkSpeed(host, port, null);
                    if (netWorkSpeed != null)
                    {
                        item = new NetworkDelayInfo { CurrTime = DateTime.Now.ToString("HH:mm:ss.fff"), NetDelay = netWorkSpeed.NetDelay };
                    }
                    else
                    {
                        NetStatus = "网络异常。";
                        return;
                    }
                }
                // When the non-quote speed test returns null, the error is shown and nothing is
                // added to Data.
                Execute.OnUIThread(() =>
                {
                    // Data is changed on the UI thread; at 300 items the oldest sample at index 0
                    // is removed before the new one is appended.
                    if (Data.Count >= 300)
                    {
                        Data.RemoveAt(0);
                    }
                    Data.Add(item);
                });

                // A successful sample clears any earlier error text.
                NetStatus = string.Empty;
            }
            catch(Exception ex)
            {
                // Exceptions are caught here, so timer_Elapsed still restarts the timer and
                // monitoring continues after an error.
                NetStatus = "网络异常。";
                UcfContext.LogDebug("网络监测出错。" + ex.Message);
            }
        }

        private void StartWork()
        {
            _timer.Elapsed += timer_Elapsed;
            _timer.Start();
        }


        /// <summary>
        /// Stopping before the test and starting after it delays the next tick until this test has
        /// finished.
        /// </summary>
        void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _timer.Stop();
            OpenSocket(_addressInfo, _port);
            _timer.Start();
        }
        
    }
}
